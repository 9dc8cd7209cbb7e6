/*
 * Draws a panel whose outline is a rectangle with optionally cut-off corners. OutlinePath builds
 * that outline as a polygon. UpdateRegion applies it at full client size as the control's Region,
 * so the cut corners are not part of the control, and OnPaint draws the same outline one pixel
 * smaller as the border before drawing the bold caption. Corner setters and size changes rebuild
 * the region, while text and ColoredBorder changes only repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Panel with a caption (its Text), a border and corners that can be clipped off.
    /// </summary>
    public class ClippedPanel : Panel
    {
        private const int ClipSize = 10;        // Length of a clipped corner's sides

        private bool _clipTopLeft;
        private bool _clipTopRight;
        private bool _clipBottomLeft;
        private bool _clipBottomRight;
        private bool _coloredBorder;

        public ClippedPanel()
        {
            // ResizeRedraw repaints everything after a resize, which the size-dependent border
            // needs. The other styles double-buffer and do all painting in OnPaint to avoid
            // flicker.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public bool ClipTopLeft
        {
            get { return _clipTopLeft; }
            set { _clipTopLeft = value; UpdateRegion(); }
        }

        public bool ClipTopRight
        {
            get { return _clipTopRight; }
            set { _clipTopRight = value; UpdateRegion(); }
        }

        public bool ClipBottomLeft
        {
            get { return _clipBottomLeft; }
            set { _clipBottomLeft = value; UpdateRegion(); }
        }

        public bool ClipBottomRight
        {
            get { return _clipBottomRight; }
            set { _clipBottomRight = value; UpdateRegion(); }
        }

        /// <summary>
        /// Draw the border in the application's colour instead of the control colour.
        /// </summary>
        public bool ColoredBorder
        {
            get { return _coloredBorder; }
            set { _coloredBorder = value; Invalidate(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateRegion();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Color borderColor = SystemColors.ControlDark;
            if (_coloredBorder)
            {
                // The coloured border is blue when both RaldezaUtil checks are false, and red
                // otherwise.
                if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
                {
                    borderColor = Color.FromArgb(255, 100, 100, 255);
                }
                else
                {
                    borderColor = Color.FromArgb(255, 225, 100, 100);
                }
            }

            // The outline uses width and height minus 1 because a one-pixel pen at x = Width would
            // fall outside the client area; a 200 by 100 panel is outlined to (199, 99).
            using (GraphicsPath path = OutlinePath(ClientSize.Width - 1, ClientSize.Height - 1))
            using (Pen pen = new Pen(borderColor))
            {
                e.Graphics.DrawPath(pen, path);
            }

            if (Text.Length > 0)
            {
                using (Font captionFont = new Font(Font, FontStyle.Bold))
                using (SolidBrush brush = new SolidBrush(ForeColor))
                {
                    // When the top-left corner is cut, the caption starts at x = ClipSize so it
                    // clears the diagonal.
                    e.Graphics.DrawString(Text, captionFont, brush, _clipTopLeft ? ClipSize : 4, 4);
                }
            }
        }

        private void UpdateRegion()
        {
            using (GraphicsPath path = OutlinePath(ClientSize.Width, ClientSize.Height))
            {
                // Pixels outside the region are not drawn, so the parent shows through the cut
                // corners.
                Region = new Region(path);
            }
            Invalidate();
        }

        private GraphicsPath OutlinePath(int width, int height)
        {
            GraphicsPath path = new GraphicsPath();
            int tl = _clipTopLeft ? ClipSize : 0;
            int tr = _clipTopRight ? ClipSize : 0;
            int br = _clipBottomRight ? ClipSize : 0;
            int bl = _clipBottomLeft ? ClipSize : 0;

            // Points run clockwise from the top edge, and an unclipped corner gives two equal
            // points and so a square corner. With width 100, height 50 and only ClipTopRight set,
            // the top edge ends at (90, 0) and the diagonal goes to (100, 10).
            path.AddPolygon(new Point[] {
                new Point(tl, 0), new Point(width - tr, 0), new Point(width, tr),
                new Point(width, height - br), new Point(width - br, height), new Point(bl, height),
                new Point(0, height - bl), new Point(0, tl) });
            return path;
        }
    }
}
