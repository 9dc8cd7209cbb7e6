/*
 * Drives the STL-to-print workflow from a row of buttons. Process STL sends the current options
 * and has the insight engine slice the open STL into a CMB. Add to Pack and Print reuse that CMB
 * while _cmbValid holds and process again otherwise, and the pack screen's Download and Clear only
 * forward a PackOperation through PrinterPackingEvent. BlockGui is the shared lock around each
 * long operation, and Cancel is enabled only while processing runs. Any change of STL, source or
 * job path clears _cmbValid, so the next Print or Add to Pack reprocesses.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using commonnet;

namespace ButtonPanel
{
	/// <summary>
	/// The command buttons under the main window's panels: Process STL, Add to Pack,
	/// Print and Cancel; Download and Clear when Context is PackOpt.
	/// The host (Form1) sets StlPath after a successful "openSTL", CmbDir when the
	/// user chose a folder for the CMBs (else they go beside the STL), Context as
	/// the screen changes, and passes its subjects to ImportSubjects (ModelerInfo).
	/// </summary>
	public class ButtonPanelControl : System.Windows.Forms.UserControl
	{
		#region Events

		public delegate void SendOptionsEventHandler();
		/// <summary>
		/// Static, so a handler can subscribe without holding the panel; processStl raises it
		/// before slicing so the engine has the current options.
		/// </summary>
		public static event SendOptionsEventHandler SendOptionsEvent;

		public delegate bool PrinterPackingEventHandler(PackOperation operation);
		/// <summary>
		/// Static; raise_PrinterPackingEvent returns the handler's reply, or false when nobody
		/// subscribed.
		/// </summary>
		public static event PrinterPackingEventHandler PrinterPackingEvent;

		public delegate bool AddToPackEventHandler(string cmbPath, int copies, int partID);
		/// <summary>
		/// Raised by Add to Pack with the CMB path, the copies from SourceCopies and the part ID
		/// read back from the last STLProcessCompleteEvent.
		/// </summary>
		public static event AddToPackEventHandler AddToPackEvent;

		public delegate int PartsInPackEventHandler();
		public static event PartsInPackEventHandler PartsInPackEvent;

		public delegate bool PackCompatibleEventHandler();
		public static event PackCompatibleEventHandler PackCompatibleEvent;

		public delegate bool CmbInPackEventHandler(string cmbPath);
		public static event CmbInPackEventHandler CmbInPackEvent;

		public delegate void SlicesExistEventHandler(object sender, bool slicesExist);
		/// <summary>
		/// Raised false when the STL changes, processing fails or is canceled, or slices are
		/// deleted; raised true only after a successful processSTL.
		/// </summary>
		public event SlicesExistEventHandler SlicesExistEvent;

		public delegate void STLProcessStartedEventHandler(PrintSource source, PrintDestination dest);
		public event STLProcessStartedEventHandler STLProcessStartedEvent;

		public delegate void STLProcessCompleteEventHandler(object sender, StlProcessCompleteEventArgs e);
		/// <summary>
		/// A handler may set PartSummaryInfoID on the args; processStl reads it back afterwards
		/// into _partID.
		/// </summary>
		public event STLProcessCompleteEventHandler STLProcessCompleteEvent;

		public delegate void StatusRequestEventHandler();
		public event StatusRequestEventHandler StatusRequestEvent;

		public delegate void ChangeCursorEventHandler(object sender, Cursor curs, bool busy);
		public event ChangeCursorEventHandler ChangeCursorEvent;

		#endregion

		#region Member vars

		/// <summary>
		/// The one button panel, as the other panels reach it
		/// </summary>
		public static ButtonPanelControl _buttons;

		private System.Windows.Forms.FlowLayoutPanel flpButtons;
		private System.Windows.Forms.Button bcProcessStl;
		private System.Windows.Forms.Button bcAddToPack;
		private System.Windows.Forms.Button bcPrint;
		private System.Windows.Forms.Button bcDownload;
		private System.Windows.Forms.Button bcClear;
		private System.Windows.Forms.Button bcCancel;

		/// <summary>
		/// Target printer for Print; set only by ImportSubjects, and Print does nothing while it is
		/// null.
		/// </summary>
		private ModelerInfo _modelerInfo;
		private CommandContext _context;
		private PrintSource _source;
		/// <summary>
		/// Copies handed to AddToPackEvent; 1 until the host sets SourceCopies.
		/// </summary>
		private int _sourceCopies;
		private int _partID;
		private string _stlPath;
		private string _cmbDir;
		/// <summary>
		/// Job path without the .cmb extension, with forward slashes; when set it overrides the
		/// STL-derived CmbPath, and a new StlPath clears it.
		/// </summary>
		private string _jobPath;
		/// <summary>
		/// True only between a successful processStl and the next change of STL, source, job path
		/// or slices; while true, Print and Add to Pack skip reprocessing.
		/// </summary>
		private bool _cmbValid;
		/// <summary>
		/// The BlockGui lock: one long operation, processing or sending, at a time.
		/// </summary>
		private bool _guiBlocked;
		/// <summary>
		/// Set by Cancel, cleared when BlockGui next takes the lock, and checked after processSTL
		/// returns.
		/// </summary>
		private bool _canceled;
		/// <summary>
		/// When true, Print, Add to Pack and Download are not enabled; buttons already enabled stay
		/// as they are.
		/// </summary>
		private bool _suppressPrintPackEnable;

		#endregion

		public ButtonPanelControl()
		{
			InitializeComponent();
			_modelerInfo = null;
			_source = PrintSource.NewSTLPrint;
			_sourceCopies = 1;
			_partID = -1;
			_stlPath = null;
			_cmbDir = null;
			_jobPath = null;
			_cmbValid = false;
			_guiBlocked = false;
			_canceled = false;
			_suppressPrintPackEnable = false;
			// Going through the Context and StlPath setters lays out the buttons: STL buttons
			// shown, pack buttons hidden, and Process, Add and Print disabled.
			Context = CommandContext.StlOpt;
			StlPath = null;
			cancel_Enable(false);
			// Static handle for the other panels; a later instance replaces it.
			_buttons = this;
		}

		#region Public Methods

		/// <summary>
		/// Compares full type names, so only objects of exactly commonnet.ModelerInfo count, not
		/// subclasses; with several, the last wins, and with none, the previous one stays.
		/// </summary>
		public void ImportSubjects(ArrayList subjects)
		{
			foreach (object subject in subjects)
			{
				if (subject.GetType().ToString().Equals("commonnet.ModelerInfo"))
				{
					_modelerInfo = (ModelerInfo)subject;
				}
			}
		}

		public bool guiBlocked()
		{
			return _guiBlocked;
		}

		/// <summary>
		/// Takes (true) or releases (false) the lock that keeps a second long
		/// operation from starting; true when the lock was taken or released.
		/// </summary>
		public bool BlockGui(bool block)
		{
			// Taking a lock that is already held fails with false, e.g. a Print click while
			// processing runs; releasing always returns true, even when nothing was held.
			if (block)
			{
				if (_guiBlocked)
				{
					return false;
				}
				_guiBlocked = true;
				// A Cancel from an earlier operation must not cancel this one.
				_canceled = false;
				this.Cursor = Cursors.WaitCursor;
				// The host hears the change too, so it can show the busy cursor outside this
				// control.
				raise_ChangeCursorEvent(Cursors.WaitCursor, true);
			}
			else if (_guiBlocked)
			{
				_guiBlocked = false;
				this.Cursor = Cursors.Default;
				raise_ChangeCursorEvent(Cursors.Default, false);
			}
			return true;
		}

		public bool printCanceled()
		{
			return _canceled;
		}

		public void cancel_Enable(bool enable)
		{
			bcCancel.Enabled = enable;
		}

		public bool isPackEnabled()
		{
			return bcAddToPack.Enabled;
		}

		public void PrintEnable(bool enable)
		{
			// Print also needs an open STL, Download does not: with enable true, no suppression
			// and no STL, only Download ends up enabled.
			enable = enable && !_suppressPrintPackEnable;
			bcPrint.Enabled = enable && _stlPath != null;
			bcDownload.Enabled = enable;
		}

		/// <summary>
		/// Asks before the slices are deleted; Yes without asking when there are none.
		/// </summary>
		public DialogResult DeleteLayersWithPrompt(Control owner, string text, string caption)
		{
			StringBuilder buf = new StringBuilder(24);
			// The engine answers "true" when slices exist; any other reply, empty included, counts
			// as none and the prompt is skipped.
			Module1.doInsightCmd("slicesExist", buf, buf.Capacity);
			if (!buf.ToString().Equals("true"))
			{
				return DialogResult.Yes;
			}

			DialogResult res = MessageBox.Show(owner, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (res == DialogResult.Yes)
			{
				// Only on Yes are the slices deleted, the CMB made from them marked stale and the
				// host told the slices are gone.
				Module1.doInsightCmd("deleteSlices", null, 0);
				InvalidateCMB();
				raise_SlicesExistEvent(false);
			}
			return res;
		}

		/// <summary>
		/// The CMB no longer matches the part: Print and Add to Pack process again.
		/// </summary>
		public void InvalidateCMB()
		{
			_cmbValid = false;
		}

		/// <summary>
		/// Resets the job path (CMB path without ".cmb") and hands back the job name.
		/// </summary>
		public void set_JobPath(StringBuilder path, StringBuilder jobName)
		{
			// E.g. "C:\jobs\part1" becomes "C:/jobs/part1", CmbPath then gives "C:/jobs/part1.cmb"
			// and jobName "part1"; the next Print or Add to Pack reprocesses into it.
			_jobPath = path.ToString().Replace('\\', '/');
			_cmbValid = false;
			jobName.Length = 0;
			jobName.Append(Path.GetFileName(_jobPath));
		}

		public void RequestStatusCurrentModeler()
		{
			StatusRequestEventHandler handler = StatusRequestEvent;
			if (handler != null)
			{
				handler();
			}
		}

		/// <summary>
		/// Runs an engine command on a worker thread; the window keeps handling
		/// its messages until the reply is in result.
		/// </summary>
		public void nonBlockingCommand(TclCommand.Destination dest, string cmd, StringBuilder result)
		{
			// The worker writes only into this local buffer, which is copied into result on the UI
			// thread after the thread has ended.
			StringBuilder reply = new StringBuilder(1024);
			Thread worker = new Thread(delegate()
			{
				if (dest == TclCommand.Destination.Printer)
				{
					Module1.doAdminCmd(cmd, reply, reply.Capacity);
				}
				else
				{
					Module1.doSpdqCmd(cmd, reply, reply.Capacity);
				}
			});
			worker.Start();
			// Join with a 50 ms timeout lets the loop pump window messages between checks, so the
			// window keeps repainting and handling input while the engine works.
			while (!worker.Join(50))
			{
				Application.DoEvents();
			}
			result.Length = 0;
			result.Append(reply.ToString());
		}

		#endregion

		#region Properties

		/// <summary>
		/// The open STL (set by the host after "openSTL"); null when none is open.
		/// </summary>
		public string StlPath
		{
			get
			{
				return _stlPath;
			}
			set
			{
				_stlPath = value;
				// A new STL drops any job path, makes the old CMB stale and starts again as a new
				// STL print.
				_jobPath = null;
				_cmbValid = false;
				_source = PrintSource.NewSTLPrint;
				// Process STL depends only on an STL being open; Add to Pack and Print are also
				// held back by SuppressPrintPackEnable.
				bcProcessStl.Enabled = (value != null);
				bcAddToPack.Enabled = (value != null) && !_suppressPrintPackEnable;
				bcPrint.Enabled = (value != null) && !_suppressPrintPackEnable;
				raise_SlicesExistEvent(false);	// a new STL has no slices: the orient controls come back
			}
		}

		/// <summary>
		/// The folder the CMBs are written to; the STL's folder unless the host set one.
		/// </summary>
		public string CmbDir
		{
			get
			{
				// With no folder set, STL "C:\parts\gear.stl" puts its CMBs in "C:\parts"; with
				// neither a folder nor an STL, the result is null.
				if (!String.IsNullOrEmpty(_cmbDir) || _stlPath == null)
				{
					return _cmbDir;
				}
				return Path.GetDirectoryName(_stlPath);
			}
			set
			{
				_cmbDir = value;
			}
		}

		/// <summary>
		/// The CMB that Process STL writes
		/// </summary>
		public string CmbPath
		{
			get
			{
				// A job path wins; otherwise "C:\parts\gear.stl" under CmbDir "D:\out" gives
				// "D:\out\gear.cmb".
				if (_jobPath != null)
				{
					return _jobPath + ".cmb";
				}
				return Path.Combine(CmbDir, Path.GetFileNameWithoutExtension(_stlPath) + ".cmb");
			}
		}

		public PrintSource Source
		{
			set
			{
				// A different starting point means the current CMB is stale.
				_source = value;
				_cmbValid = false;
			}
		}

		public int SourceCopies
		{
			set
			{
				_sourceCopies = value;
			}
		}

		public CommandContext Context
		{
			get
			{
				return _context;
			}
			set
			{
				// Cancel is not touched here, so it shows on both screens; Download and Clear
				// replace the three STL buttons.
				_context = value;
				bool pack = (value == CommandContext.PackOpt);
				bcProcessStl.Visible = !pack;
				bcAddToPack.Visible = !pack;
				bcPrint.Visible = !pack;
				bcDownload.Visible = pack;
				bcClear.Visible = pack;
			}
		}

		public bool SuppressPrintPackEnable
		{
			get
			{
				return _suppressPrintPackEnable;
			}
			set
			{
				// Read only when buttons are enabled (StlPath, PrintEnable), so setting it does
				// not change buttons already shown.
				_suppressPrintPackEnable = value;
			}
		}

		#endregion

		#region Private Methods

		private void raise_SlicesExistEvent(bool slicesExist)
		{
			SlicesExistEventHandler handler = SlicesExistEvent;
			if (handler != null)
			{
				handler(this, slicesExist);
			}
		}

		private void raise_ChangeCursorEvent(Cursor curs, bool busy)
		{
			ChangeCursorEventHandler handler = ChangeCursorEvent;
			if (handler != null)
			{
				handler(this, curs, busy);
			}
		}

		private static bool raise_PrinterPackingEvent(PackOperation operation)
		{
			PrinterPackingEventHandler handler = PrinterPackingEvent;
			if (handler != null)
			{
				return handler(operation);
			}
			return false;
		}

		/// <summary>
		/// Slices the open STL into its CMB; true when the CMB was written.
		/// </summary>
		private bool processStl(PrintDestination dest)
		{
			bool processed = false;

			// No open STL, or the lock already held by another operation, means nothing is
			// processed.
			if (_stlPath == null || !BlockGui(true))
			{
				return false;
			}

			try
			{
				// Cancel is usable only for the length of this call; the finally below disables it
				// again.
				cancel_Enable(true);
				RaldezaStatusBar.ClearAll();

				// Options go to the engine before processSTL so the slicing uses the current
				// settings.
				SendOptionsEventHandler sendOptions = SendOptionsEvent;
				if (sendOptions != null)
				{
					sendOptions();
				}
				STLProcessStartedEventHandler started = STLProcessStartedEvent;
				if (started != null)
				{
					started(_source, dest);
				}

				string cmbPath = CmbPath;
				StringBuilder result = new StringBuilder(512);
				// The path is wrapped in braces with forward slashes so it reaches the engine as
				// one word even with spaces. An empty reply means success, "canceled" a canceled
				// run, and any other text is an error message.
				Module1.doInsightCmd(String.Format("processSTL {{{0}}}", cmbPath.Replace('\\', '/')), result, result.Capacity);

				// The local flag covers a Cancel clicked while the engine ran, whatever the engine
				// answered.
				if (_canceled || result.ToString().Equals("canceled"))
				{
					RaldezaStatusBar.SetStatusText("Processing canceled", StatusMsgType.Warning);
					raise_SlicesExistEvent(false);
				}
				else if (result.Length > 0)
				{
					RaldezaStatusBar.SetStatusText(result.ToString(), StatusMsgType.Error);
					raise_SlicesExistEvent(false);
				}
				else
				{
					// Only this branch marks the CMB valid, so after a failed or canceled run,
					// Print and Add to Pack process again.
					_cmbValid = true;
					processed = true;
					RaldezaStatusBar.SetStatusText(String.Format("Processing complete: {0}", cmbPath), StatusMsgType.Info);
					raise_SlicesExistEvent(true);

					StlProcessCompleteEventArgs args = new StlProcessCompleteEventArgs();
					STLProcessCompleteEventHandler complete = STLProcessCompleteEvent;
					if (complete != null)
					{
						complete(this, args);
					}
					// Stays -1 when no handler set an ID.
					_partID = args.PartSummaryInfoID;
				}
			}
			finally
			{
				// Runs on success, failure and exceptions alike, so the lock and the Cancel button
				// are released on every path.
				cancel_Enable(false);
				BlockGui(false);
			}
			return processed;
		}

		private void bcProcessStl_Click(object sender, EventArgs e)
		{
			processStl(PrintDestination.PrintToFile);
		}

		private void bcAddToPack_Click(object sender, EventArgs e)
		{
			// A still-valid CMB is handed on as is; otherwise it is processed first, and a failed
			// or canceled run stops here without raising AddToPackEvent.
			if (!_cmbValid && !processStl(PrintDestination.PrintToFile))
			{
				return;
			}

			AddToPackEventHandler handler = AddToPackEvent;
			if (handler != null)
			{
				handler(CmbPath, _sourceCopies, _partID);
			}
		}

		// Sends the processed CMB to the current printer
		private void bcPrint_Click(object sender, EventArgs e)
		{
			// Needs a target printer; processStl takes and releases the lock itself, so the
			// BlockGui below can take it again.
			if (_modelerInfo == null || (!_cmbValid && !processStl(PrintDestination.PrintToModeler)))
			{
				return;
			}

			if (BlockGui(true))
			{
				try
				{
					StringBuilder user = new StringBuilder(512);
					// The user name comes from the spdq engine's ::userName variable and travels
					// with the CMB.
					Module1.doSpdqCmd("set ::userName", user, user.Capacity);
					CmbSendStatus status = cmbUtil.sendCmb(_modelerInfo.ModelerIP, CmbPath, user.ToString(), Path.GetFileName(_stlPath), true);
					// Only Success counts; any other status is reported on the status bar as a
					// failure.
					if (status == CmbSendStatus.Success)
					{
						RaldezaStatusBar.SetStatusText(String.Format("Sent {0} to {1}", Path.GetFileName(CmbPath), _modelerInfo.ModelerName), StatusMsgType.Info);
					}
					else
					{
						RaldezaStatusBar.SetStatusText(String.Format("Unable to send {0} to {1}", Path.GetFileName(CmbPath), _modelerInfo.ModelerName), StatusMsgType.Error);
					}
				}
				finally
				{
					BlockGui(false);
				}
			}
		}

		private void bcPackOperation_Click(object sender, EventArgs e)
		{
			// Download and Clear share this handler: any sender other than Download means Clear,
			// and the handler's reply is not used.
			if (sender == bcDownload)
			{
				raise_PrinterPackingEvent(PackOperation.Download);
			}
			else
			{
				raise_PrinterPackingEvent(PackOperation.Clear);
			}
		}

		// Stops the processing (insight) or the pack merge (spdq polls printCanceled)
		private void bcCancel_Click(object sender, EventArgs e)
		{
			// processStl reads the flag after the engine returns; the engine variable is set as
			// well so the running engine sees the request too.
			_canceled = true;
			Module1.doInsightCmd("set ::processCanceled true", null, 0);
		}

		private System.Windows.Forms.Button NewButton(string name, string text, EventHandler click)
		{
			System.Windows.Forms.Button button = new System.Windows.Forms.Button();
			button.Name = name;
			button.Text = text;
			// Each button is 100 by 26 and joins the flow panel when created, so the order of
			// NewButton calls is the left-to-right order.
			button.Size = new System.Drawing.Size(100, 26);
			button.Click += click;
			this.flpButtons.Controls.Add(button);
			return button;
		}

		/// <summary>
		/// Creates the buttons in display order: Process STL, Add to Pack, Print, Download, Clear,
		/// Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.SuspendLayout();
			this.flpButtons.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flpButtons.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
			this.flpButtons.Name = "flpButtons";
			this.bcProcessStl = NewButton("bcProcessStl", "Process STL", new EventHandler(this.bcProcessStl_Click));
			this.bcAddToPack = NewButton("bcAddToPack", "Add to Pack", new EventHandler(this.bcAddToPack_Click));
			this.bcPrint = NewButton("bcPrint", "Print", new EventHandler(this.bcPrint_Click));
			this.bcDownload = NewButton("bcDownload", "Download", new EventHandler(this.bcPackOperation_Click));
			this.bcClear = NewButton("bcClear", "Clear", new EventHandler(this.bcPackOperation_Click));
			this.bcCancel = NewButton("bcCancel", "Cancel", new EventHandler(this.bcCancel_Click));
			this.Controls.Add(this.flpButtons);
			this.Name = "ButtonPanelControl";
			this.Size = new System.Drawing.Size(760, 34);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
