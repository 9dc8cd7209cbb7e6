using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrinterPreview
{
    // How the model view is sized: beside the panels, or expanded over the window
    public enum ResizeGLMode
    {
        Original,
        Expand
    }

    // The window the engine draws the model into: a child of the preview box that reports the mouse
    // buttons to the model view; a right click goes on to the box's view menu (WM_CONTEXTMENU passes
    // from the child to its parent in the default window procedure). Mono cannot show a bare
    // NativeWindow child (it takes every window for a Control's), so the child is a plain Control
    // whose window this NativeWindow subclasses.
    public class GLNativeWindow : NativeWindow
    {
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;

        public event LButtonUpEventHandler LButtonUpEvent;
        public event MButtonUpEventHandler MButtonUpEvent;
        public event ButtonDownEventHandler ButtonDownEvent;

        /// <summary>
        /// Creates the child at the box's top left, w by h, anchored on all sides so it follows the
        /// box. parentHwnd must belong to a Control of this process, or FromHandle gives null and
        /// the Add throws.
        /// </summary>
        public GLNativeWindow(IntPtr parentHwnd, int w, int h)
        {
            Control parent = Control.FromHandle(parentHwnd);
            Control window = new Control();
            window.Bounds = new Rectangle(0, 0, w, h);
            window.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            parent.Controls.Add(window);
            AssignHandle(window.Handle);
        }

        /// <summary>
        /// Events fire before base.WndProc, which every message still reaches; right button up
        /// raises no event.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Left, middle and right down all raise the same event.
                case WM_LBUTTONDOWN:
                case WM_MBUTTONDOWN:
                case WM_RBUTTONDOWN:
                    if (ButtonDownEvent != null)
                        ButtonDownEvent();
                    break;

                case WM_LBUTTONUP:
                    if (LButtonUpEvent != null)
                        LButtonUpEvent();
                    break;

                case WM_MBUTTONUP:
                    if (MButtonUpEvent != null)
                        MButtonUpEvent();
                    break;
            }
            base.WndProc(ref m);
        }

        public delegate void LButtonUpEventHandler();

        public delegate void MButtonUpEventHandler();

        public delegate void ButtonDownEventHandler();
    }
}
