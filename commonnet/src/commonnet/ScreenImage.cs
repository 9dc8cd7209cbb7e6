using System;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Captures part of a window as it is shown on the screen.
    /// </summary>
    public class ScreenImage
    {
        /// <summary>
        /// Get an image of a window area.
        /// </summary>
        /// <param name="hwnd"> Window handle </param>
        /// <param name="topLeft"> Top left corner of the area, in the window's client coordinates </param>
        /// <param name="size"> Size of the area </param>
        public static Image GetScreenshot(IntPtr hwnd, Point topLeft, Size size)
        {
            Point screenPoint = topLeft;
            Control control = Control.FromHandle(hwnd);
            // For a handle that is not a WinForms control in this process, topLeft is used as
            // screen coordinates unchanged.
            if (control != null)
            {
                screenPoint = control.PointToScreen(topLeft);
            }

            // The caller owns the returned bitmap and must dispose it.
            Bitmap image = new Bitmap(size.Width, size.Height);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                // Copies the pixels visible on screen, so overlapping windows appear in the image.
                graphics.CopyFromScreen(screenPoint, Point.Empty, size);
            }
            return image;
        }
    }
}
