// Stand-in for Northwoods GoDiagram (Northwoods.Go): the drawable objects that PackingGrid puts in a GoDocument.
// Coordinates are document units (= view pixels); Location is the top left corner unless a class says otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Northwoods.Go
{
	public class GoObject
	{
		private RectangleF _bounds;
		private bool _selectable = true;
		private bool _resizable = true;
		private bool _reshapable = true;
		private GoLayer _layer;

		public virtual RectangleF Bounds
		{
			get { return _bounds; }
			set { _bounds = value; }
		}

		public float Width
		{
			get { return Bounds.Width; }
			set { RectangleF b = Bounds; b.Width = value; Bounds = b; }
		}

		public float Height
		{
			get { return Bounds.Height; }
			set { RectangleF b = Bounds; b.Height = value; Bounds = b; }
		}

		public SizeF Size
		{
			get { return Bounds.Size; }
		}

		public PointF Position
		{
			get { return Bounds.Location; }
			set { RectangleF b = Bounds; b.Location = value; Bounds = b; }
		}

		public virtual PointF Location
		{
			get { return Position; }
			set { Position = value; }
		}

		public PointF Center
		{
			get { RectangleF b = Bounds; return new PointF(b.X + b.Width / 2, b.Y + b.Height / 2); }
			set { RectangleF b = Bounds; Position = new PointF(value.X - b.Width / 2, value.Y - b.Height / 2); }
		}

		public bool Selectable { get { return _selectable; } set { _selectable = value; } }
		public bool Resizable { get { return _resizable; } set { _resizable = value; } }
		public bool Reshapable { get { return _reshapable; } set { _reshapable = value; } }

		public GoLayer Layer
		{
			get { return _layer; }
			internal set { _layer = value; }
		}

		// true when p lies on the object
		public virtual bool ContainsPoint(PointF p)
		{
			return Bounds.Contains(p);
		}

		public virtual void Paint(Graphics g, GoView view)
		{
		}
	}

	public class GoGroup : GoObject, IEnumerable<GoObject>
	{
		private List<GoObject> _children = new List<GoObject>();

		public void Add(GoObject obj)
		{
			_children.Add(obj);
		}

		public void Remove(GoObject obj)
		{
			_children.Remove(obj);
		}

		// the union of the children; setting it moves them (groups are not resized)
		public override RectangleF Bounds
		{
			get
			{
				if (_children.Count == 0)
				{
					return base.Bounds;
				}
				RectangleF r = _children[0].Bounds;
				for (int i = 1; i < _children.Count; i++)
				{
					r = RectangleF.Union(r, _children[i].Bounds);
				}
				return r;
			}
			set
			{
				RectangleF old = Bounds;
				float dx = value.X - old.X;
				float dy = value.Y - old.Y;
				foreach (GoObject child in _children)
				{
					RectangleF b = child.Bounds;
					b.Offset(dx, dy);
					child.Bounds = b;
				}
				base.Bounds = value;
			}
		}

		public override bool ContainsPoint(PointF p)
		{
			foreach (GoObject child in _children)
			{
				if (child.ContainsPoint(p))
				{
					return true;
				}
			}
			return false;
		}

		public override void Paint(Graphics g, GoView view)
		{
			foreach (GoObject child in _children)
			{
				child.Paint(g, view);
			}
		}

		public IEnumerator<GoObject> GetEnumerator()
		{
			return _children.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class GoShape : GoObject
	{
		private Pen _pen = Pens.Black;
		private Brush _brush;

		public Pen Pen { get { return _pen; } set { _pen = value; } }
		public Brush Brush { get { return _brush; } set { _brush = value; } }
	}

	public class GoRectangle : GoShape
	{
		public override void Paint(Graphics g, GoView view)
		{
			RectangleF b = Bounds;
			if (Brush != null)
			{
				g.FillRectangle(Brush, b);
			}
			if (Pen != null)
			{
				g.DrawRectangle(Pen, b.X, b.Y, b.Width, b.Height);
			}
		}
	}

	public class GoEllipse : GoShape
	{
		public override void Paint(Graphics g, GoView view)
		{
			RectangleF b = Bounds;
			if (Brush != null)
			{
				g.FillEllipse(Brush, b);
			}
			if (Pen != null)
			{
				g.DrawEllipse(Pen, b);
			}
		}
	}

	public class GoPolygon : GoShape
	{
		private List<PointF> _points = new List<PointF>();
		private bool _dragsNode;

		public bool DragsNode { get { return _dragsNode; } set { _dragsNode = value; } }

		public void AddPoint(PointF p)
		{
			_points.Add(p);
		}

		public override RectangleF Bounds
		{
			get
			{
				if (_points.Count == 0)
				{
					return RectangleF.Empty;
				}
				float x0 = _points[0].X, y0 = _points[0].Y, x1 = x0, y1 = y0;
				foreach (PointF p in _points)
				{
					x0 = Math.Min(x0, p.X);
					y0 = Math.Min(y0, p.Y);
					x1 = Math.Max(x1, p.X);
					y1 = Math.Max(y1, p.Y);
				}
				return new RectangleF(x0, y0, x1 - x0, y1 - y0);
			}
			set
			{
				RectangleF old = Bounds;
				for (int i = 0; i < _points.Count; i++)
				{
					_points[i] = new PointF(_points[i].X + value.X - old.X, _points[i].Y + value.Y - old.Y);
				}
			}
		}

		public override bool ContainsPoint(PointF p)
		{
			if (_points.Count < 3)
			{
				return false;
			}
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddPolygon(_points.ToArray());
				return path.IsVisible(p);
			}
		}

		public override void Paint(Graphics g, GoView view)
		{
			if (_points.Count < 2)
			{
				return;
			}
			PointF[] pts = _points.ToArray();
			if (Brush != null && pts.Length > 2)
			{
				g.FillPolygon(Brush, pts);
			}
			if (Pen != null)
			{
				g.DrawPolygon(Pen, pts);
			}
		}
	}

	public class GoText : GoObject
	{
		private string _text = "";

		public string Text
		{
			get { return _text; }
			set { _text = value ?? ""; Bounds = new RectangleF(Position, TextRenderer.MeasureText(_text, Control.DefaultFont)); }
		}

		/// <summary>
		/// This stub always draws in Control.DefaultFont and black and sizes its bounds from that
		/// font in the Text setter, whereas GoDiagram's GoText draws and measures with its own font
		/// and color properties.
		/// </summary>
		public override void Paint(Graphics g, GoView view)
		{
			g.DrawString(_text, Control.DefaultFont, Brushes.Black, Position);
		}
	}

	// A node of an icon and a text label; its Location is the icon's center.
	public class GoIconicNode : GoGroup
	{
		private GoObject _icon;
		private GoText _label;
		private SizeF _labelOffset;
		private bool _editable;

		/// <summary>
		/// This stub ignores res and iconname and uses a plain GoRectangle as the icon, whereas
		/// GoDiagram loads the named image from the resources.
		/// </summary>
		public void Initialize(System.Resources.ResourceManager res, string iconname, string name)
		{
			_icon = new GoRectangle();
			_label = new GoText();
			_label.Text = name;
			Add(_icon);
			Add(_label);
			layoutLabel();
		}

		// a new icon takes the old one's center
		public GoObject Icon
		{
			get { return _icon; }
			set
			{
				if (_icon != null)
				{
					value.Center = _icon.Center;
					Remove(_icon);
				}
				_icon = value;
				Add(_icon);
				// the label stays on top
				Remove(_label);
				Add(_label);
				layoutLabel();
			}
		}

		public GoText Label
		{
			get { return _label; }
		}

		public bool Editable { get { return _editable; } set { _editable = value; } }

		// the label's top left corner from the icon's
		public SizeF LabelOffset
		{
			get { return _labelOffset; }
			set { _labelOffset = value; layoutLabel(); }
		}

		public override PointF Location
		{
			get { return _icon.Center; }
			set
			{
				RectangleF b = Bounds;
				PointF c = _icon.Center;
				b.Offset(value.X - c.X, value.Y - c.Y);
				Bounds = b;
			}
		}

		private void layoutLabel()
		{
			if (_label != null && _icon != null)
			{
				_label.Position = new PointF(_icon.Position.X + _labelOffset.Width, _icon.Position.Y + _labelOffset.Height);
			}
		}
	}
}
