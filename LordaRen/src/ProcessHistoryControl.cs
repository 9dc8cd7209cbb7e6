/*
 * Shows a list of part history entries in a read-only grid and lets the user export them as
 * tab-separated text or XML, or delete them. DisplayHistoryData stores the list, builds the table
 * schema, rewrites the column headers with the current units and fills the rows. FillDataTable is
 * shared by the grid and the XML export, with its flag switching size and time formatting to
 * culture-independent text. ImportSubjects must have supplied a DisplayUnits before any display,
 * refresh or save, because every formatting step reads it. Closing, deleting and grid layout
 * changes are passed to listeners through the three events, and grid layout can be persisted
 * through SaveSettings and RestoreSettings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;

using commonnet;

namespace LordaRen
{
	/// <summary>
	/// Displays the processing history of parts and lets the user save or delete it.
	/// </summary>
	public partial class ProcessHistoryControl : System.Windows.Forms.UserControl
	{
		#region Constructor
		/// <summary>
		/// Builds the designer controls, caches the resource managers and scales column widths for
		/// the screen DPI; the control docks to fill its parent and starts hidden.
		/// </summary>
		public ProcessHistoryControl()
		{
            try
            {
                //Required for Windows Form Designer support
                InitializeComponent();

                _histList = null;
                _dtable = null;
                _datagridSettingsChanged = false;

                _rmApp = RaldezaUtil.GetApplicationResources();
                _rmStr = RaldezaUtil.GetStringResources();
                _rmPucApp = RaldezaUtil.GetPucApplicationResources();

                //  set container setting
                Dock = DockStyle.Fill;

                this.Visible = false;

                // The grid uses the same ToolTip instance that already holds the designer's
                // tooltip texts.
                dgProcessHistory.ToolTip = toolTip1;

                // Any user change to the grid layout sets _datagridSettingsChanged, which
                // bcCloseHistory_Click reports later.
                dgProcessHistory.SettingsChangedEvent += new ConfigDataGrid.SettingsChangedEventHandler(this.SettingsChangedHandler);

                // display based on current DPI setting:
                Graphics gfx = this.CreateGraphics();

                // At exactly 120 DPI every column gets 20 pixels wider and the column mapped to
                // Printer gets 40 in total, e.g. 100 becomes 140; any other DPI value keeps the
                // designed widths.
                for (int i = 0; i < this.tsHistoryStyle.GridColumnStyles.Count; i++)
                {
                    DataGridROTextColumn dCol = tsHistoryStyle.GridColumnStyles[i] as DataGridROTextColumn;
                    if (gfx.DpiX == 120) // 96 at 100%
                    {
                        // increase width
                        dCol.Width += 20;
                        if (dCol.MappingName.Equals("Printer"))
                        {
                            dCol.Width += 20;
                        }
                    }
                   
                }
            }
            catch
            {
                // Releases the designer components of the partly built control; the bare throw
                // then rethrows the original exception with its stack trace intact.
                base.Dispose(true);
                throw;
            }


		}
		#endregion

		#region History Grid Methods
		/// <summary>
		/// The list is kept by reference, not copied. CreateTable must run before FillDataGrid,
		/// which clears _dtable, and FormatColumnHeaders needs _displayUnits set.
		/// </summary>
		public void DisplayHistoryData(System.Collections.ArrayList historyList)
		{
			_histList = historyList;

			CreateTable();
			FormatColumnHeaders();
			FillDataGrid();
		}
		#endregion

		#region Status Grid Control
		/// <summary>
		/// Close raises this with expand false, a fixed title and the panel holding the grid and
		/// buttons.
		/// </summary>
		public delegate void ResizeProcessHistoryEventHandler(bool expand, string title, System.Windows.Forms.Control control);
        public event ResizeProcessHistoryEventHandler ResizeProcessHistoryEvent;

        protected void raise_ResizeProcessHistoryEvent(System.Boolean expand, System.String title, System.Windows.Forms.Control control)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            ResizeProcessHistoryEventHandler evt = this.ResizeProcessHistoryEvent;
            if (evt != null) evt(expand, title, control);
        }
		#endregion


		/////////////////////////////////////////////////////////////////////////////////////////////
		// SAVE/RESTORE SETTINGS
		/////////////////////////////////////////////////////////////////////////////////////////////
		#region Save/Restore Settings
		public void UpdateDisplay()
		{
			// Re-applies unit headers and refills rows into the existing table, so
			// DisplayHistoryData must have run first to create _dtable.
			FormatColumnHeaders();
			FillDataGrid();
		}

		// Handle delete history event to clear the data grid
		public delegate void DeleteProcessHistoryEventHandler();
		/// <summary>
		/// Raised after the user confirms deletion and before the local list and table are cleared,
		/// so listeners see it first.
		/// </summary>
		public event DeleteProcessHistoryEventHandler DeleteProcessHistoryEvent;

        protected void raise_DeleteProcessHistoryEvent()
        {
            DeleteProcessHistoryEventHandler evt = this.DeleteProcessHistoryEvent;
            if (evt != null) evt();
        }

        // save the current data grid settings
        public void SaveSettings(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf,
                                 System.IO.FileStream fs)
        {
            // Writes the grid layout as one serialized object; RestoreSettings must read from the
            // same stream position, and the caller owns both the formatter and the stream.
            ConfigDataGridSettings gs = dgProcessHistory.ExtractSettings();
            bf.Serialize(fs, gs);
        }

        /// <summary>
        /// Default widths are cached and headers finalized before the saved settings are applied,
        /// so the applied layout works on the same header texts a fresh display would have.
        /// </summary>
        public void RestoreSettings(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf,
                                    System.IO.FileStream fs)
        {
            //  make sure we lookup default widths
            dgProcessHistory.CacheDefaults();
            FormatColumnHeaders();

            // The as cast yields null instead of throwing when the next object in the stream is
            // not a ConfigDataGridSettings.
            ConfigDataGridSettings gs = bf.Deserialize(fs) as ConfigDataGridSettings;
            dgProcessHistory.ApplySettings(gs);
        }

        /// <summary>
        /// Raised from close, and there only when the user changed the grid layout since the last
        /// close.
        /// </summary>
        public delegate void SettingsChangedEventHandler(object sender);
        public event SettingsChangedEventHandler SettingsChangedEvent;
        protected void raise_SettingsChangedEvent(object sender)
        {
            SettingsChangedEventHandler evt = this.SettingsChangedEvent;
            if (evt != null) evt(sender);
        }

		#endregion

		#region Import Units
		/// <summary>
		/// Keeps the first element whose runtime type name is exactly commonnet.DisplayUnits; a
		/// derived type would not match, and if none is found the earlier value stays.
		/// </summary>
		public void ImportSubjects(System.Collections.ArrayList subjects)
		{
			// Find the display units subject and save it
			System.Collections.IEnumerator myEnumerator = subjects.GetEnumerator();
			while ( myEnumerator.MoveNext() )
			{
				object o = myEnumerator.Current;
				if ( o.GetType().ToString().Equals("commonnet.DisplayUnits") )
				{
					_displayUnits = (DisplayUnits) o;
					break;
				}
			}

		}
		#endregion

        #region History Data Grid

        /////////////////////////////////////////////////////////////////////////////////
        // HISTORY METHODS
        /////////////////////////////////////////////////////////////////////////////////
        //Create the data table structure
        private void CreateTable()
        {
            dgProcessHistory.CaptionText = _rmStr.GetString("ProcessHistory.ProcessingHistory");

            // A fresh table replaces the previous one on each call; its column names must match
            // the mapping names of the grid's column styles for values to appear.
            _dtable = new DataTable("ProcessStl");

            // column for the STL file name
            DataColumn dc0 = new DataColumn("STL", System.Type.GetType("System.String"));
            _dtable.Columns.Add(dc0);

            // column for the Printer model used
            DataColumn dc1 = new DataColumn("Printer", System.Type.GetType("System.String"));
            _dtable.Columns.Add(dc1);

            // column for the size
            DataColumn dc2 = new DataColumn("StlSize", System.Type.GetType("System.String"));
            _dtable.Columns.Add(dc2);

            // column for the Scale used
            DataColumn dc3 = new DataColumn("StlScale", System.Type.GetType("System.Single"));
            // Scale, volumes and layer resolution are stored as Single so the grid holds numbers,
            // while size and build time are stored as preformatted strings.
            _dtable.Columns.Add(dc3);

            // column for the estimated build time
            DataColumn dc4 = new DataColumn("EstimateTime", System.Type.GetType("System.String"));
            _dtable.Columns.Add(dc4);

            // column for the model material volume
            DataColumn dc5 = new DataColumn("ModelMatl", System.Type.GetType("System.Single"));
            _dtable.Columns.Add(dc5);

            // column for the support volume
            DataColumn dc6 = new DataColumn("SupportMatl", System.Type.GetType("System.Single"));
            _dtable.Columns.Add(dc6);

            // column for the layer resolution
            DataColumn dc7 = new DataColumn("LayerRes", System.Type.GetType("System.Single"));
            _dtable.Columns.Add(dc7);

            // column for the part interior selection
            DataColumn dc8 = new DataColumn("PartInterior", System.Type.GetType("System.String"));
            _dtable.Columns.Add(dc8);

            // column for the support fill
            DataColumn dc9 = new DataColumn("SupportStyle", System.Type.GetType("System.String"));
            _dtable.Columns.Add(dc9);

            // column for the completion time
            DataColumn dc10 = new DataColumn("Date", System.Type.GetType("System.DateTime"));
            // The completion date is kept as DateTime and formatted by the grid column.
            _dtable.Columns.Add(dc10);

        }

        //Populate the data grid with the history data
        private void FillDataGrid()
        {
            // Rows are dropped but the schema stays. With an empty list no new view is bound;
            // after a delete the bound view still wraps this same emptied table, so the grid shows
            // no rows.
            _dtable.Clear();


            if (_histList != null && _histList.Count > 0)
            {
                FillDataTable(_dtable, false);

                // A new read-only view is bound on each fill, so the grid cannot edit or add rows.
                DataView dview = new DataView(_dtable);

                dview.AllowEdit = false;
                dview.AllowNew = false;

                dgProcessHistory.DataSource = dview;

            }
        }

        //Fill the supplied data table with history entries
        private void FillDataTable(System.Data.DataTable dtable, bool bForXML)
        {
            // BeginLoadData suspends notifications, index maintenance and constraints while rows
            // are added; EndLoadData below turns them back on.
            dtable.BeginLoadData();

            for (int i = 0; i < _histList.Count; i++)
            {
                PartSummaryInfo lp = _histList[i] as PartSummaryInfo;

                // For the STL column, GetFileName drops the directory and two
                // GetFileNameWithoutExtension passes strip up to two extensions, e.g.
                // parts\bracket.stl.cmb gives bracket; a single-extension name like bracket.stl
                // also gives bracket, but my.part.stl gives my.
                DataRow newRow = dtable.NewRow();

                //Strip off the build file path and extension(s) => if there is
                //an extra extension added to the file, strip that one off 1st then
                //the build file extension only will be stripped off
                newRow["STL"] = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(lp.StlPath)));
                newRow["Printer"] = lp.ModelerType;

                // standard units in Meters
                double sx = lp.StlSize[0];
                double sy = lp.StlSize[1];
                double sz = lp.StlSize[2];

                // size in string format
                StringBuilder sizeString = new StringBuilder("(");

                // The culture's list separator divides the three sizes, e.g. "(25.40, 10.00,
                // 5.00)" with a comma separator. Values are converted only when the units are mm;
                // otherwise the stored values are written unconverted, with three decimals for the
                // grid.
                string sep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                // save sizes as user display units
                if (_displayUnits.Units.Equals("mm"))
                {

                    sx = _displayUnits.LengthToDisplayUnits(sx);
                    sy = _displayUnits.LengthToDisplayUnits(sy);
                    sz = _displayUnits.LengthToDisplayUnits(sz);

                    // save string version of text
                    if (bForXML)
                    {
                        // XML text uses the invariant culture and a fixed ", " separator in both
                        // unit branches, so the file contents do not depend on the machine's
                        // locale.
                        newRow["StlSize"] = String.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", sx, sy, sz);
                    }
                    else
                    {
                        sizeString.AppendFormat("{0:F2}{1} ", sx, sep);
                        sizeString.AppendFormat("{0:F2}{1} ", sy, sep);
                        sizeString.AppendFormat("{0:F2})", sz);
                        newRow["StlSize"] = sizeString.ToString();
                    }

                }
                else
                {
                    if (bForXML)
                    {
                        newRow["StlSize"] = String.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", sx, sy, sz);
                    }
                    else
                    {
                        sizeString.AppendFormat("{0:F3}{1} ", sx, sep);
                        sizeString.AppendFormat("{0:F3}{1} ", sy, sep);
                        sizeString.AppendFormat("{0:F3})", sz);
                        newRow["StlSize"] = sizeString.ToString();
                    }
                }

                newRow["StlScale"] = lp.StlScale;

                // The XML export uses a plain colon, while the grid uses the culture's time
                // separator.
                String sTimeSep;

                // xml doesnt like non-ascii characters
                if (bForXML)
                    sTimeSep = ":";
                else
                    sTimeSep = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;

                TimeSpan ts = lp.EstimatedBuildTime;
                // Whole days are folded into hours and seconds are dropped; hours are padded to
                // five digits, so 1 day 3 h 7 min gives "00027:07", which keeps text sorting in
                // duration order up to 99999 hours.
                newRow["EstimateTime"] = String.Format("{0:D5}{1}{2:D2}", ts.Days * 24 + ts.Hours, sTimeSep, ts.Minutes);

                // TO DISPLAY UNITS
                newRow["ModelMatl"] = _displayUnits.VolumeToDisplayUnits(lp.ModelMatlVolume);
                // Volumes and layer resolution are converted to the user's display units before
                // storing.
                newRow["SupportMatl"] = _displayUnits.VolumeToDisplayUnits(lp.SupportMatlVolume);
                newRow["LayerRes"] = _displayUnits.LengthToDisplayUnits(lp.LayerRes);
                // PartInterior and SupportFill hold resource keys, translated to localized text
                // through _rmPucApp.
                newRow["PartInterior"] = _rmPucApp.GetString(lp.PartInterior);
                newRow["SupportStyle"] = _rmPucApp.GetString(lp.SupportFill);
                DateTime dt = lp.CompleteDate;
                newRow["Date"] = dt;

                // add this row to the table
                dtable.Rows.Add(newRow);

            }

            dtable.EndLoadData();
        }

        /// <summary>
        /// Turns literal backslash-n sequences in header texts into real line breaks, then replaces
        /// the last " (...)" suffix of the size and volume headers with the current units, e.g.
        /// "Size (in)" becomes "Size (mm)". Because the old suffix is removed first, repeated calls
        /// do not stack suffixes; idx &gt; 0 leaves a header that starts with " (" unstripped.
        /// </summary>
        private void FormatColumnHeaders()
        {
            StringBuilder headerString = new StringBuilder();

            // remove newlines from column headers
            for (int codx = 0; codx < tsHistoryStyle.GridColumnStyles.Count; codx++)
            {
                // The builder is reused, so it is emptied before each column's header is
                // processed.
                headerString.Remove(0, headerString.Length);
                DataGridROTextColumn tbCol = tsHistoryStyle.GridColumnStyles[codx] as DataGridROTextColumn;

                // change the header text
                headerString.Append(tbCol.HeaderText);
                headerString.Replace("\\n", Char.ToString('\n'));
                tbCol.HeaderText = headerString.ToString();
            }

            // select correct column header display units
            string header = tbcolStlSize.HeaderText;
            int idx = header.LastIndexOf(" (");
            if (idx > 0)
                header = header.Remove(idx, header.Length - idx);

            // Length units label the size column, and cubic volume units label both material
            // columns.
            tbcolStlSize.HeaderText = string.Format("{0} ({1})", header, _displayUnits.LocalizedUnits);

            string header2 = tbcolModelMatl.HeaderText;
            int idx2 = header2.LastIndexOf(" (");
            if (idx2 > 0)
                header2 = header2.Remove(idx2, header2.Length - idx2);

            tbcolModelMatl.HeaderText = string.Format("{0} ({1})", header2, _displayUnits.CubicVolumeUnits);

            string header3 = tbcolSupportMatl.HeaderText;
            int idx3 = header3.LastIndexOf(" (");
            if (idx3 > 0)
                header3 = header3.Remove(idx3, header3.Length - idx3);

            tbcolSupportMatl.HeaderText = string.Format("{0} ({1})", header3, _displayUnits.CubicVolumeUnits);

        }

        /// <summary>
        /// Only records that a change happened; it is reported and reset when the history is
        /// closed.
        /// </summary>
        private void SettingsChangedHandler(System.Object sender)
        {
            // the user changed the data grid settings
            _datagridSettingsChanged = true;
        }
		#endregion

		#region History Save Routines
		/// <summary>
		/// Writes a tab-separated file straight from _histList, not from the grid, so grid sorting
		/// and column order do not change the output. Numbers use the current culture, and failures
		/// are shown on the status bar instead of being thrown.
		/// </summary>
		private void SaveTextFile(String filename)
		{
			FileStream fs = null;
			StreamWriter sw = null;

            try
            {
                // FileMode.Create truncates an existing file; the save dialog has already asked
                // before overwriting.
                fs = new FileStream(filename, System.IO.FileMode.Create);

                // beginning of output file - allows the file to be imported into Excel for example
                sw = new System.IO.StreamWriter(fs);

                // column headers
            
                sw.Write(tbcolStlName.HeaderText);
                // Header line breaks become spaces so the header row stays on one line.
                sw.Write(String.Format("\t{0}", tbcolStlSize.HeaderText.Replace(Char.ToString('\n'), " ")));
                sw.Write(String.Format("\t{0}", tbcolStlScale.HeaderText.Replace(Char.ToString('\n'), " ")));
                sw.Write(String.Format("\t{0}", tbcolEstBuildTime.HeaderText.Replace(Char.ToString('\n'), " ")));
                sw.Write(String.Format("\t{0}", tbcolModelMatl.HeaderText.Replace(Char.ToString('\n'), " ")));
                sw.Write(String.Format("\t{0}", tbcolSupportMatl.HeaderText.Replace(Char.ToString('\n'), " ")));
                sw.Write(String.Format("\t{0}", tbcolModelerType.HeaderText.Replace(Char.ToString('\n'), " ")));
                sw.Write(String.Format("\t{0}", tbcolLayerRes.HeaderText.Replace(Char.ToString('\n'), " ")));
                sw.Write(String.Format("\t{0}", tbcolPartInterior.HeaderText.Replace(Char.ToString('\n'), " ")));
                sw.Write(String.Format("\t{0}", tbcolSupportStyle.HeaderText.Replace(Char.ToString('\n'), " ")));
                sw.WriteLine(String.Format("\t{0}", tbcolDate.HeaderText.Replace(Char.ToString('\n'), " ")));

                // Entries are formatted as in the grid with these differences: hours are unpadded
                // ("27:07"), scale uses 0.0### (1 gives "1.0", 2.54321 gives "2.5432"), volumes
                // and layer resolution use three decimals, and the date uses its default culture
                // text.
                for (int i = 0; i < _histList.Count; i++)
                {
                    PartSummaryInfo lp = _histList[i] as PartSummaryInfo;

                    //Strip off the build file path and extension
                    sw.Write(System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(lp.StlPath))));

                    // standard units in Meters
                    double sx = lp.StlSize[0];
                    double sy = lp.StlSize[1];
                    double sz = lp.StlSize[2];

                    // size in string format
                    StringBuilder sizeString = new StringBuilder("\t(");

                    string sep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                    // if they want mm
                    if (_displayUnits.Units.Equals("mm"))
                    {

                        sx = _displayUnits.LengthToDisplayUnits(sx);
                        sy = _displayUnits.LengthToDisplayUnits(sy);
                        sz = _displayUnits.LengthToDisplayUnits(sz);

                        // save string version of text
                        sizeString.AppendFormat("{0:F2}{1} ", sx, sep);
                        sizeString.AppendFormat("{0:F2}{1} ", sy, sep);
                        sizeString.AppendFormat("{0:F2})", sz);
                        sw.Write(sizeString.ToString());

                    }
                    else 
                    {
                        sizeString.AppendFormat("{0:F3}{1} ", sx, sep);
                        sizeString.AppendFormat("{0:F3}{1} ", sy, sep);
                        sizeString.AppendFormat("{0:F3})", sz);
                        sw.Write(sizeString.ToString());
                    }

                    sw.Write(String.Format("\t{0:0.0###}", lp.StlScale));
                    String sTimeSep = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                    TimeSpan ts = lp.EstimatedBuildTime;
                    sw.Write(String.Format("\t{0:D}{1}{2:D2}", ts.Days * 24 + ts.Hours, sTimeSep, ts.Minutes));

                    // to user display units
                    sw.Write(String.Format("\t{0:F3}", _displayUnits.VolumeToDisplayUnits(lp.ModelMatlVolume)));
                    sw.Write(String.Format("\t{0:F3}", _displayUnits.VolumeToDisplayUnits(lp.SupportMatlVolume)));
                    sw.Write(String.Format("\t{0}", lp.ModelerType));
                    sw.Write(String.Format("\t{0:F3}", _displayUnits.LengthToDisplayUnits(lp.LayerRes)));
                    sw.Write(String.Format("\t{0}", _rmPucApp.GetString(lp.PartInterior)));
                    sw.Write(String.Format("\t{0}", _rmPucApp.GetString(lp.SupportFill)));
                    DateTime dt = lp.CompleteDate;
                    sw.WriteLine(String.Format("\t{0}", dt));
                }

                // On success the status bar shows the saved file name as a console message.
                RaldezaStatusBar.SetStatusText(String.Format("{0} {1}", _rmStr.GetString("ProcessHistory.SavedHistoryFile"), filename),
                                    StatusMsgType.CONSOLE);
            }
            catch (Exception e)
            {
                // The exception is logged to debug output and swallowed; the user sees only the
                // alert text.
                Debug.WriteLine("CATEX: ** Excep in ProcessHistoryControl.SaveTextFile");
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("ProcessHistory.SaveHistoryFailed"), StatusMsgType.ALERT);
                Debug.WriteLine(e.ToString());
            }
            finally
            {
                // Closing the writer flushes its buffered text into the stream before the file is
                // closed; closing fs afterwards has no further effect.
                if (sw != null) sw.Close();
                if (fs != null) fs.Close();
            }

			

		}

		/// <summary>
		/// Copy clones the schema and rows of the grid's table, the rows are cleared and refilled
		/// in XML mode, and the DataSet name becomes the root element with ProcessStl row elements.
		/// WriteXml here writes the data without an inline schema.
		/// </summary>
		private void SaveXmlFile(String filename)
		{
			FileStream fs = null;

            try
            {
                fs = new FileStream(filename, System.IO.FileMode.Create);

                System.Data.DataSet dset = new DataSet("printProcessHistory");

                // Needs _dtable from DisplayHistoryData; working on a copy leaves the table bound
                // to the grid untouched.
                DataTable dt = _dtable.Copy();

                dt.Clear();

                FillDataTable(dt, true);

                dset.Tables.Add(dt);

                dset.WriteXml(fs);

                RaldezaStatusBar.SetStatusText(String.Format("{0} {1}", _rmStr.GetString("ProcessHistory.SavedHistoryFile"), filename),
                                    StatusMsgType.CONSOLE);

            }
            catch (Exception e)
            {

                Debug.WriteLine("CATEX: ** Excep in ProcessHistoryControl.SaveXmlFile");
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("ProcessHistory.SaveHistoryFailed"), StatusMsgType.ALERT);
                Debug.WriteLine(e.ToString());
            }
            finally
            {
                if (fs != null) fs.Close();
            }

			

		}

		#endregion

        #region Controls

        /// <summary>
        /// Drops the list and table, reports a pending layout change once and resets the flag, then
        /// asks the parent to collapse the panel with expand false.
        /// </summary>
        private void bcCloseHistory_Click(object sender, System.EventArgs e)
        {

            _histList = null;
            _dtable = null;

            if (_datagridSettingsChanged)
            {
                //  let parent know we are comping down
                raise_SettingsChangedEvent(this);
            }

            _datagridSettingsChanged = false;

            //  send info back to parent
            raise_ResizeProcessHistoryEvent(false, "Processing History", gbcProcessHistory);

        }

        /// <summary>
        /// Offers text (filter 1) or XML (filter 2); the default name is the Windows user name plus
        /// "_History", and AddExtension appends the extension of the chosen filter.
        /// </summary>
        private void bcSaveHistory_Click(object sender, System.EventArgs e)
        {
            // setup save file dialog
            saveFileDialog1.Title = _rmStr.GetString("ProcessHistory.SaveSTLHistory");
            saveFileDialog1.Filter = _rmStr.GetString("TextFiles") + " (*.txt)|*.txt|" + _rmStr.GetString("XMLFiles") + " (*.xml)|*.xml";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.CheckPathExists = true;
            saveFileDialog1.OverwritePrompt = true;
            saveFileDialog1.RestoreDirectory = true;

            saveFileDialog1.FileName = System.Environment.UserName + "_History";

            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Repaints the area the dialog covered before the blocking save starts.
                this.Update();
                this.Cursor = Cursors.WaitCursor;
                // save in the selected format
                if (saveFileDialog1.FilterIndex==1)
                {
                    SaveTextFile(saveFileDialog1.FileName);
                }
                else
                {
                    SaveXmlFile(saveFileDialog1.FileName);
                }

                // Both save methods catch their own exceptions, so the cursor is restored after
                // failures too.
                this.Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// After the user answers Yes, listeners are told first, then the list and table are
        /// emptied and the grid is refreshed to show no rows.
        /// </summary>
        private void bcDeleteHistory_Click(object sender, System.EventArgs e)
        {
            if (MessageBox.Show(	this, _rmStr.GetString("ProcessHistory.ConfirmDeleteHistoryText"),
                    _rmStr.GetString("ProcessHistory.ConfirmDeleteHistoryTitle"), MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question ) == DialogResult.Yes)
            {

                // post delete event
                raise_DeleteProcessHistoryEvent();

                // _histList is the caller's ArrayList, so the caller's list is emptied as well.
                _histList.Clear();
                _dtable.Clear();
                FillDataGrid();
            }

        }

        #endregion


		#region Private Members

        /// <summary>
        /// The caller's list and the table built from it; both are null before the first display
        /// and after closing.
        /// </summary>
        private System.Collections.ArrayList _histList;
        private System.Data.DataTable _dtable;
        /// <summary>
        /// Set by the grid settings event and cleared when the history is closed.
        /// </summary>
        private bool _datagridSettingsChanged;
        /// <summary>
        /// Comes from ImportSubjects and is read by every header, grid and file formatting step.
        /// </summary>
        private DisplayUnits _displayUnits;

		private System.Resources.ResourceManager _rmApp;
		/// <summary>
		/// _rmStr supplies captions, dialog and status texts, and _rmPucApp translates the part
		/// interior and support fill keys.
		/// </summary>
		private System.Resources.ResourceManager _rmStr;
		private System.Resources.ResourceManager _rmPucApp;

		#endregion
	}

 }
