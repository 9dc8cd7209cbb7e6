using System;
using System.Drawing;

namespace commonnet
{
    /// <summary>
    /// A ConfigDataGrid column while it is being dragged to a new position.
    /// </summary>
    public class DraggedDataGridColumn : IDisposable
    {
        private int _index;                 // Column index where the drag started
        private int _currentIndex;          // Column index under the cursor
        private Rectangle _initialRegion;   // Column area where the drag started
        private Rectangle _currentRegion;   // Column area at the cursor
        private Point _cursorLocation;      // Cursor offset inside the column
        private bool _hasMoved;
        private int _insertionX;            // X of the insertion mark
        private Bitmap _columnImage;        // Image of the column, may be null

        /// <summary>
        /// The current index and region start out equal to the starting ones, and the insertion
        /// mark starts at the left edge of the initial region, so a drag that never moves reports
        /// its own position. The image may be null.
        /// </summary>
        public DraggedDataGridColumn(int index, Rectangle initialRegion, Point cursorOffset, Bitmap image)
        {
            _index = index;
            _currentIndex = index;
            _initialRegion = initialRegion;
            _currentRegion = initialRegion;
            _cursorLocation = cursorOffset;
            _hasMoved = false;
            _insertionX = initialRegion.X;
            _columnImage = image;
        }

        public int Index
        {
            get { return _index; }
        }

        public int CurrentIndex
        {
            get { return _currentIndex; }
            set { _currentIndex = value; }
        }

        public Rectangle InitialRegion
        {
            get { return _initialRegion; }
        }

        public Rectangle CurrentRegion
        {
            get { return _currentRegion; }
            set { _currentRegion = value; }
        }

        public Point CursorLocation
        {
            get { return _cursorLocation; }
        }

        public bool HasMoved
        {
            get { return _hasMoved; }
            set { _hasMoved = value; }
        }

        public int InsertionX
        {
            get { return _insertionX; }
            set { _insertionX = value; }
        }

        public Bitmap ColumnImage
        {
            get { return _columnImage; }
        }

        /// <summary>
        /// This object owns the column image. Setting it to null makes a second Dispose call do
        /// nothing, and ColumnImage returns null afterwards.
        /// </summary>
        public void Dispose()
        {
            if (_columnImage != null)
            {
                _columnImage.Dispose();
                _columnImage = null;
            }
        }
    }
}
