using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Data;
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using commonnet;
using ButtonPanel;


namespace PrinterQueue
{
    public partial class PrinterQueueControl : UserControl
    {
        public delegate void SettingsChangedEventHandler(object sender);
        public delegate void UpdateQueueFromStatusData(DataSet ds);

        private ModelerInfo _modelerInfo;
        private DisplayUnits _displayUnits;
        private ModelerStatusData _modelerStatusData;
        private bool _queueUpdateActive;
        private DataSet _ds;
        private UpdateQueueFromStatusData _statusUpdateDelegate;
        private string _curDisplayIP;
        private int _curDisplayModCount;
        private DateTime _curDisplayServerTime;
        private int _numSkippedStatusUpdates;
        private System.Resources.ResourceManager _rmApp;
        private System.Resources.ResourceManager _rmStr;

        #region Public Methods
        /// <summary>
        /// If any step throws, the finally block disposes the half-built control before the
        /// exception leaves the constructor. constructorSucceeded is set only after the last step.
        /// </summary>
        public PrinterQueueControl()
        {
            bool constructorSucceeded = false;
            try
            {
                InitializeComponent();
                _rmApp = RaldezaUtil.GetApplicationResources();
                _rmStr = RaldezaUtil.GetStringResources();
                //
                // we are disabling all cell edit boxes here for now
                //  might later need to turn on some or all
                //
                tbcolJob.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolOwner.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolSubmit.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolEstimate.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolComplete.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolModelTip.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolModelMatl.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolModelVol.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolSupportVol.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolModelRemain.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolSupportRemain.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                tbcolPack.CellSelectMode = CellSelectMode.CELL_SELECT_NONE;


                _queueUpdateActive = false;

                _ds = new DataSet("Status");
                _statusUpdateDelegate = new UpdateQueueFromStatusData(this.DisplayQueue);
                _curDisplayIP = "";
                // DisplayQueue never skips when modCount is -1, so this starting value can never
                // match a status and cause a skip.
                _curDisplayModCount = -1;
                // This is the same placeholder DisplayQueue uses when it reads no serverTime.
                _curDisplayServerTime = new DateTime(1);
                _numSkippedStatusUpdates = 0;

                // Only DpiX is read from this, to widen the columns at 120 DPI.
                Graphics g = this.CreateGraphics();

                // These columns are removed before the width loop below, so the loop only walks
                // the columns that stay.
                if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D())

                {
                    tsQueueStyle.GridColumnStyles.Remove(tbcolModelTip);
                    tsQueueStyle.GridColumnStyles.Remove(tbcolModelMatl);
                }

                // Starts at 1 because column 0 gets its own +3 below, while every other column
                // gets +12 at 120 DPI. Each column from index 1 on must be a DataGridROTextColumn
                // or the cast throws.
                for (int i = 1; i < tsQueueStyle.GridColumnStyles.Count; i++)
                {
                    ((DataGridROTextColumn)tsQueueStyle.GridColumnStyles[i]).CellSelectMode = CellSelectMode.CELL_SELECT_NONE;
                    if (g.DpiX == 120f)
                        tsQueueStyle.GridColumnStyles[i].Width += 12;
                }
                if (g.DpiX == 120f)
                    tsQueueStyle.GridColumnStyles[0].Width += 3;

                gcBuildQueue.ToolTip = toolTip1;
                // Grid setting changes are forwarded through SettingsChangedHandler to this
                // control's SettingsChangedEvent.
                gcBuildQueue.SettingsChangedEvent += new ConfigDataGrid.SettingsChangedEventHandler(this.SettingsChangedHandler);
                constructorSucceeded = true;
            }
            finally
            {
                if (!constructorSucceeded)
                    base.Dispose(true);
            }
        }


        //
        // Module Control (ButtonPanelControl) Event Management
        //
        public void ExportSubjects(System.Collections.ArrayList subjects)
        {
            // nothing to do
        }


        /// <summary>
        /// Subjects are matched by full type name. Other objects are ignored, and a later subject
        /// of the same type replaces an earlier one. An empty list changes nothing.
        /// </summary>
        public void ImportSubjects(System.Collections.ArrayList subjects)
        {
            object anObj;
            System.Collections.IEnumerator myEnumerator = subjects.GetEnumerator();
            if (myEnumerator.MoveNext())
            {
                do
                {
                    anObj = myEnumerator.Current;
                    if (anObj.GetType().ToString().Equals("commonnet.ModelerInfo"))
                    {
                        _modelerInfo = (ModelerInfo)anObj;
                    }
                    else if (anObj.GetType().ToString().Equals("commonnet.DisplayUnits"))
                    {
                        _displayUnits = (DisplayUnits)anObj;
                    }
                    else if (anObj.GetType().ToString().Equals("commonnet.ModelerStatusData"))
                    {
                        _modelerStatusData = (ModelerStatusData)anObj;
                        // Each ModelerStatusData imported gets StatusPollEventHandler added to its
                        // change event; nothing here removes it.
                        _modelerStatusData.ModelerStatusDataChangeEvent += new ModelerStatusData.ModelerStatusDataEventHandler(this.StatusPollEventHandler);
                    }
                } while (myEnumerator.MoveNext());
            }
        }


        /// <summary>
        /// Writes exactly one ConfigDataGridSettings object, which RestoreSettings reads back as
        /// one object from the same stream position.
        /// </summary>
        public void SaveSettings(BinaryFormatter bf, FileStream fs)
        {
            ConfigDataGridSettings cdgs = gcBuildQueue.ExtractSettings();
            bf.Serialize(fs, cdgs);
        }


        /// <summary>
        /// ImportSubjects must supply DisplayUnits and ModelerInfo first, because the header text
        /// reads both. If the stream holds another type, the as cast passes null to ApplySettings.
        /// </summary>
        public void RestoreSettings(BinaryFormatter bf, FileStream fs)
        {

            gcBuildQueue.CacheDefaults(); // Needed so default settings are saved off after InitializeComponent()
            FormatQueueColumnHeaders();

            ConfigDataGridSettings cdgs = bf.Deserialize(fs) as ConfigDataGridSettings;
            gcBuildQueue.ApplySettings(cdgs);
        }


        public event PrinterQueueControl.SettingsChangedEventHandler SettingsChangedEvent;

        #endregion //Public Methods
        #region Protected Methods
        #endregion //Protected Methods
        #region Private Methods
        /// <summary>
        /// Does nothing when BlockGui(true) returns false. Otherwise BlockGui(false) always runs in
        /// the finally block, even if the fetch throws.
        /// </summary>
        private void GetAndDisplayQueue()
        {

            if (ButtonPanelControl._buttons.BlockGui(true) == true)
            {
                try
                {
                    RaldezaStatusBar.StartInfiniteProgress(_rmApp.GetString("PrinterQueue.RetrievingPrinterQueue"));
                    // Lets pending window messages run, so the progress text shows before the
                    // engine call holds this thread.
                    Application.DoEvents();
                    DataSet newDS = GetQueueDataSet();
                    RaldezaStatusBar.StopInfiniteProgress();
                    // A null set means the fetch failed and its error is already on the status
                    // bar; the grid keeps what it shows.
                    if (newDS != null)
                        DisplayQueue(newDS);
                }
                finally
                {
                    ButtonPanelControl._buttons.BlockGui(false);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread, either called directly or through _statusUpdateDelegate from
        /// StatusPollEventHandler. Replaces _ds and the grid source unless the status repeats the
        /// one shown.
        /// </summary>
        private void DisplayQueue(DataSet ds)
        {
            string ip = "";
            int modCount = -1;
            DateTime serverTime = new DateTime(1);

            // a status that repeats the one shown changes nothing
            if (ds.Tables.Contains("ExtractedStatus") && ds.Tables["ExtractedStatus"].Rows.Count != 0
                && ds.Tables["ExtractedStatus"].Columns.Contains("currentModelerIP"))
                ip = ds.Tables["ExtractedStatus"].Rows[0]["currentModelerIP"].ToString();
            if (ds.Tables.Contains("General") && ds.Tables["General"].Rows.Count != 0)
            {
                DataRow genRow = ds.Tables["General"].Rows[0];
                if (genRow.Table.Columns.Contains("modCount"))
                    int.TryParse(genRow["modCount"].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out modCount);
                if (genRow.Table.Columns.Contains("serverTime"))
                    DateTime.TryParse(genRow["serverTime"].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out serverTime);
            }
            // Example: the shown status has modCount 7 and server time T. A new one with the same
            // IP, modCount 7 and time T only bumps _numSkippedStatusUpdates. A modCount of -1 (no
            // General row or column) or an empty grid always redraws.
            if (modCount != -1 && gcBuildQueue.DataSource != null && ip == _curDisplayIP
                && modCount == _curDisplayModCount && serverTime == _curDisplayServerTime)
            {
                _numSkippedStatusUpdates++;
                return;
            }
            // Recorded only when the grid is redrawn, so the next status is compared with what is
            // on screen.
            _curDisplayIP = ip;
            _curDisplayModCount = modCount;
            _curDisplayServerTime = serverTime;
            _numSkippedStatusUpdates = 0;

            // a cleared status, or one without a queue, shows an empty grid
            _ds = ds;
            // The edit methods index _ds.Tables["QueueItem"] by the grid's selected row, so grid
            // rows must keep this table's order.
            DataTable queueTable = ds.Tables["QueueItem"];
            if (queueTable == null)
            {
                // The empty table takes the style's MappingName and one column per column style,
                // so the grid style still binds to it.
                queueTable = new DataTable(tsQueueStyle.MappingName);
                foreach (DataGridColumnStyle column in tsQueueStyle.GridColumnStyles)
                    queueTable.Columns.Add(column.MappingName);
            }
            DataView queueView = new DataView(queueTable);
            // The view allows no edits or new rows; queue changes go to the engine through the
            // button handlers.
            queueView.AllowEdit = false;
            queueView.AllowNew = false;
            gcBuildQueue.DataSource = queueView;
        }

        /// <summary>
        /// Returns null when the engine wrote no file or the XML could not be read. In both cases
        /// an error is already on the status bar.
        /// </summary>
        private DataSet GetQueueDataSet()
        {
            Stream xmlQueue;
            DataSet resultDS = null;

            xmlQueue = GetXmlQueue();

            if (xmlQueue != null)
            {
                try
                {
                    resultDS = new DataSet("Status");
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // DTDs are skipped, and with no resolver no external resource is fetched while
                    // reading.
                    readerSettings.DtdProcessing = DtdProcessing.Ignore;
                    readerSettings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(xmlQueue, readerSettings))
                    {
                        resultDS.ReadXml(reader, XmlReadMode.Auto);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterQueueControl.GetQueueDataSet(), [{0}]", e.Message));
                    Debug.WriteLine(e.ToString());
                    RaldezaStatusBar.SetOnlyStatusText(e.Message, StatusMsgType.PERMANENT_ERROR);
                    resultDS = null;
                }
                finally
                {
                    // The temp file from GetXmlQueue is closed and deleted here whether reading
                    // succeeded or failed. Only a FileStream is handled this way.
                    if (xmlQueue.GetType().ToString().Equals("System.IO.FileStream"))
                    {
                        String fileName = ((System.IO.FileStream)xmlQueue).Name;
                        xmlQueue.Close();
                        File.Delete(fileName);
                    }
                }
            }
            return resultDS;
        }



        /// <summary>
        /// Asks the engine to write its status XML into a new temp file. The file is returned open
        /// for reading only when the engine's reply is empty, and the caller must then close and
        /// delete it. On any reply the temp file is deleted and null is returned.
        /// </summary>
        private Stream GetXmlQueue()
        {
            FileStream fileStream = null;
            // GetTempFileName creates a zero-byte file at once. It is deleted below on a reply,
            // otherwise by GetQueueDataSet.
            string tempFileName = System.IO.Path.GetTempFileName();
            string escTempFileName = tempFileName.Replace('\\', '/');
            StringBuilder localbldrCommand = new StringBuilder();
            // The engine gets Capacity (200) as the length limit for its reply.
            StringBuilder localReturnStr = new StringBuilder(200);

            // Example: C:\Temp\tmp12.tmp is sent as raldeza_saveXmlStatus {C:/Temp/tmp12.tmp}.
            localbldrCommand.AppendFormat("{0} {{{1}}}", "raldeza_saveXmlStatus", escTempFileName);
            Module1.doSpdqCmd(localbldrCommand.ToString(), localReturnStr, localReturnStr.Capacity);

            // The three known connection errors get their own messages, and any other non-empty
            // reply gets the generic one. If a reply holds several of these texts, the first match
            // in this order wins.
            if (localReturnStr.ToString().IndexOf("Error: Unable to establish") != -1)
            {
                Debug.WriteLine(localReturnStr.ToString());
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorUnableToConnect"), StatusMsgType.PERMANENT_ERROR);
            }
            else if (localReturnStr.ToString().IndexOf("Error: Not responding") != -1)
            {
                Debug.WriteLine(localReturnStr.ToString());
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("ErrorNotResponding"), StatusMsgType.PERMANENT_ERROR);
            }
            else if (localReturnStr.ToString().IndexOf("Error: Invalid printer") != -1)
            {
                Debug.WriteLine(localReturnStr.ToString());
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("InvalidConfiguration"), StatusMsgType.PERMANENT_ERROR);
            }
            else if (localReturnStr.Length != 0)
            {
                Debug.WriteLine(localReturnStr.ToString());
                RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("PrinterQueue.ErrorUnableToGetQueue"), StatusMsgType.PERMANENT_ERROR);
            }

            if (localReturnStr.Length != 0)
            {
                // A failed delete is only logged; null is still returned.
                try
                {
                    System.IO.File.Delete(tempFileName);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterQueueControl.GetXmlQueue() trying to delete temp file, [{0}]", ex.ToString()));
                }
            }
            else
            {
                fileStream = File.OpenRead(tempFileName);
            }
            return fileStream;
        }


        /// <summary>
        /// Needs _displayUnits and _modelerInfo from ImportSubjects. volUnits fills {0} of each
        /// volume header. The P-class remain headers apply only outside CatalystEX and Designjet3D,
        /// while the UPrint check is made for every product.
        /// </summary>
        private void FormatQueueColumnHeaders()
        {
            string volUnits = this._displayUnits.CubicVolumeUnits;

            this.tbcolEstimate.HeaderText = _rmStr.GetString("EstimateTimeHeaderText");
            this.tbcolComplete.HeaderText = _rmStr.GetString("PrinterQueue.tbcolComplete.HeaderText");
            this.tbcolModelTip.HeaderText = _rmStr.GetString("ModelTipHeaderText");
            this.tbcolModelVol.HeaderText = string.Format(_rmStr.GetString("ModelVolHeaderText"), volUnits);
            this.tbcolSupportVol.HeaderText = string.Format(_rmStr.GetString("SupportVolHeaderText"), volUnits);
            if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D() && Module1.isModelerPClassChar(this._modelerInfo.ModelerType))
            {
                this.tbcolModelRemain.HeaderText = string.Format(_rmApp.GetString("PrinterQueue.tbcolModelRemainPClass.HeaderText"), volUnits);
                this.tbcolSupportRemain.HeaderText = string.Format(_rmApp.GetString("PrinterQueue.tbcolSupportRemainPClass.HeaderText"), volUnits);
            }
            else if (Module1.isModelerUPrintClassChar(this._modelerInfo.ModelerType))
            {
                this.tbcolModelRemain.HeaderText = string.Format(_rmApp.GetString("PrinterQueue.tbcolModelRemainCarrier.HeaderText"), volUnits);
                this.tbcolSupportRemain.HeaderText = string.Format(_rmApp.GetString("PrinterQueue.tbcolSupportRemainCarrier.HeaderText"), volUnits);
            }
            else
            {
                this.tbcolModelRemain.HeaderText = string.Format(_rmApp.GetString("PrinterQueue.tbcolModelRemain.HeaderText"), volUnits);
                this.tbcolSupportRemain.HeaderText = string.Format(_rmApp.GetString("PrinterQueue.tbcolSupportRemain.HeaderText"), volUnits);
            }
        }



        /// <summary>
        /// Returns true when the modeler's queue may differ from what is shown, so bcQ_Click asks
        /// for a fresh status. A failed mod count check also returns true.
        /// </summary>
        private bool DeleteQueueItem()
        {
            StringBuilder buildCommand = new StringBuilder(100);
            StringBuilder buildReturnStr = new StringBuilder(100);
            bool somethingChanged = false;
            DataSet newDS;

            int modelerModCount;


            // Nothing can be deleted before a queue has been displayed.
            if (this._ds != null && gcBuildQueue.DataSource != null && this._ds.Tables.Count != 0)
            {
                if (ButtonPanelControl._buttons.BlockGui(true) == false)
                    return false;

                try
                {
                    // While this is set, StatusPollEventHandler drops polled updates, so _ds stays
                    // as it was when the row was picked. Every return below passes through the
                    // finally block, which clears the flag and unblocks the GUI.
                    _queueUpdateActive = true;

                    int selRow = gcBuildQueue.SelectedRowIndex;
                    if (selRow < 0)
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.SelectItemToDelete"), StatusMsgType.STATUS_WARNING);
                        return false;
                    }


                    if (String.Equals(this._modelerInfo.ModelerStatus,"Upgrade"))
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.CannotModifyInUpgrade"), StatusMsgType.STATUS_WARNING);
                        return false;
                    }


                    // selRow indexes the QueueItem rows of _ds directly. A status without these
                    // tables or rows throws here.
                    DataRow statusExtractRow = this._ds.Tables["ExtractedStatus"].Rows[0];
                    DataRow genRow = this._ds.Tables["General"].Rows[0];
                    DataRow queueRowToDelete = this._ds.Tables["QueueItem"].Rows[selRow];

                    // A queueIndexAdjust of 1 marks row 0 as the building job, which cannot be
                    // deleted.
                    if (selRow == 0 && int.Parse(statusExtractRow["queueIndexAdjust"].ToString(), CultureInfo.InvariantCulture) == 1)
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.ErrorCannotDeleteBuildingJob"), StatusMsgType.PERMANENT_ERROR);
                        return false;
                    }



                    modelerModCount = int.Parse(genRow["modCount"].ToString(),CultureInfo.InvariantCulture);

                    int jobidToDelete = int.Parse(queueRowToDelete["jobid"].ToString(), CultureInfo.InvariantCulture); 
                    string jobNameToDelete = queueRowToDelete["jobName"] as string; 
                    string jobOwner = queueRowToDelete["owner"] as string; 
                    string currentUser = System.Environment.UserName;

                    // Deleting another user's job needs the password check. The owner comparison
                    // is exact and case-sensitive.
                    if (!String.Equals(jobOwner, currentUser))
                    {
                        bool passwordValid = new ValidatePassword(this._modelerInfo.ModelerName).ValidatePasswordNeeds();

                        if (!passwordValid)
                        {
                            RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.PasswordRequiredToDeleteAnotherJob"), StatusMsgType.PERMANENT_ERROR);
                            gcBuildQueue.UnSelect(selRow);
                            return false;
                        }
                    }



                    RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("PrinterQueue.QueueModificationProgress"));
                    Application.DoEvents();



                    // Refetches the status and compares its modCount with the shown one. A
                    // mismatch stops before any command is sent and returns true so the queue is
                    // refreshed.
                    if (ModCountOK(modelerModCount) == false)
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.QueueModifiedByAnother"), StatusMsgType.PERMANENT_ERROR); ;
                        somethingChanged = true;
                        return somethingChanged;
                    }

                    // The shown modCount is sent along with the command as well.
                    buildCommand.AppendFormat("sendScript DeleteFromQueue {0} {1}",
                        jobidToDelete.ToString(CultureInfo.InvariantCulture), modelerModCount.ToString(CultureInfo.InvariantCulture));
                    Module1.doSpdqCmd(buildCommand.ToString(), buildReturnStr, buildReturnStr.Capacity);
                    // Any text returned by the engine is a failure, and the queue is not reread
                    // then.
                    if (buildReturnStr.Length > 0)
                    {
                        RaldezaStatusBar.StopInfiniteProgress();
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.QueueModificationFailed"), StatusMsgType.PERMANENT_ERROR);
                        Debug.WriteLine(buildReturnStr.ToString());
                    }
                    else
                    {
                        newDS = GetQueueDataSet();
                        RaldezaStatusBar.StopInfiniteProgress();
                        if (newDS != null)
                        {
                            somethingChanged = true;
                            gcBuildQueue.UnSelectAll();
                            DisplayQueue(newDS);
                            string statusLine = string.Format("{0} {1}",_rmStr.GetString("PrinterQueue.DeletedQueueEntry"),jobNameToDelete);
                            RaldezaStatusBar.SetStatusText(statusLine, StatusMsgType.STATUS_NORMAL);

                        }
                    }
                }
                finally
                {
                    ButtonPanelControl._buttons.BlockGui(false);
                    _queueUpdateActive = false;
                }
            }

            return somethingChanged;
        }







        /// <summary>
        /// Moves the selected job one row up, or with moveToTop to the first position after any
        /// building job. The return value means the same as in DeleteQueueItem.
        /// </summary>
        private bool PromoteQueueItem(bool moveToTop)
        {
            StringBuilder buildCommand = new StringBuilder(100);
            StringBuilder buildReturnStr = new StringBuilder(100);
            bool somethingChanged = false;
            DataSet newDS;

            int modelerModCount;
            int queueAdjust;
            int i;
            int minIdx;
            int newQueuePos;
            int selRow;
            string jobOwner = null, currentUser;

            if (gcBuildQueue.DataSource != null && _ds != null && _ds.Tables.Count != 0)
            {
                if (ButtonPanelControl._buttons.BlockGui(true) == false)
                    return false;

                try
                {
                    _queueUpdateActive = true;
                    selRow = gcBuildQueue.SelectedRowIndex;
                    if (selRow < 0)
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.SelectItemToMove"), StatusMsgType.STATUS_WARNING);
                        return somethingChanged;
                    }


                    if (String.Equals(this._modelerInfo.ModelerStatus, "Upgrade"))
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.CannotModifyInUpgrade"), StatusMsgType.STATUS_WARNING);
                        return somethingChanged;
                    }



                    DataRow statusExtractRow = this._ds.Tables["ExtractedStatus"].Rows[0];
                    DataRow genRow = this._ds.Tables["General"].Rows[0];
                    DataRow queueRowToMove = this._ds.Tables["QueueItem"].Rows[selRow];

                    queueAdjust = int.Parse(statusExtractRow["queueIndexAdjust"].ToString(), CultureInfo.InvariantCulture);

                    // Row 0 cannot move up, so the status bar is cleared and nothing is sent.
                    if (selRow == 0)
                    {
                        RaldezaStatusBar.ClearAll();
                        return somethingChanged;
                    }

                    // With a building job at row 0, row 1 is already the top movable position.
                    if ((selRow == 1) && (queueAdjust == 1))
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.CannotMovePastBuildingJob"), StatusMsgType.PERMANENT_ERROR);
                        return somethingChanged;
                    }

                    modelerModCount = int.Parse(genRow["modCount"].ToString(),CultureInfo.InvariantCulture);


                    int jobidToMove = int.Parse(queueRowToMove["jobid"].ToString(), CultureInfo.InvariantCulture);
                    string jobToMoveName = queueRowToMove["jobName"] as string;  

                    // minIdx is the destination grid row: queueAdjust for a move to the top,
                    // otherwise the row above.
                    if (moveToTop)
                        minIdx = queueAdjust;
                    else
                        minIdx = selRow - 1;
                    currentUser = System.Environment.UserName;
                    // Scans the rows the job will pass, nearest first, and stops at the first one
                    // owned by someone else, so jobOwner then holds that owner. The checks above
                    // make sure at least one row is scanned.
                    for (i = selRow - 1; i >= minIdx; i--)
                    {
                        jobOwner = _ds.Tables["QueueItem"].Rows[i]["owner"] as string;
                        if (!String.Equals(jobOwner, currentUser))
                            break;
                    }


                    // A password is asked only if some passed job belongs to another user. The
                    // moved job's own owner is not checked.
                    if (!String.Equals(jobOwner, currentUser))
                    {
                        bool passwordValid = new ValidatePassword(this._modelerInfo.ModelerName).ValidatePasswordNeeds();

                        if (!passwordValid)
                        {
                            RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.PasswordRequiredToMoveAheadAnothersJob"), StatusMsgType.PERMANENT_ERROR);
                            gcBuildQueue.UnSelect(selRow);
                            return somethingChanged;
                        }
                    }

                    // Engine positions count from 1 and leave out a building job, so grid row r is
                    // position r - queueAdjust + 1. Example: with queueAdjust 1, moving selRow 3
                    // up gives position 2, which is grid row 2.
                    if (moveToTop)
                        newQueuePos = 1;
                    else
                        newQueuePos = selRow - queueAdjust;


                    RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("PrinterQueue.QueueModificationProgress"));
                    Application.DoEvents();


                    if (ModCountOK(modelerModCount) == false)
                    {
                        RaldezaStatusBar.SetStatusText( _rmStr.GetString("PrinterQueue.QueueModifiedByAnother"), StatusMsgType.PERMANENT_ERROR);
                        somethingChanged = true;
                        return somethingChanged;
                    }


                    buildCommand.AppendFormat("sendScript ReorderQueue {0} {1} {2}",
                        jobidToMove.ToString(CultureInfo.InvariantCulture), newQueuePos.ToString(CultureInfo.InvariantCulture), modelerModCount.ToString(CultureInfo.InvariantCulture));
                    Module1.doSpdqCmd(buildCommand.ToString(), buildReturnStr, buildReturnStr.Capacity);
                    if (buildReturnStr.Length > 0)
                    {
                        RaldezaStatusBar.StopInfiniteProgress();
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.QueueModificationFailed"), StatusMsgType.PERMANENT_ERROR);
                        Debug.WriteLine(buildReturnStr.ToString());
                    }
                    else
                    {
                        newDS = GetQueueDataSet();
                        RaldezaStatusBar.StopInfiniteProgress();
                        if (newDS != null)
                        {
                            DisplayQueue(newDS);

                            // Confirms the moved job now sits at minIdx in the redrawn queue.
                            // Either way true is returned so a fresh status is requested.
                            if (int.Parse(_ds.Tables["QueueItem"].Rows[minIdx]["jobid"].ToString(), CultureInfo.InvariantCulture) == jobidToMove)
                            {
                                gcBuildQueue.Select(minIdx);
                                string statusLine = string.Format("{0} {1}", _rmStr.GetString("PrinterQueue.MovedEntry"), jobToMoveName);
                                RaldezaStatusBar.SetStatusText(statusLine, StatusMsgType.STATUS_NORMAL);
                            }
                            else
                            {
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.QueueModificationFailed"), StatusMsgType.PERMANENT_ERROR);
                            }
                            somethingChanged = true;
                        }
                    }
                }
                finally
                {
                    ButtonPanelControl._buttons.BlockGui(false);
                    _queueUpdateActive = false;
                }
            }

            return somethingChanged;
        }





        /// <summary>
        /// Moves the selected job one row down. The return value means the same as in
        /// DeleteQueueItem.
        /// </summary>
        private bool DemoteQueueItem()
        {
            StringBuilder buildCommand = new StringBuilder(100);
            StringBuilder buildReturnStr = new StringBuilder(100);
            bool somethingChanged = false;
            DataSet newDS;

            int selRow;
            int modelerModCount;
            int queueAdjust, maxRow;
            int newQueuePos;

            if (this._ds != null && gcBuildQueue.DataSource != null && this._ds.Tables.Count != 0)
            {
                if (ButtonPanelControl._buttons.BlockGui(true) == false)
                    return false;

                try
                {
                    _queueUpdateActive = true;

                    selRow = gcBuildQueue.SelectedRowIndex;
                    if (selRow < 0)
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.SelectItemToMove"), StatusMsgType.STATUS_WARNING);
                        return false;
                    }


                    if (String.Equals(this._modelerInfo.ModelerStatus, "Upgrade"))
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.CannotModifyInUpgrade"), StatusMsgType.STATUS_WARNING);
                        return false;
                    }




                    DataRow statusExtractRow = this._ds.Tables["ExtractedStatus"].Rows[0];
                    DataRow genRow = this._ds.Tables["General"].Rows[0];
                    DataRow queueRowToMove = this._ds.Tables["QueueItem"].Rows[selRow];

                    queueAdjust = int.Parse(statusExtractRow["queueIndexAdjust"].ToString());
                    // Counts the rows of the table the grid currently shows.
                    maxRow = (gcBuildQueue.DataSource as DataView).Table.Rows.Count;

                    if (selRow == 0 && queueAdjust == 1)
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.CannotMoveBuildingJob"), StatusMsgType.PERMANENT_ERROR);
                        return false;
                    }

                    // The last row cannot move down, so the status bar is cleared and nothing is
                    // sent.
                    if (selRow == maxRow - 1)
                    {
                        RaldezaStatusBar.ClearAll();
                        return false;
                    }




                    modelerModCount = int.Parse(genRow["modCount"].ToString(),CultureInfo.InvariantCulture);

                    int jobidToMove = int.Parse(queueRowToMove["jobid"].ToString(), CultureInfo.InvariantCulture); 
                    string jobToMoveName = queueRowToMove["jobName"] as string; 
                    string jobOwner = queueRowToMove["owner"] as string; 
                    string currentUser = System.Environment.UserName;
                    // Unlike a promote, only the moved job's owner is checked, not the job it
                    // passes.
                    if (!String.Equals(jobOwner, currentUser))
                    {
                        bool passwordValid = new ValidatePassword(this._modelerInfo.ModelerName).ValidatePasswordNeeds();

                        if (!passwordValid)
                        {
                            RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.PasswordRequiredToMoveAnothersJob"), StatusMsgType.PERMANENT_ERROR);
                            gcBuildQueue.UnSelect(selRow);
                            return false;
                        }
                    }



                    // The target is grid row selRow + 1, as engine position (selRow + 1) -
                    // queueAdjust + 1. Example: with queueAdjust 1, selRow 2 gives position 3.
                    newQueuePos = selRow - queueAdjust + 2;



                    RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("PrinterQueue.QueueModificationProgress"));
                    Application.DoEvents();


                    if (ModCountOK(modelerModCount) == false)
                    {
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.QueueModifiedByAnother"), StatusMsgType.PERMANENT_ERROR);
                        somethingChanged = true;
                        return somethingChanged;
                    }

                    buildCommand.AppendFormat("sendScript ReorderQueue {0} {1} {2}",
                        jobidToMove.ToString(CultureInfo.InvariantCulture), newQueuePos.ToString(CultureInfo.InvariantCulture), modelerModCount.ToString(CultureInfo.InvariantCulture));
                    Module1.doSpdqCmd(buildCommand.ToString(), buildReturnStr, buildReturnStr.Capacity);
                    if (buildReturnStr.Length > 0)
                    {
                        RaldezaStatusBar.StopInfiniteProgress();
                        RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.QueueModificationFailed"), StatusMsgType.PERMANENT_ERROR);
                        Debug.WriteLine(buildReturnStr.ToString());
                    }
                    else
                    {
                        newDS = GetQueueDataSet();
                        RaldezaStatusBar.StopInfiniteProgress();
                        if (newDS != null)
                        {
                            DisplayQueue(newDS);
                            // Confirms the job is now one row lower; true is returned either way.
                            if (int.Parse(_ds.Tables["QueueItem"].Rows[selRow + 1]["jobid"].ToString(), CultureInfo.InvariantCulture) == jobidToMove)
                            {
                                gcBuildQueue.Select(selRow + 1);
                                string statusLine = string.Format("{0} {1}", _rmStr.GetString("PrinterQueue.MovedEntry"), jobToMoveName);
                                RaldezaStatusBar.SetStatusText(statusLine, StatusMsgType.STATUS_NORMAL);
                            }
                            else
                            {
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterQueue.QueueModificationFailed"), StatusMsgType.PERMANENT_ERROR);
                            }
                            somethingChanged = true;
                        }
                    }
                }
                finally
                {
                    ButtonPanelControl._buttons.BlockGui(false);
                    _queueUpdateActive = false;
                }
            }

            return somethingChanged;
        }







        /// <summary>
        /// Fetches a fresh status only to compare it, without displaying it. Returns true only if
        /// its modCount equals prevModCount. A failed fetch, a missing General row or an unparsable
        /// value gives false.
        /// </summary>
        private bool ModCountOK(int prevModCount)
        {
            DataSet newDS;
            bool blazingEvader = false;

            // make sure model queue has not changed since last update
            newDS = GetQueueDataSet();
            if (newDS != null)
            {
                try
                {
                    if (int.Parse(newDS.Tables["General"].Rows[0]["modCount"].ToString(), CultureInfo.InvariantCulture) != prevModCount)
                    {
                        blazingEvader = false;
                    }
                    else
                    {
                        blazingEvader = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterQueueControl.ModCountOK, [{0}]", ex.ToString()));
                    blazingEvader = false;
                }
            }
            return blazingEvader;

        }









        /// <summary>
        /// Ignores updates this control raised itself and all updates during a queue edit. Invoke
        /// runs DisplayQueue on the UI thread and waits for it to finish.
        /// </summary>
        private void StatusPollEventHandler(object subj, object owner)
        {

            if (owner != this && this._queueUpdateActive == false)
            {
                object[] args = new object[] { _modelerStatusData.DataSet };
                this.Invoke(this._statusUpdateDelegate, args);
            }
            else if (this._queueUpdateActive == true)
            {
                Debug.WriteLine("Ignored status update while queue active");
            }

        }


        private void SettingsChangedHandler(object sender)
        {
            // Copied first, so a handler removed between the null test and the call cannot leave a
            // null delegate.
            PrinterQueueControl.SettingsChangedEventHandler handler = SettingsChangedEvent;
            if (handler != null)
                handler(sender);
        }



        #endregion //Private Methods
        #region Private Properties
        #endregion //Private Properties
        #region Delegate Handlers
        private void bcQ_Click(object sender, System.EventArgs e)
        {
            bool somethingChanged;

            // Any other sender returns without a status request.
            if (sender.Equals(bcQUp))
            {
                somethingChanged = this.PromoteQueueItem(false);
            }
            else if (sender.Equals(bcQTop))
            {
                somethingChanged = this.PromoteQueueItem(true);
            }
            else if (sender.Equals(bcQDown))
            {
                somethingChanged = this.DemoteQueueItem();
            }
            else if (sender.Equals(bcQDelete))
            {
                somethingChanged = this.DeleteQueueItem();
            }
            else return;

            // Asks for a fresh status after any edit that may have reached the modeler or found
            // its queue changed.
            if (somethingChanged == true)
            {
                ButtonPanelControl._buttons.RequestStatusCurrentModeler();
            }
        }
        #endregion //Delegate Handlers

        //
        // IDispose patern
        //
        private void DisposeComponents()
        {
            if (components != null)
                components.Dispose();
        }

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            // The finally block disposes the base control even if disposing the components throws.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }

                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
