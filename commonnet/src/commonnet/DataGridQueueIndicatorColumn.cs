/*
 * Paints each queue row's indicator cell from the string form of the column value. The two shorter
 * Paint overloads forward to the full one, the middle one supplying brushes from the table style.
 * The full one fills the background and draws a green disc for values starting "01:" or "02:", a
 * yellow warning triangle for "02:" or "03:", and both for "02:". The edit overrides do nothing
 * and Commit reports success, so the column never changes data.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Queue column showing an icon for the job's warning code: "01:Active" the building job,
    /// "02:Active\n..." the building job with warnings, "03:..." a job with warnings, "" nothing.
    /// </summary>
    public class DataGridQueueIndicatorColumn : DataGridColumnStyle
    {
        /// <summary>
        /// Icon side in pixels; the size methods add a small margin around it.
        /// </summary>
        private const int IconSize = 14;

        public DataGridQueueIndicatorColumn()
            : base()
        {
            this.ReadOnly = true;
        }

        protected override void Abort(int rowNum)
        {
        }

        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            return true;
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
        {
        }

        protected override int GetMinimumHeight()
        {
            return IconSize + 2;
        }

        protected override int GetPreferredHeight(Graphics g, object value)
        {
            return IconSize + 2;
        }

        protected override Size GetPreferredSize(Graphics g, object value)
        {
            return new Size(IconSize + 4, IconSize + 2);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
        {
            Paint(g, bounds, source, rowNum, false);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
        {
            using (SolidBrush backBrush = new SolidBrush(this.DataGridTableStyle.BackColor))
            using (SolidBrush foreBrush = new SolidBrush(this.DataGridTableStyle.ForeColor))
            {
                Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
            }
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            g.FillRectangle(backBrush, bounds);

            // Convert.ToString turns null or DBNull into an empty string, which matches no prefix
            // and leaves only the background.
            string warning = Convert.ToString(GetColumnValueAtRow(source, rowNum));
            // Centres the icon: a 40 by 18 cell gives x = bounds.X + 13 and y = bounds.Y + 2.
            int x = bounds.X + (bounds.Width - IconSize) / 2;
            int y = bounds.Y + (bounds.Height - IconSize) / 2;

            if (warning.StartsWith("01:") || warning.StartsWith("02:"))
            {
                // Building job: green disc
                g.FillEllipse(Brushes.LimeGreen, x, y, IconSize, IconSize);
                g.DrawEllipse(Pens.DarkGreen, x, y, IconSize, IconSize);
            }
            // Not an else: for "02:" the triangle is drawn over the disc.
            if (warning.StartsWith("02:") || warning.StartsWith("03:"))
            {
                // Warnings: yellow triangle with an exclamation mark
                Point[] triangle = new Point[] {
                    new Point(x + IconSize / 2, y), new Point(x + IconSize, y + IconSize), new Point(x, y + IconSize) };
                g.FillPolygon(Brushes.Gold, triangle);
                g.DrawPolygon(Pens.Black, triangle);
                // With IconSize 14, the stem runs from y + 4 to y + 9 and the dot from y + 11 to y
                // + 12, both on the centre line.
                g.DrawLine(Pens.Black, x + IconSize / 2, y + 4, x + IconSize / 2, y + IconSize - 5);
                g.DrawLine(Pens.Black, x + IconSize / 2, y + IconSize - 3, x + IconSize / 2, y + IconSize - 2);
            }
        }
    }
}
