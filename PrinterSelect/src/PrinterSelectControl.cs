using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Collections;
using Microsoft.Win32;
using System.Collections.Specialized;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using ModelServerTypes;
using commonnet;
namespace PrinterSelect
{
	public partial class PrinterSelectControl: System.Windows.Forms.UserControl
	{

		#region CatEX ButtonPanel management

		/// <summary>
		/// Static hooks through which the control asks its host about the current pack. Because
		/// they are static, a handler added for any instance answers for every instance.
		/// raise_PartsInPackEvent returns 0 when there is no subscriber. With several subscribers,
		/// a multicast delegate returns only the last handler's result.
		/// </summary>
		public delegate int PartsInPackEventHandler();
		public static event PartsInPackEventHandler PartsInPackEvent;
		protected static int raise_PartsInPackEvent()
		{
			// The event is copied to a local before the null check, so a handler removed on
			// another thread between the check and the call cannot turn the call into a null
			// invocation.
			PartsInPackEventHandler tmp0 = PartsInPackEvent;
			if (tmp0 != null)
				return tmp0();
			return 0;
		}

		/// <summary>
		/// Raised by OkToSwitchModelerType only after the user has answered Yes to a printer type
		/// change that affects the pack.
		/// </summary>
		public delegate void ClearPackEventHandler();
		public static event ClearPackEventHandler ClearPackEvent;
		protected static void raise_ClearPackEvent()
		{
			ClearPackEventHandler tmp0 = ClearPackEvent;
			if (tmp0 != null)
				tmp0();
		}

		/// <summary>
		/// Same pattern as the other static queries, and with no subscriber the answer is false.
		/// </summary>
		public delegate bool PackCompatibleEventHandler();
		public static event PackCompatibleEventHandler PackCompatibleEvent;
		protected static bool raise_PackCompatibleEvent()
		{
			PackCompatibleEventHandler tmp0 = PackCompatibleEvent;
			if (tmp0 != null)
				return tmp0();
			return false;
		}
		
		#endregion

		#region  Member vars

		/// <summary>
		/// Pixels by which the constructor moves the name, material and status rows upward for
		/// CatalystEX or Pelnodex3D. It is public and static, so a change made before construction
		/// applies to every control built afterwards.
		/// </summary>
		public static int CatEXShiftUpPixels = 32;
		ModelerInfo _modelerInfo = null;
		DisplayUnits _displayUnits = null;
		ModelerStatusData _modelerStatusData = null;
		/// <summary>
		/// Set to the selected printer's UDN each time a selection is fully processed.
		/// </summary>
		private string _uniqueID = "";
		/// <summary>
		/// Null here makes the constructor return before InitializeComponent, and
		/// LoadSelect3DPrinterNames also checks it.
		/// </summary>
		private string _stratadatadir = null;
		private string _modelerSetupPath = "";
		private string _lastControllerCmbVersion = "";
		/// <summary>
		/// Static, so a failure in any instance, which sets it false, turns off model-server calls
		/// for every instance. Every call into _modelServerStatus in this file is made only while
		/// it is true.
		/// </summary>
		static private bool _modelServerOK = false;  // Is Model Server running
		/// <summary>
		/// While true, cbcSelect3DPrinterName_SelectedValueChanged returns at once. Callers set it
		/// around combo rebinding and index restores so that these send no commands and show no
		/// prompts, then clear it.
		/// </summary>
		private bool _ignoreCurrModelerChange = false;
		/// <summary>
		/// Set by StartStatus after a successful Subscribe. It stops a second subscription and
		/// decides whether a selection change or a list change moves the subscription.
		/// </summary>
		private bool _statusRunning = false;
		/// <summary>
		/// Recorded by ChangeCursorHandler so that a printer list window opened while busy starts
		/// with the busy cursor.
		/// </summary>
		private bool _busyProcessing = false;
		/// <summary>
		/// Keys are the legal modelerType values read in initializeLists, and FetchModelerType
		/// accepts a reported type only if it is one of these keys. The field is null until
		/// initializeLists runs.
		/// </summary>
		ListDictionary _modelerTypeList = null;
		/// <summary>
		/// Replaced on each successful LoadSelect3DPrinterNames and used as the combo's data
		/// source. set3DPrinterName relies on a printer's position in ModelerList matching its
		/// combo index.
		/// </summary>
		ModelServerTypes.ModelerSetupCollection _modColl = null;
		/// <summary>
		/// Column layout and window size of the printer list window, kept across openings. They are
		/// read back when the window closes or settings are saved, applied when it is next opened,
		/// and written by SaveSettings.
		/// </summary>
		SaveListView.ListViewSettings _printerListSettings;
		System.Drawing.Size _printerListFormSize;
		System.Drawing.Size _printerSelectLargeSize;
		/// <summary>
		/// Delegates built once in the constructor so that each Set*Text method can pass itself to
		/// Invoke when called off the UI thread.
		/// </summary>
		SetStatusTextDelegate _setStatusDelegate = null;
		SetElapsedTimeTextDelegate _setElapsedTimeDelegate = null;
		SetTimeRemainingTextDelegate _setTimeRemainingDelegate = null;
		SetPrinterLayerTextDelegate _setPrinterLayerDelegate = null;
		SetModelMaterialTextDelegate _setModelMaterialDelegate = null;
		SetSupportMaterialTextDelegate _setSupportMaterialDelegate = null;
		/// <summary>
		/// Reads the combo's SelectedValue on the UI thread when selectedName is called from
		/// another thread.
		/// </summary>
		SelectedValueDelegate _selectedValueDelegate = null;
		// The PrinterSelect modeler service that is to provide the modeler status. 
		ModelServer.ModelServerWinService _modelerWinService;
		/// <summary>
		/// Subscription object for printer status. StopStatus detaches MyOnModelerStatus from it
		/// and disposes it.
		/// </summary>
		ModelServer.Status _modelServerStatus;
		/// <summary>
		/// Used by OnConfirmUPnPModelerInfo to look up a UPnP device.
		/// </summary>
		IModelerList _modelerList;
		string _modelServerAppName;
		/// <summary>
		/// True from just before LoadList until the window's Closed event fires. Every use of
		/// _frmPrinterList that needs a live window checks it first.
		/// </summary>
		bool _printerListOpen = false;
		/// <summary>
		/// Kept after the window closes, so SaveSettings can still read its NormalFormSize.
		/// </summary>
		PrinterListForm _frmPrinterList = null;
		/// <summary>
		/// A named mutex, so it is shared by all instances in the process and by any other process
		/// that opens the same name. MyOnModelerStatus holds it while it handles one status.
		/// </summary>
		static Mutex _myOnStatusMutex = new Mutex(false,"MyOnStatus");
		/// <summary>
		/// Application and string resource managers, both left null when the constructor returns
		/// early.
		/// </summary>
		System.Resources.ResourceManager _rmApp = null;
		System.Resources.ResourceManager _rmStr = null;

		private System.Windows.Forms.ToolTip toolTip1;
		private commonnet.ClippedPanel gbcSelect3DPrinter;
		private System.Windows.Forms.ComboBox cbcSelect3DPrinterName;
		private System.Windows.Forms.Label lc3DPrinterLayer;
		private System.Windows.Forms.Label lc3DPrinterMaterial;
		private System.Windows.Forms.Label lc3DPrinterMaterialLabel;
		private System.Windows.Forms.Label lc3DPrinterLocation;
		private System.Windows.Forms.Label lcSelect3DPrinterStatus;
		private System.Windows.Forms.Label lc3DPrinterLocationLabel;
		private System.Windows.Forms.Label lcSelect3DPrinterStatusLabel;
		private System.Windows.Forms.Label lcSelect3DPrinterName;
		private System.Windows.Forms.Label lc3DSupportMaterial;
		private System.Windows.Forms.Button bc3DPrinters;
		private System.Windows.Forms.Label lcElapsedTimeLabel;
		private System.Windows.Forms.Label lcElapsedTime;
		private System.Windows.Forms.Label lcTimeRemainingLabel;
		private System.Windows.Forms.Label lcTimeRemaining;
		private System.ComponentModel.IContainer components;
		#endregion



		#region  Constructors
		/// <summary>
		/// Order matters here: the controls must exist before resource text and layout shifts are
		/// applied, and the setup path and delegates must exist before CreateModelServerClient runs
		/// last. The printer list itself is not loaded here; initializeLists does that.
		/// </summary>
		public PrinterSelectControl()
		{
            _stratadatadir = RaldezaUtil.StrataDatadir;
			// With no data directory the constructor stops here, so every control field and both
			// resource managers stay null and the control has no children.
			if (_stratadatadir == null)
			{
				return;
			}

			InitializeComponent();
            _rmApp = RaldezaUtil.GetApplicationResources();
            _rmStr = RaldezaUtil.GetStringResources();

            // tool tips
            bc3DPrinters.Text = _rmApp.GetString("PrinterSelect.bc3DPrinters.Text");
            // These tooltips replace the ones InitializeComponent set from the control's own
            // resources with text from the application resource manager.
            toolTip1.SetToolTip(bc3DPrinters, _rmApp.GetString("PrinterSelect.bc3DPrinters.ToolTip"));
            toolTip1.SetToolTip(lcTimeRemaining, _rmApp.GetString("PrinterSelect.lcTimeRemaining.ToolTip"));
            toolTip1.SetToolTip(lcTimeRemainingLabel, _rmApp.GetString("PrinterSelect.lcTimeRemainingLabel.ToolTip"));
            toolTip1.SetToolTip(lcElapsedTime, _rmApp.GetString("PrinterSelect.lcElapsedTime.ToolTip"));
            toolTip1.SetToolTip(lcElapsedTimeLabel, _rmApp.GetString("PrinterSelect.lcElapsedTimeLabel.ToolTip"));
            toolTip1.SetToolTip(cbcSelect3DPrinterName, _rmApp.GetString("PrinterSelect.cbcSelect3DPrinterName.ToolTip"));
            toolTip1.SetToolTip(lc3DPrinterMaterialLabel, _rmApp.GetString("PrinterSelect.lc3DPrinterMaterialLabel.ToolTip"));
            toolTip1.SetToolTip(lc3DPrinterLayer, _rmApp.GetString("PrinterSelect.lc3DPrinterLayer.ToolTip"));
            toolTip1.SetToolTip(lc3DPrinterLocation, _rmApp.GetString("PrinterSelect.lc3DPrinterLocation.ToolTip"));
            toolTip1.SetToolTip(lc3DPrinterLocationLabel, _rmApp.GetString("PrinterSelect.lc3DPrinterLocationLabel.ToolTip"));
            toolTip1.SetToolTip(lcSelect3DPrinterStatus, _rmApp.GetString("PrinterSelect.lcSelect3DPrinterStatus.ToolTip"));
            toolTip1.SetToolTip(lcSelect3DPrinterStatusLabel, _rmApp.GetString("PrinterSelect.lcSelect3DPrinterStatusLabel.ToolTip"));
            toolTip1.SetToolTip(lcSelect3DPrinterName, _rmApp.GetString("PrinterSelect.lcSelect3DPrinterName.ToolTip"));

            // The status starts as the short service-error text until GettingStatus or a real
            // status replaces it.
            lcSelect3DPrinterStatus.Text = _rmApp.GetString("ServiceErrorShort");

			// Outside CatalystEX and Pelnodex3D, only the SyvaLia application hides the
			// manage-printers button. In CatalystEX or Pelnodex3D, every listed row moves up by
			// CatEXShiftUpPixels, so a label at Top 60 ends at 28 with the default of 32.
			if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsPelnodex3D())
			{
				if (RaldezaUtil.GetApplicationID() == ApplicationID.SyvaLia)
					this.bc3DPrinters.Visible = false;
			}
			else
			{
				lcSelect3DPrinterName.Top -= CatEXShiftUpPixels;
				cbcSelect3DPrinterName.Top -= CatEXShiftUpPixels;
				bc3DPrinters.Top -= CatEXShiftUpPixels;

				lc3DPrinterMaterialLabel.Top -= CatEXShiftUpPixels;
				lc3DPrinterMaterial.Top -= CatEXShiftUpPixels;
				lc3DSupportMaterial.Top -= CatEXShiftUpPixels;

				lcSelect3DPrinterStatusLabel.Top -= CatEXShiftUpPixels;
				lcSelect3DPrinterStatus.Top -= CatEXShiftUpPixels;
				lcElapsedTimeLabel.Top -= CatEXShiftUpPixels;
				lcTimeRemainingLabel.Top -= CatEXShiftUpPixels;
				lcElapsedTime.Top -= CatEXShiftUpPixels;
				lc3DPrinterLayer.Top -= CatEXShiftUpPixels;
				lcTimeRemaining.Top -= CatEXShiftUpPixels;
			}
			
			// Resets the state fields to their start values. _modelServerOK is static, so building
			// a new control also clears it for existing instances.
			_modelerInfo = null;
			_displayUnits = null;
			_uniqueID = "";

			_modelerSetupPath = "";
			_lastControllerCmbVersion = "";
			_busyProcessing = false;
			_printerListSettings = new SaveListView.ListViewSettings();
			_printerListFormSize.Width = 0;
			_printerListFormSize.Height = 0;
			_printerSelectLargeSize.Width = 0;
			_printerSelectLargeSize.Height = 0;
			_ignoreCurrModelerChange = false;
			_printerListOpen = false;
			_frmPrinterList = null;
			_modelServerOK = false;
			_statusRunning = false;

			gbcSelect3DPrinter.Text = "";
			// ButtonPanelControl._buttons is dereferenced here, so that static instance must exist
			// before this control is built. A completed download or a status request from the
			// panel leads to a fresh status request for the selected printer, and a cursor change
			// from the panel mirrors the busy state.
			cmbUtil.CmbDownloadEvent += new commonnet.cmbUtil.CmbDownloadEventHandler(CmbDownloadHandler);
			ButtonPanel.ButtonPanelControl._buttons.StatusRequestEvent +=new ButtonPanel.ButtonPanelControl.StatusRequestEventHandler(StatusRequestHandler);
			ButtonPanel.ButtonPanelControl._buttons.ChangeCursorEvent +=new ButtonPanel.ButtonPanelControl.ChangeCursorEventHandler(ChangeCursorHandler);
			_setStatusDelegate = new SetStatusTextDelegate(SetStatusText);
			_setElapsedTimeDelegate = new SetElapsedTimeTextDelegate(SetElapsedTimeText);
			_setTimeRemainingDelegate = new SetTimeRemainingTextDelegate(SetTimeRemainingText);
			_setPrinterLayerDelegate = new SetPrinterLayerTextDelegate(SetPrinterLayerText);
			_setModelMaterialDelegate = new SetModelMaterialTextDelegate(SetModelMaterialText);
			_setSupportMaterialDelegate = new SetSupportMaterialTextDelegate(SetSupportMaterialText);
			// The lambda runs on the UI thread when selectedName passes it to Invoke.
			_selectedValueDelegate = new SelectedValueDelegate(() => cbcSelect3DPrinterName.SelectedValue);
			// For a data directory <datadir>, this yields <datadir>\modelers\modeler.setup.
			_modelerSetupPath = Path.Combine(Path.Combine(_stratadatadir, "modelers"), "modeler.setup");

			CreateModelServerClient();
		}

		#endregion

		#region  Properties

		public string ModelerSetupPath 
		{
			get{ return _modelerSetupPath; }
		}

		public ModelServer.Status ModelServerStatus
		{
			get { return _modelServerStatus; }
		}
		#endregion
		
		#region Force Printer Status Display

		/// <summary>
		/// Starts status at most once. It needs the model server usable, status not yet running and
		/// at least one printer in modeler.setup. The modelerType modes text becomes the status
		/// object's restriction list, the selected printer is subscribed, GettingStatus is shown
		/// and StatusStartedEvent is raised. Any exception, including one from reading the file,
		/// marks the server unusable, sets the short service error on _modelerInfo and shows a
		/// warning.
		/// </summary>
		public void StartStatus()
		{
			StringBuilder sb = null;
			Exception ex = null;
            ModelerSetupCollection mcTmp = null;
            try
            {
                // Reads modeler.setup afresh rather than using _modColl.
                mcTmp = new ModelerSetupCollection(_modelerSetupPath);
                if (_modelServerOK && !_statusRunning && mcTmp.ModelerList.Count > 0)
                {
                    sb = new StringBuilder(2000);
                    // Passes a 2000-character buffer and its capacity, and whatever doSpdqCmd
                    // leaves in sb is handed to the status object before subscribing.
                    Module1.doSpdqCmd("vardata modelerType -modes", sb, sb.Capacity);
                    _modelServerStatus.ModelerRestrictList = sb.ToString();
                    int threadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    Debug.WriteLine(String.Format("CATEX: [{0}] PrinterSelectControl.StartStatus", threadID));
                    _modelServerStatus.Subscribe(cbcSelect3DPrinterName.SelectedValue as string);
                    Debug.WriteLine(String.Format("CATEX: [{0}] PrinterSelectControl.StartStatus - post Subscribe", threadID));
                    lcSelect3DPrinterStatus.Text = _rmStr.GetString("PrinterSelect.GettingStatus");
                    // Set only after Subscribe returns, so a failed subscribe leaves it false. The
                    // catch also clears _modelServerOK, though, and that blocks a later
                    // StartStatus until the flag is true again.
                    _statusRunning = true;
                    raise_StatusStartedEvent(this);
                }
            }
            catch (Exception exOuter)
            {
				_modelServerOK = false;
				ex = exOuter;
				// This path dereferences _modelerInfo, so ImportSubjects or ExportSubjects must
				// have set it before StartStatus is called.
				_modelerInfo.SetModelerStatus(this, _rmApp.GetString("ServiceErrorShort"));
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.StartStatus, subscription failed, [{0}]", ex.ToString()));
				sb = new StringBuilder();
				sb.Append(_rmApp.GetString("PrinterSelect.BadPrinterSetup"));
				MessageBox.Show(sb.ToString(),_rmApp.GetString("ServiceErrorFull"),MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Tears down status only while the server is marked usable. The flag is cleared first, so
		/// a throw part way through still leaves the control treating the server as off. The
		/// handler is then detached, the subscription removed synchronously, the service's status
		/// DLL stopped and the status object disposed.
		/// </summary>
		public void StopStatus()
		{
			Exception ex = null;
			try
			{
				if (_modelServerOK)
				{
					_modelServerOK = false;
                    _modelServerStatus.ModelerStatus -= new ModelServerTypes.ModelerStatusHandler(MyOnModelerStatus);
                    _modelServerStatus.UnsubscribeSynch();
					_modelerWinService.StopStatusDLL();
					// The empty using block only calls Dispose on _modelServerStatus, and the
					// field still refers to the disposed object afterwards.
					using (_modelServerStatus)
					{
					}
				}
			}
			catch (Exception exOuter)
			{
				// Failures while stopping are only logged.
				ex = exOuter;

				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.StopStatus, [{0}]",ex.ToString()));
			}

		}
		
		/// <returns>true if add performed successfully</returns>
		public bool AutoAddInitialUPnPModeler()
		{
			// Hands the work to a PrinterList pointed at this control's modeler.setup. Only on
			// success does it reload the combo through initializeLists, which also selects the
			// first printer and runs the full selection path.
			bool result;
			PrinterList printerlist = new PrinterList();
			printerlist.ModelerSetupPath = _modelerSetupPath;
			result = printerlist.AutoAddInitialUPnPModeler();
			if (result == true)
			{
				this.initializeLists();
			}
			return result;
		}

		#endregion

		#region Dragging, sizing and moving controls

		public void MoveToNewContainer(ControlCollection newColl)
		{
			// Adding the control to newColl also takes it out of its old parent's collection,
			// because a WinForms control has only one parent.
			int savedSelectedIndex = this.cbcSelect3DPrinterName.SelectedIndex;
			newColl.Add(this);
			// Setting the combo box to the new container can cause it to lose its selectedindex, so save
			// it around this, and restore it.
			this.cbcSelect3DPrinterName.SelectedIndex = savedSelectedIndex;  
		}
		
		/// <param name="expand">true if should be expanded</param>
		/// <returns>nothing</returns>
		public void Expand(bool expand)
		{
			// The collapsed height ends at the top of the elapsed-time row, which hides that row
			// and the ones below it. The expanded height ends at the bottom of the time-remaining
			// label. For example, lcElapsedTime at Y 90 gives height 90, and lcTimeRemaining at Y
			// 120 with height 15 gives 135. The locations are in the coordinates of the panel that
			// holds the labels.
			Size s = this.Size;
			if (!expand)
			{
				Point point = this.lcElapsedTime.Location;
				s.Height = point.Y;
			}
			else
			{
				Point point = this.lcTimeRemaining.Location;
				Size size = this.lcTimeRemaining.Size;
				s.Height = size.Height + point.Y;
			}
			this.Size = s;
		}


		/// <param name="subjects">Array of subjects that this subject should export.</param>
		/// <returns>nothing</returns>
		public void ExportSubjects(ArrayList subjects)
		{
			//
			// Export ModelerInfo subject
			//
			_modelerInfo = new ModelerInfo();
			// Creates fresh subjects for others to import. No event handlers are attached to this
			// ModelerInfo here; only ImportSubjects attaches them.
			subjects.Add(_modelerInfo);

			_modelerStatusData = new ModelerStatusData();  
			subjects.Add(_modelerStatusData);
		}

		/// <param name="subjects">Array of subjects that this subject should export.</param>
		/// <returns>nothing</returns>
		public void ImportSubjects(ArrayList subjects)
		{
			foreach (object subj in subjects)
			{
				// Matches on the exact type-name string, so a subclass is skipped. If the list
				// holds two ModelerInfo objects, the last one becomes _modelerInfo, and handlers
				// stay attached to both. Calling this twice attaches each handler twice.
				if (subj.GetType().ToString().Equals("commonnet.ModelerInfo"))
				{
					_modelerInfo = (ModelerInfo) subj;
					_modelerInfo.ModelerTypeChangeEvent += new commonnet.ModelerInfo.ModelerTypeEventHandler(this.ModelerTypeChangeHandler);
					_modelerInfo.ModelerStatusChangeEvent += new commonnet.ModelerInfo.ModelerStatusEventHandler(this.ModelerStatusChangeHandler);
					_modelerInfo.MaterialChangeChangeEvent += new commonnet.ModelerInfo.MaterialChangeEventHandler(this.MaterialChangeChangeHandler);
					_modelerInfo.StatusNotifySettingsChangeEvent += new commonnet.ModelerInfo.StatusNotifySettingsEventHandler(this.StatusNotifySettingsChangeHandler);
				}
				else if (subj.GetType().ToString().Equals("commonnet.DisplayUnits"))
				{
					_displayUnits = (DisplayUnits) subj;
					_displayUnits.UnitChangeEvent += new commonnet.DisplayUnits.DisplayUnitEventHandler(this.DisplayUnitChangeHandler);
				}
			}
		}

		#endregion

		#region Saving and Restoring settings
		/// <param name="bf">The binary formatter for saving the data.</param>
		/// <param name="fs">The handle to the file for saving the data.</param>
		/// <returns>nothing</returns>
		public void SaveSettings(BinaryFormatter bf, FileStream fs)
		{
			//    make sure to save position  here if the list is open. 
			PrinterSelectSettings printerSettings = new PrinterSelectSettings();
			// Writes four objects in a fixed order: selected printer, notify settings, list-window
			// layout and list-window size. The reader must deserialize them in that same order.
			printerSettings.PrinterName = this.cbcSelect3DPrinterName.SelectedValue as string;
			bf.Serialize(fs,printerSettings);
			bf.Serialize(fs, _modelerInfo.StatusNotifySettings);
			// An open list window's current layout is pulled in first. Otherwise the layout
			// captured when it last closed is written.
			if (_printerListOpen == true)
				this._frmPrinterList.ExtractSettings(this._printerListSettings);

			// Uses the size from any list window created during this session, even a closed one.
			// With none ever created, 0×0 is stored.
			if (this._frmPrinterList != null)
			{
				System.Drawing.Size size = this._frmPrinterList.NormalFormSize;
				_printerListFormSize = size;
			}
			else
			{
				System.Drawing.Size size = new System.Drawing.Size(0, 0);
				_printerListFormSize = size;
			}
			bf.Serialize(fs, _printerListSettings);
			bf.Serialize(fs, _printerListFormSize);
		}
		public event SettingsChangedEventHandler SettingsChangedEvent;
		/// <summary>
		/// Each raise_ method copies its event to a local before the null check, as the static ones
		/// above do.
		/// </summary>
		protected void raise_SettingsChangedEvent(object sender)
		{
			SettingsChangedEventHandler tmp0 = SettingsChangedEvent;
			if (tmp0 != null)
				tmp0(sender);
		}

		public event PrinterListChangedEventHandler PrinterListChangedEvent;
		protected void raise_PrinterListChangedEvent(object sender)
		{
			PrinterListChangedEventHandler tmp0 = this.PrinterListChangedEvent;
			if (tmp0 != null)
				tmp0(sender);
		}

		public event StatusStartedEventHandler StatusStartedEvent;
		protected void raise_StatusStartedEvent(object sender)
		{
			StatusStartedEventHandler tmp0 = this.StatusStartedEvent;
			if (tmp0 != null)
				tmp0(sender);
		}

		#endregion

		#region Support methods

		/// <summary>
		/// Outside the designer, loads modeler.setup into the combo with change handling off, then
		/// selects the first printer with handling on. set3DPrinterName calls the handler directly
		/// when that index is already selected, so the full selection path runs in either case.
		/// _modelerTypeList is rebuilt from the application's modelerType modes even in design
		/// mode, and FetchModelerType later checks against it.
		/// </summary>
		public void initializeLists()
		{
			if (!DesignMode)
			{
				this._ignoreCurrModelerChange = true;
                this.LoadSelect3DPrinterNames();
				this._ignoreCurrModelerChange = false;
                if (this._modColl != null && this._modColl.ModelerList.Count > 0)
                {
                    this.set3DPrinterName(this._modColl.ModelerList.GetByIndex(0).Name);
                }
			}
			this._modelerTypeList = new ListDictionary();

            // read the legal values for modelerType from the application
            commonnet.InsightUtil.GetInsightModes("modelerType", this._modelerTypeList, false);
		}

		/// <param name="sCurrentModelerName">The name of a new current modeler in the list if non null or empty.</param>
		/// <param name="bCurrNeedsRefresh">True if the current modeler should receive a status refresh.</param>
		/// <returns>Nothing</returns>
		public void updatePrinterList(string sCurrentModelerName, bool bCurrNeedsRefresh)
		{
            // make sure cross-thread calls work
			if (this.InvokeRequired)
			{
				// Invoke is synchronous, so a caller on another thread waits until the reload has
				// finished on the UI thread.
				this.Invoke(new UpdatePrinterListDelegate(this.updatePrinterList), new object[] {sCurrentModelerName, bCurrNeedsRefresh});
			}
			else
			{
				// Keeps the selection from before the reload. bEmptyList stays true when nothing
				// was selected or the combo was empty, which is the case when a printer has just
				// been added to an empty list.
				string sTempModelerName = cbcSelect3DPrinterName.SelectedValue as string;

                bool bEmptyList = true;
                if (sTempModelerName != null && cbcSelect3DPrinterName.Items.Count != 0)
                    bEmptyList = false;

                _ignoreCurrModelerChange = true;
				// LoadSelect3DPrinterNames replaces _modColl only when modeler.setup exists.
				// Otherwise the old collection is used below.
				LoadSelect3DPrinterNames();
				_ignoreCurrModelerChange = false;

				// if we have at least one modeler
				if (_modColl.ModelerList.Count >= 1)
				{

                    // and if the new current modeler was specified
					if (sCurrentModelerName != null && !String.Equals(sCurrentModelerName, ""))
					{
						// and if the new modeler is a real modeler in the updated list
						if(_modColl.ModelerList.Contains(sCurrentModelerName))
						{
							// twiddle with ignore flags to control forced refresh and 
							// set the current modeler to the new special name
							this._ignoreCurrModelerChange = bCurrNeedsRefresh? false: true;
							// With bCurrNeedsRefresh false the change handler is skipped, so the
							// new name is only shown. With true, the full selection path runs, or
							// set3DPrinterName calls it directly when that index is already
							// selected.
							this.set3DPrinterName(sCurrentModelerName);
							this._ignoreCurrModelerChange = false;
						}
						// not adding a modeler
						else
						{
							// twiddle with ignore flags to control forced refresh and 
							// set the current modeler to the previous name
							this._ignoreCurrModelerChange = (String.IsNullOrEmpty(sTempModelerName))? false: true;
							// The previous selection is restored. If there was one, the handler is
							// skipped. If there was none, the handler runs with an empty name.
							this.set3DPrinterName(sTempModelerName ?? "");
							this._ignoreCurrModelerChange = false;
						}
					}
					else
					{
						// use first, but don't force refresh.
						if (_modColl != null && _modColl.ModelerList.Count > 0)
						{
							// set3DPrinterName runs the handler here whether or not the first
							// printer is already selected, because the ignore flag is off.
							this.set3DPrinterName(this._modColl.ModelerList.GetByIndex(0).Name);
						}
					}
					// if we just added the selected modeler, start status. 
					if (!_statusRunning && bEmptyList && _modColl.ModelerList.Count > 0)
					{
						// Status starts only when it was off and the list was empty before this
						// reload, for example right after the first printer is added.
						this.StartStatus();
					}
				}
			}
		}

		/// <returns>nothing</returns>
		public void LaunchManage3DPrinterWindow(bool modal)
		{
			// Keeps at most one printer list window. When none is open, a new one is built, given
			// the saved layout, wired to this control's handlers and shown, modal or not. When one
			// is open, it is only updated for model-server availability, restored from minimized
			// and activated.
			if (!_printerListOpen)
			{
				_frmPrinterList = new PrinterListForm();

				this._frmPrinterList.ApplySettings(this._printerListSettings, this._printerListFormSize);

				this._frmPrinterList.Closed += new EventHandler(OnPrinterFormClosed);
				this._frmPrinterList.PrinterListChanged += new
					PrinterListForm.PrinterListChangedHandler(this.OnPrinterListChanged);
				this._frmPrinterList.ConfirmUPnPModelerInfo += new
					PrinterListForm.ConfirmUPnPModelerInfoHandler(this.OnConfirmUPnPModelerInfo);
				this._frmPrinterList.ConfirmOldModelerInfo += new
					PrinterListForm.ConfirmOldModelerInfoHandler(this.OnConfirmOldModelerInfo);
				this._frmPrinterList.ConfirmCurrentModelerChange += new
					PrinterListForm.ConfirmCurrentModelerChangeHandler(this.OkToSwitchModelerType);
				this._frmPrinterList.CurrentModelerChanged += new
					PrinterListForm.CurrentModelerChangedHandler(this.CurrentModelerChangedHandler);
				this._frmPrinterList.QueryTypeChangeCausesClear += new
					PrinterListForm.QueryTypeChangeCausesClearHandler(this.QueryTypeChangeCausesClear);


				// With an empty setup path, the window is created and wired but never loaded,
				// shown or marked open.
				string sPath = this._modelerSetupPath;
				if (sPath != null && sPath.Length > 0)
				{
					// Marked open before loading and showing. For a modal window, ShowDialog
					// returns only after it closes, and by then OnPrinterFormClosed has cleared
					// this flag again. The cached-status request below then follows the close.
					this._printerListOpen = true;

					this._frmPrinterList.LoadList(_modelerSetupPath, this.cbcSelect3DPrinterName.SelectedValue as string);

					// A window opened while the panel is busy gets the same cursor and busy state
					// the control already has.
					bool tmpBusyProcessing = this._busyProcessing;
					if (tmpBusyProcessing)
					{
						this._frmPrinterList.ChangeCursor(this.Cursor, tmpBusyProcessing);
					}
					// Adding network printers in the window is allowed only while the model server
					// is usable.
					this._frmPrinterList.AddNetworkEnabled = _modelServerOK;
					if (modal)
					{
						this._frmPrinterList.ShowIcon = false;
						this._frmPrinterList.ShowInTaskbar = false;
						this._frmPrinterList.MinimizeBox = false;
						this._frmPrinterList.ShowDialog();
					}
					else
						this._frmPrinterList.Show();

					Exception exModelServer = null;
					try
					{
						if (_modelServerOK)
						{
                            // Asks for cached status of all printers so the list can fill in. A
                            // failure marks the server unusable and shows the short service error.
                            _modelServerStatus.GetCachedStatusAsynchAll();
						}
					}
					catch (Exception exInner)
					{
						exModelServer = exInner;
						Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.bc3DPrinters_Click, trying to get cached status, [{0}]", exModelServer.ToString()));
						_modelServerOK = false;
						_modelerInfo.SetModelerStatus(this, _rmApp.GetString("ServiceErrorShort"));
					}

					this._frmPrinterList.Update();
					
				}
			}
			else
			{
				this._frmPrinterList.AddNetworkEnabled = _modelServerOK;
				if(this._frmPrinterList.WindowState == FormWindowState.Minimized)
					this._frmPrinterList.WindowState = FormWindowState.Normal;
				this._frmPrinterList.Activate();
			}
		}

        /// <returns>The name of the selected modeler, or an empty string.</returns> 
		public string selectedName()
		{
			// From another thread, the selection is read on the UI thread through Invoke. A
			// missing selection becomes "", so callers can call Equals on the result.
			string sSelected;
			if (this.InvokeRequired)
				sSelected = this.Invoke(this._selectedValueDelegate) as string;
			else
				sSelected = this.cbcSelect3DPrinterName.SelectedValue as string;
			if (sSelected == null)
				sSelected = "";
			return sSelected;

		}

		/// <param name="sNewName">Name of the new modeler.</param>
		/// <returns>Nothing</returns>
		public void set3DPrinterName(string sNewName)
		{
			// Uses the name's position in ModelerList as the combo index. Setting a different
			// index fires SelectedValueChanged. When the name is unknown, beyond the items or
			// already selected, the handler is called directly instead. For example, name at index
			// 2 with index 0 selected sets SelectedIndex to 2, while the same name already at
			// index 2 leads to a direct call.
			int index = this._modColl.ModelerList.IndexOfKey(sNewName);

			if (index >= 0 && cbcSelect3DPrinterName.Items.Count > index && index != cbcSelect3DPrinterName.SelectedIndex)
			{
				cbcSelect3DPrinterName.SelectedIndex = index;
			}
			else
			{
				this.cbcSelect3DPrinterName_SelectedValueChanged(this, new EventArgs());
			}
		}
		public void SetDefaultFocus()
		{
			// Focus goes to the printer combo.
			cbcSelect3DPrinterName.Focus();
		}

		/// <returns>nothing</returns>
		public void ShowStatusNotifyForm()
		{
			// Shows the notify options dialog seeded with the shared settings and the setup path.
			// Only on OK are the settings written back into the same object, the change completed
			// on the subject and SettingsChangedEvent raised. The cursor is then set to Arrow, not
			// back to its earlier value.
			this.Cursor = Cursors.WaitCursor;

			StatusNotifyGUI.StatusNotifyOptions statusNotifyOptionsForm = 
				new StatusNotifyGUI.StatusNotifyOptions(this._modelerInfo.StatusNotifySettings, this._modelerSetupPath);

            statusNotifyOptionsForm.TestNotify = new StatusNotifyGUI.StatusNotifyOptions.TestNotifyDelegate(this.testNotify);
			if (statusNotifyOptionsForm.ShowDialog(this) == DialogResult.OK)
			{
				statusNotifyOptionsForm.SaveSettings(_modelerInfo.StatusNotifySettings);
				_modelerInfo.StatusNotifySettings.DebugDump("After Status Notify form");
				_modelerInfo.StatusNotifyChangeComplete(this);
				raise_SettingsChangedEvent(this);
			}
			this.Cursor = Cursors.Arrow;
		}

		#endregion

		#region Controls (e.g. Win Form designer generated code)

		/// <returns>nothing</returns>
 		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterSelectControl));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.gbcSelect3DPrinter = new commonnet.ClippedPanel();
            this.lcTimeRemaining = new System.Windows.Forms.Label();
            this.lcTimeRemainingLabel = new System.Windows.Forms.Label();
            this.lcElapsedTime = new System.Windows.Forms.Label();
            this.lcElapsedTimeLabel = new System.Windows.Forms.Label();
            this.lc3DSupportMaterial = new System.Windows.Forms.Label();
            this.bc3DPrinters = new System.Windows.Forms.Button();
            this.cbcSelect3DPrinterName = new System.Windows.Forms.ComboBox();
            this.lc3DPrinterLayer = new System.Windows.Forms.Label();
            this.lc3DPrinterMaterial = new System.Windows.Forms.Label();
            this.lc3DPrinterMaterialLabel = new System.Windows.Forms.Label();
            this.lc3DPrinterLocation = new System.Windows.Forms.Label();
            this.lcSelect3DPrinterStatus = new System.Windows.Forms.Label();
            this.lc3DPrinterLocationLabel = new System.Windows.Forms.Label();
            this.lcSelect3DPrinterStatusLabel = new System.Windows.Forms.Label();
            this.lcSelect3DPrinterName = new System.Windows.Forms.Label();
            this.gbcSelect3DPrinter.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbcSelect3DPrinter
            // 
            this.gbcSelect3DPrinter.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcSelect3DPrinter.ClipBottomLeft = false;
            this.gbcSelect3DPrinter.ClipBottomRight = false;
            this.gbcSelect3DPrinter.ClipTopLeft = false;
            this.gbcSelect3DPrinter.ClipTopRight = false;
            this.gbcSelect3DPrinter.ColoredBorder = false;
            this.gbcSelect3DPrinter.Controls.Add(this.lcSelect3DPrinterStatusLabel);
            this.gbcSelect3DPrinter.Controls.Add(this.lcSelect3DPrinterStatus);
            this.gbcSelect3DPrinter.Controls.Add(this.lcTimeRemaining);
            this.gbcSelect3DPrinter.Controls.Add(this.lcTimeRemainingLabel);
            this.gbcSelect3DPrinter.Controls.Add(this.lcElapsedTime);
            this.gbcSelect3DPrinter.Controls.Add(this.lcElapsedTimeLabel);
            this.gbcSelect3DPrinter.Controls.Add(this.lc3DSupportMaterial);
            this.gbcSelect3DPrinter.Controls.Add(this.bc3DPrinters);
            this.gbcSelect3DPrinter.Controls.Add(this.cbcSelect3DPrinterName);
            this.gbcSelect3DPrinter.Controls.Add(this.lc3DPrinterLayer);
            this.gbcSelect3DPrinter.Controls.Add(this.lc3DPrinterMaterial);
            this.gbcSelect3DPrinter.Controls.Add(this.lc3DPrinterMaterialLabel);
            this.gbcSelect3DPrinter.Controls.Add(this.lc3DPrinterLocation);
            this.gbcSelect3DPrinter.Controls.Add(this.lc3DPrinterLocationLabel);
            this.gbcSelect3DPrinter.Controls.Add(this.lcSelect3DPrinterName);
            resources.ApplyResources(this.gbcSelect3DPrinter, "gbcSelect3DPrinter");
            this.gbcSelect3DPrinter.Name = "gbcSelect3DPrinter";
            // 
            // lcTimeRemaining
            // 
            resources.ApplyResources(this.lcTimeRemaining, "lcTimeRemaining");
            this.lcTimeRemaining.Name = "lcTimeRemaining";
            this.toolTip1.SetToolTip(this.lcTimeRemaining, resources.GetString("lcTimeRemaining.ToolTip"));
            // 
            // lcTimeRemainingLabel
            // 
            resources.ApplyResources(this.lcTimeRemainingLabel, "lcTimeRemainingLabel");
            this.lcTimeRemainingLabel.Name = "lcTimeRemainingLabel";
            this.toolTip1.SetToolTip(this.lcTimeRemainingLabel, resources.GetString("lcTimeRemainingLabel.ToolTip"));
            // 
            // lcElapsedTime
            // 
            resources.ApplyResources(this.lcElapsedTime, "lcElapsedTime");
            this.lcElapsedTime.Name = "lcElapsedTime";
            this.toolTip1.SetToolTip(this.lcElapsedTime, resources.GetString("lcElapsedTime.ToolTip"));
            // 
            // lcElapsedTimeLabel
            // 
            resources.ApplyResources(this.lcElapsedTimeLabel, "lcElapsedTimeLabel");
            this.lcElapsedTimeLabel.Name = "lcElapsedTimeLabel";
            this.toolTip1.SetToolTip(this.lcElapsedTimeLabel, resources.GetString("lcElapsedTimeLabel.ToolTip"));
            // 
            // lc3DSupportMaterial
            // 
            resources.ApplyResources(this.lc3DSupportMaterial, "lc3DSupportMaterial");
            this.lc3DSupportMaterial.Name = "lc3DSupportMaterial";
            this.toolTip1.SetToolTip(this.lc3DSupportMaterial, resources.GetString("lc3DSupportMaterial.ToolTip"));
            // 
            // bc3DPrinters
            // 
            resources.ApplyResources(this.bc3DPrinters, "bc3DPrinters");
            this.bc3DPrinters.BackColor = System.Drawing.SystemColors.Control;
            this.bc3DPrinters.Name = "bc3DPrinters";
            this.toolTip1.SetToolTip(this.bc3DPrinters, resources.GetString("bc3DPrinters.ToolTip"));
            this.bc3DPrinters.UseVisualStyleBackColor = false;
            this.bc3DPrinters.Click += new System.EventHandler(this.bc3DPrinters_Click);
            // 
            // cbcSelect3DPrinterName
            // 
            this.cbcSelect3DPrinterName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbcSelect3DPrinterName, "cbcSelect3DPrinterName");
            this.cbcSelect3DPrinterName.Name = "cbcSelect3DPrinterName";
            this.toolTip1.SetToolTip(this.cbcSelect3DPrinterName, resources.GetString("cbcSelect3DPrinterName.ToolTip"));
            this.cbcSelect3DPrinterName.SelectedValueChanged += new System.EventHandler(this.cbcSelect3DPrinterName_SelectedValueChanged);
            // 
            // lc3DPrinterLayer
            // 
            resources.ApplyResources(this.lc3DPrinterLayer, "lc3DPrinterLayer");
            this.lc3DPrinterLayer.Name = "lc3DPrinterLayer";
            this.toolTip1.SetToolTip(this.lc3DPrinterLayer, resources.GetString("lc3DPrinterLayer.ToolTip"));
            // 
            // lc3DPrinterMaterial
            // 
            resources.ApplyResources(this.lc3DPrinterMaterial, "lc3DPrinterMaterial");
            this.lc3DPrinterMaterial.Name = "lc3DPrinterMaterial";
            this.toolTip1.SetToolTip(this.lc3DPrinterMaterial, resources.GetString("lc3DPrinterMaterial.ToolTip"));
            // 
            // lc3DPrinterMaterialLabel
            // 
            resources.ApplyResources(this.lc3DPrinterMaterialLabel, "lc3DPrinterMaterialLabel");
            this.lc3DPrinterMaterialLabel.BackColor = System.Drawing.Color.Transparent;
            this.lc3DPrinterMaterialLabel.Name = "lc3DPrinterMaterialLabel";
            this.toolTip1.SetToolTip(this.lc3DPrinterMaterialLabel, resources.GetString("lc3DPrinterMaterialLabel.ToolTip"));
            // 
            // lc3DPrinterLocation
            // 
            resources.ApplyResources(this.lc3DPrinterLocation, "lc3DPrinterLocation");
            this.lc3DPrinterLocation.Name = "lc3DPrinterLocation";
            this.toolTip1.SetToolTip(this.lc3DPrinterLocation, resources.GetString("lc3DPrinterLocation.ToolTip"));
            // 
            // lcSelect3DPrinterStatus
            // 
            this.lcSelect3DPrinterStatus.AutoEllipsis = true;
            resources.ApplyResources(this.lcSelect3DPrinterStatus, "lcSelect3DPrinterStatus");
            this.lcSelect3DPrinterStatus.Name = "lcSelect3DPrinterStatus";
            this.toolTip1.SetToolTip(this.lcSelect3DPrinterStatus, resources.GetString("lcSelect3DPrinterStatus.ToolTip"));
            // 
            // lc3DPrinterLocationLabel
            // 
            resources.ApplyResources(this.lc3DPrinterLocationLabel, "lc3DPrinterLocationLabel");
            this.lc3DPrinterLocationLabel.Name = "lc3DPrinterLocationLabel";
            this.toolTip1.SetToolTip(this.lc3DPrinterLocationLabel, resources.GetString("lc3DPrinterLocationLabel.ToolTip"));
            // 
            // lcSelect3DPrinterStatusLabel
            // 
            resources.ApplyResources(this.lcSelect3DPrinterStatusLabel, "lcSelect3DPrinterStatusLabel");
            this.lcSelect3DPrinterStatusLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lcSelect3DPrinterStatusLabel.Name = "lcSelect3DPrinterStatusLabel";
            this.toolTip1.SetToolTip(this.lcSelect3DPrinterStatusLabel, resources.GetString("lcSelect3DPrinterStatusLabel.ToolTip"));
            // 
            // lcSelect3DPrinterName
            // 
            resources.ApplyResources(this.lcSelect3DPrinterName, "lcSelect3DPrinterName");
            this.lcSelect3DPrinterName.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lcSelect3DPrinterName.Name = "lcSelect3DPrinterName";
            this.toolTip1.SetToolTip(this.lcSelect3DPrinterName, resources.GetString("lcSelect3DPrinterName.ToolTip"));
            // 
            // PrinterSelectControl
            // 
            this.Controls.Add(this.gbcSelect3DPrinter);
            this.Name = "PrinterSelectControl";
            resources.ApplyResources(this, "$this");
            this.gbcSelect3DPrinter.ResumeLayout(false);
            this.gbcSelect3DPrinter.PerformLayout();
            this.ResumeLayout(false);

        }

		/// <param name="e">True if Windows Forms designer generated code is to dispose of all resources, false otherwise.</param>
		/// <returns>nothing</returns>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool e)
		{
			// When disposing from code, the designer container is disposed, and base.Dispose(true)
			// still runs through finally if that throws. On the finalizer path only
			// base.Dispose(false) runs.
			if (e)
				try
				{
					if (this.components != null)
						components.Dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			else
			{
				base.Dispose(false);
			}
		}
        #endregion

        #region  Event Handlers


        /// <param name="sender">The object that sent this event.</param>
        /// <param name="e">Event parameters that describe this event.</param>
        /// <returns>Nothing.</returns> 
        private void cbcSelect3DPrinterName_SelectedValueChanged(object sender, System.EventArgs e)
        {
            // Carries out a switch to the newly selected printer unless _ignoreCurrModelerChange
            // is set. A blocked GUI or a refused type change restores the earlier index. Otherwise
            // the matching printer's name goes to the command channels, its details go into the
            // shared ModelerInfo, the title, envelope and location are refreshed, status moves to
            // it and settings are flagged as changed. The final index is stored in Module1.u.
            commonnet.ModelerInfo newInfo = null;
            ModelServerTypes.ModelersByName moc = null;
            ModelServerTypes.Modeler mTmpModeler = null;
            StringBuilder sb = new StringBuilder();

            if (_ignoreCurrModelerChange == false)
            {
                // Repaints first so the combo shows the new choice before the slower work below.
                this.Update();
                // Creates the static panel instance if it is missing, so the else-if below always
                // finds it non-null.
                if (ButtonPanel.ButtonPanelControl._buttons == null)
                    ButtonPanel.ButtonPanelControl._buttons = new ButtonPanel.ButtonPanelControl();
                // While the GUI is blocked, the change is undone with handling off. The selection
                // goes back to the index in Module1.u, or to 0 when that index is past the end,
                // and nothing is sent.
                if (ButtonPanel.ButtonPanelControl._buttons.guiBlocked())
                {
                    this._ignoreCurrModelerChange = true;
                    if (Module1.u < cbcSelect3DPrinterName.Items.Count)
                        cbcSelect3DPrinterName.SelectedIndex = Module1.u;
                    else
                        cbcSelect3DPrinterName.SelectedIndex = 0;
                    this._ignoreCurrModelerChange = false;
                }
                else if (ButtonPanel.ButtonPanelControl._buttons != null)
                {
                    // With no collection or an empty one nothing happens, and Module1.u keeps its
                    // old value.
                    if (_modColl != null && _modColl.ModelerList.Count > 0)
                    {
                        // Locks the current collection object. LoadSelect3DPrinterNames swaps in a
                        // new object, so a later reload locks on a different one.
                        lock (_modColl)
                        {

                            // An empty selection gives "", which matches no printer, so the loop
                            // ends without action.
                            string sModelerName = this.selectedName();

                            sb = new StringBuilder();
                            try
                            {
                                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                                moc = _modColl.ModelerList;
                                // A linear search by name that handles at most one printer and
                                // stops at the first match.
                                for (int index = 0; index < moc.Count; index++)
                                {
                                    mTmpModeler = moc.GetByIndex(index);

                                    // we found the right one, do stuff.
                                    if (sModelerName.Equals(mTmpModeler.Name))
                                    {
                                        // If the user declines the type change, the selection is
                                        // put back the same way as for a blocked GUI, and the loop
                                        // ends.
                                        if (!OkToSwitchModelerType(_modelerInfo.ModelerType, mTmpModeler.InternalModel, ""))
                                        {
                                            this._ignoreCurrModelerChange = true;
                                            if (Module1.u < cbcSelect3DPrinterName.Items.Count)
                                                cbcSelect3DPrinterName.SelectedIndex = Module1.u;
                                            else
                                                cbcSelect3DPrinterName.SelectedIndex = 0;
                                            this._ignoreCurrModelerChange = false;
                                            break;
                                        }
                                        // The doubled braces are literal braces in the format. A
                                        // printer named Lab 1 gives: setVar currentModeler {Lab
                                        // 1}. The same text goes to both command channels before
                                        // the two change notifications.
                                        sb.AppendFormat("setVar currentModeler {{{0}}}", mTmpModeler.Name);
                                        Module1.doSpdqCmd(sb.ToString(), null, 0);
                                        Module1.doAdminCmd(sb.ToString(), null, 0);
                                        Module1.doSpdqCmd("currentModelerChanged currentModeler value", null, 0);
                                        Module1.doAdminCmd("adminModelerChanged currentModeler value", null, 0);

                                        // The new name, type, IP, materials and serial number are
                                        // gathered in a fresh ModelerInfo and copied into the
                                        // shared subject in one CopyModelerInfo call.
                                        if (_modelerInfo != null)
                                        {
                                            newInfo = new ModelerInfo();
                                            newInfo.SetModelerName(this, mTmpModeler.Name);
                                            newInfo.SetModelerType(this, mTmpModeler.InternalModel);
                                            newInfo.SetModelerIP(this, mTmpModeler.IPAddress);
                                            newInfo.SetModelerMaterials(this, mTmpModeler.Materials);
                                            newInfo.SetModelerSerialNumber(this, mTmpModeler.SerialNumber);
                                            _modelerInfo.CopyModelerInfo(newInfo, this);
                                        }
                                        // The group title shows the printer's DisplayType, except
                                        // in CatalystEX or Pelnodex3D, where it stays empty.
                                        if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsPelnodex3D())
                                        {
                                            gbcSelect3DPrinter.Text = String.Format("{0}", mTmpModeler.DisplayType);
                                        }
                                        else
                                        {
                                            gbcSelect3DPrinter.Text = "";
                                        }
                                        this.Refresh();
                                        
                                        // Asks the application to redisplay and fit the envelope
                                        // after the printer, and possibly its type, has changed.
                                        Module1.doInsightCmd("redisplay envelope", null, 0);
                                        Module1.doInsightCmd("viewEnvelopeFit", null, 0);

                                        lc3DPrinterLocation.Text = mTmpModeler.Location;
                                        _uniqueID = mTmpModeler.UDN;


                                        // The subscription moves only while status is running, so
                                        // before StartStatus a selection change sends commands but
                                        // requests no status.
                                        if (_modelServerOK && this._statusRunning)
                                        {
                                            this.StatusFromModelServer(mTmpModeler.Name);
                                        }

                                        if (this._printerListOpen)
                                        {
                                            // Keeps an open list window's current-printer mark in
                                            // step with the combo.
                                            this._frmPrinterList.SetCurrentModeler(mTmpModeler.Name);
                                        }
                                        raise_SettingsChangedEvent(this);
                                        break;
                                    }
                                }
                            }
                            catch (Exception excep)
                            {
                                // Any exception in the switch is reported in the status bar as a
                                // setup-file read error and logged. The finally resets the cursor
                                // in every case.
                                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterSelect.ErrorReadingSetupFile"),StatusMsgType.ERROR);
                                Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.cbcSelect3DPrinterName_SelectedValueChanged, [{0}]",excep.ToString()));
                            }
                            finally
                            {
                                this.Cursor = System.Windows.Forms.Cursors.Arrow;
                            }
                        }

                        // Records the final index, which may have been restored above. The undo
                        // paths use it on the next refused change.
                        Module1.u = cbcSelect3DPrinterName.SelectedIndex;
                    }
                }
            }
        }
        #endregion

        #region  Support methods
        /// <param name="sOldType">The type of the previous modeler.</param>
        /// <param name="sNewType">The type of the new modeler.</param>
        /// <param name="sMsgPrefix">Prepended to default message from resources.</param>
        /// <returns>True if the change is approved, false otherwise.</returns>
        private bool OkToSwitchModelerType(string sOldType, string sNewType, string sMsgPrefix)
        {
            // Asks the user only when the old type is non-empty and differs from the new one. An
            // empty old type or the same type passes with no prompt. With slices or pack parts,
            // DeleteLayersWithPrompt asks, using the DeleteClear text when there are parts and the
            // Delete text otherwise. With neither, a plain Yes/No box uses the Clear text. Only
            // Yes approves, and it raises ClearPackEvent. A non-empty sMsgPrefix selects the
            // *Prefix format with the prefix as {0}.
            string sQuery;
            bool result = true;
            if (sOldType.Length > 0 && !sOldType.Equals(sNewType))
            {
                DialogResult res;
                StringBuilder bufStr = new StringBuilder(24);
                // The reply counts as slices existing only when it is exactly "true". The
                // 24-character buffer and its capacity are passed with the command.
                Module1.doInsightCmd("slicesExist", bufStr, bufStr.Capacity);
                bool bSlicesExist = string.Equals(bufStr.ToString(), "true");
                // With no subscriber, raise_PartsInPackEvent gives 0, which counts as no parts.
                bool bParts = raise_PartsInPackEvent() > 0;
                
				if ((bSlicesExist == true) || (bParts == true)) 
				{
					if (bParts)
					{
						if (!sMsgPrefix.Equals(""))
							sQuery = String.Format(_rmApp.GetString("PrinterSelect.ChangeTypeDeleteClearMsgPrefix"), sMsgPrefix);
						else
							sQuery = _rmApp.GetString("PrinterSelect.ChangeTypeDeleteClearMsg");
					}
					else
					{
						if (!sMsgPrefix.Equals(""))
							sQuery = String.Format(_rmApp.GetString("PrinterSelect.ChangeTypeDeleteMsgPrefix"), sMsgPrefix);
						else
							sQuery = _rmApp.GetString("PrinterSelect.ChangeTypeDeleteMsg");
					}
					res = ButtonPanel.ButtonPanelControl._buttons.DeleteLayersWithPrompt(this, sQuery, _rmApp.GetString("PrinterSelect.ConfirmPrinterChange"));
				}
				else
				{
					if (!sMsgPrefix.Equals(""))
						sQuery = String.Format(_rmApp.GetString("PrinterSelect.ChangeTypeClearMsgPrefix"), sMsgPrefix);
					else
						sQuery = _rmApp.GetString("PrinterSelect.ChangeTypeClearMsg");
					res = MessageBox.Show(this, sQuery, _rmApp.GetString("PrinterSelect.ConfirmPrinterChange"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				}

                if (res != DialogResult.Yes)
                    result = false;
                else
                {
					raise_ClearPackEvent();
                    result = true;
                }
            }


            return result;
        }

		/// <returns>True if a change could clear model and support parts from the GUI pack.</returns>
		private bool QueryTypeChangeCausesClear()
		{
			// Runs the same test as OkToSwitchModelerType without prompting. The result is true
			// when slices exist or the pack has parts. For example, no slices and 3 parts gives
			// true.
			int result = 0;
			StringBuilder bufStr = new StringBuilder(24);
			Module1.doInsightCmd("slicesExist", bufStr, bufStr.Capacity);
			bool bSlicesExist = string.Equals(bufStr.ToString(), "true");
			int bParts = (raise_PartsInPackEvent() > 0)? 1: 0;
			if (bSlicesExist == false && bParts == 0)
			{
				result = 0;
			}
			else
			{
				result = 1;
			}
			return (result != 0);
		}

		/// <param name="sModelerName">The name of the modeler.</param>
		/// <returns>Nothing</returns>
		private void CurrentModelerChangedHandler(string sModelerName)
		{
			// An empty name is ignored, so the window cannot select nothing.
			if (sModelerName.Length > 0)
				this.set3DPrinterName(sModelerName);
		}

		/// <returns>Nothing</returns>
		private void ValidateModelerSetup()
		{
			// Makes sure modeler.setup exists and lists at least one printer. A missing file is
			// created empty, and an empty list is overwritten with one default line picked by
			// application: CatalystEX, Pelnodex3D or otherwise the first. If either step fails or
			// the list is still empty, a stop message names the folder and the application ends.
			// Application.Exit lets this method return while the loop shuts down, and without a
			// loop the process exits with code 1.
			StreamWriter sw = null;
			string sLine = "{modeler01} vt2l 127.0.0.1 {} {} {}";
			string sPrinter = "{printer01} sst1230 127.0.0.1 {} {} {}";
			string sPelnodex = "{printer01} lahaina 127.0.0.1 {} {} {}";
			bool result = false;
			bool modelerCreated = false;
			FileStream fs = null;
			try
			{
				result = File.Exists(_modelerSetupPath);
				if (!result)
				{
					// File.Create opens the new file, so it is closed at once to free the handle
					// before the file is parsed below.
					fs = File.Create(_modelerSetupPath);
					fs.Close();
					fs = null;
					result = File.Exists(_modelerSetupPath);
				}
			}
			catch(Exception e)
			{
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.ValidateModelerSetup. Failure to create modeler.setup [{0}]. Excep: [{1}]", _modelerSetupPath, e.ToString()));
				result = false;
				if (fs != null)
				{
					fs.Close();
				}
			}

			if (result)
			{
				try
				{
					ModelServerTypes.ModelerSetupCollection pmc  = new ModelServerTypes.ModelerSetupCollection(_modelerSetupPath);
					modelerCreated = (pmc.ModelerList.Count == 0)? false: true;

					if (!modelerCreated)
					{
						// append false replaces the whole file with the single default line.
						sw = new StreamWriter(_modelerSetupPath, false);
						if (RaldezaUtil.IsCatalystEX())
						{
							sw.WriteLine(sPrinter);
						}
						else if (RaldezaUtil.IsPelnodex3D())
						{
							sw.WriteLine(sPelnodex);
						}
						else
						{
							// SyvaLia
							sw.WriteLine(sLine);
						}
						sw.Close();
						sw = null;
						// The file is parsed again so the check below reflects what was actually
						// written.
						pmc = new ModelServerTypes.ModelerSetupCollection(_modelerSetupPath);
						modelerCreated = (pmc.ModelerList.Count == 0)? false: true;
					}
				}
				catch (Exception e)
				{
					Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.ValidateModelerSetup. Failure to write to modeler.setup [{0}]. Excep: [{1}]", _modelerSetupPath, e.ToString()));
					modelerCreated = false;
					if (sw != null)
					{
						sw.Close();
					}
				}
			}
			// something didn't happen right.
			if (!result || !modelerCreated)
			{
				MessageBox.Show(String.Format(_rmStr.GetString("PrinterSelect.CannotCreateSetupFile"), Path.GetDirectoryName(_modelerSetupPath)), this._rmStr.GetString("PrinterSelect.ErrorReadingSetupFile"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				if (Application.MessageLoop)
				{
					Application.Exit();
				}
				else
				{
					Environment.Exit(1);
				}
			}
		}

		/// <returns>Nothing</returns>
		private void LoadSelect3DPrinterNames()
		{
			// Nothing happens without a data directory. A missing file only shows a message and
			// leaves _modColl and the combo as they were. Otherwise _modColl is replaced, but the
			// combo is rebound only when the file has at least one printer, so an empty file
			// leaves the old items in the combo. Binding a new DataSource changes the selection
			// and raises SelectedValueChanged, so callers raise _ignoreCurrModelerChange around
			// this call.
			if (this._stratadatadir != null)
			{
				if (!File.Exists(_modelerSetupPath))
				{
					MessageBox.Show(_rmStr.GetString("PrinterSelect.CannotFindModelerSetup") + " [" + _modelerSetupPath + "]", this._rmStr.GetString("ErrorText"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
				else
				{
						// save this for status
                    ModelerSetupCollection mColl = new ModelerSetupCollection(_modelerSetupPath);
						_modColl = mColl;

						if (mColl.ModelerList.Count > 0)
						{
							if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsPelnodex3D())
							{
								// The list shows Name, or NameAndFriendlyType in CatalystEX and
								// Pelnodex3D. The value is always Name, which is what
								// SelectedValue and the lookups by name use.
								cbcSelect3DPrinterName.DisplayMember = "Name";
							}
							else
							{
								cbcSelect3DPrinterName.DisplayMember = "NameAndFriendlyType";
							}
							cbcSelect3DPrinterName.ValueMember = "Name";
							cbcSelect3DPrinterName.DataSource = _modColl.ModelersIList;

							// Once printers are listed, the panel's SuppressPrintPackEnable flag
							// is cleared.
							if (ButtonPanel.ButtonPanelControl._buttons.SuppressPrintPackEnable)
								ButtonPanel.ButtonPanelControl._buttons.SuppressPrintPackEnable = false;
						}
				}

			}
		}

		/// <param name="sModelerName">The name of the new current modeler.</param>
		private void StatusFromModelServer(string sModelerName)
		{
			// Blanks status, materials, times and layer first and repaints, so the old printer's
			// values are gone before the new answer arrives. Then it moves the subscription to
			// sModelerName. A failure shows the error text, marks the server unusable and shows
			// the short service error.
			Exception ex = null;
			string input="";

			_modelerInfo.SetModelerStatus(this, input);
			// Empty model and support names with zero volumes clear the material data held by the
			// shared subject.
			_modelerInfo.SetMaterialInfo(this, input ,input, 0.0f, 0.0f);
			SetElapsedTimeText(input);
			SetTimeRemainingText(input);
			SetPrinterLayerText(input);
			gbcSelect3DPrinter.Update();


			try
			{
				if (_modelServerOK)
				{
					_modelerInfo.SetModelerStatus(this, _rmStr.GetString("PrinterSelect.GettingStatus"));
					RaldezaStatusBar.ClearAll();
					Debug.WriteLine(String.Format("Calling SubscriptionChangeCurrentModeler for [{0}]", sModelerName));
					this.Update();
					_modelServerStatus.SubscriptionChangeCurrentModeler(sModelerName);
				}
				else
				{
					_modelerInfo.SetModelerStatus(this, _rmApp.GetString("ServiceErrorShort"));
				}
			}
			catch (Exception e)
			{
				ex = e;
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.StatusFromModelServer, [{0}]",ex.ToString()));
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat(_rmApp.GetString("PrinterSelect.PrinterServiceGetStatusError"), ex.Message);
				MessageBox.Show(sb.ToString(),_rmApp.GetString("ServiceErrorFull"));
				_modelServerOK = false;
				_modelerInfo.SetModelerStatus(this, _rmApp.GetString("ServiceErrorShort"));
			}
		}

		/// <param name="packName">Name of the pack for which the file is being downloaded. Unqualified.</param>
		/// <param name="downloadOK">True if the file was downloaded successfully.</param>
		/// <returns>Nothing</returns>
		private void CmbDownloadHandler(string packName, bool downloadOK)
		{
			// After a successful download, fresh XML status is requested for the selected printer,
			// using the selected name as the key into ModelerList to find its IP address.
			if (downloadOK && _modelServerOK)
			{
				string sName = cbcSelect3DPrinterName.SelectedValue as string;
				string sIP = _modColl.ModelerList[sName].IPAddress;
				_modelServerStatus.GetXmlStatusAsynch(sName, sIP);
			}
		}

		/// <returns>nothing</returns>
		private void StatusRequestHandler()
		{
			// The same request as after a download, made whenever the button panel asks for
			// status.
			if (_modelServerOK)
			{
				string sName = cbcSelect3DPrinterName.SelectedValue as string;
				string sIP = _modColl.ModelerList[sName].IPAddress;
				_modelServerStatus.GetXmlStatusAsynch(sName, sIP);
			}
		}

		/// <param name="sender">The object that sent this event.</param>
		/// <param name="e">Event parameters that describe this event.</param>
		/// <returns>Nothing.</returns> 
		private void bc3DPrinters_Click(object sender, System.EventArgs e)
		{
			// The toolbar button opens the window non-modally.
			this.LaunchManage3DPrinterWindow(false);
		}

		/// <param name="sOldModelerName">Name of the modeler to delete.</param>
		/// <param name="sNewModelerName">name of the modeler to add.</param>
		/// <param name="sCurrentModelerName">Name of the new current modeler (either ours or application name to leave unchanged).</param>
		/// <param name="bCurrNeedsRefresh">true a refresh is required if the current modeler name isn't changing</param>
		/// <returns>nothing</returns>
		private void OnPrinterListChanged(string sOldModelerName, string sNewModelerName, string sCurrentModelerName, bool bCurrNeedsRefresh)
		{
			// Called by the printer list window after a printer is added, renamed or removed. On
			// the UI thread it reloads the combo and selection, then, while status runs,
			// unsubscribes and subscribes again with the selected name and sNewModelerName. A
			// phone-home entry for the old printer is removed when the new name is empty, or
			// otherwise rewritten with the new name, type and IP. Phone-home errors are only
			// logged, but subscription errors turn status off entirely. PrinterListChangedEvent is
			// raised in either case, and errors from its handlers are logged.
			if (this.InvokeRequired)
			{
				this.Invoke(new OnPrinterListChangedDelegate(this.OnPrinterListChanged), new object[] {sOldModelerName, sNewModelerName, sCurrentModelerName, bCurrNeedsRefresh});
			}
			else
			{
				this.updatePrinterList(sCurrentModelerName, bCurrNeedsRefresh);
				Exception exPhoneHome = null;
				Exception exException = null;
				try
				{
					if (_modelServerOK && _statusRunning)
					{
						_modelServerStatus.UnsubscribeSynch();
						_modelServerStatus.Subscribe(cbcSelect3DPrinterName.SelectedValue as string, sNewModelerName);
					}
					try
					{
						// if the old modeler was a PHModeler
						if (PHModelerFile.IsPhoneHomeModeler(sOldModelerName))
						{
							if (sNewModelerName.Equals(""))
								PHModelerFile.RemovePhoneHomeModelerListEntry(sOldModelerName, RaldezaUtil.StrataDatadir);
							else
								PHModelerFile.UpdatePhoneHomeModelerListEntry(sOldModelerName, sNewModelerName, _modColl.ModelerList[sNewModelerName].InternalModel, _modColl.ModelerList[sNewModelerName].IPAddress, RaldezaUtil.StrataDatadir);

						}
					}
					catch (Exception e)
					{
						exPhoneHome = e;
						Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.OnPrinterListChanged, trying to update Phone Home List [{0}]", exPhoneHome.ToString()));
					}

				}
				catch (Exception e)
				{
					exException = e;
					Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.OnPrinterListChanged, trying to reset subscription, [{0}]", exException.ToString()));
					_modelServerOK = false;
					_statusRunning = false;
					_modelerInfo.SetModelerStatus(this, _rmApp.GetString("ServiceErrorShort"));
				}
				try
				{
					raise_PrinterListChangedEvent(this);
				}
				catch (Exception e)
				{
					exPhoneHome = e;
					Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.OnPrinterListChanged when raising PrinterListChangedEvent, [{0}]", exPhoneHome.ToString()));
				}
			}
		}

        /// <param name="sender">Ignored</param>
        /// <param name="e">Ignored</param>
        /// <returns>Nothing</returns>
		private void OnPrinterFormClosed(object sender, System.EventArgs e)
		{
			// Saves the closing window's layout and plain Size, then clears the open flag. The
			// window object is kept, and SaveSettings later reads its NormalFormSize.
			this._frmPrinterList.ExtractSettings(this._printerListSettings);
			System.Drawing.Size size = this._frmPrinterList.Size;
			this._printerListFormSize = size;
			this._printerListOpen = false;
		}

		/// <param name="subj">Subject that sent the event.</param>
		/// <param name="owner">Object that generate the event, null means not generated locally.</param>
		/// <returns>Nothing</returns>
		private void DisplayUnitChangeHandler(object subj, object owner)
		{
			// With the server usable, passes the new units to the status object and, if any
			// printer is listed, requests fresh status for the selected one. The material labels
			// are reformatted in every case.
			if (_modelServerOK)
			{
				this._modelServerStatus.SetDisplayUnits(_displayUnits.Units);
				if(cbcSelect3DPrinterName.Items.Count > 0)
				{
					string sName = cbcSelect3DPrinterName.SelectedValue as string;
					string sIP = _modColl.ModelerList[sName].IPAddress ;
					this._modelServerStatus.GetXmlStatusAsynch(sName, sIP);
				}
			}
			UpdateMaterialInfo();
		}

		/// <summary>
		/// Attached in ImportSubjects, and it does nothing.
		/// </summary>
		private void ModelerTypeChangeHandler(object subject, object owner)
		{
		}

		/// <param name="subject">Subject that sent the event.</param>
		/// <param name="owner">Object that generate the event, null means not generated locally.</param>
		/// <returns>Nothing</returns>
		private void ModelerStatusChangeHandler(object subject, object owner)
		{
			// Shows the shared subject's localized status, or "" when there is no subject.
			string sStatus = "";   //Empty
			ModelerInfo info = _modelerInfo;
			if (info != null)
			{
				sStatus = info.ModelerStatusLocalized;
			}

			SetStatusText(sStatus);
		}

		/// <param name="sStatus">The string to replace the current s tatus.</param>
		/// <returns>nothing</returns>
		private void SetStatusText(string sStatus)
		{
			// Called off the UI thread, it runs itself again through Invoke and waits. The tooltip
			// repeats the full text, which is readable when AutoEllipsis shortens the label.
			// Update repaints at once rather than waiting for the next paint.
			if (this.InvokeRequired)
			{
				this.Invoke(this._setStatusDelegate, new object[] { sStatus});
			}
			else
			{
				lcSelect3DPrinterStatus.Text = sStatus;
				toolTip1.SetToolTip(lcSelect3DPrinterStatus, lcSelect3DPrinterStatus.Text);
				lcSelect3DPrinterStatus.Update();
			}
		}

		/// <param name="sElapsed">Elapsed time in H:MM format.</param>
		/// <returns>Nothing</returns>
		private void SetElapsedTimeText(string sElapsed)
		{
			// The raw H:MM text is localized by RaldezaUtil before display, and the same pattern
			// is used for time remaining and layer.
			if (this.InvokeRequired)
			{
				this.Invoke(this._setElapsedTimeDelegate, new object[] {sElapsed});
			}
			else
			{
				lcElapsedTime.Text = RaldezaUtil.LocalizeElapsedTime(sElapsed);
			}
		}

		/// <param name="sRemaining">Time remaining in H:MM format, or null if calculation in progress.</param>
		/// <returns>Nothing</returns>
		private void SetTimeRemainingText(string sRemaining)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(this._setTimeRemainingDelegate, new object[] {sRemaining});
			}
			else
			{
				// A null value is passed straight to LocalizeTimeRemaining.
				lcTimeRemaining.Text = RaldezaUtil.LocalizeTimeRemaining(sRemaining);
			}
		}

		/// <param name="sLayer">Current printer layer number, as a string.</param>
		/// <returns>Nothing</returns>
		private void SetPrinterLayerText(string sLayer)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(this._setPrinterLayerDelegate, new object[] {sLayer});
			}
			else
			{
				lc3DPrinterLayer.Text = RaldezaUtil.LocalizeLayerText(sLayer);
			}
		}
		private void SetModelMaterialText(string sModel)
		{
			if (this.InvokeRequired)
			{
				// Material texts arrive already formatted by UpdateMaterialInfo and are shown as
				// they are.
				this.Invoke(this._setModelMaterialDelegate, new object[] {sModel});
			}
			else
			{
				lc3DPrinterMaterial.Text = sModel;
			}
		}

		/// <param name="sSupport">Support material.</param>
		/// <returns>nothing</returns>
		private void SetSupportMaterialText(string sSupport)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(this._setSupportMaterialDelegate, new object[] {sSupport});
			}
			else
			{
				lc3DSupportMaterial.Text = sSupport;
			}
		}

		/// <param name="subject">Subject that sent the event.</param>
		/// <param name="owner">Object that generate the event, null means not generated locally.</param>
		/// <returns>Nothing</returns>
		private void MaterialChangeChangeHandler(object subject, object owner)
		{
			// Any material change on the shared subject reformats both labels.
			UpdateMaterialInfo();
		}

		/// <returns>Nothing</returns>
		private void UpdateMaterialInfo()
		{
			// Builds the two material lines from the shared subject, with volumes converted to
			// display units. The bare Model and Support labels remain when there is no subject or
			// a name is empty. Prodesk and SyvaLia use the FDMCC formats, which add tip sizes.
			// Other applications use shorter formats, and their support line has no material name.
			// N2 uses the current culture, so 1234.5 shows as "1,234.50" in en-US.
			string label = _rmStr.GetString("ModelLabel");   //"Model-Material
			string label2 = _rmStr.GetString("SupportLabel");

			ModelerInfo info = _modelerInfo;
			if (info != null)
			{
				float fModelVolume;
				float fSupportVolume;
				string sModelMatlName = info.ModelMaterialName;
				string sSupportMatlName = info.SupportMaterialName;
				string sModelTipSize="";
				// Both tips start as "", so the lines show blank tips when the lookup below fails.
				string sSupportTipSize= sModelTipSize;

				fModelVolume = (float) _displayUnits.VolumeToDisplayUnits((double) _modelerInfo.ModelMaterialVolume);
				fSupportVolume = (float) _displayUnits.VolumeToDisplayUnits((double) _modelerInfo.SupportMaterialVolume);
				String sUnits = _displayUnits.CubicVolumeUnits;
				try
				{
					if (RaldezaUtil.GetApplicationID() == ApplicationID.Prodesk || RaldezaUtil.GetApplicationID() == ApplicationID.SyvaLia)
					{
						// Reads the first General row of the last stored status. A missing table,
						// row or column lands in the catch and leaves the tips blank, and a DBNull
						// value becomes null through the as cast.
						DataRow drGeneral = (DataRow)_modelerStatusData.DataSet.Tables["General"].Rows[0];
						sModelTipSize = drGeneral["partTip"] as string;
						sSupportTipSize = drGeneral["supportTip"] as string;
					}
				}
				catch (Exception e)
				{
					Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.UpdateMaterialInfo, getting tip size", e.Message, e.ToString()));
				}
				if (sModelMatlName.Equals("") == false)
				{
					//"Model-Material: %s - %.2f %s";
					StringBuilder sbModelMat = new StringBuilder();
					if (RaldezaUtil.GetApplicationID() != ApplicationID.Prodesk && RaldezaUtil.GetApplicationID() != ApplicationID.SyvaLia)
					{
						sbModelMat.AppendFormat(_rmStr.GetString("PrinterSelect.ModelMaterialAmt"), sModelMatlName, fModelVolume.ToString("N2") , sUnits );
					}
					else
					{
						//"Model-Material: %s %s - %.2f %s";
						sbModelMat.AppendFormat(_rmStr.GetString("PrinterSelect.FDMCC.ModelMaterialAmt"), sModelMatlName, sModelTipSize, fModelVolume.ToString("N2") , sUnits);
					}
					label = sbModelMat.ToString();
				}
				if (!sSupportMatlName.Equals("") )
				{
					//"Support Material: %s - %.2f %s";
					StringBuilder sbSupport = new StringBuilder();
					if (RaldezaUtil.GetApplicationID() != ApplicationID.Prodesk  && RaldezaUtil.GetApplicationID() != ApplicationID.SyvaLia)
					{
						sbSupport.AppendFormat(_rmStr.GetString("PrinterSelect.SupportMaterialAmt"), fSupportVolume.ToString("N2"), sUnits);
					}
					else
					{
						//"Support Material: %s %s - %.2f %s";
						sbSupport.AppendFormat(_rmStr.GetString("PrinterSelect.FDMCC.SupportMaterialAmt"), sSupportMatlName, sSupportTipSize, fSupportVolume.ToString("N2"), sUnits);
					}
					label2 = sbSupport.ToString();
				}
			}
			this.SetModelMaterialText(label);
			this.SetSupportMaterialText(label2);
		}

        /// <param name="sUDN">Unique identifier of the modeler.</param>
        /// <param name="sIPAddress">IP address of the modeler (filled in by this method)</param>
        /// <param name="sInternalType">Internal type of the modeler - set if the query succeeds (filled in by this method)</param>
        /// <returns>String containing human-readable reason for failure, or empty string for success.</returns>
        private string OnConfirmUPnPModelerInfo(string sUDN, ref string sIPAddress, ref string sInternalType)
        {
            // The out values start empty. With the server usable, the device info for sUDN is
            // looked up, the value returned in svcUDN is stored as the IP address, and
            // FetchModelerType's text is returned. When the server is down or the lookup throws,
            // the UnableToVerifyIP text is returned.
            string sBlank = null;
            string svcUDN = null;
            string svcType = null;
            string svcId = null;
            Exception ex = null;
            sIPAddress = "";
            sInternalType = "";

            if (_modelServerOK)
            {
                sBlank = "";
                svcUDN = sBlank;
                svcType = sBlank;
                svcId = sBlank;
                try
                {
                    this._modelerList.GetDeviceInfo(sUDN, ref svcUDN, ref svcType, ref svcId);
                    sIPAddress = svcUDN;
                    return FetchModelerType(svcUDN, ref sInternalType);
                }
                catch (Exception e)
                {
                    ex = e;
                    Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.OnConfirmUPnPModelerInfo [{0}], [{1}]", ex.Message, ex.ToString()));
                }
            }
            return _rmApp.GetString("PrinterSelect.UnableToVerifyIP");	
        }

        /// <param name="sIPAddress">IP address of the modeler.</param>
        /// <param name="sInternalType">Internal type od th modeler valid for commands set if the call succeeds. Blank otherwise.</param>
        /// <returns>Human readable text suitable for an error msg.</returns>
        private string OnConfirmOldModelerInfo(string sIPAddress, ref string sInternalType)
        {
            // Checks a printer that is already known by address, using the same type query as for
            // UPnP devices.
            return FetchModelerType(sIPAddress, ref sInternalType);
        }

        /// <param name="sIPAddress">IP address of the modeler.</param>
        /// <param name="sInternalType">Internal type od th modeler valid for commands set if the call succeeds. Blank otherwise.</param>
        /// <returns>Human readable text suitable for an error msg.</returns>
        private string FetchModelerType(string sIPAddress, ref string sInternalType)
        {
            // Connects to the printer as the current Windows user and asks it to write its status
            // to a temporary file, whose path is given with forward slashes. The file is scanned
            // for the first line containing -modelerType. The last space-separated word, stripped
            // of braces and quotes, is a candidate: a line ending {typeA} gives typeA. The
            // returned text is the getStatus reply from the 200-character buffer, which callers
            // show as an error message.
            bool bGoodType = true;
            sInternalType ="";
            string sResult = null;
            string sTemp = null;
            char[] charSeparators = { ' ' };
            char[] charRemove = { '{', '}', '"' };
            sTemp = Path.GetTempFileName();
            string sStatusFile = sTemp.Replace('\\', '/');

            StringBuilder cmd = new StringBuilder();
            StringBuilder result = new StringBuilder(200);
            // The doubled braces are literal, so the command reads makeConnection <ip> {<user>}.
            cmd.AppendFormat("makeConnection {0} {{{1}}}", sIPAddress, Environment.UserName);
            Module1.doSpdqCmd(cmd.ToString(), null, 0);
            cmd.Remove(0, cmd.Length);
            cmd.AppendFormat("getStatus {0} {{{1}}}", sIPAddress, sStatusFile.ToString());
            Module1.doSpdqCmd(cmd.ToString(), result, result.Capacity);

            try
            {
                // The temp file is read by its original backslash path. A missing or unreadable
                // file is only logged, and sInternalType stays "".
                using (StreamReader sr = new StreamReader(System.IO.File.OpenRead(sTemp)))
                {
                    string statusLine;
                    while ((statusLine = sr.ReadLine()) != null)
                    {
                        if (statusLine.IndexOf("-modelerType") >= 0)
                        {
                            string[] args = statusLine.Split(charSeparators);
                            sResult = args[args.Length-1];
                            sResult = sResult.Trim(charRemove);
                            bool bFound=false;
                            foreach (System.Collections.DictionaryEntry de in _modelerTypeList)
                            {
                                if (String.Equals(sResult,de.Key.ToString()))
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                            // bGoodType is always true, so a type found in _modelerTypeList is
                            // accepted. An unlisted tclass becomes titanti, and any other unlisted
                            // value leaves sInternalType empty.
                            if (bFound == bGoodType)
                                sInternalType = sResult;
                            else if (sResult.Equals("tclass"))
                                sInternalType = "titanti";
                            break;
                        }
                    }
                }
            }
            catch (Exception exstatus)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.FetchModelerType, getting modeler type from status file [{0}], [{1}]", exstatus.Message, exstatus.ToString()));
            }
            return result.ToString();
        }

		/// <param name="sModelerName">The name of the modeler which generated the status.</param>
		/// <param name="sFileName">File containing status output.</param>
		/// <param name="sCmdResult">Result from issuing the status call. This text should be added to the log display.</param>
        /// <param name="nCmdResultLength">The length of the result</param>
		/// <param name="bDataCached">true if the data is cached in the service, false if it was freshly retrieved.</param>
		/// <returns>Nothing.</returns>
		private void MyOnModelerStatus(string sModelerName, string sFileName, string sCmdResult, int nCmdResultLength, bool bDataCached, string sSource)
		{
			// Handles a status for any subscribed printer. A status for another printer feeds only
			// the list window and UpdateModelerSetupInfo, and then its file is deleted. For the
			// selected printer, the XML fills _modelerStatusData and the display. When the command
			// reported an error or the data was not committed, a fallback sets state, materials
			// and blank times on the shared subject.
			FileStream fs = null;
			DataSet ds = null;
			DataRow drET = null;
			DataRow drGeneral = null;
			// The default state when no status can be read. It is not localized.
			string notAvail = "Disconnected";
			string empty="";   //Empty
			string sModelerState = notAvail;
			string sExtractedStatus = empty;
			float fModelVol=0.0f;
			float fSupportVol=0.0f;
            string sElapsed = empty;
            string sRemaining = empty;
            string sModelTip = empty;
			FileInfo fi = null;
			string sModelMatlName = empty;
			Exception exSaveStatusFile = null;
			Exception exXferResult = null;
			Exception exTimeOffset = null;
			bool bDataSuccessfullyParsed = false;
			int threadID;
			string sModelerTimeMsg = "";

			threadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
			// the status comes on the model server's thread: shown (and passed on to the subjects) on the window's;
			// a panel without its window (closed) takes none
			Form window = this.FindForm();
			if (window == null || !window.IsHandleCreated || this.IsDisposed)
				return;
			// BeginInvoke queues the call and returns at once, so the model server's thread never
			// waits on the UI, and the queued call receives the same arguments.
			if (window.InvokeRequired)
			{
				window.BeginInvoke(new ModelServerTypes.ModelerStatusHandler(MyOnModelerStatus), new object[] {sModelerName, sFileName, sCmdResult, nCmdResultLength, bDataCached, sSource});
				return;
			}

			Debug.WriteLine(String.Format("CATEX: [{0}] MyOnModelerStatus, {1} - [{2}], statusCount = {3}. len={4}", threadID, sModelerName, sCmdResult, Module1.v, nCmdResultLength));

			// Module1.v increases by one per handled callback, and its value before the increment
			// tags this call's debug lines.
			int currentCallCount = Module1.v;
			Module1.v++;
			try
			{
				// Waits without a timeout. The outer finally releases the mutex whatever happens
				// inside.
				_myOnStatusMutex.WaitOne();

				Debug.WriteLine(String.Format("CATEX: MyOnModelerStatus, post wait. statusCount = {0}", currentCallCount));
				
				// there seems to be many things that can go wrong getting the status file...only do it if we need it.
				try
				{
					// The phone-home copy is made only when this printer needs it and never for
					// Pelnodex3D. Its failures are logged and do not stop the rest.
					if (!RaldezaUtil.IsPelnodex3D() && PHModelerFile.NeedModelerStatus(sModelerName))
					{
						Debug.WriteLine(String.Format("CATEX: MyOnModelerStatus, NeedModelerStatus for modeler{0}", sModelerName));
						this.StoreStatusFile(sModelerName, sFileName);
					}
				}
				catch (Exception e)
				{
					exSaveStatusFile = e;
					Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.MyOnModelerStatus, trying to store status file, exception: {0}", exSaveStatusFile.ToString()));
				}
			
				// if that's not the active modeler in the GUI
				if (!sModelerName.Equals(selectedName()))
				{
					// this is a status for an inactive modeler
					Debug.WriteLine(String.Format("CATEX: Status for inactive modeler: {0}. cached = {1}. sFileName = {2}", sModelerName, bDataCached, sFileName));
					try
					{
						fi = new FileInfo(sFileName);
						// The XML is parsed only when the command reported nothing and the file
						// has content. Otherwise an open list window is told the printer is
						// Disconnected.
						if ((nCmdResultLength == 0) && fi.Exists && (fi.Length > 0))
						{
							ds = new DataSet("Status");
							fs = File.OpenRead(sFileName);
							ds.ReadXml(fs, XmlReadMode.Auto);
							fs.Close();
							fs = null;
							if (_printerListOpen)
							{
								// Each missing table, row or column throws, as does a number that
								// float.Parse cannot read in the current culture, and the list
								// window then shows the status-error text.
								drET = (DataRow)ds.Tables["ExtractedStatus"].Rows[0];
								drGeneral = (DataRow)ds.Tables["General"].Rows[0];
								sModelerState = drET["modelerState"] as string;
								sElapsed = drET["jobElapsedTime"] as string;
								sRemaining = drET["timeRemaining"] as string;
								fModelVol = float.Parse(drET["modelMatlRemainingSpool"].ToString());
								fSupportVol = float.Parse(drET["supportMatlRemainingSpool"].ToString());
								sModelTip = drGeneral["partTip"] as string;
								sModelerTimeMsg = drGeneral["serverTime"].ToString();
								sModelMatlName = drET["modelMaterialName"] as string;
								this.SendStatusToPrinterList(sModelerName, sModelerState, sModelTip, sModelMatlName, fModelVol, fSupportVol, sElapsed, sRemaining);
							}
							else
							{
								// Even with no list window open, the server time is read for the
								// phone-home offset below.
								drGeneral = (DataRow)ds.Tables["General"].Rows[0];
								sModelerTimeMsg = drGeneral["serverTime"].ToString();
							}
							UpdateModelerSetupInfo(sModelerName, ds);
						}
						else
						{
							if (_printerListOpen)
							{
								this.SendStatusToPrinterList(sModelerName, "Disconnected", sExtractedStatus, sModelMatlName, fModelVol, fSupportVol, sElapsed, sRemaining);
							}

						}
					}
					catch (Exception e)
					{
						exXferResult = e;
						Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.MyOnModelerStatus, #1: {0}", exXferResult.ToString()));
						if (_printerListOpen)
						{
							this.SendStatusToPrinterList(sModelerName, _rmApp.GetString("PrinterSelect.PrinterStatusError"), empty, empty, 0.0f, 0.0f, empty, empty);
						}
					}
					finally
					{
						Debug.WriteLine(String.Format("CATEX: end status, inactive. statusCount = {0}", currentCallCount));
						if (fs != null)
						{
							fs.Close();
						}
					}
				}
				// The same test again, done separately. For another printer, the status file is
				// deleted unless its name contains DBGStatus. Only when that delete happens is the
				// server time recorded, and that time is "" if parsing did not reach it.
				if (!sModelerName.Equals(selectedName()))
				{
							
					if (sFileName.Length > 0 && File.Exists(sFileName) && sFileName.IndexOf("DBGStatus",0) < 0)
					{
						File.Delete(sFileName);	// no longer need it.

                        if (!RaldezaUtil.IsPelnodex3D() && PHModelerFile.NeedModelerTimeOffset(sModelerName))
                        {
							Debug.WriteLine(String.Format("CATEX: MyOnModelerStatus, NeedModelerTimeOffset for modeler{0}, serverTime {1}", sModelerName, sModelerTimeMsg));
							ModelServerTypes.PHModelerFile.ModelerServerTime(sModelerName, sModelerTimeMsg);
							
						}
					}
				}
				else
				{
					try
					{
						string[] aVals = {sModelerName, bDataCached.ToString(), currentCallCount.ToString(), sFileName};
						Debug.WriteLine(String.Format("CATEX: Status - active - {0}  cached = {1}. statusCount = {2}. sFileName = {3}", aVals));
						if (nCmdResultLength != 0)
						{
							Debug.WriteLine(String.Format("CmdResult=[{0}]", sCmdResult));
						}

						// An Invalid printer reply replaces the state with the localized
						// invalid-configuration text and puts an error on the status bar.
						if (sCmdResult.IndexOf("Error: Invalid printer") != -1)
						{
							sModelerState = _rmApp.GetString("PrinterSelect.InvalidPrinterConfiguration");
							RaldezaStatusBar.SetOnlyStatusText(_rmApp.GetString("PrinterSelect.InvalidPrinterConfigurationError"), StatusMsgType.ERROR);
						}
					
						// A non-empty command result counts as a failed status. The previous data
						// set is cleared, and the list window gets the current state with empty
						// values.
						if (nCmdResultLength != 0)
						{
							// clear last set of values
							this._modelerStatusData.ClearDataSet(this); 
							if (_printerListOpen)
							{
								this.SendStatusToPrinterList(sModelerName, sModelerState, sExtractedStatus, sModelMatlName, fModelVol, fSupportVol, sElapsed, sRemaining);
							}
						}
						else
						{
							// see if we could get the status after all
							fi = new FileInfo(sFileName);
							if (fi.Exists && fi.Length > 0)
							{
								try
								{
									fs = File.OpenRead(sFileName);
									// The parse counts only if SetDataSetFromXMLStream reports
									// that it should be committed and
									// UpdateStatusDisplayFromDataSet then succeeds. A false from
									// the second call is thrown so it takes the message-box path
									// below.
									bool bCommitChanges = _modelerStatusData.SetDataSetFromXMLStream(this, fs);
									fs.Close();
									fs = null;
									if (bCommitChanges)
									{
										bCommitChanges = UpdateStatusDisplayFromDataSet(_modelerStatusData.DataSet);
										if (!bCommitChanges)
											throw new Exception("Error from UpdateStatusDisplayFromDataSet");
										// A successful parse skips the fallback at the end.
										bDataSuccessfullyParsed = true;
										UpdateModelerSetupInfo(sModelerName, _modelerStatusData.DataSet);

                                        if (!RaldezaUtil.IsPelnodex3D() && PHModelerFile.NeedModelerTimeOffset(sModelerName))
										{
											try
											{
												drGeneral = (DataRow)_modelerStatusData.DataSet.Tables["General"].Rows[0];
												sModelerTimeMsg = drGeneral["serverTime"].ToString();
												Debug.WriteLine(String.Format("CATEX: MyOnModelerStatus, NeedModelerTimeOffset for modeler{0}, serverTime {1}", sModelerName, sModelerTimeMsg));
												ModelServerTypes.PHModelerFile.ModelerServerTime(sModelerName, sModelerTimeMsg);
											}
											catch(Exception e)
											{
												exTimeOffset = e;
												Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.MyOnModelerStatus, trying to get server time, filename={0}, [{1}]", sFileName, exTimeOffset.ToString()));

											}

										}
									}
									else
									{
										// A parse that was not committed shows a status-bar error,
										// and the fallback still runs.
										RaldezaStatusBar.SetStatusText(String.Format(_rmApp.GetString("PrinterSelect.ErrorReadingStatus"), sModelerName), StatusMsgType.ERROR);
									}
								}
								catch (Exception e)
								{
									exXferResult = e;
									// A message box appears on the UI thread for each
									// selected-printer status that fails this way.
									MessageBox.Show(_rmApp.GetString("PrinterSelect.StatusErrorText"), _rmStr.GetString("PrinterSelect.StatusErrorTitle"));
									if (_printerListOpen)
									{
										this.SendStatusToPrinterList(sModelerName, _rmApp.GetString("PrinterSelect.PrinterStatusError"), sExtractedStatus, sModelMatlName, fModelVol, fSupportVol, sElapsed, sRemaining);

									}
									Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.MyOnModelerStatus, #2, filename={0}, [{1}]", sFileName, exXferResult.ToString()));
								}
							}

						}
					}
					finally
					{
						string[] finishMsg = {sModelerName, currentCallCount.ToString()};
						Debug.WriteLine(String.Format("CATEX: Complete - active - {0}  statusCount = {1}", finishMsg));
						if (fs != null)
						{
							fs.Close();
						}
						// The status file of the selected printer is deleted here even after an
						// error, except for files whose name contains DBGStatus.
						if (sFileName.Length > 0 && File.Exists(sFileName)  && sFileName.IndexOf("DBGStatus",0) < 0)
						{
							File.Delete(sFileName);	// no longer need it.
						}
					}

					// only need to do it this way if the data XML parse wasn't successful
					if (!bDataSuccessfullyParsed)
					{
						_modelerInfo.SetModelerStatus(this, sModelerState);
						_modelerInfo.SetMaterialInfo(this, sModelMatlName, sModelTip ,fModelVol, fSupportVol);
						SetElapsedTimeText("");
						SetTimeRemainingText("");
						SetPrinterLayerText("");
					}
				}
			}
			finally
			{
				_myOnStatusMutex.ReleaseMutex();
			}
		}

		/// <param name="sModelerName">The name of the new current modeler.</param>
		/// <param name="sFileName">The name of the file from which to read the status output.</param>
		private void StoreStatusFile(string sModelerName, string sFileName)
		{
			// Copies the status file to <datadir>\<name>.status and, for phone-home printers, has
			// MSTrace parse that copy. The finally deletes the copy, so it exists only while it is
			// parsed. Nothing happens for Pelnodex3D or for a missing or empty source file, and
			// errors are only logged.
			try
			{
				if (!RaldezaUtil.IsPelnodex3D())
				{
					// Create a status file for the this modeler named "<modelername>.status".
					string sModelerStatusFile = RaldezaUtil.StrataDatadir + "\\" + sModelerName + ".status";
					try
					{
						FileInfo fi = new FileInfo(sFileName);
                        if (fi.Exists && fi.Length > 0)
                        { 
						    File.Copy(sFileName, sModelerStatusFile, true);

                            if (PHModelerFile.IsPhoneHomeModeler(sModelerName))
                            {
                                MSTrace.ParseStatusFile(sModelerName, _stratadatadir, sModelerStatusFile);
                            }
                            else
                            {
                                Debug.WriteLine(String.Format("CATEX: StoreStatusFile Unexpected false for modeler: [{0}]", sModelerName));
                            }
                        }
						else
						{
							Debug.WriteLine(String.Format("CATEX: StoreStatusFile empty status for modeler: [{0}]", sModelerName));
						}
					}
					catch (Exception e)
					{
						Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.StoreStatusFile: [{0}]", e.ToString()));
					}
					finally
					{
						if ( sModelerStatusFile.Length > 0 && File.Exists(sModelerStatusFile) )
						{
							File.Delete(sModelerStatusFile);	// no longer need it.
						}
					}
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.StoreStatusFile: [{0}]", ex.ToString()));
			}
		}

		private void SendStatusToPrinterList(string sModelerName, string sStatus, string sModelTip, string sModelMaterialName, float fModelMaterialVolume, 
			float fSupportMaterialVolume, string sElapsedTime, string sTimeRemaining)
		{
			// Converts both volumes to display units and formats each with two decimals followed
			// by the unit, so 12.3 becomes "12.30 <units>". Callers check _printerListOpen first,
			// because _frmPrinterList is used without its own check.
			Debug.WriteLine(String.Format("CATEX: SendStatusToPrinterList - {0} - {1}", sModelerName, sStatus));
			string sUnits = _displayUnits.CubicVolumeUnits;
			string sModelMatlVol;
			string sSupportMatlVol;
			fModelMaterialVolume = (float) this._displayUnits.VolumeToDisplayUnits((double) fModelMaterialVolume);
			fSupportMaterialVolume = (float) this._displayUnits.VolumeToDisplayUnits((double) fSupportMaterialVolume);
			sModelMatlVol = string.Format("{0:F2} {1}", fModelMaterialVolume, sUnits);
			sSupportMatlVol = string.Format("{0:F2} {1}", fSupportMaterialVolume, sUnits);
			_frmPrinterList.SendStatusToPrinterList(sModelerName, sStatus, sModelTip, sModelMaterialName, sModelMatlVol, sSupportMatlVol, sElapsedTime, sTimeRemaining);
		}




		/// <param name="sender">The object that sent this event.</param>
		/// <param name="curs">The new cursor.</param>
		/// <param name="busy">True if busy.</param>
		/// <returns>Nothing.</returns> 
		private void ChangeCursorHandler(object sender, Cursor curs, bool busy)
		{
			// Mirrors the button panel's busy state. The cursor is copied, the flag is kept for
			// list windows opened later, the combo is disabled while busy (b is 1 only when not
			// busy) and the state is passed to an open list window.
			this.Cursor = curs;
			this._busyProcessing = busy;
			byte b = (byte) ((!busy)? 1: 0);
			this.cbcSelect3DPrinterName.Enabled = (b != 0);
			
			if (this._printerListOpen)
			{
				this._frmPrinterList.ChangeCursor(curs, busy);
			}
		}
		#endregion

		#region Delegates

		public delegate void SettingsChangedEventHandler(object sender);
		public delegate void PrinterListChangedEventHandler(object sender);
		public delegate void StatusStartedEventHandler(object sender);
		/// <summary>
		/// Signatures matching the Set*Text methods, passed to Invoke so each method can run itself
		/// again on the UI thread.
		/// </summary>
		private delegate void SetStatusTextDelegate(string sStatus);
		private delegate void SetElapsedTimeTextDelegate(string sElapsed);
		private delegate void SetTimeRemainingTextDelegate(string sRemaining);
		private delegate void SetPrinterLayerTextDelegate(string sLayer);
		private delegate void SetModelMaterialTextDelegate(string sModel);
		private delegate void SetSupportMaterialTextDelegate(string sSupport);
		/// <summary>
		/// Match OnPrinterListChanged and updatePrinterList, which re-invoke themselves with their
		/// arguments packed in an object array.
		/// </summary>
		private delegate void OnPrinterListChangedDelegate(string sOldModelerName, string sNewModelerName, string sCurrentModelerName, bool bCurrNeedsRefresh);
		private delegate void UpdatePrinterListDelegate(string sCurrentModelerName, bool bCurrNeedsRefresh);
		/// <summary>
		/// Public and returning object, matching the lambda that reads the combo's SelectedValue
		/// for selectedName.
		/// </summary>
		public delegate object SelectedValueDelegate();
		#endregion
	}
}
