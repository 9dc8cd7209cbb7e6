/*
 * Hosts a WinForms panel of printer maintenance and administration buttons plus a job-history
 * grid. Each click becomes a Tcl command string sent through Module1 or
 * ButtonPanelControl._buttons, and the outcome is reported on RaldezaStatusBar. ImportSubjects
 * must run before any button is used, because nearly every handler reads _modelerInfo; the status
 * subjects it wires up later refresh the floating printer-information form while
 * _printerInfoVisible is set. Button handlers bracket their work with BlockGui(true) and
 * BlockGui(false), and TestInvalidModelerState releases that block itself when it rejects a state.
 * History flows from a temporary XML file into dgJobLog, and from there out to .txt or .xml
 * exports.
 */
namespace PrinterServices
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Windows.Forms;
    using ButtonPanel;
    using commonnet;
    using ModelServerTypes;

    /// <summary>
    /// UserControl whose three panels (gbcMaintenance, gbcAdministration and gbcExpandedHistory)
    /// hold the buttons and the history grid. The host decides where the history panel goes, in
    /// response to ResizePrinterHistoryEvent.
    /// </summary>
    public class PrinterServicesControl : UserControl
    {
        /// <summary>
        /// Raised whenever dgJobLog reports a settings change, with the grid as sender, so the host
        /// can persist the column layout through SaveSettings.
        /// </summary>
        public event SettingsChangedEventHandler SettingsChangedEvent;

        /// <summary>
        /// Asks the host to expand or collapse gbcExpandedHistory. It is raised with true after a
        /// history fetch and with false from the close button.
        /// </summary>
        public event ResizePrinterHistoryEventHandler ResizePrinterHistoryEvent;

        /// <summary>
        /// Current printer description supplied by ImportSubjects. Handlers read its name, type,
        /// IP, serial number and state, so it must be set before any button is clicked.
        /// </summary>
        private ModelerInfo _modelerInfo;
        /// <summary>
        /// Supplies the cubic volume unit text for the column headers and is handed to the info
        /// forms. It stays null until ImportSubjects sees a DisplayUnits subject, and the headers
        /// then get an empty unit.
        /// </summary>
        private DisplayUnits _displayUnits;
        /// <summary>
        /// Polled status source whose DataSet feeds the info form each time its change event fires.
        /// </summary>
        private ModelerStatusData _modelerStatusData;
        /// <summary>
        /// True from a successful About display until the form's Closed event. It gates both
        /// refresh handlers and decides whether InfoFromDataSet builds a new form or reuses the
        /// open one.
        /// </summary>
        private bool _printerInfoVisible;
        /// <summary>
        /// Holds either a PrinterInfoForm or a TClassInfoForm. The same product checks pick the
        /// type in InfoFromDataSet and in ModelerStatusEventHandler, so the as casts there match
        /// the form that was created.
        /// </summary>
        private Form _pPrinterInfo;
        /// <summary>
        /// Passed to the PrinterInfoForm constructor and checked before the operational and
        /// printing odometer rows are added; the constructor sets it to false.
        /// </summary>
        private bool _bIncludeOperationOdometers;
        /// <summary>
        /// Resource managers loaded from RaldezaUtil in the constructor. _rmApp and _rmStr hold UI
        /// strings, while _rmPucApp supplies the CompletionStatus texts used in the history grid.
        /// _rmStr is reloaded in PrinterInfoFromDataSet when a UI culture override is active.
        /// </summary>
        private System.Resources.ResourceManager _rmApp;
        private System.Resources.ResourceManager _rmStr;
        private System.Resources.ResourceManager _rmPucApp;
        private ClippedPanel gbcMaintenance;
        private System.Windows.Forms.Button bc3DPrinterUpdate;
        private System.Windows.Forms.Button bcOnlineInfo;
        private System.Windows.Forms.Button bcCalibration;
        private System.Windows.Forms.Button bc3DPrinterLog;
        private ClippedPanel gbcAdministration;
        private System.Windows.Forms.Button bcReportProblem;
        private System.Windows.Forms.Button bcAbout;
        private System.Windows.Forms.Button bc3DPrinterPassword;
        private System.Windows.Forms.Button bc3DPrintTime;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button bcExportConfig;
        private System.Windows.Forms.Button bcExportHistory;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        /// <summary>
        /// History grid. SaveXmlFile and SaveTxtFile expect its DataSource to be a DataView, as set
        /// by CreateEmptyHistoryGrid and bc3DPrinterLog_Click.
        /// </summary>
        private ConfigDataGrid dgJobLog;
        /// <summary>
        /// Single table style of the grid. Its column MappingNames define the columns of the empty
        /// grid, and its header texts become the header line of the text export.
        /// </summary>
        private System.Windows.Forms.DataGridTableStyle tsJobLogStyle;
        private DataGridROTextColumn tbcolJobName;
        private DataGridROTextColumn tbcolOwner;
        private DataGridROTextColumn tbcolStarted;
        private DataGridROTextColumn tbcolFinish;
        /// <summary>
        /// The two duration columns. SaveTxtFile recognises them by exact runtime type name and
        /// reformats their cell text.
        /// </summary>
        private DataGridRODurationColumn tbcolDuration;
        private DataGridRODurationColumn tbcolEstTime;
        private DataGridROTextColumn tbcolStatus;
        private DataGridROTextColumn tbcolModelTip;
        private DataGridROTextColumn tbcolModelMatl;
        private DataGridROTextColumn tbcolModelVol;
        private DataGridROTextColumn tbcolSupportVol;
        private DataGridROTextColumn tbcolPackList;
        /// <summary>
        /// Panel holding the grid and its export, delete and close buttons; exposed through
        /// ExpandedHistoryControl and passed in ResizePrinterHistoryEvent.
        /// </summary>
        private ClippedPanel gbcExpandedHistory;
        private System.Windows.Forms.Button bcCloseHistory;
        private System.Windows.Forms.Button bcExpandedExport;
        private System.Windows.Forms.Button bcDeleteLog;
        private System.Windows.Forms.Button bcSetup;
        private System.ComponentModel.IContainer components;

        public PrinterServicesControl()
        {
            // Any failure disposes the partly built control and rethrows, so components created by
            // InitializeComponent are released before the exception leaves the constructor.
            try
            {
                InitializeComponent();

                // Resource managers must be loaded before the lines below use them. The texts and
                // tooltips set next replace those applied from the designer resources in
                // InitializeComponent, because they run afterwards.
                _rmApp = RaldezaUtil.GetApplicationResources();
                _rmStr = RaldezaUtil.GetStringResources();
                _rmPucApp = RaldezaUtil.GetPucApplicationResources();

                this.toolTip1.SetToolTip(this.bc3DPrinterUpdate, _rmApp.GetString("PrinterServices.bc3DPrinterUpdate.ToolTip"));
                this.bcAbout.Text = _rmApp.GetString("PrinterServices.bcAbout.Text");
                this.toolTip1.SetToolTip(this.bcAbout, _rmApp.GetString("PrinterServices.bcAbout.ToolTip"));
                this.bc3DPrinterLog.Text = _rmApp.GetString("PrinterServices.bc3DPrinterLog.Text");
                this.toolTip1.SetToolTip(this.bc3DPrinterLog, _rmApp.GetString("PrinterServices.bc3DPrinterLog.ToolTip"));
                this.toolTip1.SetToolTip(this.bcExportConfig, _rmApp.GetString("PrinterServices.bcExportConfig.ToolTip"));
                this.bc3DPrinterPassword.Text = _rmApp.GetString("PrinterServices.bc3DPrinterPassword.Text");
                this.toolTip1.SetToolTip(this.bc3DPrinterPassword, _rmApp.GetString("PrinterServices.bc3DPrinterPassword.ToolTip"));
                this.bc3DPrintTime.Text = _rmApp.GetString("PrinterServices.bc3DPrintTime.Text");
                this.toolTip1.SetToolTip(this.bc3DPrintTime, _rmApp.GetString("PrinterServices.bc3DPrintTime.ToolTip"));
                this.toolTip1.SetToolTip(this.bcExportHistory, _rmApp.GetString("PrinterServices.bcExportHistory.ToolTip"));
                this.dgJobLog.CaptionText = _rmApp.GetString("PrinterServices.dgJobLog.CaptionText");
                this.toolTip1.SetToolTip(this.dgJobLog, _rmApp.GetString("PrinterServices.dgJobLog.ToolTip"));
                this.toolTip1.SetToolTip(this.bcExpandedExport, _rmApp.GetString("PrinterServices.bcExpandedExport.ToolTip"));
                this.toolTip1.SetToolTip(this.bcDeleteLog, _rmApp.GetString("PrinterServices.bcDeleteLog.ToolTip"));
                this.toolTip1.SetToolTip(this.bcCloseHistory, _rmApp.GetString("PrinterServices.bcCloseHistory.ToolTip"));

                // The setup-code button is made visible only when neither
                // RaldezaUtil.IsCatalystEX() nor RaldezaUtil.IsDesignjet3D() is true. Otherwise
                // its visibility is whatever the designer resources gave it.
                if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
                {
                    this.bcSetup.Visible = true;
                }

                // The online info button is hidden unless RaldezaUtil.IsDesignjet3D() is true.
                if (!RaldezaUtil.IsDesignjet3D())
                {
                    this.bcOnlineInfo.Visible = false;
                }

                _modelerInfo = null;
                _printerInfoVisible = false;
                _bIncludeOperationOdometers = false;

                // Removing these two styles also removes their columns from the empty grid,
                // because CreateEmptyHistoryGrid builds its columns from the styles that remain.
                if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D())
                {
                    this.tsJobLogStyle.GridColumnStyles.Remove(this.tbcolModelTip);
                    this.tsJobLogStyle.GridColumnStyles.Remove(this.tbcolModelMatl);
                }

                // At 120 DPI the designer widths are widened by fixed pixel amounts. For example,
                // a status column 100 pixels wide becomes 124 and a pack list column of 100
                // becomes 122. A new Graphics object is created just for this DPI test.
                if (this.CreateGraphics().DpiX == 120f)
                {
                    this.tbcolJobName.Width = this.tbcolJobName.Width + 12;
                    this.tbcolOwner.Width = this.tbcolOwner.Width + 16;
                    this.tbcolStarted.Width = this.tbcolStarted.Width + 12;
                    this.tbcolFinish.Width = this.tbcolFinish.Width + 12;
                    this.tbcolDuration.Width = this.tbcolDuration.Width + 12;
                    // Unlike the other columns, the estimate column is widened only when it has a
                    // visible width.
                    if (this.tbcolEstTime.Width > 0)
                    {
                        // Only adjust if ColumnStyle visible
                        this.tbcolEstTime.Width = this.tbcolEstTime.Width + 12;
                    }

                    this.tbcolStatus.Width = this.tbcolStatus.Width + 24;
                    this.tbcolModelTip.Width = this.tbcolModelTip.Width + 12;
                    this.tbcolModelMatl.Width = this.tbcolModelMatl.Width + 12;
                    this.tbcolModelVol.Width = this.tbcolModelVol.Width + 14;
                    this.tbcolSupportVol.Width = this.tbcolSupportVol.Width + 14;
                    this.tbcolPackList.Width = this.tbcolPackList.Width + 22;
                }

                // Each column gets the default cell select mode from the commonnet column types.
                this.tbcolJobName.CellSelectMode = CellSelectMode.Default;
                this.tbcolOwner.CellSelectMode = CellSelectMode.Default;
                this.tbcolStarted.CellSelectMode = CellSelectMode.Default;
                this.tbcolFinish.CellSelectMode = CellSelectMode.Default;
                this.tbcolDuration.CellSelectMode = CellSelectMode.Default;
                this.tbcolEstTime.CellSelectMode = CellSelectMode.Default;
                this.tbcolStatus.CellSelectMode = CellSelectMode.Default;
                this.tbcolModelTip.CellSelectMode = CellSelectMode.Default;
                this.tbcolModelMatl.CellSelectMode = CellSelectMode.Default;
                this.tbcolModelVol.CellSelectMode = CellSelectMode.Default;
                this.tbcolSupportVol.CellSelectMode = CellSelectMode.Default;
                this.tbcolPackList.CellSelectMode = CellSelectMode.Default;

                // The grid shows its tips through the control's shared ToolTip. Its settings
                // changes are forwarded to the host through SettingsChangedHandler.
                this.dgJobLog.ToolTip = this.toolTip1;

                this.dgJobLog.SettingsChangedEvent += SettingsChangedHandler;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Publishes nothing: the method returns at once and leaves the list unchanged.
        /// </summary>
        public void ExportSubjects(System.Collections.ArrayList subjects)
        {
            return;
        }

        /// <summary>
        /// Recognises subjects by their full runtime type name, so derived types and other types
        /// are skipped. A later subject of a known type replaces the earlier one. Each import also
        /// adds a new event subscription, so importing the same object twice makes its handler run
        /// twice per event.
        /// </summary>
        public void ImportSubjects(System.Collections.ArrayList subjects)
        {
            foreach (object subject in subjects)
            {
                if (subject.GetType().ToString().Equals("commonnet.ModelerInfo"))
                {
                    _modelerInfo = (ModelerInfo)subject;
                    _modelerInfo.ModelerStatusChangeEvent += ModelerStatusEventHandler;
                }
                else if (subject.GetType().ToString().Equals("commonnet.DisplayUnits"))
                {
                    _displayUnits = (DisplayUnits)subject;
                }
                else if (subject.GetType().ToString().Equals("commonnet.ModelerStatusData"))
                {
                    _modelerStatusData = (ModelerStatusData)subject;
                    _modelerStatusData.ModelerStatusDataChangeEvent += StatusPollEventHandler;
                }
            }
        }

        /// <summary>
        /// Writes one ConfigDataGridSettings object to the shared stream. RestoreSettings must be
        /// called at the same stream position, in the same order relative to the other controls
        /// that save into this stream.
        /// </summary>
        public void SaveSettings(BinaryFormatter bf, FileStream fs)
        {
            ConfigDataGridSettings settings = this.dgJobLog.ExtractSettings();
            bf.Serialize(fs, settings);
        }

        /// <summary>
        /// The grid's current defaults are cached before the saved settings are applied. A
        /// deserialized object of another type becomes null through the as cast and is passed to
        /// ApplySettings as null.
        /// </summary>
        public void RestoreSettings(BinaryFormatter bf, FileStream fs)
        {
            this.dgJobLog.CacheDefaults();
            ConfigDataGridSettings settings = bf.Deserialize(fs) as ConfigDataGridSettings;
            this.dgJobLog.ApplySettings(settings);
        }

        protected void raise_SettingsChangedEvent(object sender)
        {
            // Copy to a temporary variable to be thread-safe.
            SettingsChangedEventHandler _SettingsChangedEvent = SettingsChangedEvent;
            if (_SettingsChangedEvent != null)
            {
                _SettingsChangedEvent(sender);
            }
        }

        protected void raise_ResizePrinterHistoryEvent(bool expand, string title, Control control)
        {
            // Copy to a temporary variable to be thread-safe.
            ResizePrinterHistoryEventHandler _ResizePrinterHistoryEvent = this.ResizePrinterHistoryEvent;
            if (_ResizePrinterHistoryEvent != null)
            {
                _ResizePrinterHistoryEvent(expand, title, control);
            }
        }

        /// <summary>
        /// Gives the host the history panel, so it can place and size the panel when
        /// ResizePrinterHistoryEvent arrives.
        /// </summary>
        public Control ExpandedHistoryControl
        {
            get
            {
                return gbcExpandedHistory;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When disposing, the designer container and the ToolTip it owns are disposed inside
            // try, so base.Dispose still runs if that throws. The finalizer path only calls the
            // base class.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds a zero-row, read-only DataView whose columns mirror the MappingNames of the first
        /// table style, so the grid shows its headers before any history is fetched. It runs on
        /// Load and after a successful purge. It requires TableStyles[0], which InitializeComponent
        /// adds.
        /// </summary>
        private void CreateEmptyHistoryGrid()
        {
            int i;
            System.Data.DataColumn myDataColumn;
            System.Data.DataTable myDataTable;

            DataSet myDataSet = new DataSet("Job");
            myDataTable = new DataTable("Job");
            i = 0;
            while (i < dgJobLog.TableStyles[0].GridColumnStyles.Count)
            {
                myDataColumn = new DataColumn(dgJobLog.TableStyles[0].GridColumnStyles[i].MappingName);
                myDataTable.Columns.Add(myDataColumn);
                i++;
            }
            // Headers are refreshed here so the volume columns pick up the current units before
            // the grid is bound.
            FormatLogColumnHeaders();
            dgJobLog.CaptionText = _rmApp.GetString("PrinterServices.ClickViewPrinterHistory");
            myDataSet.Tables.Add(myDataTable);
            DataView myDataView = new DataView(myDataSet.Tables[0]);
            // The read-only view blocks in-grid edits and the new-row line.
            myDataView.AllowEdit = false;
            myDataView.AllowNew = false;
            dgJobLog.DataSource = myDataView;
        }

        /// <summary>
        /// Sets the duration, estimate and tip headers from _rmStr. The two volume headers are
        /// format strings whose {0} is replaced by DisplayUnits.CubicVolumeUnits, or by the empty
        /// string when no DisplayUnits was imported.
        /// </summary>
        private void FormatLogColumnHeaders()
        {
            tbcolDuration.HeaderText = _rmStr.GetString("PrinterServices.BuildDuration");
            tbcolEstTime.HeaderText = _rmStr.GetString("EstimateTimeHeaderText");
            tbcolModelTip.HeaderText = _rmStr.GetString("ModelTipHeaderText");
            String s = "";
            DisplayUnits du = _displayUnits;
            if (du != null)
            {
                s = du.CubicVolumeUnits;
            }
            tbcolModelVol.HeaderText = String.Format(_rmStr.GetString("ModelVolHeaderText"), s);
            tbcolSupportVol.HeaderText = String.Format(_rmStr.GetString("SupportVolHeaderText"), s);
        }

        /// <summary>
        /// Exports the rows currently bound to the grid; nothing is fetched again. The table is
        /// copied into a new DataSet named Job, because a DataTable can belong to only one DataSet.
        /// FileMode.Create overwrites an existing file. Any failure, including a DataSource that is
        /// not a DataView, is reported on the status bar and logged instead of thrown.
        /// </summary>
        private void SaveXmlFile(string filename)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(filename, FileMode.Create);
                DataView dataView = this.dgJobLog.DataSource as DataView;
                DataSet dataSet = new DataSet("Job");
                dataSet.Tables.Add(dataView.Table.Copy());
                dataSet.WriteXml(fs);
                RaldezaStatusBar.SetStatusText(String.Format("{0} {1}", _rmStr.GetString("PrinterServices.SavedHistoryFile"), filename), StatusMsgType.Ready);
            }
            catch (System.Exception ex)
            {
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SaveHistoryFailed"), StatusMsgType.Error);
                Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterServicesControl.SaveXmlFile, [{0}]", ex.ToString()));
            }
            finally
            {
                // The stream is closed on every path, including after a failed write.
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Writes a tab-separated text export: one header line, then each row as a line break
        /// followed by every value plus a tab. Because each row begins with WriteLine, a blank line
        /// separates the header from the first row, and the last row has no final newline. Errors
        /// are reported and swallowed, as in SaveXmlFile.
        /// </summary>
        private void SaveTxtFile(string filename)
        {
            // Compared with valueIsDuration for each column, so only duration columns get the time
            // reformatting below.
            bool durationColumn = true;
            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                fs = new FileStream(filename, FileMode.Create);
                sw = new StreamWriter(fs);
                DataView dataView = this.dgJobLog.DataSource as DataView;
                DataSet dataSet = new DataSet("Job");
                dataSet.Tables.Add(dataView.Table.Copy());
                DataTable dataTable = dataSet.Tables[0];
                int columnCount;
                int i;
                int j;
                string header;
                object r;
                string dataString;
                DataRow dataRow;
                char[] charin;
                System.Text.StringBuilder cmd = new System.Text.StringBuilder(200);

                Module1.doInsightCmd("varDisplayValue modelerType", cmd, cmd.Capacity);
                columnCount = dataTable.Columns.Count;

                // Per-column flags, computed once while writing the header and reused for every
                // row.
                bool[] valueIsDuration = new bool[columnCount];
                for (i = 0; i < columnCount; i++)
                {
                    header = dataTable.Columns[i].ColumnName;
                    valueIsDuration[i] = false;
                    // Columns with a matching style use its visible header text. Columns without
                    // one fall back to the resource key PrinterServices.<column name>.
                    if (tsJobLogStyle.GridColumnStyles.Contains(header))
                    {
                        dataString = tsJobLogStyle.GridColumnStyles[header].HeaderText;
                        // Exact type-name comparison, so a subclass of the duration column would
                        // not be treated as a duration.
                        if (tsJobLogStyle.GridColumnStyles[header].GetType().ToString().Equals("commonnet.DataGridRODurationColumn"))
                        {
                            valueIsDuration[i] = true;
                        }
                        // Multi-line headers become one line. CR and LF turn into spaces, and one
                        // pass collapses double spaces: "Model\r\nVol" becomes "Model  Vol" and
                        // then "Model Vol".
                        dataString = dataString.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " ");
                    }
                    else
                    {
                        dataString = _rmStr.GetString(String.Format("PrinterServices.{0}", header));
                    }
                    Debug.WriteLine(dataString);
                    sw.Write(String.Format("{0}\t", dataString));
                }
                sw.WriteLine();
                for (i = 0; i < dataTable.Rows.Count; i++)
                {
                    sw.WriteLine();
                    dataRow = dataTable.Rows[i];
                    for (j = 0; j < columnCount; j++)
                    {
                        // A DBNull cell has an empty ToString, so missing values export as empty
                        // fields between the tabs.
                        r = dataRow[j];
                        if (valueIsDuration[j] == durationColumn)
                        {
                            // For string values, leading zeros are stripped, a lone leading colon
                            // gets a zero back, and the text is then localized. "00:45:10" becomes
                            // ":45:10" and then "0:45:10", while "01:02:03" becomes "1:02:03".
                            // Non-string cells pass through unchanged.
                            charin = new char[1];
                            charin[0] = '0';
                            dataString = r as string;
                            if (dataString != null)
                            {
                                dataString = dataString.TrimStart(charin);
                                if (dataString.StartsWith(":"))
                                {
                                    dataString = String.Format("0{0}", dataString.ToString());
                                }
                                r = RaldezaUtil.LocalizeTimeRemaining(dataString);
                            }
                        }
                        sw.Write(r.ToString());
                        sw.Write("\t");
                    }
                }

                RaldezaStatusBar.SetStatusText(String.Format("{0} {1}", _rmStr.GetString("PrinterServices.SavedHistoryFile"), filename), StatusMsgType.Ready);
            }
            catch (Exception ex)
            {
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SaveHistoryFailed"), StatusMsgType.Error);
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                // The writer is flushed and closed before the underlying stream. Closing the
                // writer also closes fs, and the second Close has no further effect.
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }

        }

        /// <summary>
        /// Shows an indefinite progress indicator, pumps messages so it paints, then asks the admin
        /// channel for the printer state and converts the reply with ModelerStateUtil. The serial
        /// number is fetched only when it is requested, SerialNumber is non-null and the state is
        /// none of DISCONNECTED, UNKNOWN_STATE or IDLE_WITH_ERRORS. Otherwise SerialNumber keeps
        /// the value it came in with.
        /// </summary>
        private ModelerState ConnectAndGetModelerState([MarshalAs(UnmanagedType.U1)] bool bFetchSerialNum, ref string SerialNumber)
        {
            StringBuilder sb = new StringBuilder(100);
            
            RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));
            Application.DoEvents();
            Module1.doAdminCmd("getAdminModelerState", sb, sb.Capacity);

            ModelerState state = ModelerStateUtil.StatusStringToModelerState(sb.ToString());
            
            if (bFetchSerialNum && SerialNumber != null)
            {
                if ((state != ModelerState.DISCONNECTED) && (state != ModelerState.UNKNOWN_STATE) && (state != ModelerState.IDLE_WITH_ERRORS))
                {
                    // The buffer is emptied before reuse, so the serial text is not appended to
                    // the state text.
                    sb.Remove(0, sb.Length);
                    // getSerialNumber is sent without an output buffer. The value is then read
                    // back from the ::serialNumber variable into sb.
                    Module1.doAdminCmd("getSerialNumber", null, 0);

                    Module1.doAdminCmd("set ::serialNumber", sb, sb.Capacity);
                    SerialNumber = sb.ToString();
                }
            }
            
            RaldezaStatusBar.StopInfiniteProgress();           
            return state;
        }

        /// <summary>
        /// Picks the form family with the same product test as ModelerStatusEventHandler:
        /// TClassInfoForm unless IsCatalystEX() or IsDesignjet3D() is true, otherwise
        /// PrinterInfoForm.
        /// </summary>
        private void InfoFromDataSet(DataSet dataSet, ModelerInfo modelerInfo)
        {
            if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
            {
                TClassInfoFromDataSet(dataSet, modelerInfo);
            }
            else
            {
                PrinterInfoFromDataSet(dataSet, modelerInfo);
            }
        }
        

        /// <summary>
        /// Reads the first rows of the ExtractedStatus, General and Mariner or solo tables plus
        /// every Cassette row, then creates or updates the PrinterInfoForm held in _pPrinterInfo. A
        /// value of -1 marks a reading the data set did not supply, and each form section is added
        /// only when its inputs are present. A parse error stops extraction at that point but keeps
        /// what was already read, and the form is still filled from those values.
        /// </summary>
        private void PrinterInfoFromDataSet(DataSet dataSet, ModelerInfo modelerInfo)
        {
            PrinterInfoForm printerInfoForm;
            DataRow dataRow;

            // needed to clear out unused information
            string[] materialNames = new string[4];
            materialNames[0] = "";
            materialNames[1] = "";
            materialNames[2] = "";
            materialNames[3] = "";
            string[] cartridgeNames = new string[4];
            cartridgeNames[0] = "";
            cartridgeNames[1] = "";
            cartridgeNames[2] = "";
            cartridgeNames[3] = "";
            // Remaining material starts at -1 and is clamped to 0 when the rows are listed.
            double[] cartridgeMaterial = new double[4];
            cartridgeMaterial[0] = -1;
            cartridgeMaterial[1] = -1;
            cartridgeMaterial[2] = -1;
            cartridgeMaterial[3] = -1;

            // Name, type and status default to the ModelerInfo values and are overridden by
            // data-set values when present.
            string modelerName = modelerInfo.ModelerName;

            int runTimeOdometer = -1;
            int buildTimeOdometer = -1;
            int tipTimeOdometer = -1;
            int envelopeSetTemp = -1;
            int envelopeCurrentTemp = -1;
            int partSetTemp = -1;
            int partCurrentTemp = -1;
            int supportSetTemp = -1;
            int supportCurrentTemp = -1;
            // Two cartridges are assumed unless the Cassette table reports at least two rows.
            int numCartridges = 2;
            string modelerType = modelerInfo.ModelerType;
            string modelerState = modelerInfo.ModelerStatus;
            string controllerVersion = "";
            string productVersion = "";
            string productSerialNumber = "";
            string statusExplanation = "";
            bool foundMaterialInfo = false;
            StringBuilder status = new StringBuilder(100);
            StringBuilder stdout = new StringBuilder(100);

            try
            {
                // First extract info from the data set
                if (dataSet.Tables.Contains("ExtractedStatus") && dataSet.Tables["ExtractedStatus"].Rows.Count > 0)
                {
                    // only need the first row
                    dataRow = dataSet.Tables["ExtractedStatus"].Rows[0];
                    if (dataRow.Table.Columns.Contains("currentModeler"))
                    {
                        modelerName = dataRow["currentModeler"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("controllerVersion"))
                    {
                        controllerVersion = dataRow["controllerVersion"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("statusExplanation"))
                    {
                        // Trailing spaces and colons are trimmed, so "Building part: " becomes
                        // "Building part".
                        char[] trimChars = { ' ', ':' };
                        statusExplanation = dataRow["statusExplanation"].ToString().TrimEnd(trimChars);
                    }
                }

                if (dataSet.Tables.Contains("General") && dataSet.Tables["General"].Rows.Count > 0)
                {
                    // only need the first row
                    dataRow = dataSet.Tables["General"].Rows[0];
                    if (dataRow.Table.Columns.Contains("modelerType"))
                    {
                        modelerType = dataRow["modelerType"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("modelerStatus"))
                    {
                        modelerState = dataRow["modelerStatus"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("envelopeCurrentTemp"))
                    {
                        // Parsed with the invariant culture. Non-integer text throws, is caught
                        // below, and ends extraction for the remaining fields.
                        envelopeCurrentTemp = Int32.Parse(dataRow["envelopeCurrentTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("envelopeSetTemp"))
                    {
                        envelopeSetTemp = Int32.Parse(dataRow["envelopeSetTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("partCurrentTemp"))
                    {
                        partCurrentTemp = Int32.Parse(dataRow["partCurrentTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("partSetTemp"))
                    {
                        partSetTemp = Int32.Parse(dataRow["partSetTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("supportCurrentTemp"))
                    {
                        supportCurrentTemp = Int32.Parse(dataRow["supportCurrentTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("supportSetTemp"))
                    {
                        supportSetTemp = Int32.Parse(dataRow["supportSetTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                }

                // Printer tables are read only for P-class or S-class type characters. When both
                // exist, Mariner is used and solo is ignored.
                if ((Module1.isModelerPClassChar(modelerType)) || (Module1.isModelerSClassChar(modelerType)))
                {
                    // check for printer data sets
                    if (dataSet.Tables.Contains("Mariner") && dataSet.Tables["Mariner"].Rows.Count > 0)
                    {
                        // only need the first row
                        dataRow = dataSet.Tables["Mariner"].Rows[0];
                        if (dataRow.Table.Columns.Contains("runTimeOdometer"))
                        {
                            runTimeOdometer = Int32.Parse(dataRow["runTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                        }
                        if (dataRow.Table.Columns.Contains("buildTimeOdometer"))
                        {
                            buildTimeOdometer = Int32.Parse(dataRow["buildTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                        }
                        if (dataRow.Table.Columns.Contains("tipTimeOdometer"))
                        {
                            tipTimeOdometer = Int32.Parse(dataRow["tipTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                        }
                        if (dataRow.Table.Columns.Contains("productVersion"))
                        {
                            productVersion = dataRow["productVersion"].ToString();
                        }
                        if (dataRow.Table.Columns.Contains("productSerialNumber"))
                        {
                            productSerialNumber = dataRow["productSerialNumber"].ToString();
                        }

                        // internalState and homeState are read without a column check. A door-open
                        // internal state with a build-ready home state replaces the status with
                        // "Waiting for Part". It is also set as the explanation, so it takes
                        // precedence over the detail status applied later.
                        string internalState = dataRow["internalState"] as string;
                        string homeState = dataRow["homeState"] as string;
                        if (internalState.Contains("sttDoorOpen") && homeState.Contains("sttBuildReady"))
                        {
                            modelerState = "Waiting for Part";
                            statusExplanation = modelerState;
                        }
                    }
                    else if (dataSet.Tables.Contains("solo") && dataSet.Tables["solo"].Rows.Count > 0)
                    {
                        // only need the first row
                        dataRow = dataSet.Tables["solo"].Rows[0];

                        if (dataRow.Table.Columns.Contains("runTimeOdometer"))
                        {
                            runTimeOdometer = Int32.Parse(dataRow["runTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                        }
                        if (dataRow.Table.Columns.Contains("buildTimeOdometer"))
                        {
                            buildTimeOdometer = Int32.Parse(dataRow["buildTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                        }
                        if (dataRow.Table.Columns.Contains("productSerialNumber"))
                        {
                            productSerialNumber = dataRow["productSerialNumber"].ToString();
                        }
                    }

                    // check for Material info
                    if (dataSet.Tables.Contains("Cassette") && dataSet.Tables["Cassette"].Rows.Count >= 2)
                    {
                        numCartridges = dataSet.Tables["Cassette"].Rows.Count;

                        for (int i = 0; i < numCartridges; i++)
                        {
                            dataRow = dataSet.Tables["Cassette"].Rows[i];
                            if (dataRow.Table.Columns.Contains("name"))
                            {
                                cartridgeNames[i] = dataRow["name"].ToString();
                            }
                            if (dataRow.Table.Columns.Contains("remainingMatl"))
                            {
                                // Double.Parse here uses the current culture, unlike the invariant
                                // integer parses above.
                                cartridgeMaterial[i] = Double.Parse(dataRow["remainingMatl"].ToString());
                            }
                            // A missing status column counts as not loaded. Upper-casing makes the
                            // test case-insensitive, so "not loaded" or "?" blanks the name and
                            // sets the material to zero.
                            string cartridgeStatus = "NOT LOADED";
                            if (dataRow.Table.Columns.Contains("status"))
                            {
                                cartridgeStatus = dataRow["status"].ToString().ToUpper(CultureInfo.InvariantCulture);
                            }
                            // clear out names that are not loaded
                            if (cartridgeStatus.Equals("NOT LOADED") || cartridgeStatus.Equals("?"))
                            {
                                cartridgeNames[i] = "";
                                cartridgeMaterial[i] = 0;
                            }
                        }
                        foundMaterialInfo = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterServicesControl.PrinterInfoFromDataSet(), extracting info from DataSet, [{0}]", ex.ToString()));
            }

            // make the form
            if (!_printerInfoVisible)
            {
                // A new form is built only when none is showing, and its Closed event resets
                // _printerInfoVisible. An open form is reused, and cleared first when it shows
                // another modeler, so rows from two printers are never mixed.
                _pPrinterInfo = new PrinterInfoForm(_displayUnits, _bIncludeOperationOdometers);
                _pPrinterInfo.Closed += OnPrinterInfoClosed;
            }
            else if (!String.Equals(modelerInfo.ModelerName, (_pPrinterInfo as PrinterInfoForm).ModelerName))
            {
                (_pPrinterInfo as PrinterInfoForm).ClearAll();
            }

            printerInfoForm = _pPrinterInfo as PrinterInfoForm;

            // if we are using an override, make sure we display the displayed strings in the correct language
            if (RaldezaUtil.UseUICultureOverride)
            {
                _rmStr = RaldezaUtil.GetStringResources();
            }

            // Title and name are set on every refresh, so a reused form switches to the current
            // modeler.
            printerInfoForm.SetTitle(String.Format(_rmStr.GetString("PrinterServices.ModelerInformation"), modelerName));
            printerInfoForm.ModelerName = modelerName;

            // The version line concatenates the Version and Build resource formats, each only when
            // its value is non-empty. With both present it holds the product version followed by
            // the controller build.
            if (!controllerVersion.Equals("") || !productVersion.Equals(""))
            {
                StringBuilder swVersion = new StringBuilder(40);
                if (!productVersion.Equals(""))
                {
                    swVersion.AppendFormat(_rmStr.GetString("PrinterServices.Version"), productVersion);
                }
                if (!controllerVersion.Equals(""))
                {
                    swVersion.AppendFormat(_rmStr.GetString("PrinterServices.Build"), controllerVersion);
                }
                printerInfoForm.SWVersion = swVersion.ToString();
            }
            if (!modelerType.Equals(""))
            {
                printerInfoForm.ModelerType = Modeler.DisplayTypeFromInternalMType(modelerType);
                // For UPrint-class types, two cartridges are labelled M1 and S1, and four are
                // labelled M1, M2, S1 and S2. Any other count leaves the labels empty. Other types
                // label only the first two slots, as model and support.
                if (Module1.isModelerUPrintClassChar(modelerType))
                {
                    printerInfoForm.BayHeader = _rmStr.GetString("PrinterServices.Carrier");
                    if (numCartridges == 2)
                    {
                        materialNames[0] = "M1";
                        materialNames[1] = "S1";
                    }
                    else if (numCartridges == 4)
                    {
                        materialNames[0] = "M1";
                        materialNames[1] = "M2";
                        materialNames[2] = "S1";
                        materialNames[3] = "S2";
                    }
                }
                else
                {
                    printerInfoForm.BayHeader = _rmStr.GetString("PrinterServices.Cartridge");
                    materialNames[0] = _rmStr.GetString("PrinterServices.Model");
                    materialNames[1] = _rmStr.GetString("PrinterServices.Support");
                }
            }
            else
            {
                // With no type known, only the bay header is set, and the material labels stay
                // empty.
                printerInfoForm.BayHeader = _rmStr.GetString("PrinterServices.Cartridge");
            }
            // The detailed explanation, localized by LocalizeDetailStatusString, takes precedence
            // over the plain state string.
            if (!statusExplanation.Equals(""))
            {
                printerInfoForm.ModelerStatus = ModelerStateUtil.LocalizeDetailStatusString(statusExplanation);
            }
            else if (!modelerState.Equals(""))
            {
                printerInfoForm.ModelerStatus = ModelerStateUtil.LocalizeStatusString(modelerState);
            }

            if (!productSerialNumber.Equals(""))
            {
                printerInfoForm.SerialNumber = productSerialNumber;
            }
            // Temperatures are shown only when all six readings were supplied. The table is
            // cleared first, so repeated refreshes replace the rows instead of adding more. Each
            // row gets the current reading and then the set point, for example envelope 75 and 80.
            if ((envelopeCurrentTemp >= 0) && (envelopeSetTemp >= 0) && (partCurrentTemp >= 0) && (partSetTemp >= 0)
                && (supportCurrentTemp >= 0) && (supportSetTemp >= 0))
            {
                printerInfoForm.ClearTempInfo();
                int localEnvelopeSetTemp = envelopeSetTemp;
                int localEnvelopeCurrentTemp = envelopeCurrentTemp;
                printerInfoForm.AddTempInfo(_rmStr.GetString("PrinterServices.Envelope"),
                                            localEnvelopeCurrentTemp.ToString(), localEnvelopeSetTemp.ToString());
                int localPartSetTemp = partSetTemp;
                int localPartCurrentTemp = partCurrentTemp;
                printerInfoForm.AddTempInfo(_rmStr.GetString("PrinterServices.ModelHead"),
                                            localPartCurrentTemp.ToString(), localPartSetTemp.ToString());
                int localSupportSetTemp = supportSetTemp;
                int localSupportCurrentTemp = supportCurrentTemp;
                printerInfoForm.AddTempInfo(_rmStr.GetString("PrinterServices.SupportHead"),
                                            localSupportCurrentTemp.ToString(), localSupportSetTemp.ToString());
            }

            // && binds tighter than ||, so this block runs when all three odometers are present on
            // an H-class type, or for any S-class type whatever the odometer values. Each row
            // inside has its own non-negative check.
            if ((runTimeOdometer >= 0) && (buildTimeOdometer >= 0) && (tipTimeOdometer >= 0)
                && Module1.isModelerHClassChar(modelerType) || Module1.isModelerSClassChar(modelerType))
            {
                printerInfoForm.ClearOdometerInfo();
                if (_bIncludeOperationOdometers && (runTimeOdometer >= 0))
                {
                    // Odometer values are seconds, so 3700 becomes a TimeSpan of 1 hour, 1 minute
                    // and 40 seconds.
                    TimeSpan runTspan = TimeSpan.FromSeconds(runTimeOdometer);
                    printerInfoForm.AddOdoInfo(_rmStr.GetString("PrinterServices.Operational"), runTspan);
                }
                if (_bIncludeOperationOdometers && (buildTimeOdometer >= 0))
                {
                    TimeSpan buildTspan = TimeSpan.FromSeconds(buildTimeOdometer);
                    printerInfoForm.AddOdoInfo(_rmApp.GetString("PrinterServices.Printing"), buildTspan);
                }
                // The tip odometer row is added only for H-class types.
                if ((tipTimeOdometer >= 0) && (Module1.isModelerHClassChar(modelerType)))
                {
                    TimeSpan tipTspan = TimeSpan.FromSeconds(tipTimeOdometer);
                    printerInfoForm.AddOdoInfo(_rmStr.GetString("PrinterServices.Tip"), tipTspan);
                }
            }

            // One material row per counted cartridge, with negative remaining amounts shown as 0.
            // The material list is cleared first, so a refresh does not duplicate rows.
            if (foundMaterialInfo)
            {
                printerInfoForm.ClearMaterialInfo();
                for (int i = 0; i < numCartridges; i++)
                {
                    if (cartridgeMaterial[i] < 0)
                    {
                        cartridgeMaterial[i] = 0;
                    }
                    printerInfoForm.AddMaterialInfo(materialNames[i], cartridgeNames[i], cartridgeMaterial[i]);
                }
            }
        }


        /// <summary>
        /// Same flow as PrinterInfoFromDataSet, but for TClassInfoForm, with extra tip,
        /// material-list and volume-odometer sections. The type-specific table is Mariner for
        /// P-class types, otherwise solo, otherwise a table named after the modeler type for
        /// T-class types. Missing values stay at -1 or empty, and their sections are skipped.
        /// </summary>
        private void TClassInfoFromDataSet(DataSet dataSet, ModelerInfo modelerInfo)
        {
            TClassInfoForm tClassInfoForm;
            DataRow dataRow;
            int i;

            // needed to clear out unused information
            string[] materialNames = new string[4];
            materialNames[0] = "";
            materialNames[1] = "";
            materialNames[2] = "";
            materialNames[3] = "";
            double[] cartridgeMaterial = new double[4];
            cartridgeMaterial[0] = -1;
            cartridgeMaterial[1] = -1;
            cartridgeMaterial[2] = -1;
            cartridgeMaterial[3] = -1;

            string modelerName = modelerInfo.ModelerName;

            int envelopeSetTemp = -1;
            int envelopeCurrentTemp = -1;
            int partSetTemp = -1;
            int partCurrentTemp = -1;
            int supportSetTemp = -1;
            int supportCurrentTemp = -1;
            // Tip odometers are doubles. For P-class types they are seconds shown as a time; for
            // other types they are shown as volumes.
            double modelTipOdometer = -1;
            double supportTipOdometer = -1;

            string modelerType = modelerInfo.ModelerType;
            string modelerState = modelerInfo.ModelerStatus;
            string controllerVersion = "";
            string productVersion = "";
            string productSerialNumber = "";
            string statusExplanation = "";
            string partTip = "";
            string supportTip = "";
            string materialList = "";

            bool foundMaterialInfo = false;
            StringBuilder status = new StringBuilder(100);
            StringBuilder stdout = new StringBuilder(100);

            try
            {
                // First extract info from the data set
                if (dataSet.Tables.Contains("ExtractedStatus") && dataSet.Tables["ExtractedStatus"].Rows.Count > 0)
                {
                    // only need the first row
                    dataRow = dataSet.Tables["ExtractedStatus"].Rows[0];
                    if (dataRow.Table.Columns.Contains("currentModeler"))
                    {
                        modelerName = dataRow["currentModeler"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("controllerVersion"))
                    {
                        controllerVersion = dataRow["controllerVersion"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("statusExplanation"))
                    {
                        char[] trimChars = { ' ', ':' };
                        statusExplanation = dataRow["statusExplanation"].ToString().TrimEnd(trimChars);
                    }
                }

                if (dataSet.Tables.Contains("General") && dataSet.Tables["General"].Rows.Count > 0)
                {
                    // only need the first row
                    dataRow = dataSet.Tables["General"].Rows[0];
                    if (dataRow.Table.Columns.Contains("modelerType"))
                    {
                        modelerType = dataRow["modelerType"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("modelerStatus"))
                    {
                        modelerState = dataRow["modelerStatus"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("envelopeCurrentTemp"))
                    {
                        envelopeCurrentTemp = Int32.Parse(dataRow["envelopeCurrentTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("envelopeSetTemp"))
                    {
                        envelopeSetTemp = Int32.Parse(dataRow["envelopeSetTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("partCurrentTemp"))
                    {
                        partCurrentTemp = Int32.Parse(dataRow["partCurrentTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("partSetTemp"))
                    {
                        partSetTemp = Int32.Parse(dataRow["partSetTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("supportCurrentTemp"))
                    {
                        supportCurrentTemp = Int32.Parse(dataRow["supportCurrentTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("supportSetTemp"))
                    {
                        supportSetTemp = Int32.Parse(dataRow["supportSetTemp"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("partTip"))
                    {
                        partTip = dataRow["partTip"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("supportTip"))
                    {
                        supportTip = dataRow["supportTip"].ToString();
                    }
                }

                // The branches are exclusive. A P-class type never reads solo or the type-named
                // table, even when Mariner is absent.
                if (Module1.isModelerPClassChar(modelerType))
                {
                    // check for printer data sets
                    if (dataSet.Tables.Contains("Mariner") && dataSet.Tables["Mariner"].Rows.Count > 0)
                    {
                        // only need the first row
                        dataRow = dataSet.Tables["Mariner"].Rows[0];
                        if (dataRow.Table.Columns.Contains("tipTimeOdometer"))
                        {
                            modelTipOdometer = Double.Parse(dataRow["tipTimeOdometer"].ToString(), CultureInfo.InvariantCulture);
                        }
                        if (dataRow.Table.Columns.Contains("productVersion"))
                        {
                            productVersion = dataRow["productVersion"].ToString();
                        }
                        if (dataRow.Table.Columns.Contains("productSerialNumber"))
                        {
                            productSerialNumber = dataRow["productSerialNumber"].ToString();
                        }
                    }
                }
                else if (dataSet.Tables.Contains("solo") && dataSet.Tables["solo"].Rows.Count > 0)
                {
                    // only need the first row
                    dataRow = dataSet.Tables["solo"].Rows[0];
                    if (dataRow.Table.Columns.Contains("productSerialNumber"))
                    {
                        productSerialNumber = dataRow["productSerialNumber"].ToString();
                    }
                }
                else if (Module1.isModelerTClassChar(modelerType) && dataSet.Tables.Contains(modelerType) && dataSet.Tables[modelerType].Rows.Count > 0)
                {
                    // only need the first row
                    dataRow = dataSet.Tables[modelerType].Rows[0];
                    if (dataRow.Table.Columns.Contains("modelTipOdometer"))
                    {
                        modelTipOdometer = Double.Parse(dataRow["modelTipOdometer"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("supportTipOdometer"))
                    {
                        supportTipOdometer = Double.Parse(dataRow["supportTipOdometer"].ToString(), CultureInfo.InvariantCulture);
                    }
                    if (dataRow.Table.Columns.Contains("materials"))
                    {
                        materialList = dataRow["materials"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("productSerialNumber"))
                    {
                        productSerialNumber = dataRow["productSerialNumber"].ToString();
                    }
                }               

                // check for Material info
                if (dataSet.Tables.Contains("Cassette") && dataSet.Tables["Cassette"].Rows.Count >= 2)
                {
                    foundMaterialInfo = true;

                    for (int j = 0; j < dataSet.Tables["Cassette"].Rows.Count; j++)
                    {
                        dataRow = dataSet.Tables["Cassette"].Rows[j];
                        if (dataRow.Table.Columns.Contains("name"))
                        {
                            materialNames[j] = dataRow["name"].ToString();
                        }
                        if (dataRow.Table.Columns.Contains("remainingMatl"))
                        {
                            cartridgeMaterial[j] = Double.Parse(dataRow["remainingMatl"].ToString());
                        }
                        string cartridgeStatus = "NOT LOADED";
                        if (dataRow.Table.Columns.Contains("status"))
                        {
                            cartridgeStatus = dataRow["status"].ToString();
                        }
                        if (cartridgeStatus.Equals("NOT LOADED") || materialNames[j].Equals("?") || materialNames[j].Equals(""))
                        {
                            materialNames[j] = "Not Loaded";
                            cartridgeMaterial[j] = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterServicesControl.TClassInfoFromDataSet, [{0}]", ex.ToString()));
            }

            // make the form
            if (!_printerInfoVisible)
            {
                // Same reuse rule as PrinterInfoFromDataSet: a new form only when none is showing,
                // and a cleared one when the modeler name differs.
                _pPrinterInfo = new TClassInfoForm(_displayUnits);
                _pPrinterInfo.Closed += OnPrinterInfoClosed;
            }
            else if (!String.Equals(modelerInfo.ModelerName, (_pPrinterInfo as TClassInfoForm).ModelerName))
            {
                (_pPrinterInfo as TClassInfoForm).ClearAll();
            }

            tClassInfoForm = _pPrinterInfo as TClassInfoForm;
            tClassInfoForm.SetTitle(String.Format(_rmStr.GetString("PrinterServices.ModelerInformation"), modelerName));
            tClassInfoForm.ModelerName = modelerName;

            // P-class types show Version plus Build. QM-class types wrap the controller version in
            // the Build format, and any other type shows the raw controller version.
            if (Module1.isModelerPClassChar(modelerType))
            {
                if (!controllerVersion.Equals("") || !productVersion.Equals(""))
                {
                    StringBuilder swVersion = new StringBuilder(40);
                    if (!productVersion.Equals(""))
                    {
                        swVersion.AppendFormat(_rmStr.GetString("PrinterServices.Version"), productVersion);
                    }
                    if (!controllerVersion.Equals(""))
                    {
                        swVersion.AppendFormat(_rmStr.GetString("PrinterServices.Build"), controllerVersion);
                    }
                    tClassInfoForm.SWVersion = swVersion.ToString();
                }
            }
            else
            {
                if (!controllerVersion.Equals(""))
                {
                    if (Module1.isModelerQMClassChar(modelerType))
                    {
                        tClassInfoForm.SWVersion = String.Format(_rmStr.GetString("PrinterServices.Build"), controllerVersion);
                    }
                    else
                    {
                        tClassInfoForm.SWVersion = controllerVersion;
                    }
                }
            }
            if (!modelerType.Equals(""))
            {
                tClassInfoForm.ModelerType = Modeler.DisplayTypeFromInternalMType(modelerType);
            }
            if (!statusExplanation.Equals(""))
            {
                tClassInfoForm.ModelerStatus = ModelerStateUtil.LocalizeDetailStatusString(statusExplanation);
            }
            else if (!modelerState.Equals(""))
            {
                tClassInfoForm.ModelerStatus = ModelerStateUtil.LocalizeStatusString(modelerState);
            }
            // When the data set has no serial number, the one held by ModelerInfo is used; leading
            // spaces are then trimmed before display.
            if (productSerialNumber.Equals("") && !String.Equals(modelerInfo.ModelerSerialNumber, ""))
            {
                productSerialNumber = modelerInfo.ModelerSerialNumber;
            }

            if (!productSerialNumber.Equals(""))
            {
                char[] trimChar = { ' ' };
                tClassInfoForm.SerialNumber = productSerialNumber.TrimStart(trimChar);
            }

            // Not all printers return "materials" in their status dataset.
            if (Module1.isModelerVT2ClassChar(modelerType) && String.Equals("", materialList))
            {
                // Reads the imported _modelerInfo rather than the modelerInfo parameter. Every
                // caller in this class passes _modelerInfo, so the two are the same object.
                materialList = _modelerInfo.Materials;
            }
            // Otherwise ask for the material list directly.
            else if (String.Equals("", materialList))
            {
                StringBuilder matList = new StringBuilder(100);

                // When the status carried no list, the admin channel is asked synchronously, with
                // a 100-character reply buffer.
                Module1.doAdminCmd("modelMaterialList", matList, matList.Capacity);
                materialList = matList.ToString();
            }

            if (!materialList.Equals(""))
            {
                char[] trimChars = { ' ' };
                // Trailing spaces are dropped and each remaining space becomes a comma and a
                // space, so "ABS PC " is shown as "ABS, PC".
                tClassInfoForm.ModelMaterial = materialList.TrimEnd(trimChars).Replace(" ", ", ");
            }

            if ((envelopeCurrentTemp >= 0) && (envelopeSetTemp >= 0) && (partCurrentTemp >= 0) && (partSetTemp >= 0)
                && (supportCurrentTemp >= 0) && (supportSetTemp >= 0))
            {
                tClassInfoForm.ClearTempInfo();
                int localEnvelopeSetTemp = envelopeSetTemp;
                int localEnvelopeCurrentTemp = envelopeCurrentTemp;
                tClassInfoForm.AddTempInfo(_rmStr.GetString("PrinterServices.Envelope"),
                                            localEnvelopeCurrentTemp.ToString(), localEnvelopeSetTemp.ToString());
                int localPartSetTemp = partSetTemp;
                int localPartCurrentTemp = partCurrentTemp;
                tClassInfoForm.AddTempInfo(_rmStr.GetString("PrinterServices.ModelHead"),
                                            localPartCurrentTemp.ToString(), localPartSetTemp.ToString());
                int localSupportSetTemp = supportSetTemp;
                int localSupportCurrentTemp = supportCurrentTemp;
                tClassInfoForm.AddTempInfo(_rmStr.GetString("PrinterServices.SupportHead"),
                                            localSupportCurrentTemp.ToString(), localSupportSetTemp.ToString());
            }

            // For P-class types the odometer list is cleared only when the tip odometer is
            // positive, and a time row is added for H-class types when it is zero or more. For
            // other types each tip odometer is listed as a volume only when positive.
            if (Module1.isModelerPClassChar(modelerType))
            {
                if (modelTipOdometer > 0)
                {
                    tClassInfoForm.ClearOdometerInfo();
                }

                if ((modelTipOdometer >= 0) && (Module1.isModelerHClassChar(modelerType)))
                {
                    TimeSpan tipTspan = TimeSpan.FromSeconds(modelTipOdometer);
                    tClassInfoForm.AddTimeOdoInfo(_rmStr.GetString("PrinterServices.Tip"), tipTspan);
                }
            }
            else
            {
                if ((modelTipOdometer > 0) || (supportTipOdometer > 0))
                {
                    tClassInfoForm.ClearOdometerInfo();
                }

                if (modelTipOdometer > 0)
                {
                    tClassInfoForm.AddVolumeOdoInfo(_rmStr.GetString("PrinterServices.ModelTip"), modelTipOdometer);
                }
                if (supportTipOdometer > 0)
                {
                    tClassInfoForm.AddVolumeOdoInfo(_rmStr.GetString("PrinterServices.SupportTip"), supportTipOdometer);
                }
            }

            // Tip rows are rebuilt only when at least one tip value arrived, so an absent pair
            // leaves the earlier rows in place.
            if (!String.Equals(partTip, "") || !String.Equals(supportTip, ""))
            {
                tClassInfoForm.ClearTipInfo();
                if (!String.Equals(partTip, ""))
                {
                    tClassInfoForm.AddTipInfo(_rmStr.GetString("PrinterServices.Model"), partTip);
                }
                if (!String.Equals(supportTip, ""))
                {
                    tClassInfoForm.AddTipInfo(_rmStr.GetString("PrinterServices.Support"), supportTip);
                }
            }

            if (foundMaterialInfo)
            {
                tClassInfoForm.ClearMaterialInfo();
                // Walks all four slots. By this point loaded and unloaded rows both carry a name,
                // so empty names mark slots beyond the Cassette row count, and those are skipped.
                i = 0;
                do
                {
                    if (!String.Equals(materialNames[i], ""))
                    {
                        if (cartridgeMaterial[i] < 0)
                        {
                            cartridgeMaterial[i] = 0;
                        }
                        tClassInfoForm.AddMaterialInfo(materialNames[i], cartridgeMaterial[i]);
                    }
                    i++;
                } while (i < 4);
            }

        }
        /// <summary>
        /// Runs on each ModelerStatusDataChangeEvent and refreshes the info form from the latest
        /// polled DataSet, but only while the form is showing.
        /// </summary>
        private void StatusPollEventHandler(object subj, object owner)
        {
            bool bTrue = true;
            if (_printerInfoVisible == bTrue)
            {
                DataSet dataSet = _modelerStatusData.DataSet;
                InfoFromDataSet(dataSet, _modelerInfo);
            }
        }

        /// <summary>
        /// Reacts only when the status text is exactly "Disconnected". It then refreshes the title,
        /// name, type and localized state from ModelerInfo alone and leaves the other sections as
        /// they were. Other status changes reach the form through StatusPollEventHandler.
        /// </summary>
        private void ModelerStatusEventHandler(object subj, object owner)
        {
            bool bTrue = true;
            if (_printerInfoVisible == bTrue)
            {
                if (_modelerInfo.ModelerStatus.Equals("Disconnected"))
                {
                    // Same product test as InfoFromDataSet, so the cast matches the form type
                    // created there.
                    if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
                    {
                        TClassInfoForm tClassInfoForm = _pPrinterInfo as TClassInfoForm;
                        tClassInfoForm.SetTitle(String.Format(_rmStr.GetString("PrinterServices.ModelerInformation"), _modelerInfo.ModelerName));
                        tClassInfoForm.ModelerName = _modelerInfo.ModelerName;
                        tClassInfoForm.ModelerType = Modeler.DisplayTypeFromInternalMType(_modelerInfo.ModelerType);
                        tClassInfoForm.ModelerStatus = ModelerStateUtil.ModelerStateToLocalizedString(_modelerInfo.ModelerState);
                    }
                    else
                    {
                        PrinterInfoForm printerInfoForm = _pPrinterInfo as PrinterInfoForm;
                        printerInfoForm.SetTitle(String.Format(_rmStr.GetString("PrinterServices.ModelerInformation"), _modelerInfo.ModelerName));
                        printerInfoForm.ModelerName = _modelerInfo.ModelerName;
                        printerInfoForm.ModelerType = Modeler.DisplayTypeFromInternalMType(_modelerInfo.ModelerType);
                        printerInfoForm.ModelerStatus = ModelerStateUtil.ModelerStateToLocalizedString(_modelerInfo.ModelerState);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the flag stops the refresh handlers, and the next About click builds a new
        /// form.
        /// </summary>
        private void OnPrinterInfoClosed(object sender, EventArgs e)
        {
            _printerInfoVisible = false;
        }

        /// <summary>
        /// Forwards grid settings changes to the host, keeping the grid as sender.
        /// </summary>
        private void SettingsChangedHandler(object sender)
        {
            raise_SettingsChangedEvent(sender);
        }

        /// <summary>
        /// Creates every child control, applies localized text and layout through
        /// ComponentResourceManager, wires the click handlers and nests the grid inside
        /// gbcExpandedHistory. Layout is suspended while properties are set, and the grid's
        /// BeginInit and EndInit bracket its setup. bcCalibration and bcReportProblem both go to
        /// bcConstruction_Click, and bcExpandedExport shares bcExportHistory_Click. The Load
        /// handler fills the grid with empty columns.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager componentResource = new ComponentResourceManager(typeof(PrinterServicesControl));
            this.gbcMaintenance = new ClippedPanel();
            this.bcSetup = new System.Windows.Forms.Button();
            this.bc3DPrinterUpdate = new System.Windows.Forms.Button();
            this.bcOnlineInfo = new System.Windows.Forms.Button();
            this.bcCalibration = new System.Windows.Forms.Button();
            this.bcAbout = new System.Windows.Forms.Button();
            this.gbcAdministration = new ClippedPanel();
            this.bc3DPrinterLog = new System.Windows.Forms.Button();
            this.bcExportConfig = new System.Windows.Forms.Button();
            this.bcReportProblem = new System.Windows.Forms.Button();
            this.bc3DPrinterPassword = new System.Windows.Forms.Button();
            this.bc3DPrintTime = new System.Windows.Forms.Button();
            this.bcExportHistory = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.dgJobLog = new ConfigDataGrid();
            this.tsJobLogStyle = new System.Windows.Forms.DataGridTableStyle();
            this.tbcolJobName = new DataGridROTextColumn();
            this.tbcolOwner = new DataGridROTextColumn();
            this.tbcolStarted = new DataGridROTextColumn();
            this.tbcolFinish = new DataGridROTextColumn();
            this.tbcolDuration = new DataGridRODurationColumn();
            this.tbcolEstTime = new DataGridRODurationColumn();
            this.tbcolStatus = new DataGridROTextColumn();
            this.tbcolModelTip = new DataGridROTextColumn();
            this.tbcolModelMatl = new DataGridROTextColumn();
            this.tbcolModelVol = new DataGridROTextColumn();
            this.tbcolSupportVol = new DataGridROTextColumn();
            this.tbcolPackList = new DataGridROTextColumn();
            this.bcExpandedExport = new System.Windows.Forms.Button();
            this.bcDeleteLog = new System.Windows.Forms.Button();
            this.bcCloseHistory = new System.Windows.Forms.Button();
            this.gbcExpandedHistory = new ClippedPanel();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.gbcMaintenance.SuspendLayout();
            this.gbcAdministration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgJobLog)).BeginInit();
            this.gbcExpandedHistory.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbcMaintenance
            // 
            componentResource.ApplyResources(this.gbcMaintenance, "gbcMaintenance");
            this.gbcMaintenance.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcMaintenance.ClipBottomLeft = false;
            this.gbcMaintenance.ClipBottomRight = false;
            this.gbcMaintenance.ClipTopLeft = false;
            this.gbcMaintenance.ClipTopRight = false;
            this.gbcMaintenance.ColoredBorder = false;
            this.gbcMaintenance.Controls.Add(bcSetup);
            this.gbcMaintenance.Controls.Add(bc3DPrinterUpdate);
            this.gbcMaintenance.Controls.Add(bcOnlineInfo);
            this.gbcMaintenance.Controls.Add(bcCalibration);
            this.gbcMaintenance.Controls.Add(bcAbout);
            this.gbcMaintenance.Name = "gbcMaintenance";
            // 
            // bcSetup
            // 
            componentResource.ApplyResources(this.bcSetup, "bcSetup");
            this.bcSetup.Name = "bcSetup";
            this.toolTip1.SetToolTip(this.bcSetup, componentResource.GetString("bcSetup.ToolTip"));
            this.bcSetup.Click += new System.EventHandler(this.bcSetup_Click);
            // 
            // bc3DPrinterUpdate
            // 
            componentResource.ApplyResources(this.bc3DPrinterUpdate, "bc3DPrinterUpdate");
            this.bc3DPrinterUpdate.Name = "bc3DPrinterUpdate";
            this.toolTip1.SetToolTip(this.bc3DPrinterUpdate, componentResource.GetString("bc3DPrinterUpdate.ToolTip"));
            this.bc3DPrinterUpdate.Click += new System.EventHandler(this.bc3DPrinterUpdate_Click);
            // 
            // bcOnlineInfo
            // 
            componentResource.ApplyResources(this.bcOnlineInfo, "bcOnlineInfo");
            this.bcOnlineInfo.Name = "bcOnlineInfo";
            this.toolTip1.SetToolTip(this.bcOnlineInfo, componentResource.GetString("bcOnlineInfo.ToolTip"));
            this.bcOnlineInfo.Click += new System.EventHandler(this.bcOnlineInfo_Click);
            // 
            // bcCalibration
            // 
            componentResource.ApplyResources(this.bcCalibration, "bcCalibration");
            this.bcCalibration.Name = "bcCalibration";
            this.toolTip1.SetToolTip(this.bcCalibration, componentResource.GetString("bcCalibration.ToolTip"));
            this.bcCalibration.Click += new System.EventHandler(this.bcConstruction_Click);
            // 
            // bcAbout
            // 
            componentResource.ApplyResources(this.bcAbout, "bcAbout");
            this.bcAbout.Name = "bcAbout";
            this.toolTip1.SetToolTip(this.bcAbout, componentResource.GetString("bcAbout.ToolTip"));
            this.bcAbout.Click += new System.EventHandler(this.bcAbout_Click);
            // 
            // gbcAdministration
            // 
            componentResource.ApplyResources(this.gbcAdministration, "gbcAdministration");
            this.gbcAdministration.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcAdministration.ClipBottomLeft = false;
            this.gbcAdministration.ClipBottomRight = false;
            this.gbcAdministration.ClipTopLeft = false;
            this.gbcAdministration.ClipTopRight = false;
            this.gbcAdministration.ColoredBorder = false;
            this.gbcAdministration.Controls.Add(this.bc3DPrinterLog);
            this.gbcAdministration.Controls.Add(this.bcExportConfig);
            this.gbcAdministration.Controls.Add(this.bcReportProblem);
            this.gbcAdministration.Controls.Add(this.bc3DPrinterPassword);
            this.gbcAdministration.Controls.Add(this.bc3DPrintTime);
            this.gbcAdministration.Controls.Add(this.bcExportHistory);
            this.gbcAdministration.Name = "gbcAdministration";
            // 
            // bc3DPrinterLog
            // 
            this.bc3DPrinterLog.BackColor = System.Drawing.SystemColors.Control;
            componentResource.ApplyResources(this.bc3DPrinterLog, "bc3DPrinterLog");
            this.bc3DPrinterLog.Name = "bc3DPrinterLog";
            this.toolTip1.SetToolTip(this.bc3DPrinterLog, componentResource.GetString("bc3DPrinterLog.ToolTip"));
            this.bc3DPrinterLog.UseVisualStyleBackColor = false;
            this.bc3DPrinterLog.Click += new System.EventHandler(this.bc3DPrinterLog_Click);
            // 
            // bcExportConfig
            // 
            componentResource.ApplyResources(this.bcExportConfig, "bcExportConfig");
            this.bcExportConfig.Name = "bcExportConfig";
            this.toolTip1.SetToolTip(this.bcExportConfig, componentResource.GetString("bcExportConfig.ToolTip"));
            this.bcExportConfig.Click += new System.EventHandler(this.bcExportConfig_Click);
            // 
            // bcReportProblem
            // 
            componentResource.ApplyResources(this.bcReportProblem, "bcReportProblem");
            this.bcReportProblem.Name = "bcReportProblem";
            this.toolTip1.SetToolTip(this.bcReportProblem, componentResource.GetString("bcReportProblem.ToolTip"));
            this.bcReportProblem.Click += new System.EventHandler(this.bcConstruction_Click);
            // 
            // bc3DPrinterPassword
            // 
            componentResource.ApplyResources(this.bc3DPrinterPassword, "bc3DPrinterPassword");
            this.bc3DPrinterPassword.Name = "bc3DPrinterPassword";
            this.toolTip1.SetToolTip(this.bc3DPrinterPassword, componentResource.GetString("bc3DPrinterPassword.ToolTip"));
            this.bc3DPrinterPassword.Click += new System.EventHandler(this.bc3DPrinterPassword_Click);
            // 
            // bc3DPrintTime
            // 
            componentResource.ApplyResources(this.bc3DPrintTime, "bc3DPrintTime");
            this.bc3DPrintTime.Name = "bc3DPrintTime";
            this.toolTip1.SetToolTip(this.bc3DPrintTime, componentResource.GetString("bc3DPrintTime.ToolTip"));
            this.bc3DPrintTime.Click += new System.EventHandler(this.bc3DPrintTime_Click);
            // 
            // bcExportHistory
            // 
            componentResource.ApplyResources(this.bcExportHistory, "bcExportHistory");
            this.bcExportHistory.Name = "bcExportHistory";
            this.toolTip1.SetToolTip(this.bcExportHistory, componentResource.GetString("bcExportHistory.ToolTip"));
            this.bcExportHistory.Click += new System.EventHandler(this.bcExportHistory_Click);
            // 
            // dgJobLog
            // 
            this.dgJobLog.AlternatingBackColor = System.Drawing.Color.LightGray;
            componentResource.ApplyResources(this.dgJobLog, "dgJobLog");
            this.dgJobLog.BackColor = System.Drawing.Color.DarkGray;
            this.dgJobLog.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgJobLog.CaptionBackColor = System.Drawing.Color.FromArgb(255, 75, 75);
            this.dgJobLog.CaptionForeColor = System.Drawing.Color.White;
            this.dgJobLog.DataMember = "";
            this.dgJobLog.DragColumnDisplay = DragColumnDisplayMode.HeaderOnlyForFocus;
            this.dgJobLog.ForeColor = System.Drawing.Color.Black;
            this.dgJobLog.GridLineColor = System.Drawing.Color.Black;
            this.dgJobLog.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
            this.dgJobLog.HeaderBackColor = System.Drawing.Color.Silver;
            this.dgJobLog.HeaderFont = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dgJobLog.HeaderForeColor = System.Drawing.Color.Black;
            this.dgJobLog.LinkColor = System.Drawing.Color.Navy;
            this.dgJobLog.Name = "dgJobLog";
            this.dgJobLog.ParentRowsBackColor = System.Drawing.Color.White;
            this.dgJobLog.ParentRowsForeColor = System.Drawing.Color.Black;
            this.dgJobLog.ParentRowsVisible = false;
            this.dgJobLog.RowHeadersVisible = false;
            this.dgJobLog.RowHeaderWidth = 10;
            this.dgJobLog.RowSelectable = false;
            this.dgJobLog.SelectionBackColor = System.Drawing.Color.Navy;
            this.dgJobLog.SelectionForeColor = System.Drawing.Color.White;
            this.dgJobLog.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.tsJobLogStyle});
            this.toolTip1.SetToolTip(this.dgJobLog, componentResource.GetString("dgJobLog.ToolTip"));
            // 
            // tsJobLogStyle
            // 
            componentResource.ApplyResources(this.tsJobLogStyle, "tsJobLogStyle");
            this.tsJobLogStyle.DataGrid = this.dgJobLog;
            this.tsJobLogStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.tbcolJobName,
            this.tbcolOwner,
            this.tbcolStarted,
            this.tbcolFinish,
            this.tbcolDuration,
            this.tbcolEstTime,
            this.tbcolStatus,
            this.tbcolModelTip,
            this.tbcolModelMatl,
            this.tbcolModelVol,
            this.tbcolSupportVol,
            this.tbcolPackList});
            // 
            // tbcolJobName
            // 
            componentResource.ApplyResources(this.tbcolJobName, "tbcolJobName");
            // 
            // tbcolOwner
            // 
            componentResource.ApplyResources(this.tbcolOwner, "tbcolOwner");
            // 
            // tbcolStarted
            // 
            componentResource.ApplyResources(this.tbcolStarted, "tbcolStarted");
            // 
            // tbcolFinish
            // 
            componentResource.ApplyResources(this.tbcolFinish, "tbcolFinish");
            // 
            // tbcolDuration
            // 
            componentResource.ApplyResources(this.tbcolDuration, "tbcolDuration");
            // 
            // tbcolEstTime
            // 
            componentResource.ApplyResources(this.tbcolEstTime, "tbcolEstTime");
            // 
            // tbcolStatus
            // 
            componentResource.ApplyResources(this.tbcolStatus, "tbcolStatus");
            // 
            // tbcolModelTip
            // 
            componentResource.ApplyResources(this.tbcolModelTip, "tbcolModelTip");
            // 
            // tbcolModelMatl
            // 
            componentResource.ApplyResources(this.tbcolModelMatl, "tbcolModelMatl");
            // 
            // tbcolModelVol
            // 
            componentResource.ApplyResources(this.tbcolModelVol, "tbcolModelVol");
            // 
            // tbcolSupportVol
            // 
            componentResource.ApplyResources(this.tbcolSupportVol, "tbcolSupportVol");
            // 
            // tbcolPackList
            // 
            componentResource.ApplyResources(this.tbcolPackList, "tbcolPackList");
            // 
            // bcExpandedExport
            // 
            componentResource.ApplyResources(this.bcExpandedExport, "bcExpandedExport");
            this.bcExpandedExport.Name = "bcExpandedExport";
            this.toolTip1.SetToolTip(this.bcExpandedExport, componentResource.GetString("bcExpandedExport.ToolTip"));
            this.bcExpandedExport.Click += new System.EventHandler(this.bcExportHistory_Click);
            // 
            // bcDeleteLog
            // 
            componentResource.ApplyResources(this.bcDeleteLog, "bcDeleteLog");
            this.bcDeleteLog.Name = "bcDeleteLog";
            this.toolTip1.SetToolTip(this.bcDeleteLog, componentResource.GetString("bcDeleteLog.ToolTip"));
            this.bcDeleteLog.Click += new System.EventHandler(this.bcDeleteLog_Click);
            // 
            // bcCloseHistory
            // 
            componentResource.ApplyResources(this.bcCloseHistory, "bcCloseHistory");
            this.bcCloseHistory.Name = "bcCloseHistory";
            this.toolTip1.SetToolTip(this.bcCloseHistory, componentResource.GetString("bcCloseHistory.ToolTip"));
            this.bcCloseHistory.Click += new System.EventHandler(this.bcCloseHistory_Click);
            // 
            // gbcExpandedHistory
            // 
            this.gbcExpandedHistory.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcExpandedHistory.ClipBottomLeft = false;
            this.gbcExpandedHistory.ClipBottomRight = false;
            this.gbcExpandedHistory.ClipTopLeft = false;
            this.gbcExpandedHistory.ClipTopRight = false;
            this.gbcExpandedHistory.ColoredBorder = false;
            this.gbcExpandedHistory.Controls.Add(this.bcExpandedExport);
            this.gbcExpandedHistory.Controls.Add(this.bcDeleteLog);
            this.gbcExpandedHistory.Controls.Add(this.bcCloseHistory);
            this.gbcExpandedHistory.Controls.Add(this.dgJobLog);
            componentResource.ApplyResources(this.gbcExpandedHistory, "gbcExpandedHistory");
            this.gbcExpandedHistory.Name = "gbcExpandedHistory";
            // 
            // PrinterServicesControl
            // 
            this.Controls.Add(this.gbcAdministration);
            this.Controls.Add(this.gbcMaintenance);
            this.Controls.Add(this.gbcExpandedHistory);
            this.Name = "PrinterServicesControl";
            componentResource.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.PrinterServicesControl_Load);
            this.gbcMaintenance.ResumeLayout(false);
            this.gbcAdministration.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgJobLog)).EndInit();
            this.gbcExpandedHistory.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Does nothing when BlockGui(true) returns false, and releases the block at the end
        /// otherwise. It asks for a .cfg path defaulting to the modeler name, then sends
        /// getConfigFiles with the quoted modeler name and path, both with backslashes turned into
        /// forward slashes. An empty reply means success; error replies are told apart by
        /// substring. Unlike the other handlers, it does not check the modeler state first.
        /// </summary>
        private void bcExportConfig_Click(object sender, EventArgs e)
        {
            if (ButtonPanelControl._buttons.BlockGui(true))
            {
                this.saveFileDialog1.Title = _rmApp.GetString("PrinterServices.ExportPrinterConfiguration");
                this.saveFileDialog1.Filter = String.Format("{0} (*.cfg)|*.cfg", _rmStr.GetString("PrinterServices.ConfigFilesFilter"));
                this.saveFileDialog1.FilterIndex = 1;
                this.saveFileDialog1.DefaultExt = ".cfg";
                this.saveFileDialog1.AddExtension = true;
                this.saveFileDialog1.RestoreDirectory = false;
                this.saveFileDialog1.CheckPathExists = true;
                this.saveFileDialog1.FileName = _modelerInfo.ModelerName;
                if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    System.Text.StringBuilder cmd, result;
                    string filepath = this.saveFileDialog1.FileName.ToString();
                    cmd = new System.Text.StringBuilder();
                    result = new System.Text.StringBuilder(200);

                    // ?? turns a null modeler name into an empty string, which QuoteTclWord
                    // renders as the empty Tcl word {}.
                    cmd.AppendFormat("getConfigFiles {0}", QuoteTclWord((_modelerInfo.ModelerName ?? "").Replace('\\', '/')));
                    cmd.AppendFormat(" {0}", QuoteTclWord(filepath.Replace('\\', '/')));

                    RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));
                    // The RPC message variable is set before the long command and reset to a blank
                    // afterwards, so the text is only present while the transfer runs.
                    Module1.doAdminCmd("setVar raldezaRPCMessage {Retrieving printer configuration file}", null, 0);
                    Application.DoEvents();
                    ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.Printer, cmd.ToString(), result);
                    Module1.doAdminCmd("setVar raldezaRPCMessage { }", null, 0);
                    RaldezaStatusBar.ClearAll();
                    
                    // An empty reply is success. The connection failure and the path-length error
                    // get specific messages, and any other text gets a generic error.
                    if (result.Length == 0)
                    {
                        result.AppendFormat(_rmStr.GetString("PrinterServices.SavedConfigFile"), filepath);
                        RaldezaStatusBar.SetStatusText(result.ToString(), StatusMsgType.Ready);
                    }
                    else if (result.ToString().IndexOf("Unable to establish") != -1)
                    {
                        Debug.WriteLine(result.ToString());
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                    }
                    else if (result.ToString().IndexOf("File path for get file is too long.") != -1)
                    {
                        Debug.WriteLine(result.ToString());
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.ErrorFilePathTooLong"), StatusMsgType.Error);
                    }
                    else
                    {
                        Debug.WriteLine(result.ToString());
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorGetPrinterConfiguration"), StatusMsgType.Error);
                    }
                }
                else
                {
                    // A cancelled dialog simply clears the status bar.
                    RaldezaStatusBar.ClearAll();
                }

                ButtonPanelControl._buttons.BlockGui(false);
            }
        }

        private void bc3DPrinterUpdate_Click(object sender, EventArgs e)
        {
            StringBuilder cmd = new StringBuilder(100);
            StringBuilder result = new StringBuilder(100);
            string initialDirectory = null, selectedFilename = null;
            
            System.Reflection.Assembly assemblyName = null;
            DirectoryInfo printerServiceAssemblyDirectory;
            ModelerState printerState;
            string[] allUpgFilenames = null;
            Exception except = null;
            ValidatePassword vPassword = null;
            string upgrFilename;
            Exception ex;

            if (ButtonPanelControl._buttons.BlockGui(true))
            {
                try
                {
                    // localSerialNum only fills the ref parameter; with false,
                    // ConnectAndGetModelerState leaves it unchanged.
                    string localSerialNum = "foo";
                    printerState = ConnectAndGetModelerState(false, ref localSerialNum);
                    switch (printerState)
                    {
                        case ModelerState.DISCONNECTED:
                        case ModelerState.NO_MODELER:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                            break;
                        case ModelerState.UNKNOWN_STATE:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("InvalidConfiguration"), StatusMsgType.Error);
                            break;
                        // Only a printer waiting for an upgrade goes on, and then only if its
                        // queue reports ready and the password check passes. Each failed check
                        // reports on the status bar and breaks out of the switch, and finally
                        // releases the block.
                        case ModelerState.WAITING_FOR_UPGRADE:
                            cmd.Append("adminQueueReadyForUpgrade");
                            Module1.doAdminCmd(cmd.ToString(), result, result.Capacity);
                            if (result.ToString().Equals("false"))
                            {
                                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorQueueNotEmpty"), StatusMsgType.Error);
                                break;
                            }

                            vPassword = new ValidatePassword(_modelerInfo.ModelerName);
                            bool bValidated = vPassword.ValidatePasswordNeeds();
                            if (!bValidated)
                            {
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.ErrorUpdateSoftwarePassword"), StatusMsgType.Error);
                                break;
                            }

                            // Choosing the search root. For IsDesignjet3D() it is a PrinterVendor
                            // folder under the common application data folder. Otherwise the root
                            // is three parents up from the entry assembly's file: for
                            // root\a\b\c\app.exe the parents are c, then b, then a, so the search
                            // starts at root\a.
                            initialDirectory = "C:\\";
                            selectedFilename = "";
                            try 
                            { 
                                if (RaldezaUtil.IsDesignjet3D()) 
                                {
                                    initialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PrinterVendor");
                                }
                                else 
                                {
                                    // Scan the installation tree for upgrade files
                                    assemblyName = System.Reflection.Assembly.GetEntryAssembly();
                                    printerServiceAssemblyDirectory = new DirectoryInfo(assemblyName.Location);
                                    initialDirectory = printerServiceAssemblyDirectory.Parent.Parent.Parent.FullName;
                                }

                                // Searches the whole tree for the newest matching .upg. Any
                                // exception, such as a missing or unreadable folder, is logged and
                                // leaves selectedFilename empty.
                                allUpgFilenames = FindAllUPGFiles(initialDirectory);

                                selectedFilename = FindMatchingUPGFile(allUpgFilenames, _modelerInfo.ModelerType);
                            }
                            // No match is acceptable: the dialog starts in the initial directory and the user searches
                            catch (Exception e5)
                            {
                                except = e5;
                                System.Diagnostics.Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterServicesControl::bc3DPrinterUpdate_Click while looking for matching .upg--will just use default, [{0}]", except.Message));
                            }

                            // Reset clears settings left from earlier uses of the shared dialog. A
                            // found file is preselected and its folder opened; otherwise the
                            // dialog opens at the search root.
                            openFileDialog1.Reset();
                            if (!selectedFilename.Equals(""))
                            {
                                printerServiceAssemblyDirectory = new DirectoryInfo(selectedFilename);
                                openFileDialog1.InitialDirectory = printerServiceAssemblyDirectory.Parent.FullName;
                                openFileDialog1.FileName = selectedFilename;
                            }
                            else
                            {
                                openFileDialog1.InitialDirectory = initialDirectory;
                            }

                            System.Diagnostics.Debug.WriteLine(String.Format("CATEX: OFD InitialDirectory for .upg load set to [{0}]", initialDirectory));

                            openFileDialog1.Title = System.String.Format(_rmStr.GetString("PrinterServices.UpdateSoftwareFor"), _modelerInfo.ModelerName);
                            openFileDialog1.Filter = String.Format("{0} (*.upg)|*.upg", _rmStr.GetString("PrinterServices.UpgradeFilesFilter"));
                            openFileDialog1.DefaultExt = ".upg";
                            openFileDialog1.CheckFileExists = true;
                            openFileDialog1.RestoreDirectory = true;
                            if (openFileDialog1.ShowDialog() == DialogResult.Cancel)
                            {
                                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.UpdateCanceled"), StatusMsgType.Ready);
                                break;
                            }
                            
                            // The chosen path is converted to forward slashes and quoted, then
                            // placed in the sendFile command with the printer IP and the current
                            // user name.
                            upgrFilename = String.Copy(openFileDialog1.FileName.ToString());

                            upgrFilename = upgrFilename.Replace('\\', '/');
                            cmd.Remove(0, cmd.Length);
                            result.Remove(0, result.Length);
                            cmd.AppendFormat("sendFile {0} {1} {2} software", _modelerInfo.ModelerIP, QuoteTclWord(upgrFilename), QuoteTclWord(System.Environment.UserName));
                            Module1.doAdminCmd("setVar raldezaRPCMessage {Downloading printer upgrade file}", null, 0);
                            Application.DoEvents();
                            ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.Printer, cmd.ToString(), result);
                            
                            Module1.doAdminCmd("setVar raldezaRPCMessage { }", null, 0);
                            if (result.Length == 0)
                            {
                                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.SuccessfulUpgrade"), StatusMsgType.Ready);
                            }
                            else
                            {
                                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToUpdate"), StatusMsgType.Error);
                            }
                            break;
                        // Any other state means the printer is not ready for an upgrade.
                        default:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInUpgradeMode"), StatusMsgType.Error);
                            break;
                    }
                }
                catch (Exception e3)
                {
                    ex = e3;
                    System.Diagnostics.Debug.WriteLine(String.Format("CATEX: ** Unexpected exception in PrinterServicesControl::bc3DPrinterUpdate_Click: [{0}]\n{1}\n", ex.Message, ex.StackTrace));
                }
                finally
                {                
                    // Runs on every path once the block was taken, including breaks and
                    // exceptions.
                    ButtonPanelControl._buttons.BlockGui(false);
                }
            }
        }

        private void bcOnlineInfo_Click(object sender, EventArgs e)
        {
            // Opens a fixed web address with the shell's default handler; no GUI block is taken.
            System.Diagnostics.Process.Start("http://www.printervendor.example/go/3dprinter/knowledgecenter");
        }

        /// <summary>
        /// Exports the rows already in the grid to a file the user picks. If
        /// TestInvalidModelerState rejects the state, it has already released the block, so the
        /// release here is only on the accepted path. The extension picks the format: exactly
        /// ".xml" or ".XML" gives XML, and anything else, including ".Xml", gives text.
        /// </summary>
        private void bcExportHistory_Click(object sender, EventArgs e)
        {
            if (ButtonPanelControl._buttons.BlockGui(true))
            {
                if (!TestInvalidModelerState(_modelerInfo.ModelerState))
                {
                    this.saveFileDialog1.Title = _rmApp.GetString("PrinterServices.ExportPrinterHistory");
                    this.saveFileDialog1.Filter = String.Format("{0} (*.txt)|*.txt|{1} (*.xml)|*.xml", _rmStr.GetString("TextFiles"), _rmStr.GetString("XMLFiles"));
                    this.saveFileDialog1.FilterIndex = 1;
                    this.saveFileDialog1.DefaultExt = ".txt";
                    this.saveFileDialog1.AddExtension = true;
                    this.saveFileDialog1.CheckPathExists = true;
                    this.saveFileDialog1.RestoreDirectory = false;
                    this.saveFileDialog1.FileName = _modelerInfo.ModelerName;
                    if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        // Lets the dialog's window finish repainting before the synchronous file
                        // write.
                        Application.DoEvents();
                        String extension = Path.GetExtension(this.saveFileDialog1.FileName.ToString());
                        if (String.Equals(extension, ".xml") || String.Equals(extension, ".XML"))
                        {
                            SaveXmlFile(this.saveFileDialog1.FileName);
                        }
                        else
                        {
                            SaveTxtFile(this.saveFileDialog1.FileName);
                        }
                    }
                    else
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ExportPrinterHistoryCanceled"), StatusMsgType.Ready);
                    }

                    ButtonPanelControl._buttons.BlockGui(false);
                }
            }
        }

        private void bc3DPrinterLog_Click(object sender, EventArgs e)
        {
            StringBuilder safeCapturePath, logResult;
            int i;
            string f;
            Exception ex;
            DataView myDataView;
            DataTable myDataTable = null;
            char[] charin;
            StringBuilder logTitle;
            DataRow myDataRow;
            object temp = null;
            logTitle = null;
            charin = null;
            f = null;
            myDataView = null;
            ex = null;
            if (ButtonPanelControl._buttons.BlockGui(true))
            {
                if (!TestInvalidModelerState(_modelerInfo.ModelerState))
                {
                    // GetTempFileName creates an empty file. Its path is converted to forward
                    // slashes and quoted for the Spdq command, which writes the printer's job log
                    // XML into it.
                    String tempFilename = System.IO.Path.GetTempFileName();
                    String f1 = tempFilename.Replace('\\', '/');
                    safeCapturePath = new StringBuilder();
                    logResult = new StringBuilder(200);

                    safeCapturePath.AppendFormat("raldeza_saveXmlJobLog {0}", QuoteTclWord(f1));
                    logResult.Remove(0, logResult.Length);
                    RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));
                    // Sets the global wantEstTime to true and the RPC message before the fetch,
                    // and blanks the message again once the command returns.
                    Module1.doSpdqCmd("setGlobal wantEstTime true", null, 0);
                    Module1.doSpdqCmd("setVar raldezaRPCMessage {Retrieving printer history}", null, 0);
                    Application.DoEvents();
                    ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.Spdq, safeCapturePath.ToString(), logResult);
                    Module1.doSpdqCmd("setVar raldezaRPCMessage { }", null, 0); 

                    // The connection failure is tested first. An empty reply means the log was
                    // written, and any other reply is a generic failure.
                    if (logResult.ToString().IndexOf("Unable to establish") != -1)
                    {
                        Debug.WriteLine(logResult.ToString());
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                    }
                    else if (logResult.Length == 0)
                    {
                        safeCapturePath.Remove(0, safeCapturePath.Length); 
                        safeCapturePath.AppendFormat(_rmApp.GetString("PrinterServices.RetrievedHistory"), _modelerInfo.ModelerName);
                        RaldezaStatusBar.SetStatusText(safeCapturePath.ToString(), StatusMsgType.Ready);
                    }
                    else
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorGetPrinterHistory"), StatusMsgType.Error);
                        Debug.WriteLine(String.Format("CATEX: Unexp error in PrinterServicesControl::bc3DPrinterLog_Click, cmdresult=[{0}]", logResult.ToString()));
                    }

                    // On any error reply the temp file is deleted and the block released, and the
                    // grid keeps its previous contents.
                    if (logResult.Length != 0)
                    {
                        System.IO.File.Delete(tempFilename);
                        ButtonPanelControl._buttons.BlockGui(false);
                    }
                    else
                    {
                        DataSet myDataSet;
                        try
                        {
                            myDataSet = new DataSet("Job");
                            // The grid is unbound before reading, so a read failure leaves it
                            // empty rather than showing stale rows.
                            this.dgJobLog.DataSource = null;
                            myDataSet.ReadXml(tempFilename, XmlReadMode.Auto);

                            myDataTable = myDataSet.Tables[0];
                            for (i = 0; i < myDataTable.Rows.Count; i++)
                            {
                                myDataRow = myDataTable.Rows[i];
                                // Each raw status is stripped of double quotes and looked up as
                                // CompletionStatus.<value> in _rmPucApp, so a cell holding "X" in
                                // quotes uses the key CompletionStatus.X. A missing status column
                                // makes the row access throw, and the catch reports the message.
                                temp = myDataRow[this.tbcolStatus.MappingName];
                                logTitle = new StringBuilder();
                                charin = new char[1];
                                charin[0] = '"';
                                f = temp.ToString().Trim(charin);
                                logTitle.AppendFormat("CompletionStatus.{0}", f);
                                myDataRow[this.tbcolStatus.MappingName] = _rmPucApp.GetString(logTitle.ToString());
                            }

                            myDataView = new DataView(myDataSet.Tables[0]);
                            myDataView.AllowEdit = false;
                            myDataView.AllowNew = false;
                            // Bound as a read-only view, like the empty grid.
                            this.dgJobLog.DataSource = myDataView;
                        }
                        catch (Exception exc)
                        {
                            ex = exc;
                            System.Diagnostics.Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterServicesControl.bc3DPrinterLog_Click() populating XML Document, [{0}], [{1}]", ex.Message, ex.ToString()));
                            RaldezaStatusBar.SetStatusText(ex.Message, StatusMsgType.Error);
                        }
                        finally
                        {
                            // Runs whether or not parsing succeeded. The temp file is removed, the
                            // caption and headers are refreshed, the host is asked to expand the
                            // history panel, and the block is released.
                            System.IO.File.Delete(tempFilename);
                            this.dgJobLog.CaptionText = System.String.Format(_rmApp.GetString("PrinterServices.PrinterHistory"), _modelerInfo.ModelerName);
                            this.dgJobLog.CaptionVisible = false;
                            FormatLogColumnHeaders();
                            raise_ResizePrinterHistoryEvent(true, System.String.Format(_rmApp.GetString("PrinterServices.PrinterHistory"), _modelerInfo.ModelerName), this.gbcExpandedHistory);
                            ButtonPanelControl._buttons.BlockGui(false);
                        }
                    }
                }
            }
        }

        private void bcCloseHistory_Click(object sender, EventArgs e)
        {
            // Collapses the history panel with a fixed title and clears the status bar; no GUI
            // block is taken.
            this.raise_ResizePrinterHistoryEvent(false, "Printer History", this.gbcExpandedHistory);
            RaldezaStatusBar.ClearAll();
        }

        /// <summary>
        /// After the state check and a Yes/No confirmation, it queries the live state, refuses
        /// while printing or paused, checks the password and sends the purge script. On success the
        /// grid is reset to empty columns. The finally releases the block on every path once the
        /// try is entered.
        /// </summary>
        private void bcDeleteLog_Click(object sender, EventArgs e)
        {
            if (ButtonPanelControl._buttons.BlockGui(true))
            {
                if (!TestInvalidModelerState(_modelerInfo.ModelerState))
                {
                    try
                    {
                        if (System.Windows.Forms.MessageBox.Show(this, _rmApp.GetString("PrinterServices.DeleteHistoryQuery"), _rmApp.GetString("PrinterServices.ConfirmDeleteHistory"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                        {
                            // Returning here still runs the finally, so the block is released.
                            return;
                        }

                        StringBuilder cmd = new StringBuilder(100);
                        StringBuilder result = new StringBuilder(100);
                        string s = "foo";
                        // s only fills the ref parameter and is not read afterwards.
                        ModelerState state = ConnectAndGetModelerState(false, ref s);

                        switch (state)
                        {
                            case ModelerState.DISCONNECTED:
                            case ModelerState.NO_MODELER:
                                RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                                break;
                            // Deletion is refused while printing or paused. Every other state
                            // returned by the fresh query, including unknown ones, goes to the
                            // password check.
                            case ModelerState.PRINTING:
                            case ModelerState.PAUSED:
                                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToDeleteHistoryWhenBuilding"), StatusMsgType.Error);
                                break;
                            default:
                                ValidatePassword vPassword = new ValidatePassword(_modelerInfo.ModelerName);
                                bool bValidated = vPassword.ValidatePasswordNeeds();
                                if (!bValidated)
                                {
                                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorPasswordDeleteHistory"), StatusMsgType.Error);
                                    break;
                                }
                                cmd.Append("sendScript purge");
                                RaldezaStatusBar.StartInfiniteProgress(_rmApp.GetString("PrinterServices.DeletingHistory"));
                                // Update repaints the control and the progress indicator before
                                // the synchronous purge holds the UI thread.
                                this.Update();
                                Module1.doAdminCmd(cmd.ToString(), result, result.Capacity);
                                RaldezaStatusBar.StopInfiniteProgress();
                                if (result.Length == 0)
                                {
                                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.DeletedPrinterHistory"), StatusMsgType.Ready);
                                    // The grid is reset to empty columns to match the purged
                                    // printer.
                                    CreateEmptyHistoryGrid();
                                }
                                else
                                {
                                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToDeleteHistory"), StatusMsgType.Error);
                                }
                                break;
                        }
                    }
                    finally
                    {
                        ButtonPanelControl._buttons.BlockGui(false);
                    }
                }
            }
        }

        private void PrinterServicesControl_Load(object sender, EventArgs e)
        {
            // The empty grid is built on Load rather than in the constructor, after the parent has
            // imported its subjects, so the volume headers can use the units.
            CreateEmptyHistoryGrid();
        }

        /// <summary>
        /// Sets the printer clock. It requires an idle state, checks the password, shows the
        /// current printer time in ModelerTime, and sends the new values. The finally releases the
        /// block for every early return inside the try.
        /// </summary>
        private void bc3DPrintTime_Click(object sender, EventArgs e)
        {
            if (ButtonPanelControl._buttons.BlockGui(true))
            {
                if (!TestInvalidModelerState(_modelerInfo.ModelerState))
                {
                    try
                    {
                        ModelerTime modelerTimeDialog;
                        StringBuilder cmd = new StringBuilder(100);
                        StringBuilder result = new StringBuilder(100);
                        string s = "foo";
                        ModelerState state = ConnectAndGetModelerState(false, ref s);
                        // Only states not listed here continue. Each listed state reports and
                        // returns, passing through the finally.
                        switch (state)
                        {
                            case ModelerState.DISCONNECTED:
                            case ModelerState.NO_MODELER:
                                RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                                return;
                            case ModelerState.PRINTING:
                            case ModelerState.PAUSED:
                                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNoChangePrinting"), StatusMsgType.Error);
                                return;
                            case ModelerState.WAITING_FOR_UPGRADE:
                            case ModelerState.IDLE_WITH_ERRORS:
                            case ModelerState.UNKNOWN_STATE:
                                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotIdle"), StatusMsgType.Error);
                                return;
                        }

                        ValidatePassword vPassword = new ValidatePassword(_modelerInfo.ModelerName);
                        bool bValidated = vPassword.ValidatePasswordNeeds();
                        if (!bValidated)
                        {
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorPasswordDateTime"), StatusMsgType.Error);
                            return;
                        }

                        // The printer's clock text is parsed with the invariant culture. Text that
                        // does not parse throws out of the try, and the finally still releases the
                        // block.
                        Module1.doAdminCmd("set adminRaldezaTimeData", result, result.Capacity);

                        modelerTimeDialog = new ModelerTime();
                        modelerTimeDialog.Text = String.Format(_rmStr.GetString("PrinterServices.TimeDlgText"), _modelerInfo.ModelerName);
                        DateTime t;
                        DateTime d;

                        t = DateTime.Parse(result.ToString(), CultureInfo.InvariantCulture);
                        d = DateTime.Parse(result.ToString(), CultureInfo.InvariantCulture);

                        // Shown as short date and long time separated by three spaces, in the
                        // current culture.
                        modelerTimeDialog.OldDateTime = String.Format("{0}   {1}", d.ToShortDateString(), t.ToLongTimeString());

                        if (modelerTimeDialog.ShowDialog() == DialogResult.Cancel)
                        {
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.TimeChangeCanceled"), StatusMsgType.Ready);
                            return;
                        }
                        
                        String day = modelerTimeDialog.NewDay.ToString(CultureInfo.InvariantCulture);
                        String month = modelerTimeDialog.NewMonth.ToString(CultureInfo.InvariantCulture);
                        String year = modelerTimeDialog.NewYear.ToString(CultureInfo.InvariantCulture);
                        String hour = modelerTimeDialog.NewHour.ToString(CultureInfo.InvariantCulture);
                        String min = modelerTimeDialog.NewMinute.ToString(CultureInfo.InvariantCulture);
                        String sec = modelerTimeDialog.NewSecond.ToString(CultureInfo.InvariantCulture);
                        result.Remove(0, result.Length);
                        cmd.Remove(0, cmd.Length);
                        // The command lists hour, minute and second, then day, month and year,
                        // each rendered with the invariant culture.
                        cmd.AppendFormat("setAdminModelerTime {0} {1} {2} ", hour, min, sec);
                        cmd.AppendFormat("{0} {1} {2}", day, month, year);
                        RaldezaStatusBar.StartInfiniteProgress(_rmApp.GetString("PrinterServices.ChangingTime"));
                        Application.DoEvents();
                        Module1.doAdminCmd(cmd.ToString(), result, result.Capacity);
                        RaldezaStatusBar.StopInfiniteProgress();
                        if (result.Length == 0)
                        {
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ChangeTimeSuccess"), StatusMsgType.Ready);
                        }
                        else
                        {
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToChangeTime"), StatusMsgType.Error);
                        }
                    }
                    finally
                    {
                        ButtonPanelControl._buttons.BlockGui(false);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the current admin password, lets the user enter a new one in PasswordChange, sends
        /// it, and confirms the change by reading it back. There is no finally here, so each exit
        /// path releases the block itself. If TestInvalidModelerState rejects the state, it has
        /// already released the block.
        /// </summary>
        private void bc3DPrinterPassword_Click(object sender, EventArgs e)
        {
            StringBuilder cmd, result;
            PasswordChange changeDlg;
            bool bChanged;
            string currentPassword;
            bool restrictCurrentPassword;
            string defaultPassword = null;
            if (ButtonPanelControl._buttons.BlockGui(true))
            {
                if (!TestInvalidModelerState(_modelerInfo.ModelerState))
                {
                    cmd = new StringBuilder(100);
                    result = new StringBuilder(100);
                    restrictCurrentPassword = false;
                    currentPassword = "";
                    bChanged = false;

                    cmd.Append("getAdminPassword");
                    RaldezaStatusBar.StartInfiniteProgress(_rmApp.GetString("PrinterServices.RetrievingPrinterPassword"));
                    Application.DoEvents();
                    ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.Printer, cmd.ToString(), result);
                    RaldezaStatusBar.StopInfiniteProgress();
                    // An empty reply builds the dialog with restrictCurrentPassword true, with no
                    // current or default password filled in. A reply starting with "Error" aborts.
                    // Any other reply is taken as the current password, and the default password
                    // is then read.
                    if (result.Length == 0)
                    {
                        restrictCurrentPassword = true;
                    }
                    else
                    {
                        if (result.ToString().StartsWith("Error"))
                        {
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorUnableToRetrievePassword"), StatusMsgType.Error);
                            ButtonPanelControl._buttons.BlockGui(false);
                            return;
                        }
                        else
                        {
                            currentPassword = result.ToString();
                        }
                        result.Remove(0, result.Length);
                        Module1.doAdminCmd("set defaultPW", result, result.Capacity);
                        defaultPassword = result.ToString();
                    }

                    changeDlg = new PasswordChange(restrictCurrentPassword);
                    changeDlg.Text = String.Format(_rmStr.GetString("PrinterServices.ChangePassword"), _modelerInfo.ModelerName);
                    changeDlg.CurrentPassword = currentPassword;
                    changeDlg.DefaultPassword = defaultPassword;
                    if (changeDlg.ShowDialog() == DialogResult.Cancel)
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.PasswordChangeCanceled"), StatusMsgType.Ready);
                        ButtonPanelControl._buttons.BlockGui(false);
                        return;
                    }

                    String newPassword = changeDlg.NewPassword;
                    cmd.Remove(0, cmd.Length);
                    // The new password is quoted, so spaces or Tcl special characters in it stay
                    // one word.
                    cmd.AppendFormat("sendCommand admin {0}", QuoteTclWord(newPassword));
                    result.Remove(0, result.Length);
                    RaldezaStatusBar.StartInfiniteProgress(_rmApp.GetString("PrinterServices.ChangingPassword"));
                    Application.DoEvents();
                    ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.Printer, cmd.ToString(), result);
                    // Success is confirmed by reading the password back: bChanged is true only
                    // when the reply equals the new password, so a send error or a mismatch
                    // reports failure. The buffer is empty when the second command runs, so its
                    // reply is not appended to earlier text.
                    if (result.Length == 0)
                    {
                        ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.Printer, "getAdminPassword", result);
                        bChanged = String.Equals(newPassword, result.ToString());
                    }
                    RaldezaStatusBar.StopInfiniteProgress();
                    if (bChanged)
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ChangePasswordSuccess"), StatusMsgType.Ready);
                    }
                    else
                    {
                        RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorChangePasswordFail"), StatusMsgType.Error);
                    }
                    ButtonPanelControl._buttons.BlockGui(false);
                }
            }
        }

        /// <summary>
        /// Shows the printer information window. An open window is brought forward. Otherwise the
        /// status is fetched into a temporary XML file, parsed, and passed to InfoFromDataSet,
        /// which builds the form that is then shown modelessly.
        /// </summary>
        private void bcAbout_Click(object sender, EventArgs e)
        {
            StringBuilder cmd, result;
            FileStream fs = null;
            string filePath;
            Exception ex = null;
            FileInfo fi;
            DataSet dataSet;
            if (ButtonPanelControl._buttons.BlockGui(true))
            {
                // The block is released before activating, because nothing else runs on this path.
                if (this._printerInfoVisible)
                {
                    ButtonPanelControl._buttons.BlockGui(false);
                    this._pPrinterInfo.Activate();
                }
                else
                {
                    if (!TestInvalidModelerState(_modelerInfo.ModelerState))
                    {
                        cmd = new StringBuilder(100);
                        result = new StringBuilder(100);
                        filePath = System.IO.Path.GetTempFileName();
                        String f = filePath.Replace('\\', '/');
                        // The Spdq command writes the status XML into the temporary file, whose
                        // path is given with forward slashes and quoted.
                        cmd.AppendFormat("raldeza_saveXmlStatus {0}", QuoteTclWord(f));

                        RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));
                        Module1.doSpdqCmd("setVar raldezaRPCMessage {Retrieving printer status}", null, 0);
                        Application.DoEvents();
                        ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.Spdq, cmd.ToString(), result);
                        Module1.doSpdqCmd("setVar raldezaRPCMessage { }", null, 0);
                        RaldezaStatusBar.ClearAll();

                        // Replies are told apart by substring. Any non-empty reply counts as a
                        // failure, even one that matches none of the known texts.
                        if (result.ToString().IndexOf("Error: Unable to establish") != -1)
                        {
                            Debug.WriteLine(result.ToString());
                            RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                        }
                        else if (result.ToString().IndexOf("Error: Not responding") != -1)
                        {
                            Debug.WriteLine(result.ToString());
                            RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorNotResponding"), StatusMsgType.Error);
                        }
                        else if (result.ToString().IndexOf("Error: Invalid printer") != -1)
                        {
                            Debug.WriteLine(result.ToString());
                            RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("InvalidConfiguration"), StatusMsgType.Error);
                        }
                        else if (result.Length != 0)
                        {
                            Debug.WriteLine(result.ToString());
                            RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("PrinterServices.ErrorGetPrinterStatus"), StatusMsgType.Error);
                        }

                        // On failure the temp file is deleted; a delete error is only logged. The
                        // block is then released.
                        if (result.Length != 0)
                        {
                            try
                            {
                                System.IO.File.Delete(filePath);
                            }
                            catch (Exception exf)
                            {
                                ex = exf;
                                Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterServicesControl.bcAbout_Click, deleting file [{0}]", ex.ToString()));
                            }
                            ButtonPanelControl._buttons.BlockGui(false);
                        }
                        else
                        {
                            dataSet = new DataSet("Status");
                            fi = new FileInfo(filePath);
                            // Only an existing, non-empty file is parsed. An empty or missing file
                            // shows nothing, but the block is still released below.
                            if (fi.Exists && fi.Length > 0)
                            {
                                try
                                {
                                    fs = File.OpenRead(filePath);
                                    dataSet.ReadXml(fs, XmlReadMode.Auto);
                                    fs.Close();
                                    fs = null;
                                    // _printerInfoVisible is false on this path, so
                                    // InfoFromDataSet creates a new form. The flag is set only
                                    // after that succeeds, and the form is then shown modelessly.
                                    InfoFromDataSet(dataSet, _modelerInfo);
                                    _printerInfoVisible = true;
                                    _pPrinterInfo.Show();
                                }
                                catch (Exception exf)
                                {
                                    ex = exf;
                                    Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterServicesControl.bcAbout_Click(), consuming DataSet, [{0}]", ex.ToString()));
                                }
                                finally
                                {
                                    if (fs != null)
                                    {
                                        fs.Close();
                                    }
                                    // The temp file is removed whether or not parsing succeeded.
                                    System.IO.File.Delete(filePath);
                                }
                            }
                            ButtonPanelControl._buttons.BlockGui(false);
                        }
                    }
                }
            }
        }

        private void bcConstruction_Click(object sender, EventArgs e)
        {
            // Shared handler for the calibration and report-problem buttons; it only shows an
            // informational message box.
            MessageBox.Show("Not yet implemented. Press OK to continue.", "Under Construction", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void bcSetup_Click(object sender, EventArgs e)
        {
            SetupCode setupCode;
            string filePath;
            ModelerState printerState;
            string file1;
            bool cmdResult;
            StreamWriter file = null;
            string cmdString;
            Exception except = null;
            bool bValidated;
            string setupCodeString;
            StringBuilder stdout;
            string serialNum = "";

            stdout = new StringBuilder(1000);
            // Setup codes apply only to T-class types. Other types get a ready-status notice, and
            // no GUI block is taken.
            if (!Module1.isModelerTClassChar(_modelerInfo.ModelerType))
            {
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodesNotAllowed"), StatusMsgType.Ready);
            }
            else if (ButtonPanelControl._buttons.BlockGui(true))
            {
                try
                {
                    // The serial number is requested so the SetupCode dialog can show it.
                    printerState = ConnectAndGetModelerState(true, ref serialNum);
                    switch (printerState)
                    {
                        // Unlike the update handler, NO_MODELER is not listed here, so it falls
                        // through to the not-in-upgrade-mode message.
                        case ModelerState.DISCONNECTED:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.Error);
                            break;
                        case ModelerState.UNKNOWN_STATE:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterSelect.InvalidPrinterConfigurationError"), StatusMsgType.Error);
                            break;
                        case ModelerState.WAITING_FOR_UPGRADE:

                            bValidated = new ValidatePassword(_modelerInfo.ModelerName).ValidatePasswordNeeds();
                            if (!bValidated)
                            {
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.ErrorUpdateCodePassword"), StatusMsgType.Error);
                                break;
                            }

                            setupCode = new SetupCode();
                            setupCode.ModelerName = _modelerInfo.ModelerName;
                            setupCode.ModelerType = Modeler.DisplayTypeFromInternalMType(_modelerInfo.ModelerType);
                            setupCode.ModelerSerialNumber = serialNum;
                            if (setupCode.ShowDialog() == DialogResult.Cancel)
                            {
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeCanceled"), StatusMsgType.Ready);
                                break;
                            }
                            setupCodeString = setupCode.UserSetupCode;
                            // An admin command returns a path for setup.code under ::tempFileDir.
                            // An empty reply aborts with the failure message.
                            cmdString = "tempFilename [file join $::tempFileDir setup.code] create";
                            stdout.Remove(0, stdout.Length);
                            Module1.doAdminCmd(cmdString, stdout, stdout.Capacity);
                            filePath = stdout.ToString();
                            if (filePath.Equals(""))
                            {
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeFailed"), StatusMsgType.Error);
                                break;
                            }
                            // The backslash form is used for the local write and delete, while the
                            // forward-slash original goes into the sendFile command.
                            file1 = filePath.Replace("/", "\\");
                            file = null;
                            cmdResult = false;
                            try
                            {
                                file = new StreamWriter(file1, false);
                                file.WriteLine(setupCodeString);
                                cmdResult = true;
                            }
                            catch (Exception)
                            {
                                // A write failure clears file1 and leaves cmdResult false, which
                                // leads to the failure message after the if block.
                                file1 = "";
                            }
                            finally
                            {
                                if (file != null)
                                {
                                    file.Close();
                                }
                            }
                            if (cmdResult)
                            {
                                Module1.doAdminCmd("setVar raldezaRPCMessage {Downloading setup code}", null, 0);
                                Application.DoEvents();
                                stdout.Remove(0, stdout.Length);
                                cmdString = String.Format("sendFile {0} {1} {2} software", _modelerInfo.ModelerIP, QuoteTclWord(filePath), QuoteTclWord(System.Environment.UserName));
                                ButtonPanelControl._buttons.nonBlockingCommand(TclCommand.Destination.Printer, cmdString, stdout);
                                Module1.doAdminCmd("setVar raldezaRPCMessage { }", null, 0);
                                if (stdout.Length == 0)
                                {
                                    RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeSuccess"), StatusMsgType.Ready);
                                    // After a successful download, a status request for the
                                    // current modeler is issued so the display picks up the
                                    // change.
                                    ButtonPanelControl._buttons.RequestStatusCurrentModeler();
                                }
                                else
                                {
                                    RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeFailed"), StatusMsgType.Error);
                                    Debug.WriteLine("Setup code download failure.");
                                    Debug.WriteLine(stdout.ToString());
                                }

                                try
                                {
                                    // The local copy is deleted after the send whatever its
                                    // result; a delete failure is only logged.
                                    System.IO.File.Delete(file1);
                                }
                                catch (Exception exc)
                                {
                                    except = exc;
                                    Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterServicesControl.bcSetup_Click() deleting file, [{0}]", except.ToString()));
                                }
                                break;
                            }
                            RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterServices.SetupCodeFailed"), StatusMsgType.Error);
                            break;
                        default:
                            RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterServices.ErrorNotInUpgradeModeCode"), StatusMsgType.Error);
                            break;
                    }
                }
                finally
                {
                    ButtonPanelControl._buttons.BlockGui(false);
                }
            }
        }

        /// <summary>
        /// Determine if the current printer is in an invalid state
        /// </summary>
        /// <param name="mState">current printer modeler state</param>
        /// <returns>return true for an invalid state, false otherwise</returns>
        private bool TestInvalidModelerState(ModelerState mState)
        {
            // For DISCONNECTED, NO_MODELER and UNKNOWN_STATE it also releases the GUI block, so
            // callers that took the block must not release it again after a true result. Every
            // other state, including IDLE_WITH_ERRORS and PRINTING, passes with false and leaves
            // the block in place.
            bool b = false;
            switch (mState)
            {
                case ModelerState.DISCONNECTED:
                case ModelerState.NO_MODELER:
                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterDisconnected"), StatusMsgType.Warning);
                    b = true;
                    break;
                case ModelerState.UNKNOWN_STATE:
                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("InvalidConfiguration"), StatusMsgType.Warning);
                    b = true;
                    break;
            }
            if (b)
            {
                ButtonPanelControl._buttons.BlockGui(false);
            }

            return b;
        }

        /// <summary>
        ///  Return array of all .upg files found in the given directory tree. Case-insensitive.
        /// </summary>
        /// <param name="baseDir">The directory to search, including subdirectories.</param>
        /// <returns>returns the paths of all upg files found</returns>
        private string[] FindAllUPGFiles(string baseDir)
        {
            // Searches every subdirectory. Exceptions for a missing or unreadable directory
            // propagate to the caller, which catches them in bc3DPrinterUpdate_Click.
            return System.IO.Directory.GetFiles(baseDir, "*.upg", System.IO.SearchOption.AllDirectories);
        }

        /// <summary>
        /// Return a filename for the latest matching .upg filename (Case-insensitive).
        /// </summary>
        /// <param name="upgArray">An array of upg filenames.</param>
        /// <param name="modelerType">The internal printer model type.</param>
        /// <returns>returns string of upg path & filename; returns empty string if nothing found</returns>
        private string FindMatchingUPGFile(string[] upgArray, string modelerType)
        {
            int largest;
            System.Collections.ArrayList filteredList;
            int i;
            DateTime t2;
            
            string modelType = "";
            DateTime dt = new DateTime(0);
            DateTime t1 = dt;

        
            // loop all passed filenames, keeping those that end with the upgrade name of the model type
            string modelTyp = Modeler.UpgFromInternalMType(modelerType);
            filteredList = new System.Collections.ArrayList();
            for (i = 0; i < upgArray.Length; i++)
            {
                // Modeler accessory types append Modeler type to the file name--test for it
                if (upgArray[i].ToUpper().EndsWith(modelTyp.ToUpper()))
                {
                    filteredList.Add(upgArray[i]);
                }
            }
            
            // loop all matching filenames, accepting first match that is the most-recently-written file
            largest = -1;
            // The newest last-write time wins. t1 starts at DateTime(0), so any existing file
            // beats it, and the strict comparison keeps the earlier-listed file on a tie. With
            // matches written at 10:00 and 11:00, the 11:00 file is returned; with no match the
            // result is the empty string.
            for (i = 0; i < filteredList.Count; i++)
            {
                if (System.IO.File.Exists(filteredList[i].ToString()))
                {
                    // LWT is modify time, C/ATime are file creation/access times...modify time's the good
                    // one for our purposes.
                    t2 = System.IO.File.GetLastWriteTime(filteredList[i].ToString());
                    if (DateTime.Compare(t1, t2) < 0)
                    {
                        largest = i;
                        t1 = t2;
                    }
                }
            }

            if (largest >= 0)
            {
                modelType = filteredList[largest].ToString();
            }

            return modelType;
        }

        /// <summary>
        /// Makes a value safe as one Tcl word by escaping characters Tcl would treat specially.
        /// Null or empty becomes {}, the empty word. Newline and CR become the \n and \r escapes,
        /// and backslash, braces, brackets, dollar, double quote, semicolon, hash and other
        /// whitespace get a preceding backslash, so C:/My Files/a.upg becomes C:/My\ Files/a.upg.
        /// The doubled capacity covers the case where every character is escaped.
        /// </summary>
        private static string QuoteTclWord(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return "{}";
            }
            StringBuilder quoted = new StringBuilder(value.Length * 2);
            foreach (char c in value)
            {
                if (c == '\n')
                {
                    quoted.Append("\\n");
                }
                else if (c == '\r')
                {
                    quoted.Append("\\r");
                }
                else
                {
                    if ("\\{}[]$\";#".IndexOf(c) >= 0 || Char.IsWhiteSpace(c))
                    {
                        quoted.Append('\\');
                    }
                    quoted.Append(c);
                }
            }
            return quoted.ToString();
        }

        /// <summary>
        /// Handler type for SettingsChangedEvent; the sender is the grid that changed.
        /// </summary>
        public delegate void SettingsChangedEventHandler(object sender);

        /// <summary>
        /// Handler type for ResizePrinterHistoryEvent. The U1 attribute marshals the flag as a
        /// one-byte boolean when the delegate crosses into unmanaged code.
        /// </summary>
        public delegate void ResizePrinterHistoryEventHandler([MarshalAs(UnmanagedType.U1)] bool expand, string title, Control control);
    }
}
