using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using LordaRen;

namespace PrinterPacking
{
	public partial class PrinterPackingControl
	{
		/// <summary>
		/// Preventive maintenance check after a download. The machine block of the current printer's status
		/// counts the hours of use of each part that the maintenance alert names (-tipCoverOdometer,
		/// -tipWipeOdometer, -extrusionTipOdometer, -filamentSwitchOdometer) and the hours between two
		/// replacements of it (-tipCoverInterval ...). The alert lists the counted parts and marks the due ones;
		/// it shows when one is due.
		/// </summary>
		/// <param name="path">The job just sent</param>
		private void CheckPMConditions(string path)
		{
			// Without status data there is nothing to read, so no alert is built.
			if (_modelerStatusData == null)
			{
				return;
			}

			ComponentResourceManager resources = new ComponentResourceManager(typeof(PrinterPackingControl));
			PMAlertForm alert = new PMAlertForm();
			bool due = false;
			// The names are column prefixes, and each one needs a PMAlert.<name> resource string
			// with two placeholders.
			string[] parts = { "tipCover", "tipWipe", "extrusionTip", "filamentSwitch" };

			foreach (string part in parts)
			{
				double hours, interval;
				if (!readPMCounter(part, out hours, out interval))
				{
					continue;
				}

				string text = String.Format(resources.GetString("PMAlert." + part), hours.ToString("F0"), interval.ToString("F0"));
				// Equal counts as due, so a part at exactly its interval is flagged.
				bool partDue = (hours >= interval);
				switch (part)
				{
					case "tipCover":
						alert.TipCoverText = text;
						if (partDue) alert.EnableTipCover();
						break;
					case "tipWipe":
						alert.TipWipeText = text;
						if (partDue) alert.EnableTipWipe();
						break;
					case "extrusionTip":
						alert.ExtrusionTipText = text;
						if (partDue) alert.EnableExtrusionTip();
						break;
					// Every name not matched above lands here, so a new name added to parts also
					// needs its own case.
					default:
						alert.FilamentSwitchText = text;
						if (partDue) alert.EnableFilamentSwitch();
						break;
				}
				due = due || partDue;
			}

			if (due)
			{
				alert.ShowDialog();
			}
			// The form is disposed whether or not it was shown.
			alert.Dispose();
		}

		// The hours counted for a maintenance part and its interval, from the status table that holds them
		private bool readPMCounter(string part, out double hours, out double interval)
		{
			hours = 0.0;
			interval = 0.0;
			foreach (DataTable table in _modelerStatusData.DataSet.Tables)
			{
				// The first table holding both columns and at least one row wins; only its first
				// row is read.
				if (table.Columns.Contains(part + "Odometer") && table.Columns.Contains(part + "Interval") && table.Rows.Count > 0)
				{
					DataRow row = table.Rows[0];
					// Values are parsed invariantly. A failed parse or a non-positive interval
					// skips the part, which also keeps a zero interval from marking it due.
					return double.TryParse(Convert.ToString(row[part + "Odometer"], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out hours)
						&& double.TryParse(Convert.ToString(row[part + "Interval"], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out interval)
						&& interval > 0.0;
				}
			}
			return false;
		}
	}
}
