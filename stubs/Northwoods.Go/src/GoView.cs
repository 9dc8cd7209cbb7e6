// Stand-in for Northwoods GoDiagram (Northwoods.Go): the view control. It draws its document over a line grid,
// selects the top object under a click (Ctrl toggles), moves the selection by a drag and raises the selection
// and move events. VersionName is a plain property: no licence key is made or checked.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Northwoods.Go
{
	public enum GoViewGridStyle
	{
		None,
		Dot,
		Cross,
		Line
	}

	public delegate void GoSelectionEventHandler(object sender, GoSelectionEventArgs e);

	public class GoSelectionEventArgs : EventArgs
	{
		private GoObject _obj;

		public GoSelectionEventArgs(GoObject obj)
		{
			_obj = obj;
		}

		public GoObject GoObject { get { return _obj; } }
	}

	public class GoInputEventArgs : EventArgs
	{
		private PointF _docPoint;

		public PointF DocPoint { get { return _docPoint; } set { _docPoint = value; } }
	}

	public class GoView : Control
	{
		private static string _versionName = "";
		private GoDocument _document;
		private GoSelection _selection;
		private GoInputEventArgs _firstInput = new GoInputEventArgs();
		private GoInputEventArgs _lastInput = new GoInputEventArgs();
		private GoViewGridStyle _gridStyle = GoViewGridStyle.None;
		private SizeF _gridCellSize = new SizeF(50, 50);
		private PointF _gridOrigin = PointF.Empty;
		private Color _noFocusSelectionColor = Color.Chartreuse;
		private bool _dragsRealtime;
		private bool _dragging;
		private PointF _dragPoint;

		public event GoSelectionEventHandler ObjectGotSelection;
		public event GoSelectionEventHandler ObjectLostSelection;
		public event EventHandler SelectionMoved;

		public GoView()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
			_selection = new GoSelection(this);
			Document = new GoDocument();
		}

		public static string VersionName { get { return _versionName; } set { _versionName = value; } }

		public GoDocument Document
		{
			get { return _document; }
			set
			{
				if (_document != null)
				{
					_document.Changed -= documentChanged;
				}
				_selection.Clear();
				_document = value;
				_document.Changed += documentChanged;
				Invalidate();
			}
		}

		public GoSelection Selection { get { return _selection; } }
		public GoInputEventArgs FirstInput { get { return _firstInput; } }
		public GoInputEventArgs LastInput { get { return _lastInput; } }
		public bool DragsRealtime { get { return _dragsRealtime; } set { _dragsRealtime = value; } }
		public GoViewGridStyle GridStyle { get { return _gridStyle; } set { _gridStyle = value; Invalidate(); } }
		public SizeF GridCellSize { get { return _gridCellSize; } set { _gridCellSize = value; Invalidate(); } }
		public PointF GridOrigin { get { return _gridOrigin; } set { _gridOrigin = value; Invalidate(); } }
		public Color NoFocusSelectionColor { get { return _noFocusSelectionColor; } set { _noFocusSelectionColor = value; } }

		public void SelectAll()
		{
			foreach (GoObject obj in _document)
			{
				if (isSelectable(obj))
				{
					_selection.Add(obj);
				}
			}
		}

		internal void RaiseObjectGotSelection(GoObject obj)
		{
			Invalidate();
			if (ObjectGotSelection != null)
			{
				ObjectGotSelection(this, new GoSelectionEventArgs(obj));
			}
		}

		internal void RaiseObjectLostSelection(GoObject obj)
		{
			Invalidate();
			if (ObjectLostSelection != null)
			{
				ObjectLostSelection(this, new GoSelectionEventArgs(obj));
			}
		}

		// a removed object leaves the selection
		private void documentChanged(GoObject removed)
		{
			if (removed != null)
			{
				_selection.Remove(removed);
			}
			Invalidate();
		}

		private static bool isSelectable(GoObject obj)
		{
			return obj.Selectable && obj.Layer != null && obj.Layer.AllowSelect;
		}

		// the top selectable object under p, or null
		private GoObject pickObject(PointF p)
		{
			GoObject found = null;
			foreach (GoObject obj in _document)
			{
				if (isSelectable(obj) && obj.ContainsPoint(p))
				{
					found = obj;
				}
			}
			return found;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			// Every style other than None draws the same full lines, so Dot and Cross look like
			// Line here, unlike GoDiagram, which draws dots or crosses for them.
			if (_gridStyle != GoViewGridStyle.None && _gridCellSize.Width > 1 && _gridCellSize.Height > 1)
			{
				float x0 = _gridOrigin.X % _gridCellSize.Width;
				float y0 = _gridOrigin.Y % _gridCellSize.Height;
				for (float x = x0; x < Width; x += _gridCellSize.Width)
				{
					g.DrawLine(Pens.LightGray, x, 0, x, Height);
				}
				for (float y = y0; y < Height; y += _gridCellSize.Height)
				{
					g.DrawLine(Pens.LightGray, 0, y, Width, y);
				}
			}
			foreach (GoObject obj in _document)
			{
				obj.Paint(g, this);
			}
			using (Pen pen = new Pen(Focused ? Color.Chartreuse : _noFocusSelectionColor, 2))
			{
				foreach (GoObject obj in _selection)
				{
					RectangleF b = obj.Bounds;
					g.DrawRectangle(pen, b.X - 2, b.Y - 2, b.Width + 4, b.Height + 4);
				}
			}
			base.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			// The control's pixel point is stored as DocPoint with no scroll or scale applied.
			// GoDiagram converts view coordinates to document coordinates, so the two differ once
			// a real view is scrolled or zoomed.
			PointF p = new PointF(e.X, e.Y);
			_firstInput.DocPoint = p;
			_lastInput.DocPoint = p;
			_dragPoint = p;
			GoObject obj = pickObject(p);
			if ((ModifierKeys & Keys.Control) != 0)
			{
				if (obj != null && _selection.Contains(obj))
				{
					_selection.Remove(obj);
				}
				else if (obj != null)
				{
					_selection.Add(obj);
				}
				return;
			}
			if (obj == null)
			{
				_selection.Clear();
				return;
			}
			if (!_selection.Contains(obj))
			{
				_selection.Clear();
				_selection.Add(obj);
			}
			_dragging = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Without DragsRealtime nothing moves or redraws until mouse-up, whereas GoDiagram
			// shows a drag image while the mouse moves.
			if (_dragging && _dragsRealtime)
			{
				moveSelection(new PointF(e.X, e.Y));
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!_dragging)
			{
				return;
			}
			_dragging = false;
			PointF p = new PointF(e.X, e.Y);
			moveSelection(p);
			_lastInput.DocPoint = p;
			if (p != _firstInput.DocPoint && SelectionMoved != null)
			{
				SelectionMoved(this, EventArgs.Empty);
			}
		}

		private void moveSelection(PointF p)
		{
			foreach (GoObject obj in _selection)
			{
				RectangleF b = obj.Bounds;
				b.Offset(p.X - _dragPoint.X, p.Y - _dragPoint.Y);
				obj.Bounds = b;
			}
			_dragPoint = p;
			Invalidate();
		}
	}
}
