/*
 * Runs the main window of a desktop tool that opens STL models in native engines, prepares them
 * for a printer and keeps a history of processed parts. The constructor starts the engines first,
 * then builds a shared list of subject objects: each panel exports its subjects into the list and
 * later imports the whole list, so the panels share state without referring to each other. Engine
 * progress and cancel checks come back through static callbacks. Settings are one binary stream,
 * and RestoreSettings must read it in the same order SaveSettings writes it. A timer polls a file
 * through which a second start hands its command line to the running instance.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PrinterPreview;
using PrinterOptions;
using LordaRen;
using PackMethods;
using PrinterPacking;

namespace raldeza
{
	// Main window: hosts the panels, starts and stops the engines and keeps the settings.
	public class Form1 : Form
	{
		// Resources, loaded by Module1.wWinMain
		internal static ResourceManager rmApp;
		internal static ResourceManager rmStr;
		internal static ResourceManager rmPucApp;

		/// <summary>
		/// Set by ManageRaldezaProcess: true when the lock byte is already held by another process.
		/// </summary>
		internal static bool _raldezaRunning;	// another instance holds the lock
		internal static bool _exitingAppl;
		internal static RaldezaSplash _splash;

		// Lock on a file in the user's data folder held while this instance runs
		private static FileStream _instanceLock;

		// Engine callbacks; kept here so that they live as long as the engines call them
		private static RaldezaProgressHandler _progressHandler;
		private static RaldezaInterruptedHandler _interruptedHandler;
		private static RaldezaStlSizeChangeHandler _stlSizeHandler;

		private const string SettingsFileName = "CatalystEX.settings";

		private string _commandLine;
		private string _stlPath;
		private Form1Settings _settings;
		private ArrayList _subjects;
		private DisplayUnits _displayUnits;
		private RandDOptions _rndOptions;
		private StlSize _stlSize;
		private ButtonPanelControl _buttonPanel;
		private PrinterPreviewControl _printerPreview;
		private PrinterSelect.PrinterSelectControl _printerSelect;	// the printer status tab
		private SplitContainer splitContainer1;	// the model view on the left, the tabs on the right
		private TabControl tabControl1;
		private TabPage tpOrient;
		private OrientPanel.OrientPanelControl _orientPanel;
		private TabPage tpOptions;
		private PrinterOptionsControl _printerOptions;
		private TabPage tpPartSummary;
		private PartSummaryControl _partSummary;
		private TabPage tpProcessHistory;
		private ProcessHistoryControl _processHistory;
		private ArrayList _partHistory;	// PartSummaryInfo of each processed part, kept in the settings file
		private PartSummaryInfo _partInfo;	// the last processed part
		private TabPage tpQueue;
		private PrinterQueue.PrinterQueueControl _printerQueue;
		private TabPage tpServices;
		private PrinterServices.PrinterServicesControl _printerServices;
		private TabPage tpPack;
		private PrinterPackingControl _printerPacking;

		private RaldezaStatusBar _statusBar;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem miFile;
		private ToolStripMenuItem miOpenStl;
		private ToolStripMenuItem miStlReport;
		private ToolStripMenuItem miOptions;
		private ToolStripMenuItem miStatusNotify;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem miExit;
		private OpenFileDialog openFileDialog1;
		private Timer tmrCommandLine;
		private IContainer components;

		public Form1(string commandLine)
		{
			// Strips only leading and trailing quotes, so "\"C:\\a b.stl\"" becomes C:\a b.stl; an
			// empty line stays empty and OnShown then opens nothing.
			_commandLine = commandLine.Trim('"');
			InitializeComponent();

			// Runs before any panel is made, because the panels and the printer status server call
			// into the engines.
			StartEngines();

			// Subjects shared by the panels
			_subjects = new ArrayList();
			_displayUnits = new DisplayUnits();
			_displayUnits.SetUnits(this, new Form1Settings().DisplayUnits);	// the default, until RestoreSettings
			_displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(DisplayUnitChangeHandler);
			_subjects.Add(_displayUnits);
			_rndOptions = new RandDOptions();
			_subjects.Add(_rndOptions);
			// the printer status panel starts its status server as it is made: after the engines
			_printerSelect = new PrinterSelect.PrinterSelectControl();
			_printerSelect.Dock = DockStyle.Fill;
			tabControl1.TabPages.Add(new TabPage("3D Printer"));
			tabControl1.TabPages[tabControl1.TabPages.Count - 1].Controls.Add(_printerSelect);
			_printerSelect.ExportSubjects(_subjects);
			// each panel's ExportSubjects adds here; then every panel imports the whole list
			_printerPreview.ExportSubjects(_subjects);
			_orientPanel.ExportSubjects(_subjects);
			_printerOptions.ExportSubjects(_subjects);
			_printerQueue.ExportSubjects(_subjects);
			_printerServices.ExportSubjects(_subjects);
			_printerPacking.ExportSubjects(_subjects);
			_buttonPanel.ImportSubjects(_subjects);
			_printerPreview.ImportSubjects(_subjects);
			_orientPanel.ImportSubjects(_subjects);
			_printerOptions.ImportSubjects(_subjects);
			_printerOptions.initializeDisplayValues();
			// the STL size, in display units, is the model view's subject
			foreach (object subject in _subjects)
			{
				// Keeps the last StlSize found; at least one exported subject must be a StlSize,
				// because the subscription below uses _stlSize without a null check.
				if (subject is StlSize)
					_stlSize = (StlSize)subject;
			}
			_stlSize.StlSizeChangeEvent += new StlSize.StlSizeEventHandler(DisplayUnitChangeHandler);
			_processHistory.ImportSubjects(_subjects);
			_printerPacking.ImportSubjects(_subjects);	// before the printer list's first type change
			_printerSelect.ImportSubjects(_subjects);
			_printerSelect.initializeLists();
			_printerQueue.ImportSubjects(_subjects);
			_printerServices.ImportSubjects(_subjects);
			ButtonPanelControl.AddToPackEvent += new ButtonPanelControl.AddToPackEventHandler(ShowPack);
			// Called once by hand so that the button context and splitter width match the first
			// tab before any user selection.
			tabControl1_SelectedIndexChanged(this, EventArgs.Empty);

			_partHistory = new ArrayList();
			_buttonPanel.STLProcessCompleteEvent += new ButtonPanelControl.STLProcessCompleteEventHandler(STLProcessCompleteHandler);
			// Runs after every panel has imported the subjects, because the panels'
			// RestoreSettings change state that other panels watch through them.
			RestoreSettings();
			// _partInfo is still null here, so only the restored history is shown.
			ShowPartSummary();
			_processHistory.Visible = true;
			_printerSelect.StartStatus();

			// A command line left by an instance that did not reach us is stale.
			File.Delete(CommandLinePath);
			// Polls every 500 ms for a command line handed over by a later start.
			tmrCommandLine.Start();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the menu, the split view and the tabs from Orient to Pack; the 3D Printer tab is
		/// appended later in the constructor, so it comes last.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._statusBar = new commonnet.RaldezaStatusBar();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.miFile = new System.Windows.Forms.ToolStripMenuItem();
			this.miOpenStl = new System.Windows.Forms.ToolStripMenuItem();
			this.miStlReport = new System.Windows.Forms.ToolStripMenuItem();
			this.miOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.miStatusNotify = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.miExit = new System.Windows.Forms.ToolStripMenuItem();
			this._buttonPanel = new ButtonPanelControl();
			this._printerPreview = new PrinterPreviewControl();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpOrient = new System.Windows.Forms.TabPage();
			this._orientPanel = new OrientPanel.OrientPanelControl();
			this.tpOptions = new System.Windows.Forms.TabPage();
			this._printerOptions = new PrinterOptionsControl();
			this.tpPartSummary = new System.Windows.Forms.TabPage();
			this._partSummary = new PartSummaryControl();
			this.tpProcessHistory = new System.Windows.Forms.TabPage();
			this._processHistory = new ProcessHistoryControl();
			this.tpQueue = new System.Windows.Forms.TabPage();
			this._printerQueue = new PrinterQueue.PrinterQueueControl();
			this.tpServices = new System.Windows.Forms.TabPage();
			this._printerServices = new PrinterServices.PrinterServicesControl();
			this.tpPack = new System.Windows.Forms.TabPage();
			this._printerPacking = new PrinterPackingControl();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.tmrCommandLine = new System.Windows.Forms.Timer(this.components);
			this.menuStrip1.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			//
			// _statusBar
			//
			this._statusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._statusBar.Name = "_statusBar";
			//
			// menuStrip1
			//
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.miFile});
			this.menuStrip1.Name = "menuStrip1";
			//
			// miFile
			//
			this.miFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.miOpenStl,
			this.miStlReport,
			this.miOptions,
			this.miStatusNotify,
			this.toolStripSeparator1,
			this.miExit});
			this.miFile.Name = "miFile";
			this.miFile.Text = "&File";
			//
			// miOpenStl
			//
			this.miOpenStl.Name = "miOpenStl";
			this.miOpenStl.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
			this.miOpenStl.Text = "&Open STL...";
			this.miOpenStl.Click += new System.EventHandler(this.miOpenStl_Click);
			//
			// miStlReport
			//
			this.miStlReport.Enabled = false;
			this.miStlReport.Name = "miStlReport";
			this.miStlReport.Text = "STL &Report...";
			this.miStlReport.Click += new System.EventHandler(this.miStlReport_Click);
			//
			// miOptions
			//
			this.miOptions.Name = "miOptions";
			this.miOptions.Text = "O&ptions...";
			this.miOptions.Click += new System.EventHandler(this.miOptions_Click);
			//
			// miStatusNotify
			//
			this.miStatusNotify.Name = "miStatusNotify";
			this.miStatusNotify.Text = "Status &Notification...";
			this.miStatusNotify.Click += new System.EventHandler(this.miStatusNotify_Click);
			//
			// miExit
			//
			this.miExit.Name = "miExit";
			this.miExit.Text = "E&xit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			//
			// _buttonPanel
			//
			this._buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._buttonPanel.Name = "_buttonPanel";
			//
			// _printerPreview
			//
			this._printerPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this._printerPreview.Name = "_printerPreview";
			//
			// splitContainer1
			//
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this._printerPreview);
			this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;	// the panels keep their width
			this.splitContainer1.Size = new Form1Sizes().WindowSize;
			this.splitContainer1.SplitterDistance = new Form1Sizes().WindowSize.Width - new Form1Sizes().RightSize.Width;
			//
			// tabControl1
			//
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.Controls.Add(this.tpOrient);
			this.tabControl1.Controls.Add(this.tpOptions);
			//
			// tpOrient
			//
			this.tpOrient.Controls.Add(this._orientPanel);
			this.tpOrient.Name = "tpOrient";
			this.tpOrient.Text = "Orient";
			//
			// _orientPanel
			//
			this._orientPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._orientPanel.Name = "_orientPanel";
			this._printerPreview.LButtonUpEvent += new PrinterPreviewControl.LButtonUpEventHandler(this._orientPanel.LButtonUpHandler);
			this._printerPreview.MButtonUpEvent += new PrinterPreviewControl.MButtonUpEventHandler(this._orientPanel.MButtonUpHandler);
			//
			// tpOptions
			//
			this.tpOptions.Controls.Add(this._printerOptions);
			this.tpOptions.Name = "tpOptions";
			this.tpOptions.Text = "Options";
			//
			// _printerOptions
			//
			this._printerOptions.Dock = System.Windows.Forms.DockStyle.Fill;
			this._printerOptions.Name = "_printerOptions";
			this.tabControl1.Controls.Add(this.tpPartSummary);
			this.tabControl1.Controls.Add(this.tpProcessHistory);
			this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
			//
			// tpPartSummary
			//
			this.tpPartSummary.Controls.Add(this._partSummary);
			this.tpPartSummary.Name = "tpPartSummary";
			this.tpPartSummary.Text = "Part Summary";
			this._partSummary.ResizePartSummaryEvent += new PartSummaryControl.ResizePartSummaryEventHandler(this.PanelResize);
			this._partSummary.ScreenSaveCallback = new PartSummaryControl.ScreenSaveHandler(this.SaveScreen);
			//
			// tpProcessHistory
			//
			this.tpProcessHistory.Controls.Add(this._processHistory);
			this.tpProcessHistory.Name = "tpProcessHistory";
			this.tpProcessHistory.Text = "Processing History";
			this._processHistory.ResizeProcessHistoryEvent += new ProcessHistoryControl.ResizeProcessHistoryEventHandler(this.PanelResize);
			this.tabControl1.TabPages.Add(this.tpQueue);
			this.tabControl1.TabPages.Add(this.tpServices);
			//
			// tpQueue
			//
			this.tpQueue.Controls.Add(this._printerQueue);
			this.tpQueue.Name = "tpQueue";
			this.tpQueue.Text = "Queue";
			//
			// _printerQueue
			//
			this._printerQueue.Dock = System.Windows.Forms.DockStyle.Fill;
			this._printerQueue.Name = "_printerQueue";
			//
			// tpServices
			//
			this.tpServices.Controls.Add(this._printerServices);
			this.tpServices.Name = "tpServices";
			this.tpServices.Text = "Services";
			//
			// _printerServices
			//
			this._printerServices.Dock = System.Windows.Forms.DockStyle.Fill;
			this._printerServices.Name = "_printerServices";
			this._printerServices.ResizePrinterHistoryEvent += new PrinterServices.PrinterServicesControl.ResizePrinterHistoryEventHandler(this.ResizePrinterHistoryHandler);
			this.tabControl1.TabPages.Add(this.tpPack);
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			//
			// tpPack
			//
			this.tpPack.Controls.Add(this._printerPacking);
			this.tpPack.Name = "tpPack";
			this.tpPack.Text = "Pack";
			this._printerPacking.Dock = System.Windows.Forms.DockStyle.Fill;
			this._printerPacking.Name = "_printerPacking";
			//
			// openFileDialog1
			//
			this.openFileDialog1.DefaultExt = "stl";
			this.openFileDialog1.Filter = "STL (*.stl)|*.stl";
			//
			// tmrCommandLine
			//
			this.tmrCommandLine.Interval = 500;
			this.tmrCommandLine.Tick += new System.EventHandler(this.tmrCommandLine_Tick);
			//
			// Form1
			//
			this.ClientSize = new Form1Sizes().WindowSize;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this._buttonPanel);
			this.Controls.Add(this._statusBar);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Instances
		// Tells whether another instance runs for this user. The Win32 named file mapping has no
		// twin under Mono: the first instance holds a lock on a file in the user's data folder.
		internal static void ManageRaldezaProcess()
		{
			// FileShare.ReadWrite lets a second instance open the same file, so the byte lock, not
			// the open, is what tells the instances apart.
			_instanceLock = new FileStream(Path.Combine(RaldezaUtil.GetUserAppDataPath(false), "CatalystEX.lock"),
				FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
			try
			{
				// Locks the first byte; if another process holds it, Lock throws IOException. The
				// stream stays open in the static field, so the lock lasts until the process ends.
				_instanceLock.Lock(0, 1);
				_raldezaRunning = false;
			}
			catch (IOException)
			{
				_raldezaRunning = true;
			}
		}

		private static string CommandLinePath
		{
			get { return Path.Combine(RaldezaUtil.GetUserAppDataPath(false), Module1.CommandLineFileName); }
		}

		// Receives a command line that a second start handed over (Module1.SendCommandLine).
		private void tmrCommandLine_Tick(object sender, EventArgs e)
		{
			// While the GUI is blocked the file is left in place and the next tick tries again.
			if (!File.Exists(CommandLinePath) || _buttonPanel.guiBlocked())
				return;
			string commandLine = File.ReadAllText(CommandLinePath);
			// Deleted right after reading so the same command line is opened only once.
			File.Delete(CommandLinePath);
			Activate();
			OpenStl(commandLine);
		}
		#endregion

		#region Errors
		// Module1.OnUnhandledException and OnGuiUnhandledException report here
		internal static void HandleUnhandledException(object exception)
		{
			// ToString includes the exception type and stack trace, not just the message.
			MessageBox.Show(exception.ToString(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		#endregion

		#region Engines
		private void StartEngines()
		{
			// Each engine's entry point gets a C-style argument list whose only entry is the
			// executable path.
			string[] argv = new string[] { Application.ExecutablePath };
			Module1.insightMain(argv.Length, argv);
			Module1.spdqMain(argv.Length, argv);
			Module1.adminMain(argv.Length, argv);

			_progressHandler = new RaldezaProgressHandler(EngineProgress);
			_interruptedHandler = new RaldezaInterruptedHandler(EngineInterrupted);
			_stlSizeHandler = new RaldezaStlSizeChangeHandler(PrinterPreviewControl.StaticSetStlSize);
			// The same progress delegate serves all three engines; only spdq and admin get the
			// interrupt check.
			Module1.SetInsightProgressCallback(_progressHandler);
			Module1.SetSpdqProgressCallback(_progressHandler);
			Module1.SetAdminProgressCallback(_progressHandler);
			Module1.SetSpdqInterruptedCallback(_interruptedHandler);
			Module1.SetAdminInterruptedCallback(_interruptedHandler);
			Module1.SetStlSizeCallback(_stlSizeHandler);
		}

		private static void StopEngines()
		{
			Module1.insightExit();
			Module1.spdqExit();
			Module1.adminExit();
		}

		private void EngineProgress(int percentage, string msg)
		{
			// On a worker thread the status update is posted without waiting, and DoEvents is
			// skipped because only the window thread may pump messages.
			if (InvokeRequired)
			{
				// an engine call on a worker thread (ButtonPanel nonBlockingCommand); the window thread keeps its messages going
				BeginInvoke(new RaldezaStatusBar.ProgressMsgDelegate(RaldezaStatusBar.SetProgress), new object[] { percentage, msg });
				return;
			}
			RaldezaStatusBar.SetProgress(percentage, msg);
			// Keep the window alive so that Cancel can be clicked while the engine works
			Application.DoEvents();
		}

		/// <summary>
		/// Asked by the engines while they work: returns 1 to stop when the button panel reports a
		/// cancel, else 0.
		/// </summary>
		private int EngineInterrupted()
		{
			// Pumps messages only on the window thread, so that a Cancel click can be processed
			// before printCanceled is read.
			if (!InvokeRequired)
				Application.DoEvents();
			return _buttonPanel.printCanceled() ? 1 : 0;
		}

		#endregion

		#region Settings
		private static string SettingsPath
		{
			get { return Path.Combine(RaldezaUtil.GetUserAppDataPath(false), SettingsFileName); }
		}

		private void RestoreSettings()
		{
			// Starts from defaults, so a missing file gives the same result as a fresh install.
			_settings = new Form1Settings();
			if (File.Exists(SettingsPath))
			{
				try
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Binder = new SettingsBinder();
					using (FileStream fs = new FileStream(SettingsPath, FileMode.Open, FileAccess.Read))
					{
						_settings = (Form1Settings)bf.Deserialize(fs);
						// the panels' RestoreSettings(bf, fs) follow, in the order SaveSettings wrote them
						// the printer first: a printer type change puts the type's default options back
						_printerSelect.RestoreSettings(bf, fs);
						_printerOptions.RestoreSettings(bf, fs);
						// The history sits between the options and the processing history in the
						// stream; it is added to the list the constructor made.
						_partHistory.AddRange((ArrayList)bf.Deserialize(fs));
						_processHistory.RestoreSettings(bf, fs);
						_printerQueue.RestoreSettings(bf, fs);
						_printerServices.RestoreSettings(bf, fs);
						_printerPacking.RestoreSettings(bf, fs);
					}
				}
				catch (Exception ex)
				{
					Debug.WriteLine(string.Format("Form1.RestoreSettings: {0}", ex.Message));
					_settings = new Form1Settings();
					_partHistory.Clear();
				}
			}

			// Applied whether or not the file was read, so defaults also set the window.
			Location = _settings.Location;
			Size = _settings.WindowSize;
			WindowState = _settings.WindowState;
			_displayUnits.SetUnits(this, _settings.DisplayUnits);
			_rndOptions.AllowTClassDownload = _settings.AllowTClassDownload;
			_rndOptions.AllowTClassPMDAcroSharing = _settings.AllowPMDAcroSharing;
			// Applies the restored CMB folder choice to the button panel.
			ApplyCmbSaveLocation();
		}

		private void SaveSettings()
		{
			// Bounds are recorded only in the Normal state, so a maximized or minimized window
			// keeps its last normal bounds.
			if (WindowState == FormWindowState.Normal)
			{
				_settings.Location = Location;
				_settings.WindowSize = Size;
			}
			// A window closed while minimized is saved as Normal, so the next start does not open
			// minimized.
			_settings.WindowState = (WindowState == FormWindowState.Minimized) ? FormWindowState.Normal : WindowState;
			_settings.DisplayUnits = _displayUnits.Units;
			_settings.AllowTClassDownload = _rndOptions.AllowTClassDownload;
			_settings.AllowPMDAcroSharing = _rndOptions.AllowTClassPMDAcroSharing;

			BinaryFormatter bf = new BinaryFormatter();
			// FileMode.Create truncates any earlier file, so the stream holds only what is written
			// below, in this order.
			using (FileStream fs = new FileStream(SettingsPath, FileMode.Create))
			{
				bf.Serialize(fs, _settings);
				// the panels' SaveSettings(bf, fs) follow
				_printerSelect.SaveSettings(bf, fs);
				_printerOptions.SaveSettings(bf, fs);
				bf.Serialize(fs, _partHistory);
				_processHistory.SaveSettings(bf, fs);
				_printerQueue.SaveSettings(bf, fs);
				_printerServices.SaveSettings(bf, fs);
				_printerPacking.SaveSettings(bf, fs);
			}
		}

		// Reads back only the types that SaveSettings writes: the settings classes and the framework types they hold
		private class SettingsBinder : SerializationBinder
		{
			/// <summary>
			/// Matched exactly against the full type name the formatter passes in, so a type
			/// outside this list stops the read with a SerializationException.
			/// </summary>
			private static readonly string[] _settingsTypes = {
				"raldeza.Form1Settings", "PrinterSelect.PrinterSelectSettings", "commonnet.StatusNotifySettings",
				"SaveListView.ListViewSettings", "SaveListView.ListViewColumn", "PrinterOptions.PrinterOptionSettings",
				"LordaRen.PartSummaryInfo", "commonnet.ConfigDataGridSettings", "PrinterPacking.PrinterPackingSettings",
				"System.Collections.ArrayList", "System.Collections.Specialized.NameValueCollection",
				"System.Collections.Specialized.StringCollection", "System.Collections.CaseInsensitiveComparer",
				"System.Collections.CaseInsensitiveHashCodeProvider", "System.Globalization.CompareInfo",
				"System.Drawing.Point", "System.Drawing.Size", "System.Windows.Forms.FormWindowState" };

			public override Type BindToType(string assemblyName, string typeName)
			{
				if (Array.IndexOf(_settingsTypes, typeName) < 0)
					throw new SerializationException(string.Format("{0} is not a settings type", typeName));
				return null;	// the formatter's own lookup
			}
		}

		// Where Process STL writes the CMB: beside the STL, or in the chosen folder.
		private void ApplyCmbSaveLocation()
		{
			// Only the value "CMB" selects the saved folder; any other value gives null, meaning
			// beside the STL.
			_buttonPanel.CmbDir = _settings.CmbSaveLocation.Equals("CMB") ? _settings.CmbSaveDirectory : null;
		}
		#endregion

		#region STL
		// Opens an STL in insight; the engine reports its size through the STL size callback.
		internal void OpenStl(string path)
		{
			StringBuilder result = new StringBuilder(1024);
			// Makes a relative path from the command line absolute against the current directory
			// before the engine sees it.
			path = Path.GetFullPath(path);
			// The doubled braces give literal braces, so C:\a b.stl is sent as openSTL {C:\a
			// b.stl} and a path with spaces stays one argument; an empty result means success.
			Module1.doInsightCmd(string.Format("openSTL {{{0}}}", path), result, result.Capacity);
			if (result.Length != 0)
			{
				RaldezaStatusBar.SetStatusText(result.ToString(), StatusMsgType.Error);
				MessageBox.Show(this, result.ToString(), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			_stlPath = path;
			_buttonPanel.StlPath = path;
			// Runs before ShowStlSize, so the status bar shows the new model at full scale.
			_stlSize.SetScale(this, 1f, false);	// a new STL opens at full scale
			miStlReport.Enabled = true;
			_orientPanel.StlOpenEventHandler();
			ShowStlSize();
		}

		// Shows the STL name and size in the display units on the status bar.
		private void ShowStlSize()
		{
			// Millimetres show one decimal and other units two, so a 25.4 mm side reads 25.4 and a
			// 1 inch side reads 1.00.
			string format = _displayUnits.Units.Equals("mm") ? "F1" : "F2";
			float[] size = _stlSize.Size;
			RaldezaStatusBar.SetStatusText(string.Format("{0}:  {1} x {2} x {3} {4}", Path.GetFileName(_stlPath),
				size[0].ToString(format), size[1].ToString(format), size[2].ToString(format),
				_displayUnits.LocalizedUnits), StatusMsgType.Info);
		}

		/// <summary>
		/// Serves both the unit change and the STL size change events, so either one refreshes the
		/// status bar and the summaries.
		/// </summary>
		private void DisplayUnitChangeHandler(object subj, object owner)
		{
			if (_stlPath != null)
				ShowStlSize();
			ShowPartSummary();
		}
		#endregion

		#region Part summary and processing history
		// Process STL wrote the CMB: the part's summary record, from the CMB header and the options it was made with
		private void STLProcessCompleteHandler(object sender, StlProcessCompleteEventArgs e)
		{
			PartSummaryInfo info = new PartSummaryInfo();
			info.StlPath = _stlPath;
			info.CmbPath = _buttonPanel.CmbPath;
			info.StlSize = new float[3];	// inches: the history converts to the display units
			for (int i = 0; i < 3; i++)
				info.StlSize[i] = (float)_displayUnits.DisplayLengthToInches(_stlSize.Size[i]);
			info.StlScale = _stlSize.Scale;
			// Volumes, layer height, machine type and time estimate are read from the CMB file
			// just written.
			CmbInfo cmb = new CmbInfo(info.CmbPath, false, -1);
			info.LayerRes = cmb.sliceHeight;
			info.ModelMatlVolume = cmb.partVolume;
			info.SupportMatlVolume = cmb.supportVolume;
			info.ModelerTypeInternal = cmb.machineType.ToString();
			// The CMB time estimate is in seconds.
			info.EstimatedBuildTime = TimeSpan.FromSeconds(cmb.timeEstimate);
			// Each option is read twice from insight: first its internal value, then the display
			// text for that value.
			info.ModelerType = InsightValue("varDisplayValue modelerType " + info.ModelerTypeInternal);
			info.PartInteriorInternal = InsightValue("set partInteriorStyle");
			info.PartInterior = InsightValue("varDisplayValue partInteriorStyle " + info.PartInteriorInternal);
			info.SupportFillInternal = InsightValue("set supportType");
			info.SupportFill = InsightValue("varDisplayValue supportType " + info.SupportFillInternal);
			_partHistory.Add(info);
			_partInfo = info;
			// Hands the new record's ID back through the event arguments to whoever raised the
			// event.
			e.PartSummaryInfoID = info.ID;

			ShowPartSummary();
			_partSummary.Visible = true;
			_processHistory.Visible = true;
		}

		private static string InsightValue(string cmd)
		{
			StringBuilder result = new StringBuilder(256);
			Module1.doInsightCmd(cmd, result, result.Capacity);
			return result.ToString();
		}

		// The last part and the history, in the current display units
		private void ShowPartSummary()
		{
			// _partInfo is null until a part is processed in this session, so after a restart only
			// the history is shown.
			if (_partInfo != null)
				_partSummary.UpdateDisplay(_partInfo, _displayUnits);
			_processHistory.DisplayHistoryData(_partHistory);
		}

		// Part Summary > Save As image: the model view, as the window shows it, as a JPEG
		private void SaveScreen(string filename)
		{
			// the save dialog has just closed: the view paints the area it covered first
			_printerPreview.Invalidate(true);
			// Lets the repaint run before the capture, so parts of the closed dialog do not end up
			// in the image.
			Application.DoEvents();
			using (Image image = ScreenImage.GetScreenshot(_printerPreview.Handle, Point.Empty, _printerPreview.ClientSize))
			{
				// Saved as JPEG under the name given, whatever its extension.
				image.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
			}
		}

		// Close on the part summary or the history hides it until its tab is chosen again
		private void PanelResize(bool expand, string title, Control control)
		{
			// Shows or hides the tab page holding the panel, not the panel alone.
			control.Parent.Visible = expand;
		}

		private void tabControl1_Selected(object sender, TabControlEventArgs e)
		{
			// The part summary shows only once a part has been processed in this session.
			if (e.TabPage == tpPartSummary)
				_partSummary.Visible = (_partInfo != null);
			else if (e.TabPage == tpProcessHistory)
			{
				_processHistory.DisplayHistoryData(_partHistory);
				_processHistory.Visible = true;
			}
		}
		#endregion

		#region Menu
		private void miOpenStl_Click(object sender, EventArgs e)
		{
			// Ignored while the button panel blocks the GUI, as in the timer and options handlers.
			if (_buttonPanel.guiBlocked())
				return;
			if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
				OpenStl(openFileDialog1.FileName);
		}

		private void miStlReport_Click(object sender, EventArgs e)
		{
			StlReportForm dlg = new StlReportForm();
			dlg.DisplayUnits = _displayUnits;
			dlg.StlSize = _stlSize;
			dlg.populateStlReport();
			dlg.ShowDialog(this);
			dlg.Dispose();
		}

		private void miOptions_Click(object sender, EventArgs e)
		{
			if (_buttonPanel.guiBlocked())
				return;
			userOptions dlg = new userOptions();
			dlg.setDialogUnits(_displayUnits.Units);
			dlg.setCmbSaveLocation(_settings.CmbSaveLocation);
			dlg.setCmbSaveDir(_settings.CmbSaveDirectory);
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				// SetUnits raises the unit change event, which refreshes the status bar and
				// summaries; all these values reach disk only at close.
				_displayUnits.SetUnits(this, dlg.getDialogUnits());
				_settings.CmbSaveLocation = dlg.getCmbSaveLocation();
				_settings.CmbSaveDirectory = dlg.getCmbSaveDir();
				ApplyCmbSaveLocation();
			}
			dlg.Dispose();
		}

		private void miStatusNotify_Click(object sender, EventArgs e)
		{
			_printerSelect.ShowStatusNotifyForm();
		}

		private void miExit_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		// The services tab's printer history opens over the panels and goes back when it is closed.
		private void ResizePrinterHistoryHandler(bool expand, string title, Control control)
		{
			// Adding the control to another parent takes it out of its current one, so it moves
			// between the form and the services panel.
			control.Text = title;
			control.Visible = expand;
			if (expand)
			{
				control.Dock = DockStyle.Fill;
				Controls.Add(control);
				// Put above the split view and other docked controls so it covers them.
				control.BringToFront();
			}
			else
			{
				_printerServices.Controls.Add(control);
			}
		}

		#region Pack
		// The button panel shows the pack buttons (Download, Clear) on the pack tab.
		// The pack tab, with its grid, takes the width of its panel (650) from the model view; the other tabs the panels' width.
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			_buttonPanel.Context = (tabControl1.SelectedTab == tpPack) ? CommandContext.PackOpt : CommandContext.StlOpt;
			// E.g. a split view 1200 wide puts the splitter at 1200 - 670 = 530 on the pack tab;
			// at 600 wide 600 - 670 is negative, and Max keeps Panel1MinSize.
			int right = (tabControl1.SelectedTab == tpPack) ? 670 : new Form1Sizes().RightSize.Width;
			splitContainer1.SplitterDistance = Math.Max(splitContainer1.Panel1MinSize, splitContainer1.Width - right);
		}

		// Add to Pack (the pack panel handled it first): the pack tab shows the parts.
		private bool ShowPack(string cmbPath, int copies, int partID)
		{
			// The tab changes only when the pack holds parts; true is returned either way.
			if (_printerPacking.getPackCount() > 0)
				tabControl1.SelectedTab = tpPack;
			return true;
		}
		#endregion

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (_splash != null)
			{
				_splash.Close();
				_splash = null;
			}
			// GL starts once the window is shown, and a command-line STL opens only after it.
			_printerPreview.initializeGL();
			if (_commandLine.Length != 0)
				OpenStl(_commandLine);
		}

		// The model view's keys: view presets, pan, rotate, zoom and layers; Delete on the pack tab removes the selected parts
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// The pack panel sees keys first, and only while its tab is selected; the model view
			// sees whatever it leaves.
			if (tabControl1.SelectedTab == tpPack && _printerPacking.ProcessAccelKey(ref msg, keyData))
				return true;
			if (_printerPreview.ProcessAccelKey(msg, keyData))
				return true;
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The base call raises FormClosing, whose handlers may cancel; settings are saved only
			// for a close that goes ahead.
			base.OnFormClosing(e);
			if (!e.Cancel)
				SaveSettings();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// The timer stops first, so no handed-over STL opens while the window is torn down.
			tmrCommandLine.Stop();
			_printerSelect.StopStatus();
			// The event is static, so the handler is removed or the closed form would stay
			// referenced.
			ButtonPanelControl.AddToPackEvent -= new ButtonPanelControl.AddToPackEventHandler(ShowPack);
			base.OnFormClosed(e);
			// Engines stop last, after the panels that call them have stopped.
			StopEngines();
		}

		protected override void Dispose(bool disposing)
		{
			// The container owns the command-line timer.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
