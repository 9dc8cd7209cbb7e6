/*
 * Extends the WinForms DataGrid with drag-to-reorder columns, a right-click header menu that hides
 * or shows columns, toggle-style single-row selection, per-cell tooltips, and saving and restoring
 * column order and widths through ConfigDataGridSettings. A drag runs across the mouse handlers.
 * OnMouseDown records the header index in _selectedCol and builds a DraggedDataGridColumn,
 * OnMouseMove moves its regions and invalidates, OnPaint draws it, and OnMouseUp commits through
 * MoveColumn and disposes it. Every column operation works on TableStyles[0], so a table style
 * must exist first. Headers are matched by their StripHeaderText form, and SettingsChangedEvent
 * fires after a reorder or a hide/show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    [System.Reflection.DefaultMember("Item")]
    public class ConfigDataGrid : DataGrid
    {
        public delegate void SettingsChangedEventHandler(object sender);

        /// <summary>
        /// Receives the cell's row, column and default text, and returns replacement tooltip text;
        /// returning null keeps the default.
        /// </summary>
        public delegate string ToolTipCellChangedHandler(int row, int col, string sDefault);

        public event SettingsChangedEventHandler SettingsChangedEvent;

        /// <summary>
        /// A public delegate field rather than an event, so it holds whatever single delegate, or
        /// multicast chain, was last assigned.
        /// </summary>
        public ToolTipCellChangedHandler ToolTipCellChangedEvent;

        /// <summary>
        /// When true, a left click on a cell selects its row through Select in OnMouseUp.
        /// </summary>
        private bool _rowSelect;
        /// <summary>
        /// Row selected through Select, or -1 when none; Select checks it against the base grid's
        /// selection before using it.
        /// </summary>
        private int _selectedRow;
        /// <summary>
        /// Index of the column header being dragged, or -1 when no drag is in progress; most mouse
        /// handlers branch on this being &gt;= 0.
        /// </summary>
        private int _selectedCol;
        private DragColumnDisplayMode _displayMode;
        /// <summary>
        /// Drag state for the current drag (regions, cursor offset, image, insertion line); null
        /// outside a drag and disposed in OnMouseUp.
        /// </summary>
        private DraggedDataGridColumn _draggedCol;
        private ContextMenu cxmColumnMenu;
        /// <summary>
        /// Snapshot of column widths filled by CacheDefaults, used by DefaultWidth when a hidden
        /// column is shown again.
        /// </summary>
        private ArrayList defaultCols;
        private ToolTip _tooltip;
        private bool _useCellTooltip;
        /// <summary>
        /// Row and column of the cell whose tooltip is showing, -1 when none; a change in either
        /// triggers a new tooltip in OnMouseMove.
        /// </summary>
        private int _cellRow;
        private int _cellCol;

        public ConfigDataGrid()
            : base()
        {
            // If any setup step throws, the partly built control is disposed before the exception
            // is rethrown.
            try
            {
                InitializeCompoment();

                _rowSelect = false;
                _selectedRow = -1;
                _selectedCol = -1;
                _displayMode = DragColumnDisplayMode.None;
                _draggedCol = null;

                _tooltip = null;
                _useCellTooltip = false;
                _cellRow = -1;
                _cellCol = -1;

                // Double buffering keeps the many partial invalidations during a drag from
                // flickering.
                SetStyle(ControlStyles.DoubleBuffer, true);

                this.DataSourceChanged += DataSourceChangedHandler;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        public bool RowSelectable
        {
            get { return _rowSelect; }
            set { _rowSelect = value; }
        }

        public int SelectedRowIndex
        {
            get { return _selectedRow; }
        }

        public DragColumnDisplayMode DragColumnDisplay
        {
            get { return _displayMode; }
            set { _displayMode = value; }
        }

        /// <summary>
        /// Copies header text (stripped), mapping name and width of each current column into
        /// defaultCols, replacing any earlier snapshot. Call it after TableStyles[0] holds its
        /// columns; a later re-shown column gets its width from this copy.
        /// </summary>
        public void CacheDefaults()
        {
            defaultCols.Clear();

            GridColumnStylesCollection cols = this.TableStyles[0].GridColumnStyles;
            foreach (DataGridColumnStyle orig in cols)
            {
                DataGridColumnStyle newEntry;

                newEntry = new DataGridTextBoxColumn();
                newEntry.HeaderText = StripHeaderText(orig.HeaderText);
                newEntry.MappingName = orig.MappingName;
                newEntry.Width = orig.Width;

                defaultCols.Add(newEntry);
            }
        }

        /// <summary>
        /// Records stripped header names and widths in current display order, as two parallel lists
        /// with one entry per column. Hidden columns are included with width 0, so ApplySettings
        /// can restore them as hidden.
        /// </summary>
        public ConfigDataGridSettings ExtractSettings()
        {
            int k;
            ConfigDataGridSettings settings = new ConfigDataGridSettings();
            GridColumnStylesCollection cols = this.TableStyles[0].GridColumnStyles;
            DataGridColumnStyle col;
            ArrayList colnames;
            ArrayList colwidths;

            colnames = new ArrayList();
            colwidths = new ArrayList();

            for (k = 0; k < cols.Count; k++)
            {
                col = cols[k];
                colnames.Add(StripHeaderText(col.HeaderText));
                colwidths.Add(col.Width);
            }
            settings.ColumnNameList = colnames;
            settings.ColumnWidthList = colwidths;
            return settings;
        }

        /// <summary>
        /// Reorders and resizes columns to match saved settings, matching by stripped header text.
        /// It only acts when both lists are non-empty and the name count equals the current column
        /// count. Otherwise it leaves the grid untouched.
        /// </summary>
        public void ApplySettings(ConfigDataGridSettings settings)
        {
            GridColumnStylesCollection cols = this.TableStyles[0].GridColumnStyles;

            ArrayList colnames = settings.ColumnNameList;
            ArrayList colwidths = settings.ColumnWidthList;

            if (colnames != null
                && colnames.Count != 0
                && colwidths != null
                && colwidths.Count != 0
                && cols.Count == colnames.Count)
            {
                int k, j;
                int h;
                DataGridColumnStyle[] colkeep;
                DataGridColumnStyle[] colrecord;

                // colkeep holds the original order so it can be put back; colrecord collects
                // columns in the saved order.
                colkeep = new DataGridColumnStyle[cols.Count];
                colrecord = new DataGridColumnStyle[cols.Count];

                for (k = 0; k < cols.Count; k++)
                {
                    colkeep[k] = cols[k];
                }
                // The collection is emptied before matching, so every path below must add the
                // columns back.
                cols.Clear();

                j = 0;

                for (h = 0; h < colnames.Count; h++)
                {
                    string name = colnames[h] as string;
                    for (k = 0; k < colkeep.Length; k++)
                    {
                        // Each saved name takes the first column whose stripped header equals it,
                        // and receives the width at the same list position.
                        string colName = StripHeaderText(colkeep[k].HeaderText);
                        if (String.Equals(name, colName))
                        {
                            colrecord[j] = colkeep[k];
                            // Int32.Parse throws FormatException if the stored width isn't integer
                            // text.
                            colrecord[j].Width = Int32.Parse(colwidths[h].ToString());
                            j++;
                            break;
                        }
                    }
                }

                // Only when every saved name found a column is the new order used; if any name
                // failed to match, the original columns are re-added in their old order.
                if (j == colkeep.Length)
                {
                    cols.AddRange(colrecord);
                }
                else
                {
                    cols.AddRange(colkeep);
                }
            }
        }

        /// <summary>
        /// Copies the delegate to a local first so a handler removed between the null check and the
        /// call can't cause a null invocation.
        /// </summary>
        protected void raise_SettingsChangedEvent(object sender)
        {
            SettingsChangedEventHandler handler = SettingsChangedEvent;
            if (handler != null)
            {
                handler(sender);
            }
        }

        /// <summary>
        /// Toggles selection of one row. Selecting the current row unselects it; selecting another
        /// row first unselects the previous one. Example: with row 2 selected, Select(2) leaves
        /// nothing selected, while Select(5) unselects 2 and selects 5.
        /// </summary>
        public void Select(int row)
        {
            // Scans the bound list for any selected row; if none is selected, the base grid has
            // cleared the selection itself, so _selectedRow is reset to keep the toggle from
            // acting on a stale index.
            int size = this.BindingContext[this.DataSource, this.DataMember].Count;
            int i;
            for (i = 0; i < size; i++)
            {
                if (this.IsSelected(i)) break;
            }

            if (i == size) _selectedRow = -1;

            int curdata = _selectedRow;

            if (row == curdata)
            {
                base.UnSelect(row);
                _selectedRow = -1;
            }
            else
            {
                if (curdata >= 0) base.UnSelect(curdata);
                base.Select(row);
                _selectedRow = row;
            }
        }

        /// <summary>
        /// Hides the base UnSelect so the tracked row is cleared too; a negative row only clears
        /// the tracking.
        /// </summary>
        public new void UnSelect(int row)
        {
            if (row >= 0) base.UnSelect(row);
            _selectedRow = -1;
        }

        /// <summary>
        /// Goes through this class's UnSelect for each selected row, so the tracked index ends at
        /// -1 even when nothing was selected.
        /// </summary>
        public void UnSelectAll()
        {
            int k;
            int row = this.BindingContext[this.DataSource, this.DataMember].Count;
            for (k = 0; k < row; k++)
            {
                if (this.IsSelected(k))
                {
                    this.UnSelect(k);
                }
            }
            _selectedRow = -1;
        }

        /// <summary>
        /// Write-only; a non-null ToolTip turns on the per-cell tooltip logic in OnMouseMove, and
        /// null turns it off.
        /// </summary>
        public new ToolTip ToolTip
        {
            set
            {
                if (value != null)
                {
                    _useCellTooltip = true;
                    _tooltip = value;
                }
                else
                {
                    _useCellTooltip = false;
                    _tooltip = null;
                }
            }
        }

        /// <summary>
        /// Ends a drag, opens the header column menu on a right click, or selects a row; finished
        /// set to true keeps base.OnMouseUp from also handling the click.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            DataGrid.HitTestInfo hit;
            DraggedDataGridColumn columnDrag;
            MenuItem colMenu;
            int k;
            bool finished = false;
            Point curpt = new Point(e.X, e.Y);

            // During a drag the hit test is moved to the header row (4 pixels below its top), so
            // dropping above or below the header still reports the column under the cursor.
            if (_selectedCol >= 0)
            {
                columnDrag = _draggedCol;
                if (columnDrag != null)
                {
                    Rectangle reg = columnDrag.InitialRegion;
                    curpt.Y = reg.Y + 4;
                }
            }

            hit = this.HitTest(curpt);

            // This branch takes non-left buttons when no drag is active or the drop point is over
            // a column. A non-left release outside any column during a drag falls to the else
            // branch, which cancels the drag.
            if (e.Button != MouseButtons.Left
                && (_selectedCol < 0 || ((hit.Column >= 0) && (hit.Type != HitTestType.None))))
            {
                if (e.Button == MouseButtons.Right)
                {
                    // A right click during a drag is swallowed without opening the menu.
                    if (_selectedCol >= 0)
                    {
                        finished = true;
                    }
                    else if (hit.Type != HitTestType.ColumnHeader)
                    {
                        finished = false;
                    }
                    else
                    {
                        // The menu is rebuilt on every right click: one item per column, checked
                        // when its width is above 0, that is, visible.
                        cxmColumnMenu.MenuItems.Clear();
                        DataGridColumnStyle dgcol;
                        GridColumnStylesCollection cols = this.TableStyles[0].GridColumnStyles;
                        for (k = 0; k < cols.Count; k++)
                        {
                            dgcol = cols[k];
                            colMenu = new MenuItem();
                            colMenu.Text = StripHeaderText(dgcol.HeaderText);
                            if (dgcol.Width > 0)
                            {
                                colMenu.Checked = true;
                            }
                            colMenu.Click += new EventHandler(ColumnMenu_Click);
                            cxmColumnMenu.MenuItems.Add(colMenu);
                        }

                        cxmColumnMenu.Show(this, curpt);

                        finished = true;
                    }
                }
            }
            else
            {
                // A drop on a different column commits the move, scrolls the moved-to index into
                // view, repaints everything and reports the change.
                if (_selectedCol >= 0 && hit.Column != _selectedCol && hit.Column >= 0)
                {
                    finished = true;
                    MoveColumn(_selectedCol, hit.Column);
                    MakeColumnVisible(hit.Column);
                    Invalidate(this.ClientRectangle);
                    raise_SettingsChangedEvent(this);
                }
                else
                {
                    DraggedDataGridColumn draggedCol = _draggedCol;
                    // A drag that moved but was dropped back on its own column needs only a
                    // repaint to erase the ghost and insertion line.
                    if (_selectedCol >= 0 && draggedCol != null && draggedCol.HasMoved)
                    {
                        finished = true;
                        Rectangle client = this.ClientRectangle;
                        Invalidate(client);
                    }
                    else if (hit.Type == HitTestType.Cell && _rowSelect == true)
                    {
                        finished = true;
                        this.Select(hit.Row);
                    }
                }

                // Drag state is reset on every path through this branch, whether or not a move
                // happened.
                _selectedCol = -1;

                columnDrag = _draggedCol;
                if (columnDrag != null)
                {
                    columnDrag.Dispose();
                    _draggedCol = null;
                }
                this.Cursor = Cursors.Default;
            }

            if (!finished)
            {
                base.OnMouseUp(e);
            }

            // Forces the pending invalidations to paint now instead of waiting for the message
            // queue.
            this.Update();
        }

        /// <summary>
        /// During a drag it moves the ghost column and marks old and new areas for repaint.
        /// Otherwise it updates the per-cell tooltip and passes the move to the base grid.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            HitTestInfo hit;
            if (_selectedCol >= 0 && _draggedCol != null && e.X >= 0)
            {
                int draggedX;
                int col;
                int diff;
                Rectangle current;
                int offset;
                Rectangle inserter;

                this.Cursor = Cursors.Hand;

                Point curLoc = _draggedCol.CursorLocation;
                // draggedX is the ghost's new left edge: the mouse X minus where inside the column
                // it was grabbed.
                draggedX = e.X - curLoc.X;

                current = _draggedCol.CurrentRegion;
                diff = current.X;
                if (!_draggedCol.HasMoved)
                {
                    // HasMoved turns true the first time the ghost's left edge differs from its
                    // stored position, and is never reset.
                    if (draggedX != diff) _draggedCol.HasMoved = true;
                }

                // Hit-tests at the header row so the target column is found whatever the mouse's
                // vertical position.
                hit = this.HitTest(e.X, _draggedCol.InitialRegion.Y + 4);
                if (hit.Column >= 0)
                {
                    // col and diff are reused below as the repaint width and height. Example: old
                    // X 100, new X 110, width 80 give a rectangle from 95 with width 80 + 10 + 10
                    // = 100, covering both positions with 5 pixels to spare on each side.
                    offset = Math.Abs(draggedX - diff);
                    Point topLeft = new Point();
                    Rectangle range;

                    topLeft.X = Math.Min(diff, draggedX) - 5;
                    if (topLeft.X < 0) topLeft.X = 0;
                    topLeft.Y = _draggedCol.InitialRegion.Y - 2;
                    if (topLeft.Y < 0) topLeft.Y = 0;
                    col = _draggedCol.InitialRegion.Width + offset + 10;
                    diff = _draggedCol.InitialRegion.Height + 4;

                    range = new Rectangle(topLeft.X, topLeft.Y, col, diff);
                    this.Invalidate(range);

                    // Also repaints a 10-pixel strip around the previous insertion line, whose X
                    // OnPaint stored.
                    topLeft.X = _draggedCol.InsertionX - 5;
                    if (topLeft.X < 0) topLeft.X = 0;

                    inserter = new Rectangle(topLeft.X, topLeft.Y, 10, diff);
                    this.Invalidate(inserter);

                    Rectangle region = new Rectangle(draggedX, 
                        _draggedCol.InitialRegion.Y, 
                        _draggedCol.InitialRegion.Width, 
                        _draggedCol.InitialRegion.Height);
                    // Updated only while the cursor is over a column, so dragging past the last
                    // column leaves the ghost at its last valid place.
                    _draggedCol.CurrentRegion = region;
                    _draggedCol.CurrentIndex = hit.Column;
                }
            }
            else
            {
                if (_useCellTooltip)
                {
                    HitTestInfo newHitTest;

                    newHitTest = this.HitTest(e.X, e.Y);

                    if (newHitTest.Type == HitTestType.Cell)
                    {
                        if (newHitTest.Row != _cellRow ||
                            newHitTest.Column != _cellCol)
                        {
                            String tip;
                            String excludeThis;
                            String includeThis;
                            _cellRow = newHitTest.Row;
                            _cellCol = newHitTest.Column;

                            // Deactivating before setting the new text makes the tooltip show
                            // again for the new cell instead of keeping the old popup.
                            _tooltip.Active = false;
                            tip = this[_cellRow, _cellCol].ToString();
                            if (ToolTipCellChangedEvent != null)
                            {
                                // The handler gets the cell text and may return other text; null
                                // keeps the cell text.
                                string alt = ToolTipCellChangedEvent(_cellRow, _cellCol, tip.ToString());
                                if (alt != null) tip = alt;
                            }
                            
                            // A literal backslash followed by n in the text becomes a real line
                            // break in the tooltip.
                            includeThis = "\n";
                            excludeThis = "\\" + "n";
                            tip = tip.Replace(excludeThis, includeThis);
                            _tooltip.SetToolTip(this, tip);
                            _tooltip.Active = true;
                        }
                    }

                    // Leaving the cell area clears the tip and forgets the cell, so entering the
                    // same cell again shows its tooltip again.
                    if (newHitTest.Type != HitTestType.Cell)
                    {
                        _tooltip.SetToolTip(this, "");
                        _tooltip.Active = true;
                        _cellRow = -1;
                        _cellCol = -1;
                    }
                    
                }
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// A left press on a header, outside its resize edge and with no drag active, starts a
        /// column drag; a left press on a cell is kept from the base grid.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int y;
            HitTestInfo test;
            int colheight;
            Size colImageSize;
            Point colCoor;
            Rectangle colRegion;
            Point topLeft;
            Point cur;
            int vscrollWidth;

            if (e.Button == MouseButtons.Left)
            {
                int offset;

                Point curLoc = new Point(e.X, e.Y);
                test = this.HitTest(curLoc);
                if (((test.Type & HitTestType.ColumnHeader) != 0)
                    && ((test.Type & HitTestType.ColumnResize) == 0)
                    && _selectedCol < 0)
                {
                    int referenceCol;

                    referenceCol = test.Column;
                    _selectedCol = referenceCol;
                    GetColumnHeaderLeftX(referenceCol);
                    // The header top is found by walking up from the click point, and the drag
                    // region spans from there to the bottom of the visible rows.
                    y = GetColumnHeaderTopY(e.X, e.Y);
                    int colWidth = GetColumnWidth(_selectedCol);
                    colheight = GetColumnHeight(y);
                    if (this.VertScrollBar.Visible)
                    {
                        vscrollWidth = this.VertScrollBar.Width;
                    }
                    else
                    {
                        vscrollWidth = 0;
                    }

                    // A column as wide as the visible area or wider can't be dragged; the drag is
                    // cancelled and the press goes to the base grid.
                    if (colWidth >= (this.ClientRectangle.Width - vscrollWidth))
                    {
                        _selectedCol = -1;
                        _draggedCol = null;
                        base.OnMouseDown(e);
                        return;
                    }

                    // Scrolls the column fully into view first, so the region and screenshot use
                    // its on-screen left edge.
                    offset = MakeColumnVisible(_selectedCol);
                    cur = new Point(offset, y);
                    topLeft = cur;
                    colRegion = new Rectangle(offset, y, colWidth, colheight);
                    // colCoor is the click point relative to the column's top-left corner, which
                    // OnMouseMove uses to keep the grab point under the cursor.
                    colCoor = new Point(e.X - offset, e.Y - y);
                    colImageSize = new Size(colWidth, colheight);

                    Bitmap image = null;
                    // None takes no image; FullColumn captures the whole column from header top to
                    // grid bottom; any other mode captures only the header height.
                    switch (_displayMode)
                    {
                        case DragColumnDisplayMode.None:
                            break;

                        case DragColumnDisplayMode.FullColumn:
                            {
                                colImageSize = new Size(colWidth, colheight);
                                image = ScreenImage.GetScreenshot(this.Handle, topLeft, colImageSize) as Bitmap;
                            }
                            break;

                        default:
                            {
                                colImageSize = new Size(colWidth, this.GetColumnHeaderHeight(e.X, y));
                                image = ScreenImage.GetScreenshot(this.Handle, topLeft, colImageSize) as Bitmap;
                            }
                            break;
                    }

                    _draggedCol = new DraggedDataGridColumn(_selectedCol, colRegion, colCoor, image);
                }
                else
                {
                    // Returning without calling the base stops the base grid's cell handling on a
                    // left press; OnMouseUp does the row selection instead.
                    if (test.Type == HitTestType.Cell)
                    {
                        return;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right && _selectedCol >= 0)
            {
                return;
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// After the base paint, and only once the drag has moved, draws in order: the darkened
        /// original slot, the ghost image, a tinted frame over the ghost, and the insertion line.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            const float penSize = 2;
            const float lineSize = 3;
            const int gap = 3;

            DraggedDataGridColumn draggedColumn = _draggedCol;
            if (draggedColumn != null && draggedColumn.HasMoved == true)
            {
                Graphics graphics;
                int x, y;
                int width, height;
                Pen fancyPen;
                int startX = 0;
                Rectangle region;
                Color highlight;
                Color fillcolor;
                SolidBrush color;
                SolidBrush fill;
                Pen undraggedPen;
                int vscrollWidth = 0;
                int rowheaderWidth = 0;
                int newX;

                Rectangle initialRegion = draggedColumn.InitialRegion;
                x = initialRegion.X;
                y = initialRegion.Y;
                width = initialRegion.Width;
                height = initialRegion.Height;

                graphics = e.Graphics;
                color = new SolidBrush(Color.FromArgb(255, 0, 0, 0));
                fill = new SolidBrush(Color.FromArgb(150, 50, 50, 50));
                undraggedPen = new Pen(color, penSize);
                // A translucent dark fill with a black border marks where the column started.
                graphics.FillRectangle(fill, draggedColumn.InitialRegion);
                region = new Rectangle(x, y, width, height);
                graphics.DrawRectangle(undraggedPen, region);

                if (color != null) color.Dispose();
                if (fill != null) fill.Dispose();
                if (undraggedPen != null) undraggedPen.Dispose();

                Rectangle currentRegion = draggedColumn.CurrentRegion;
                x = currentRegion.X;
                y = currentRegion.Y;

                // When the ghost has slid past the left edge, startX is the hidden part; the image
                // is drawn from that source offset at X 0. Example: X -30 gives startX 30 and
                // draws the image minus its first 30 pixels.
                if (x < 0)
                {
                    startX = -x;
                    x = 0;
                }

                if (_displayMode != DragColumnDisplayMode.None)
                {
                    if (draggedColumn.ColumnImage != null)
                    {
                        width = draggedColumn.ColumnImage.Width;
                        height = draggedColumn.ColumnImage.Height;
                        if (startX > 0)
                        {
                            width = width - startX;
                            // A ghost entirely off the left edge ends painting here, so the frame
                            // and insertion line are skipped.
                            if (width <= 0) return;
                        }
                        Rectangle curBounds = new Rectangle(x,y,width,height);
                        graphics.DrawImage(draggedColumn.ColumnImage, curBounds, startX, 0, width, height, GraphicsUnit.Pixel);
                    }
                }

                // Two helper checks choose the tint: a blue frame and highlight normally, a red
                // one when either check is true.
                if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
                {
                    fancyPen = new Pen(new SolidBrush(Color.FromArgb(255, 100, 100, 255)), penSize);
                    highlight = Color.FromArgb(100, 100, 100, 255);
                }
                else
                {
                    fancyPen = new Pen(new SolidBrush(Color.FromArgb(255, 225, 100, 100)), penSize);
                    highlight = Color.FromArgb(100, 255, 100, 100);
                }

                width = draggedColumn.CurrentRegion.Width - startX;
                height = draggedColumn.CurrentRegion.Height;
                fillcolor = highlight;
                fill = new SolidBrush(fillcolor);
                graphics.FillRectangle(fill, x, y, width, height);
                Rectangle captionRegion = new Rectangle(x, y + Convert.ToInt32(fancyPen.Width), width, height);
                graphics.DrawRectangle(fancyPen, captionRegion);

                if (fancyPen != null) fancyPen.Dispose();
                if (fill != null) fill.Dispose();

                //DRAG INDICATORS

                newX = this.GetColumnHeaderLeftX(draggedColumn.CurrentIndex);
                
                // Moving right puts the line at the target column's right edge, moving left at its
                // left edge; this matches where MoveColumn puts the column.
                if (draggedColumn.CurrentIndex > draggedColumn.Index)
                {
                    newX += GetColumnWidth(draggedColumn.CurrentIndex);
                }

                if (this.VertScrollBar.Visible)
                {
                    vscrollWidth = this.VertScrollBar.Width;
                }
                if (this.TableStyles[0].RowHeadersVisible)
                {
                    rowheaderWidth = this.TableStyles[0].RowHeaderWidth;
                }

                // Keeps the line inside the visible cells: no further right than 3 pixels before
                // the vertical scroll bar, no further left than 1 pixel past the row headers.
                if (newX >= (this.ClientSize.Width + (-gap) - vscrollWidth))
                {
                    newX = (this.ClientSize.Width + (-gap) - vscrollWidth);
                }
                else if (newX <= (0 + (1 + rowheaderWidth)))
                {
                    newX = (0 + (1 + rowheaderWidth));
                }

                y = draggedColumn.InitialRegion.Y;
                Pen dragPen = new Pen(new SolidBrush(Color.FromArgb(255, 0, 0, 0)), lineSize);
                
                graphics.DrawLine(dragPen, newX, y, newX, draggedColumn.InitialRegion.Height + y);
                // Stored so the next OnMouseMove can repaint the strip where this line was drawn.
                draggedColumn.InsertionX = newX;

                if (dragPen != null) dragPen.Dispose();
            }
        }

        private void InitializeCompoment()
        {
            cxmColumnMenu = new ContextMenu();
            defaultCols = new ArrayList();
        }

        /// <summary>
        /// Repaints a rectangle covering both the original and current drag regions, starting 5
        /// pixels left of the leftmost and as wide as both widths plus 10.
        /// </summary>
        private void InvalidateColumnArea()
        {
            int x;
            DraggedDataGridColumn draggedColumn = _draggedCol;
            if (draggedColumn != null)
            {
                Rectangle initialRegion;
                Rectangle currentRegion;

                initialRegion = draggedColumn.InitialRegion;
                currentRegion = draggedColumn.CurrentRegion;

                if (initialRegion.X < currentRegion.X)
                {
                    x = _draggedCol.InitialRegion.X;
                }
                else
                {
                    x = _draggedCol.CurrentRegion.X;
                }

                x -= 5;
                if (x < 0) x = 0;

                int width;
                draggedColumn = _draggedCol;
                Rectangle first = draggedColumn.InitialRegion;
                currentRegion = draggedColumn.CurrentRegion;
                width = currentRegion.Width + first.Width + 10;

                draggedColumn = _draggedCol;
                Rectangle first2 = draggedColumn.InitialRegion;
                Rectangle first3 = draggedColumn.InitialRegion;
                Rectangle region = new Rectangle(x, first3.Y, width, first2.Height);

                this.Invalidate(region);
            }
        }

        /// <summary>
        /// Matches the clicked menu item to a column by stripped header text and toggles it: a
        /// visible column gets width 0, a hidden one its default width.
        /// </summary>
        private void ColumnMenu_Click(object sender, EventArgs e)
        {
            MenuItem selected;
            DataGridColumnStyle selectedcol;
            int i;

            selected = sender as MenuItem;

            GridColumnStylesCollection dgcols = this.TableStyles[0].GridColumnStyles;
            for (i = 0; i < dgcols.Count; i++)
            {
                selectedcol = dgcols[i];
                if (String.Equals(selected.Text, StripHeaderText(selectedcol.HeaderText)))
                {
                    if (selectedcol.Width > 0)
                    {
                        selectedcol.Width = 0;
                    }
                    else
                    {
                        selectedcol.Width = DefaultWidth(selectedcol);
                    }
                    raise_SettingsChangedEvent(this);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the cached width for a column with the same stripped header. It falls back to
        /// 100 when nothing is cached, no header matches, or the cached width is 0, so a shown
        /// column is never left at width 0.
        /// </summary>
        private int DefaultWidth(DataGridColumnStyle curCol)
        {
            if (defaultCols.Count == 0) return 100; // we didn't cache the defaults

            DataGridColumnStyle defCol;
            int i;

            for (i = 0; i < defaultCols.Count; i++)
            {
                defCol = defaultCols[i] as DataGridColumnStyle;
                if (String.Equals(defCol.HeaderText, StripHeaderText(curCol.HeaderText)))
                {
                    int ret = defCol.Width;
                    if (ret == 0) ret = 100;
                    return ret;
                }
            }
            return 100; // magic default value
        }

        /// <summary>
        /// Moves one column by rebuilding the whole collection. Out-of-range or equal indices do
        /// nothing. Example with A B C D E: moving 1 to 3 gives A C D B E, so the column lands
        /// after the target; moving 3 to 1 gives A D B C E, landing before it.
        /// </summary>
        private void MoveColumn(int oldndx, int newndx)
        {
            GridColumnStylesCollection cols;
            DataGridColumnStyle[] colList;
            int j, k;

            cols = this.TableStyles[0].GridColumnStyles;
            if (oldndx < 0 || newndx < 0 || oldndx >= cols.Count || newndx >= cols.Count || oldndx == newndx)
            {
                return;
            }
            colList = new DataGridColumnStyle[cols.Count];

            j = 0;
            for (k = 0; k < cols.Count; k++)
            {
                // For a rightward move, columns are copied first and the moved one follows the
                // target; for a leftward move, the moved one goes in before the target is copied.
                if (k != oldndx && oldndx < newndx)
                {
                    colList[j] = cols[k];
                    j++;
                }
                if (k == newndx)
                {
                    colList[j] = cols[oldndx];
                    j++;
                }
                if (k != oldndx && oldndx > newndx)
                {
                    colList[j] = cols[k];
                    j++;
                }
            }
            this.SuspendLayout();
            cols.Clear();
            cols.AddRange(colList);
            this.ResumeLayout();
        }

        /// <summary>
        /// Normalises header text for comparison: line breaks become spaces, double spaces are
        /// collapsed once, the ends are trimmed, and the last parenthesised group is removed unless
        /// it starts at index 0. Example: "Job\r\nName (sec)" becomes "Job Name (sec)" and then
        /// "Job Name " with the trailing space kept.
        /// </summary>
        private string StripHeaderText(string orig)
        {
            string ret = orig.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " ").Trim();
            int paren = ret.LastIndexOf('(');
            if (paren > 0)
            {
                int next;
                next = ret.LastIndexOf(')');
                ret = ret.Remove(paren, next - paren + 1);
                ret = ret.TrimEnd('\0');
            }
            return ret;
        }

        /// <summary>
        /// Screen X of a column's left edge: row header width plus the widths of all earlier
        /// columns, minus the horizontal scroll position, plus 2. Example: row header 40, widths
        /// 100 and 80, scroll 30 give 192 for column 2.
        /// </summary>
        private int GetColumnHeaderLeftX(int colindex)
        {
            int x;
            int hscroll;

            if (this.RowHeadersVisible)
            {
                x = this.RowHeaderWidth;
            }
            else
            {
                x = 0;
            }
            for (int i = 0; i < colindex; i++)
            {
                x += GetColumnWidth(i);
            }
            hscroll = this.HorizScrollBar.Value;

            return x - hscroll + 2;
        }

        /// <summary>
        /// With a caption shown, walks up one pixel at a time while the point is still a column
        /// header and returns the first header row. Example: header from y 20 and click at 25
        /// returns 20. Without a caption the header is taken to start at 0.
        /// </summary>
        private int GetColumnHeaderTopY(int curX, int curY)
        {
            int y;
            int yMod;

            HitTestInfo hit = this.HitTest(curX, curY);
            if (this.CaptionVisible && curY > 0)
            {
                if (hit.Type == HitTestType.ColumnHeader)
                {
                    y = GetColumnHeaderTopY(curX, curY - 1);
                }
                else
                {
                    y = curY + 1;
                }
            }
            else
            {
                y = 0;
            }
            yMod = y;

            return yMod;
        }

        private int GetColumnWidth(int colindex)
        {
            return this.TableStyles[0].GridColumnStyles[colindex].Width;
        }

        /// <summary>
        /// Height from the given top down to the bottom of the client area, excluding the
        /// horizontal scroll bar when visible.
        /// </summary>
        private int GetColumnHeight(int columnTop)
        {
            int height = this.ClientSize.Height;
            if (this.HorizScrollBar.Visible)
            {
                height -= this.HorizScrollBar.Height;
            }
            return height - columnTop;
        }

        /// <summary>
        /// Steps down from topY until a header pixel is reached, then measures to the first pixel
        /// below the header. Example: topY 20 and header rows 20 to 37 give 38 - 20 = 18.
        /// </summary>
        private int GetColumnHeaderHeight(int curX, int topY)
        {
            HitTestInfo ctl;

            int curY = topY;

            ctl = this.HitTest(curX, topY);

            while (ctl.Type != HitTestType.ColumnHeader)
            {
                curY++;
                ctl = this.HitTest(curX, curY);
            }

            return this.GetColumnHeaderBottom(curX, curY) - topY;
        }

        /// <summary>
        /// Recurses one pixel down per call while the point is still in a column header; returns
        /// the first Y that isn't.
        /// </summary>
        private int GetColumnHeaderBottom(int curX, int curY)
        {
            HitTestInfo ctl = this.HitTest(curX, curY);
            int ret = curY;
            if (ctl.Type == HitTestType.ColumnHeader)
            {
                ret = GetColumnHeaderBottom(curX, curY + 1);
            }
            return ret;

        }

        /// <summary>
        /// Scrolls horizontally so the column fits between the row headers and the vertical scroll
        /// bar, and returns its new left X. Example: client 400, scroll bar 17, left 300, width 120
        /// overshoot by 39, so it scrolls 39 right and returns 261.
        /// </summary>
        private int MakeColumnVisible(int colindex)
        {
            int offset;
            int delta;
            int vscrollWidth;
            int rowHeaderWidth;

            if (this.VertScrollBar.Visible)
            {
                vscrollWidth = this.VertScrollBar.Width;
            }
            else
            {
                vscrollWidth = 0;
            }
            if (this.TableStyles[0].RowHeadersVisible)
            {
                rowHeaderWidth = this.TableStyles[0].RowHeaderWidth;
            }
            else
            {
                rowHeaderWidth = 0;
            }

            offset = GetColumnHeaderLeftX(colindex);

            int width = GetColumnWidth(colindex);
            if ((width + offset) > (this.ClientSize.Width + (- 2 - vscrollWidth)))
            {
                delta = width + offset + vscrollWidth - this.ClientSize.Width + 2;
                offset = offset - delta;
            }
            else if (offset < (rowHeaderWidth + 2))
            {
                // A negative delta scrolls left by the amount the column's left edge sits before
                // the row headers plus 2.
                delta = offset - rowHeaderWidth - 2;
                offset = rowHeaderWidth;
            }
            else
            {
                delta = 0;
            }

            if (delta != 0)
            {
                MoveHorizScrollBar(this.HorizScrollBar.Value + delta);
            }

            return offset;
        }

        /// <summary>
        /// Scrolls through the grid's own GridHScrolled handler, as if the thumb were dragged to
        /// amount, then paints at once so later hit tests see the new layout.
        /// </summary>
        private void MoveHorizScrollBar(int amount)
        {
            GridHScrolled(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, amount));
            this.Update();
        }

        /// <summary>
        /// A new data source can change cell contents, so the remembered cell is forgotten and the
        /// next mouse move rebuilds the tooltip.
        /// </summary>
        private void DataSourceChangedHandler(object sender, EventArgs e)
        {
            if (_useCellTooltip)
            {
                _cellRow = -1;
                _cellCol = -1;
            }
        }
    }

    /// <summary>
    /// Serializable holder for column layout: two parallel lists in which name i goes with width i,
    /// filled by ExtractSettings and read by ApplySettings. Both start null, which ApplySettings
    /// treats as nothing to apply.
    /// </summary>
    [Serializable]
    public class ConfigDataGridSettings
    {
        private ArrayList colNames;
        private ArrayList colWidths;

        public ConfigDataGridSettings()
        {
            colNames = null;
            colWidths = null;
        }

        public ArrayList ColumnNameList
        {
            get { return colNames; }
            set { colNames = value; }
        }

        public ArrayList ColumnWidthList
        {
            get { return colWidths; }
            set { colWidths = value; }
        }
    }
}
