using System;
using System.Globalization;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Read-only column showing a duration as hours and minutes. The value is a number of seconds
    /// or an hours:minutes text (leading zeros are dropped).
    /// </summary>
    public class DataGridRODurationColumn : DataGridROTextColumn
    {
        public DataGridRODurationColumn()
            : base()
        {
        }

        protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
        {
            string duration = Convert.ToString(base.GetColumnValueAtRow(source, rowNum), CultureInfo.InvariantCulture);
            int seconds;

            if (int.TryParse(duration, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
            {
                // A number is taken as seconds. For example, 3725 becomes "1:02", and minutes are
                // always two digits.
                duration = String.Format("{0}:{1:D2}", seconds / 3600, (seconds % 3600) / 60);
            }
            else
            {
                // Text input loses leading zeros: "05:30" becomes "5:30", and "00:45" becomes
                // ":45" and then "0:45".
                duration = duration.TrimStart('0');
                if (duration.StartsWith(":"))
                {
                    duration = String.Format("0{0}", duration);
                }
            }
            return RaldezaUtil.LocalizeTimeRemaining(duration);
        }
    }
}
