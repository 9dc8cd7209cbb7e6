// Stand-in for Northwoods GoDiagram (Northwoods.Go): the document (layers of objects) and a view's selection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Northwoods.Go
{
	public class GoLayer : IEnumerable<GoObject>
	{
		private List<GoObject> _objects = new List<GoObject>();
		private GoDocument _document;
		private object _identifier;
		private bool _allowSelect = true;
		private bool _allowLink = true;
		private bool _allowCopy = true;
		private bool _allowDelete = true;

		internal GoLayer(GoDocument document)
		{
			_document = document;
		}

		public object Identifier { get { return _identifier; } set { _identifier = value; } }
		public bool AllowSelect { get { return _allowSelect; } set { _allowSelect = value; } }
		public bool AllowLink { get { return _allowLink; } set { _allowLink = value; } }
		public bool AllowCopy { get { return _allowCopy; } set { _allowCopy = value; } }
		public bool AllowDelete { get { return _allowDelete; } set { _allowDelete = value; } }

		public void Add(GoObject obj)
		{
			if (obj.Layer != null)
			{
				obj.Layer.Remove(obj);
			}
			_objects.Add(obj);
			obj.Layer = this;
			_document.OnChanged(null);
		}

		public void Remove(GoObject obj)
		{
			if (_objects.Remove(obj))
			{
				obj.Layer = null;
				_document.OnChanged(obj);
			}
		}

		// over a copy, so that the loop may remove what it meets
		public IEnumerator<GoObject> GetEnumerator()
		{
			return new List<GoObject>(_objects).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	// the layers, painted from the first (bottom) to the last (top)
	public class GoLayerCollection : IEnumerable<GoLayer>
	{
		private List<GoLayer> _layers = new List<GoLayer>();
		private GoLayer _default;
		private GoDocument _document;

		internal GoLayerCollection(GoDocument document)
		{
			_document = document;
			_default = new GoLayer(document);
			_layers.Add(_default);
		}

		public GoLayer Default { get { return _default; } }
		public GoLayer Bottom { get { return _layers[0]; } }

		public GoLayer CreateNewLayerBefore(GoLayer dest)
		{
			GoLayer layer = new GoLayer(_document);
			_layers.Insert(Math.Max(0, _layers.IndexOf(dest)), layer);
			return layer;
		}

		public IEnumerator<GoLayer> GetEnumerator()
		{
			return _layers.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class GoDocument : IEnumerable<GoObject>
	{
		private GoLayerCollection _layers;
		/// <summary>
		/// MaintainsPartID and FixedSize are only stored; nothing here assigns part IDs or stops
		/// the document from growing, unlike GoDiagram's document.
		/// </summary>
		private bool _maintainsPartID;
		private bool _fixedSize;

		// raised after an object is added or removed (the removed one, else null)
		internal event Action<GoObject> Changed;

		public GoDocument()
		{
			_layers = new GoLayerCollection(this);
		}

		public GoLayerCollection Layers { get { return _layers; } }
		public bool MaintainsPartID { get { return _maintainsPartID; } set { _maintainsPartID = value; } }
		public bool FixedSize { get { return _fixedSize; } set { _fixedSize = value; } }

		public void Add(GoObject obj)
		{
			_layers.Default.Add(obj);
		}

		public void Remove(GoObject obj)
		{
			if (obj.Layer != null)
			{
				obj.Layer.Remove(obj);
			}
		}

		/// <summary>
		/// Changes are reported only through this internal callback, with the removed object or
		/// null. GoDiagram raises a public Changed event with a hint for each kind of edit,
		/// including property changes, and this stub never reports those.
		/// </summary>
		internal void OnChanged(GoObject removed)
		{
			if (Changed != null)
			{
				Changed(removed);
			}
		}

		// every object of every layer, bottom layer first
		public IEnumerator<GoObject> GetEnumerator()
		{
			foreach (GoLayer layer in _layers)
			{
				foreach (GoObject obj in layer)
				{
					yield return obj;
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	// the selected objects of a view; adding and removing raise the view's selection events
	public class GoSelection : IEnumerable<GoObject>
	{
		private List<GoObject> _objects = new List<GoObject>();
		private GoView _view;

		internal GoSelection(GoView view)
		{
			_view = view;
		}

		public bool Contains(GoObject obj)
		{
			return _objects.Contains(obj);
		}

		public void Add(GoObject obj)
		{
			if (!_objects.Contains(obj))
			{
				_objects.Add(obj);
				_view.RaiseObjectGotSelection(obj);
			}
		}

		public void Remove(GoObject obj)
		{
			if (_objects.Remove(obj))
			{
				_view.RaiseObjectLostSelection(obj);
			}
		}

		public void Clear()
		{
			foreach (GoObject obj in Backwards)
			{
				Remove(obj);
			}
		}

		// last selected first, over a copy
		public IEnumerable<GoObject> Backwards
		{
			get
			{
				List<GoObject> copy = new List<GoObject>(_objects);
				copy.Reverse();
				return copy;
			}
		}

		public IEnumerator<GoObject> GetEnumerator()
		{
			return new List<GoObject>(_objects).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
