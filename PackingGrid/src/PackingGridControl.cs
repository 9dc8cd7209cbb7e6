/*
 * Hosts a GoView diagram inside a panel as a packing surface, where each model is an iconic node
 * whose label is its model number and whose icon is a group of filled contour polygons. The host
 * window first sets the scale (SizingFactor, printerDimensions, setEnvelopePixel, setGridSize,
 * setCell) and calls initializePackWindow, then draws, removes and selects models by label. Sensor
 * circles and a sheet outline are drawn as plain groups in the bottom layer and replace each other
 * through clearTouchPoints. Selection changes raise the static GridSelectionChangedEvent, with
 * _selectionSource suppressing it during removals. Drags are clamped against limits computed from
 * the selected icons and reported through SelectedPartsMovedEvent.
 */
namespace PackingGrid
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Northwoods.Go;

	// main packing surface as a user control	
	public class PackingGridControl : System.Windows.Forms.UserControl
	{
		public delegate void GridSelectionChangedEventHandler(ArrayList list);
		/// <summary>
		/// Static events are shared by every instance, so a subscriber hears all packing grids at
		/// once.
		/// </summary>
		public static event GridSelectionChangedEventHandler GridSelectionChangedEvent;
		public delegate void SelectedPartsMovedEventHandler(PointF movement);
		public static event SelectedPartsMovedEventHandler SelectedPartsMovedEvent;

		private Northwoods.Go.GoView goView1;
		private System.Windows.Forms.Panel packPanel;
		private System.ComponentModel.Container components = null;
		private double _envelopeHeight;
		private double _envelopeWidth;
		/// <summary>
		/// Horizontal size of the envelope in view units; computeDisplaceLimits uses it as the
		/// right edge and multiplies it by _hw to get the bottom edge.
		/// </summary>
		private double _envelopePixel;
		private bool _firstPaint;
		private double _hw;
		/// <summary>
		/// The value 2 blocks the selection event during programmatic removals; 1 lets it fire; 0
		/// becomes 1 on the next selection change.
		/// </summary>
		private int _selectionSource;	// 0=none,1=user,2=selection

		// selection displace limits
		private float _limitPosX;
		private float _limitNegX;
		private float _limitPosY;
		private float _limitNegY;
		/// <summary>
		/// Guard for computeDisplaceLimits: a value of 0 or less allows one recompute, which then
		/// sets it to 1, so callers reset it to 0 to force fresh limits.
		/// </summary>
		private int _computeTally;

		/// <summary>
		/// Scale from model units to view units; every drawing method multiplies by it, so while it
		/// is still 0 all shapes collapse onto the origin.
		/// </summary>
		private float _sizingFactor;

		public PackingGridControl()
		{
			// This call is required by the Windows.Forms Designer.
			Northwoods.Go.GoView.VersionName = "<GODIAGRAM_LICENSE_KEY>";
			InitializeComponent();
			
			_envelopeHeight = 10.3;
			_envelopeWidth = 10.3;
			_envelopePixel = 300;
			_hw = 1;
			_firstPaint = true;

			_selectionSource = 0;

			// 99999.99 acts as "no limit", so with nothing selected the drag clamps never trigger.
			_limitPosX = 99999.99f;
			_limitNegX = 99999.99f;
			_limitPosY = 99999.99f;
			_limitNegY = 99999.99f;
			_computeTally = 0;
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.goView1 = new Northwoods.Go.GoView();
			this.packPanel = new System.Windows.Forms.Panel();
			this.packPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// goView1
			// 
			this.goView1.AllowDrop = true;
			this.goView1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.goView1.DragsRealtime = true;
			this.goView1.GridStyle = Northwoods.Go.GoViewGridStyle.Line;
			this.goView1.Location = new System.Drawing.Point(0, 0);
			this.goView1.Name = "goView1";
			this.goView1.NoFocusSelectionColor = System.Drawing.Color.Chartreuse;
			this.goView1.Size = new System.Drawing.Size(305, 305);
			this.goView1.TabIndex = 0;
			this.goView1.Text = "goView1";
			this.goView1.ObjectGotSelection += new Northwoods.Go.GoSelectionEventHandler(this.goView1_ObjectGotSelection);
			this.goView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.goView1_DragEnter);
			this.goView1.Paint += new System.Windows.Forms.PaintEventHandler(this.goView1_Paint);
			this.goView1.SelectionMoved += new System.EventHandler(this.goView1_SelectionMoved);
			this.goView1.ObjectLostSelection += new Northwoods.Go.GoSelectionEventHandler(this.goView1_ObjectLostSelection);
			// 
			// packPanel
			// 
			this.packPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.packPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.packPanel.Controls.Add(this.goView1);
			this.packPanel.Location = new System.Drawing.Point(0, 0);
			this.packPanel.Name = "packPanel";
			this.packPanel.Size = new System.Drawing.Size(305, 305);
			this.packPanel.TabIndex = 1;
			// 
			// PackingGridControl
			// 
			this.Controls.Add(this.packPanel);
			this.Name = "PackingGridControl";
			this.Size = new System.Drawing.Size(305, 305);
			this.packPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public float SizingFactor
		{ 
			get
			{
				return this._sizingFactor;
			}
			set
			{
				this._sizingFactor = value;
			} 
		}

		//	BEGINNING OF METHODS CALLED IN MAINWINDOW ROUTINES 

		public void printerDimensions(double envelopeHt, double envelopeWd)
		{
			_envelopeHeight = envelopeHt;
			_envelopeWidth = envelopeWd;
			// Height-to-width ratio, e.g. 15 / 10 gives 1.5, so a 300-unit envelope width yields a
			// 450-unit bottom edge in computeDisplaceLimits.
			_hw = envelopeHt / envelopeWd;
		}
	
		public void setEnvelopePixel(double envelopePixel)
		{
			_envelopePixel = envelopePixel;
		}

		public bool allowDrop
		{
			set
			{
				this.goView1.AllowDrop = value;
			}
		}

		// find exact center location of icon for model instance placed into packing surface
		public PointF findCurrentLocation(int partID)
		{
			GoIconicNode node;
			GoDocument drawing = new GoDocument();
			PointF iLocation = new PointF();	// return point containing center of icon based on node body

			// Matches on the label text, which drawPackModel sets to the model number; with no
			// match the result stays at the default (0, 0).
			foreach(GoObject obj in this.goView1.Document)
			{
				node = obj as GoIconicNode;
				if (node != null)
				{
					if(String.Compare(Convert.ToString(partID), node.Label.Text) == 0) //partID
					{
						iLocation.X = node.Icon.Center.X;
						iLocation.Y = node.Icon.Center.Y;
						break;
					}
				}
			}

			return( iLocation );
		}
		
		// remove the old polygon representation of the cleared data
		public void clearTouchPoints()
		{
			GoGroup groupObject;
			ArrayList removals = new ArrayList();
			// Groups are collected first and removed in a second pass so the document is not
			// changed while it is being enumerated; model nodes are excluded so only the overlays
			// from drawSensorLocation and drawSmallSheet go.
			foreach (GoObject obj in this.goView1.Document)
			{
				groupObject = obj as GoGroup;
				if (groupObject != null && !(groupObject is GoIconicNode))
				{
					removals.Add( groupObject );
				}
			}
			foreach (GoGroup g in removals)
			{
				this.goView1.Document.Remove( g );
			}
		}

		// draw sensor messages for safety sensor as what was cleared
		public void drawSensorLocation(PointF[] touchPoints)
		{
			GoEllipse ellipse;
			GoGroup cCP = new GoGroup();

			clearTouchPoints();
			
			float z = SizingFactor;
			// Diameter is half a model unit, e.g. z = 20 gives 10-unit circles.
			float ellipse_ht = (float)z * (float).5;
			float ellipse_wd = (float)z * (float).5;


			for(int i = 0 ; i < touchPoints.Length ; i++)
			{
				ellipse = new GoEllipse();
				ellipse.Height = ellipse_ht;	// $ mm diameter
				ellipse.Width = ellipse_wd;	// $ mm diameter
				ellipse.Pen = Pens.LightGray;
				// small ultrasonic sensors
				ellipse.Brush = Brushes.Transparent;

				//remember to reverse the 25 mm distance that was built into the calculation ...
				ellipse.Location = new PointF( (float )(( touchPoints[i].X - 0.25 ) * z), (float )((( _envelopeHeight - touchPoints[i].Y ) - 0.25 ) * z));
				// With z = 20 and an envelope height of 10.3, point (2, 3) is placed at (35, 141),
				// so the 10-unit circle is centred on (40, 146); the Y value is flipped against
				// the envelope height.
				cCP.Add( ellipse );
			}
			this.goView1.Document.Layers.Bottom.Add( cCP );
		}

		//size the sheet into work envelope accounting for the size multiple
		public void drawSmallSheet(SizeF rectSz)
		{
			GoRectangle rectangle;
			PointF rectCenter;
			GoGroup rC = new GoGroup();

			float z = SizingFactor;

			// Clearing first means the sheet outline replaces any sensor circles, and the reverse
			// happens in drawSensorLocation.
			clearTouchPoints();
			rectangle = new GoRectangle(); 
			rectangle.Height = (float )( rectSz.Height * z );	// mm Height 
			rectangle.Width = (float )( rectSz.Width * z );		// mm width
			rectangle.Pen = new Pen(Color.LightGray, 3.0f);
			rectangle.Brush = Brushes.Transparent;
			rectCenter = new PointF();
			rectCenter.X = (float )( _envelopeWidth * 0.5 * z );
			// The sheet is centred in the envelope; for a 10.3 by 10.3 envelope at z = 20 the
			// centre is (103, 103), and a 5 by 4 sheet becomes 100 by 80.
			rectCenter.Y = (float )( _envelopeHeight * 0.5 * z );
			rectangle.Center = rectCenter;

			rC.Add( rectangle );
			this.goView1.Document.Layers.Bottom.Add( rC );
		}

		public void initializePackWindow()
		{
			this.goView1.Document.MaintainsPartID = true; 
			this.goView1.Document.FixedSize = true; 

			// Create a bottom layer beneath the default layer.
			GoLayer newLayer = this.goView1.Document.Layers.CreateNewLayerBefore(
				this.goView1.Document.Layers.Default );
			// The overlay drawers add to Layers.Bottom, so overlays drawn after this call sit
			// beneath the models in a layer that cannot be selected.
			newLayer.Identifier = "Bottom";

			// Turn off selectability and linkability.
			this.goView1.Document.Layers.Bottom.AllowSelect = false; 
			this.goView1.Document.Layers.Default.AllowLink = false; 
			this.goView1.Document.Layers.Default.AllowCopy = false; 
			this.goView1.Document.Layers.Default.AllowDelete = false; 
		}

		public void setGridSize(float pixelHeight, float pixelWidth)
		{
			this.goView1.Height = (int )pixelHeight;
			this.goView1.Width = (int )pixelWidth;
		}

		public void setCell(float cell, float gridHeight)
		{
			// A cell of 0.5 at a factor of 20 gives 10-unit grid squares; the origin's Y value
			// shifts the grid lines to line up with the flipped Y axis.
			cell = (float )( SizingFactor * cell );

			SizeF gridSize = new SizeF(cell, cell );
			this.goView1.GridCellSize = gridSize;
			PointF gridOrigin = new PointF(0.0f, gridHeight );	// y-axis adjust
			this.goView1.GridOrigin = gridOrigin;
		}

		// select all in goview
		public void selectAll()
		{
			this.goView1.SelectAll();  
		}

		// deal with models flagged with colored cageball - delete from cage
		public void removeSelectedModels()
		{
			// The flag stays at 2 while nodes are removed, so the lost-selection handlers still
			// recompute limits but raise no GridSelectionChangedEvent.
			this._selectionSource = 2;
			foreach (GoObject objects in this.goView1.Selection.Backwards)
			{
				GoIconicNode node = objects as GoIconicNode;
				if (node != null)
				{
					this.goView1.Document.Remove( node );
				}
			}
			this._selectionSource = 0;
		}

		// the program wants to draw a model inside the viewing envelope for packing window and uses contours as basis for that drawing
		// uses drawing new partStruct variables
		public void drawPackModel(int modelNumber, PointF loc, double modelHeight,
			System.Collections.Generic.List<PointF[]> rotatedContourList, bool overlap)
		{
			GoPolygon cPolygonTest;
			GoGroup polyGroup = new GoGroup();
			GoIconicNode _iconicNode = new GoIconicNode();
			Color transformColor;
			Brush eBrush;
			PointF polypnt = new PointF();

#region new-transform
// transform to grid is done here for in-plane contour
			for(int i = 0 ; i<rotatedContourList.Count ; i++)
			{
				cPolygonTest = new GoPolygon();

				for(int j = 0 ; j<rotatedContourList[i].Length ; j++)
				{
					double xx = ( rotatedContourList[i][j].X * _sizingFactor );
					// Y is flipped against the model height and then scaled; with modelHeight 4,
					// point (1, 1) and a factor of 20, the vertex becomes (20, 60). polypnt is a
					// struct, so each AddPoint call receives its own copy.
					double yy = modelHeight - rotatedContourList[i][j].Y;

 
					yy *= _sizingFactor;
					polypnt.X = (float)xx;
					polypnt.Y = (float)yy;

					cPolygonTest.AddPoint(polypnt);
				}

				cPolygonTest.Pen = Pens.Blue;

				// This is the remainder after dividing by 9, e.g. 13 gives 4 (Gold). Cases 0–7 get
				// their own colours, while 8 and any negative number fall to the pink default.
				int new_modelNumber = modelNumber - modelNumber/9*9;	// 0-8 value
				
				switch(new_modelNumber)
				{
					case 0:
					{
						eBrush = Brushes.LightGray;
						transformColor = Color.LightGray;
						break;
					}

					case 1:
					{
						eBrush = Brushes.LightBlue;
						transformColor = Color.LightBlue;
						break;
					}

					case 2:
					{
						eBrush = Brushes.Cyan;
						transformColor = Color.Cyan;
						break;
					}

					case 3:
					{
						eBrush = Brushes.LightGreen;
						transformColor = Color.LightGreen;
						break;
					}

					case 4:
					{
						eBrush = Brushes.Gold;
						transformColor = Color.Gold;
						break;
					}

					case 5:
					{
						eBrush = Brushes.Tan;
						transformColor = Color.Tan;
						break;
					}

					case 6:
					{
						eBrush = Brushes.LightSteelBlue;
						transformColor = Color.LightSteelBlue;
						break;
					}

					case 7:
					{
						eBrush = Brushes.LightSeaGreen;
						transformColor = Color.LightSeaGreen;
						break;
					}

					default:
					{
						eBrush = Brushes.LightPink;
						transformColor = Color.LightPink;
						break;
					}
				}

// highlight here for overlapping envelopes only
				if(overlap == true )
				{
					Color hatchColor = Color.Black;
					// Overlapping models keep their colour as the hatch background under a black
					// diagonal cross, so each one stays recognisable.
					cPolygonTest.Brush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross, hatchColor,  transformColor);
				}
				else
				{
					cPolygonTest.Brush = eBrush;
				}
				
				cPolygonTest.Resizable = false;
				cPolygonTest.Reshapable = false;
				// Polygons cannot be selected themselves; dragging one moves the whole node
				// instead.
				cPolygonTest.DragsNode = true;
				cPolygonTest.Selectable = false;

				polyGroup.Add(cPolygonTest);
			}
#endregion

			// The label text is the model number, and the lookup, removal and selection methods
			// all match on it.
			_iconicNode.Initialize((System.Resources.ResourceManager) null, null, modelNumber.ToString());
			_iconicNode.Location = loc;
			_iconicNode.Editable = true;
			_iconicNode.Icon = polyGroup;

			RectangleF rF, rE;
			rE = _iconicNode.Bounds;
			rF = _iconicNode.Bounds;
			
			// Both rectangles hold the same node bounds; for bounds of 100 by 80 the label offset
			// is (45, 20).
			SizeF sF = new SizeF((float)(rF.Width * .5 - 5) , (float)(rE.Height * .5 - 20));
			_iconicNode.LabelOffset = sF;

			//go document gets all the added items here (finalized from suggestions handling)
			this.goView1.Document.Add(_iconicNode);
		}

		public void removeModelFromGrid(int partID)
		{
			this._selectionSource = 2;
			GoDocument drawing = new GoDocument();
			GoIconicNode node;

			foreach(GoObject obj in this.goView1.Document)
			{
				node = obj as GoIconicNode;
				if (node != null)
				{
					// The label is parsed as an integer here, unlike the string match in
					// findCurrentLocation. The loop stops at the first node that matches.
					if(int.Parse(node.Label.Text) == partID)
					{
						this.goView1.Document.Remove( node );
						break;
					}
				}
			}
			this._selectionSource = 0;
		}

		private void selectionChanged()
		{
			GoIconicNode node;
			ArrayList arrList = new ArrayList();
			// Only iconic nodes count, and their labels are sent in the order the backwards walk
			// visits them.
			foreach (GoObject objects in this.goView1.Selection.Backwards)
			{
				node = objects as GoIconicNode;
				if (node != null)
					arrList.Add(node.Label.Text);
			}
			if (GridSelectionChangedEvent != null)
			{
				GridSelectionChangedEvent(arrList);
			}
		}

		public void selectGridNode(string partIDString, bool select)
		{
			GoDocument drawing = new GoDocument();
			GoIconicNode node;
			GoSelection selection = goView1.Selection;
			foreach(GoObject obj in this.goView1.Document)
			{
				node = obj as GoIconicNode;
				if (node != null)
				{
					// All nodes with this exact label are added to the selection or removed from
					// it. Each change fires the selection handlers, which raise the event because
					// the flag is not 2.
					if( String.Equals(node.Label.Text.ToString(), partIDString.ToString()) )
					{
						if(select == true)
						{
							selection.Add(node);
						}
						else
						{
							selection.Remove(node);
						}
					}
				}
			}
			_selectionSource = 0;
		}
			
		private void goView1_ObjectGotSelection(object sender, Northwoods.Go.GoSelectionEventArgs e)
		{
			// Resetting the tally forces the limits to be recomputed for the new selection before
			// the event is raised.
			_computeTally = 0;
			computeDisplaceLimits();
			if (this._selectionSource == 0)
			{
				this._selectionSource = 1;
			}
			if (this._selectionSource == 1)
			{
				this.selectionChanged();
			}
		}

		private void goView1_ObjectLostSelection(object sender, Northwoods.Go.GoSelectionEventArgs e)
		{
			_computeTally = 0;
			computeDisplaceLimits();
			if (this._selectionSource == 0)
			{
				this._selectionSource = 1;
			}
			if (this._selectionSource == 1)
			{
				this.selectionChanged();
			}
		}

		private void goView1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(_firstPaint == true)
			{
				_firstPaint = false;
			}
		}

		private void goView1_SelectionMoved(object sender, System.EventArgs e)
		{
			// Mouse displacement from the first to the last input point of the drag is taken as
			// the movement of the selected parts.
			PointF retPt = new PointF();
			double dist;

			// selected part at start of drag
			PointF first = goView1.FirstInput.DocPoint;
			// selected part at end of drag
			PointF last = goView1.LastInput.DocPoint;

			dist = last.X;
			retPt.X = (float)(dist - first.X);
			dist = last.Y;
			retPt.Y = (float)(dist - first.Y);

			_computeTally = 0;
			// Limits come from positions before the move; for example, with 180 units of room to
			// the right, a move of 200 is cut to 179, and with 80 units to the left, a move of -90
			// becomes -79.
			if(retPt.X >= _limitPosX)
			{
				retPt.X = _limitPosX - 1;
			}
				
			if(retPt.X <= -_limitNegX)
			{
				retPt.X = 1 - _limitNegX;
			}

			if(retPt.Y >= _limitPosY)
			{
				retPt.Y = _limitPosY - 1;
			}

			if(retPt.Y <= -_limitNegY)
			{
				retPt.Y = 1 - _limitNegY;
			}

			// where selected model is dragged to
			if (SelectedPartsMovedEvent != null)
			{
				SelectedPartsMovedEvent(retPt);
			}
			// The tally was reset above, so the limits are rebuilt from the moved positions ready
			// for the next drag.
			computeDisplaceLimits();
		}

		// determines how far models can be dragged before they disappear due to massive overlap
		private void computeDisplaceLimits()
		{
			GoIconicNode temp;

			if(_computeTally <= 0)
			{
				_computeTally++;

				_limitPosX = 99999.99f;
				_limitNegX = 99999.99f;
				_limitPosY = 99999.99f;
				_limitNegY = 99999.99f;

				double eH = _envelopePixel;

				float eW = (float)eH;
				// Right and bottom edges of the envelope; with the defaults of 300 and _hw = 1
				// both are 300.
				float eS = (float)( _hw * eH );

				SizeF bounds;

				foreach(GoObject obj in this.goView1.Selection.Backwards)
				{
					temp = obj as GoIconicNode;

					if (temp != null)
					{
						float hW, vH, dLimit, pLimitX, nLimitX, pLimitY;
						bounds = temp.Icon.Size;
						hW = bounds.Width * .5f;
						vH = bounds.Height * .5f;

						// Free space is measured on each side of each icon, and the smallest value
						// over the selection wins. For example, an icon centred at x = 100 and 40
						// wide has 80 free on the left and 180 on the right. nLimitX holds the
						// space above the icon.
						dLimit = (float)(temp.Icon.Center.X - hW);
						pLimitX = (float)(eW - (temp.Icon.Center.X + hW));
						nLimitX = (float)(temp.Icon.Center.Y - vH);
						pLimitY = (float)(eS - (temp.Icon.Center.Y + vH));

						if(dLimit < _limitNegX)
						{
							_limitNegX = dLimit;
						}

						if(pLimitX < _limitPosX)
						{
							_limitPosX = pLimitX;
						}

						if(nLimitX < _limitNegY)
						{
							_limitNegY = nLimitX;
						}

						if(pLimitY < _limitPosY)
						{
							_limitPosY = pLimitY;
						}
					}
				}
			}
		}

		private void goView1_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// No reset happens here, so the limits are only recomputed if the tally is still 0.
			computeDisplaceLimits();	
		}
	}
}
