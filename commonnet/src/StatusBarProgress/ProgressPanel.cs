/*
 * Draws a progress indicator inside a status bar panel. The range and position properties, Step,
 * Reset and the animation timer change the stored position and then invalidate the parent
 * StatusBar. The StatusBar's DrawItem event then calls Owner_DrawItem, which turns the position
 * into a fraction of the range and paints either a filled bar or a moving ball. The DrawItem
 * handler is attached only in EndInit, and only if the panel already has a Parent, so the panel is
 * drawn only when it is in a StatusBar by the time EndInit runs. Dispose stops the timer and
 * detaches that handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace StatusBarProgress
{
    /// <summary>
    /// How a ProgressPanel shows progress.
    /// </summary>
    public enum ProgressDisplayStyle
    {
        Classic,        // A bar filled from StartPoint to ProgressPosition
        Infinite        // A ball moving across the panel while StartAnimation runs
    }

    /// <summary>
    /// Status bar panel that draws a progress bar. The owning StatusBar must show panels;
    /// the panel draws itself (OwnerDraw) once EndInit has run.
    /// </summary>
    public class ProgressPanel : StatusBarPanel, ISupportInitialize
    {
        private ProgressDisplayStyle _animationStyle;
        /// <summary>
        /// Read only by StartAnimation, so a new value takes effect at the next StartAnimation
        /// call.
        /// </summary>
        private TimeSpan _animationTick;
        private long _startPoint;
        private long _endPoint;
        private long _progressPosition;
        /// <summary>
        /// Shared by Step and the timer tick. Step caps the result at EndPoint, while the tick
        /// wraps to StartPoint.
        /// </summary>
        private long _stepSize;
        private bool _showText;
        /// <summary>
        /// Defaults to Control.DefaultFont; the panel never disposes this font.
        /// </summary>
        private Font _textFont;
        private Timer _animationTimer;
        private StatusBar _drawOwner;       // Status bar whose DrawItem event draws this panel

        public ProgressPanel()
        {
            _animationStyle = ProgressDisplayStyle.Classic;
            _animationTick = TimeSpan.FromSeconds(0.5);
            _startPoint = 0;
            _endPoint = 100;
            _progressPosition = 0;
            _stepSize = 1;
            _showText = false;
            _textFont = Control.DefaultFont;
            _animationTimer = new Timer();
            _animationTimer.Tick += new EventHandler(AnimationTimer_Tick);
            // OwnerDraw makes the StatusBar raise DrawItem for this panel instead of drawing its
            // text.
            this.Style = StatusBarPanelStyle.OwnerDraw;
        }

        public ProgressDisplayStyle AnimationStyle
        {
            get { return _animationStyle; }
            set { _animationStyle = value; Redraw(); }
        }

        public TimeSpan AnimationTick
        {
            get { return _animationTick; }
            set { _animationTick = value; }
        }

        public long StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; Redraw(); }
        }

        public long EndPoint
        {
            get { return _endPoint; }
            set { _endPoint = value; Redraw(); }
        }

        public long ProgressPosition
        {
            get { return _progressPosition; }
            set { _progressPosition = value; Redraw(); }
        }

        public long StepSize
        {
            get { return _stepSize; }
            set { _stepSize = value; }
        }

        public bool ShowText
        {
            get { return _showText; }
            set { _showText = value; Redraw(); }
        }

        public Font TextFont
        {
            get { return _textFont; }
            set { _textFont = value; Redraw(); }
        }

        /// <summary>
        /// Stop any animation and go back to StartPoint.
        /// </summary>
        public void Reset()
        {
            _animationTimer.Stop();
            _progressPosition = _startPoint;
            Redraw();
        }

        /// <summary>
        /// Advance by StepSize, up to EndPoint.
        /// </summary>
        public void Step()
        {
            // Caps at EndPoint: with position 98, StepSize 5 and EndPoint 100 the result is 100.
            // There is no wrap here, unlike the timer tick.
            _progressPosition = Math.Min(_progressPosition + _stepSize, _endPoint);
            Redraw();
        }

        /// <summary>
        /// Step every AnimationTick, wrapping round at EndPoint, until Reset.
        /// </summary>
        public void StartAnimation()
        {
            // Timer.Interval must be at least 1, so a zero or sub-millisecond AnimationTick
            // becomes 1 ms; the default 0.5 s gives 500.
            _animationTimer.Interval = Math.Max(1, (int)_animationTick.TotalMilliseconds);
            _animationTimer.Start();
        }

        public new void BeginInit()
        {
            base.BeginInit();
        }

        public new void EndInit()
        {
            base.EndInit();
            // The null check keeps a second EndInit from attaching the handler twice.
            if (_drawOwner == null && this.Parent != null)
            {
                _drawOwner = this.Parent;
                _drawOwner.DrawItem += new StatusBarDrawItemEventHandler(Owner_DrawItem);
            }
        }

        private void AnimationTimer_Tick(object sender, EventArgs e)
        {
            // EndPoint itself is shown for one tick: with EndPoint 100 and StepSize 1, 100 is
            // drawn, then the next tick gives 101 and resets to StartPoint.
            _progressPosition += _stepSize;
            if (_progressPosition > _endPoint)
            {
                _progressPosition = _startPoint;
            }
            Redraw();
        }

        private void Owner_DrawItem(object sender, StatusBarDrawItemEventArgs e)
        {
            // Every owner-drawn panel of the StatusBar raises the same DrawItem event, so calls
            // for other panels are ignored.
            if (e.Panel != this)
            {
                return;
            }

            Graphics g = e.Graphics;
            Rectangle bounds = e.Bounds;
            // Max(1, ...) keeps the division defined when EndPoint is not above StartPoint. With a
            // range of 0..100 and position 25, the fraction is 0.25.
            long range = Math.Max(1, _endPoint - _startPoint);
            double fraction = (double)(_progressPosition - _startPoint) / range;

            g.FillRectangle(SystemBrushes.Control, bounds);
            if (_animationStyle == ProgressDisplayStyle.Infinite)
            {
                // The ball is the panel height less 6, with a minimum of 4. A 20-pixel-high panel
                // gives 14, and at fraction 0.25 on a 114-wide panel, x is bounds.X + 25.
                int ball = Math.Max(4, bounds.Height - 6);
                int x = bounds.X + (int)((bounds.Width - ball) * fraction);
                g.FillEllipse(Brushes.RoyalBlue, x, bounds.Y + (bounds.Height - ball) / 2, ball, ball);
            }
            else if (fraction > 0)
            {
                // The bar sits one pixel inside the bounds: at fraction 0.25 and width 102, it is
                // 25 pixels wide.
                g.FillRectangle(SystemBrushes.Highlight, bounds.X + 1, bounds.Y + 1, (int)((bounds.Width - 2) * fraction), bounds.Height - 2);
            }

            if (_showText && _animationStyle == ProgressDisplayStyle.Classic)
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                // The percentage is truncated, not rounded: a fraction of 0.999 shows 99%.
                g.DrawString(String.Format("{0}%", (int)(fraction * 100)), _textFont, SystemBrushes.ControlText, bounds, format);
            }
        }

        private void Redraw()
        {
            // Before the panel is in a StatusBar, there is nothing to repaint. Once it is, the
            // whole StatusBar is invalidated, not just this panel.
            if (this.Parent != null)
            {
                this.Parent.Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _animationTimer.Dispose();
                if (_drawOwner != null)
                {
                    // A new delegate for the same target and method compares equal, so this
                    // removes the handler added in EndInit, and the StatusBar no longer holds this
                    // panel.
                    _drawOwner.DrawItem -= new StatusBarDrawItemEventHandler(Owner_DrawItem);
                    _drawOwner = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
