/*
 * Shows the printers stored in modeler.setup as list rows and edits that file through the Add,
 * Edit, Delete and Set Current buttons. LoadModelerSetup reads the file into _modColl and rebuilds
 * the rows, naming each row after its printer so that lookups by name tie rows to entries. Each
 * change goes through SaveAndReport, which writes the file, reloads the rows and raises
 * OnPrinterListChanged. The host answers what the list cannot: it reads a printer's type, confirms
 * a type change of the current printer and is told which printer to make current. ModalDialogUp
 * and ModalDialogDown bracket every dialog and message box shown here, and status can arrive from
 * another thread through SendStatusToPrinterList.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ModelServerTypes;

namespace PrinterSelect
{
	/// <summary>
	/// The printers of modeler.setup, one row each with the status the model server reports for it:
	/// add a printer by its IP address (its type read from the printer), edit, delete; every change
	/// rewrites modeler.setup and is reported through OnPrinterListChanged.
	/// </summary>
	public class PrinterList : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Callers pass the old name, new name, current name and a refresh flag. An add gives an
		/// empty old name and a delete an empty new name. The flag is true when a printer was added
		/// to an empty list, or when the current printer was edited or deleted.
		/// </summary>
		public delegate void PrinterListChangedHandler(string sOldModelerName, string sNewModelerName, string sCurrentModelerName, bool bCurrNeedsRefresh);
		public event PrinterListChangedHandler OnPrinterListChanged;

		/// <summary>
		/// Up is raised just before, and Down just after, each modal dialog or message box this
		/// control shows.
		/// </summary>
		public delegate void ModalDialogHandler();
		public event ModalDialogHandler ModalDialogUp;
		public event ModalDialogHandler ModalDialogDown;

		public delegate string ConfirmUPnPModelerInfoHandler(string sUDN, ref string sIPAddress, ref string sInternalType);
		public event ConfirmUPnPModelerInfoHandler ConfirmUPnPModelerInfo;

		/// <summary>
		/// The handler returns an error text (null or empty when there is none) and writes the
		/// printer's type into sInternalType; an empty type with no error marks the printer as one
		/// that cannot be used.
		/// </summary>
		public delegate string ConfirmOldModelerInfoHandler(string sIPAddress, ref string sInternalType);
		public event ConfirmOldModelerInfoHandler ConfirmOldModelerInfo;

		/// <summary>
		/// Returning false abandons the edit of the current printer and leaves modeler.setup
		/// unchanged.
		/// </summary>
		public delegate bool ConfirmCurrentModelerChangeHandler(string sOldType, string sNewType, string sMsgPrefix);
		public event ConfirmCurrentModelerChangeHandler ConfirmCurrentModelerChange;

		/// <summary>
		/// Raised with the selected printer's name; the bold mark moves only when SetCurrentModeler
		/// or LoadModelerSetup is later called with that name.
		/// </summary>
		public delegate void CurrentModelerChangedHandler(string sModelerName);
		public event CurrentModelerChangedHandler CurrentModelerChanged;

		/// <summary>
		/// A false answer means the type change clears nothing, so no confirmation is asked.
		/// </summary>
		public delegate bool QueryTypeChangeCausesClearHandler();
		public event QueryTypeChangeCausesClearHandler QueryTypeChangeCausesClear;

		/// <summary>
		/// Lets SendStatusToPrinterList queue a call to itself on the control's thread.
		/// </summary>
		private delegate void SendStatusDelegate(string sModelerName, string sStatus, string sModelTip, string sModelMaterialName, string sModelMaterialVolume, string sSupportMaterialVolume, string sElapsedTime, string sTimeRemaining);

		/// <summary>
		/// Must be set before LoadModelerSetup, which reads it, and before any change, since
		/// SaveAndReport writes to it.
		/// </summary>
		private string _modelerSetupPath = null;
		private string _currentModeler = "";
		private bool _addNetworkEnabled = false;
		/// <summary>
		/// Null until the first LoadModelerSetup; until then SelectedModeler returns null, so Edit,
		/// Delete and Set Current do nothing.
		/// </summary>
		private ModelerSetupCollection _modColl = null;

		private System.Windows.Forms.ListView lvPrinters;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnSetCurrent;

		public PrinterList()
		{
			InitializeComponent();
		}

		/// <summary>
		/// There are eleven columns: the first four come from modeler.setup, and indexes 4 to 10
		/// hold the status that SendStatusToPrinterList writes. A double-click on a row acts as Set
		/// Current.
		/// </summary>
		private void InitializeComponent()
		{
			this.lvPrinters = new System.Windows.Forms.ListView();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnSetCurrent = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvPrinters
			// 
			this.lvPrinters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lvPrinters.FullRowSelect = true;
			this.lvPrinters.HideSelection = false;
			this.lvPrinters.Location = new System.Drawing.Point(0, 0);
			this.lvPrinters.MultiSelect = false;
			this.lvPrinters.Name = "lvPrinters";
			this.lvPrinters.Size = new System.Drawing.Size(600, 220);
			this.lvPrinters.View = System.Windows.Forms.View.Details;
			foreach (string sColumn in new string[] { "Name", "Type", "IP Address", "Location", "Status", "Model Tip", "Model Material", "Model Remaining", "Support Remaining", "Elapsed", "Remaining" })
				this.lvPrinters.Columns.Add(sColumn, 90);
			this.lvPrinters.DoubleClick += new System.EventHandler(this.btnSetCurrent_Click);
			// 
			// buttons
			// 
			SetButton(this.btnAdd, "btnAdd", "&Add...", 0, new System.EventHandler(this.btnAdd_Click));
			SetButton(this.btnEdit, "btnEdit", "&Edit...", 1, new System.EventHandler(this.btnEdit_Click));
			SetButton(this.btnDelete, "btnDelete", "&Delete", 2, new System.EventHandler(this.btnDelete_Click));
			SetButton(this.btnSetCurrent, "btnSetCurrent", "Set &Current", 3, new System.EventHandler(this.btnSetCurrent_Click));
			// 
			// PrinterList
			// 
			this.Controls.Add(this.lvPrinters);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnEdit);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnSetCurrent);
			this.Name = "PrinterList";
			this.Size = new System.Drawing.Size(600, 256);
			this.ResumeLayout(false);
		}

		private void SetButton(Button button, string sName, string sText, int index, EventHandler handler)
		{
			// Buttons sit 100 pixels apart on one row and are each 92 wide. Example: index 3
			// starts at 300 and ends at 392, which MinimumControlSize uses as its width.
			button.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			button.Location = new System.Drawing.Point(index * 100, 228);
			button.Name = sName;
			button.Size = new System.Drawing.Size(92, 24);
			button.Text = sText;
			button.Click += handler;
		}

		#region Properties

		public string ModelerSetupPath
		{
			get { return _modelerSetupPath; }
			set { _modelerSetupPath = value; }
		}

		public bool AddNetworkEnabled
		{
			get { return _addNetworkEnabled; }
			set { _addNetworkEnabled = value; }
		}

		public Size MinimumControlSize
		{
			get { return new Size(btnSetCurrent.Right, 140); }
		}

		#endregion

		#region Public methods

		/// <param name="sDefaultEntry">The name of the current modeler.</param>
		public void LoadModelerSetup(string sDefaultEntry)
		{
			// A new collection is read from the file on each call. Every row starts with empty
			// status cells, which stay empty until the next status call for that printer.
			_modColl = new ModelerSetupCollection(_modelerSetupPath);
			lvPrinters.Items.Clear();
			for (int index = 0; index < _modColl.ModelerList.Count; index++)
			{
				Modeler modeler = _modColl.ModelerList.GetByIndex(index);
				ListViewItem item = new ListViewItem(new string[] { modeler.Name, modeler.DisplayType, modeler.IPAddress, modeler.Location, "", "", "", "", "", "", "" });
				item.Name = modeler.Name;
				lvPrinters.Items.Add(item);
			}
			SetCurrentModeler(sDefaultEntry);
		}

		public void SetCurrentModeler(string sModelerName)
		{
			// Null is treated as an empty name.
			_currentModeler = (sModelerName == null) ? "" : sModelerName;
			foreach (ListViewItem item in lvPrinters.Items)
			{
				bool bCurrent = item.Name.Equals(_currentModeler);
				// Every row gets a new font, bold only for the current printer; when no row
				// matches, no row is selected here and any existing selection stays.
				item.Font = new Font(lvPrinters.Font, bCurrent ? FontStyle.Bold : FontStyle.Regular);
				if (bCurrent)
					item.Selected = true;
			}
		}

		public void SendStatusToPrinterList(string sModelerName, string sStatus, string sModelTip, string sModelMaterialName, string sModelMaterialVolume, string sSupportMaterialVolume, string sElapsedTime, string sTimeRemaining)
		{
			// Callable from another thread: BeginInvoke queues the same call on the control's
			// thread and returns without waiting, so the values appear after the caller has moved
			// on.
			if (InvokeRequired)
			{
				BeginInvoke(new SendStatusDelegate(SendStatusToPrinterList), new object[] { sModelerName, sStatus, sModelTip, sModelMaterialName, sModelMaterialVolume, sSupportMaterialVolume, sElapsedTime, sTimeRemaining });
				return;
			}
			// Rows are found by their key, the printer name; a name that is not in the list is
			// ignored.
			ListViewItem[] found = lvPrinters.Items.Find(sModelerName, false);
			if (found.Length == 0)
				return;
			// Seven values fill columns 4 to 10 in order; only the elapsed time is localized, and
			// a null value becomes an empty cell.
			string[] aValues = { sStatus, sModelTip, sModelMaterialName, sModelMaterialVolume, sSupportMaterialVolume, commonnet.RaldezaUtil.LocalizeElapsedTime(sElapsedTime), sTimeRemaining };
			for (int i = 0; i < aValues.Length; i++)
				found[0].SubItems[4 + i].Text = (aValues[i] == null) ? "" : aValues[i];
		}

		/// <summary>
		/// A busy state turns all four buttons off together, and a false busy value turns them back
		/// on.
		/// </summary>
		public void ChangeCursor(Cursor cursor, bool busy)
		{
			Cursor = cursor;
			btnAdd.Enabled = !busy;
			btnEdit.Enabled = !busy;
			btnDelete.Enabled = !busy;
			btnSetCurrent.Enabled = !busy;
		}

		public void ApplyColumnData(SaveListView.ListViewSettings lvSettings)
		{
			lvSettings.Apply(lvPrinters);
		}

		public void ExtractColumnData(SaveListView.ListViewSettings lvSettings)
		{
			lvSettings.Extract(lvPrinters);
		}

		/// <returns>true if a printer found on the network was added</returns>
		public bool AutoAddInitialUPnPModeler()
		{
			// Printers are found on the network by UPnP only; without a discovered device there is none to add.
			return false;
		}

		#endregion

		#region Add, edit, delete

		private void btnAdd_Click(object sender, EventArgs e)
		{
			// The new entry has no stored type, and its blank address always differs from the one
			// typed, so EditModeler always asks the host for the type of a new printer.
			Modeler modeler = new Modeler();
			modeler.Name = "";
			modeler.IPAddress = "";
			modeler.Location = "";
			modeler.UDN = "";
			modeler.Materials = "";
			if (EditModeler(modeler, "Add Printer", null))
			{
				_modColl.ModelerList.Add(modeler);
				// A printer added to an empty list becomes current and asks for a refresh; later
				// adds keep the current printer.
				string sCurrent = (_modColl.ModelerList.Count == 1) ? modeler.Name : _currentModeler;
				SaveAndReport("", modeler.Name, sCurrent, _modColl.ModelerList.Count == 1);
			}
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			Modeler modeler = SelectedModeler();
			if (modeler == null)
				return;
			string sOldName = modeler.Name;
			string sOldType = modeler.InternalModel;
			// The dialog edits a clone, so a cancelled or refused edit leaves the stored entry as
			// it was.
			Modeler edited = (Modeler) modeler.Clone();
			if (!EditModeler(edited, "Edit Printer", sOldName))
				return;
			// Only the current printer needs the host's consent, and only when its type changed.
			bool bCurrent = sOldName.Equals(_currentModeler);
			if (bCurrent && !sOldType.Equals(edited.InternalModel) && !RaiseConfirmCurrentModelerChange(sOldType, edited.InternalModel, sOldName))
				return;
			// Removing by the old name and then adding the clone also handles a rename.
			_modColl.ModelerList.Remove(sOldName);
			_modColl.ModelerList.Add(edited);
			SaveAndReport(sOldName, edited.Name, bCurrent ? edited.Name : _currentModeler, bCurrent);
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			Modeler modeler = SelectedModeler();
			if (modeler == null)
				return;
			string sName = modeler.Name;
			// Deletion asks for no confirmation. When the deleted printer was current, the first
			// remaining printer takes its place, or none when the list is now empty, and a refresh
			// is asked.
			_modColl.ModelerList.Remove(sName);
			string sCurrent = _currentModeler;
			bool bRefresh = false;
			if (sName.Equals(_currentModeler))
			{
				sCurrent = (_modColl.ModelerList.Count > 0) ? _modColl.ModelerList.GetByIndex(0).Name : "";
				bRefresh = true;
			}
			SaveAndReport(sName, "", sCurrent, bRefresh);
		}

		private void btnSetCurrent_Click(object sender, EventArgs e)
		{
			Modeler modeler = SelectedModeler();
			if (modeler != null && CurrentModelerChanged != null)
				CurrentModelerChanged(modeler.Name);
		}

		private Modeler SelectedModeler()
		{
			if (_modColl == null || lvPrinters.SelectedItems.Count == 0)
				return null;
			// The row's name is looked up in the collection; a row without a matching entry gives
			// null.
			int index = _modColl.ModelerList.IndexOfName(lvPrinters.SelectedItems[0].Name);
			return (index < 0) ? null : _modColl.ModelerList.GetByIndex(index);
		}

		/// <summary>
		/// Asks for the name, IP address and location of a printer; a new or changed address is
		/// confirmed by reading the printer's type from it.
		/// </summary>
		/// <returns>true when the entry was accepted and modeler holds it</returns>
		private bool EditModeler(Modeler modeler, string sTitle, string sOldName)
		{
			using (ModelerEntryForm dlg = new ModelerEntryForm(sTitle, modeler.Name, modeler.IPAddress, modeler.Location))
			{
				// After each error the dialog is shown again with the typed values kept, until the
				// user presses OK with valid input or presses Cancel.
				while (true)
				{
					if (ModalDialogUp != null)
						ModalDialogUp();
					DialogResult res = dlg.ShowDialog(this);
					if (ModalDialogDown != null)
						ModalDialogDown();
					if (res != DialogResult.OK)
						return false;

					string sError = "";
					string sType = modeler.InternalModel;
					// Checks run in order: name and address both given, then a name not used by
					// another printer, then the type. On an add sOldName is null, so any existing
					// name counts as taken. Example: editing only the location of a printer whose
					// type is stored skips the type query.
					if (dlg.ModelerName.Length == 0 || dlg.IPAddress.Length == 0)
						sError = "Enter the printer's name and IP address.";
					else if (!dlg.ModelerName.Equals(sOldName) && _modColl.ModelerList.ContainsName(dlg.ModelerName))
						sError = String.Format("A printer named {0} is already in the list.", dlg.ModelerName);
					else if (!dlg.IPAddress.Equals(modeler.IPAddress) || sType == null || sType.Length == 0)
					{
						// The wait cursor covers the host's type query, which runs on this thread.
						Cursor = Cursors.WaitCursor;
						sError = RaiseConfirmOldModelerInfo(dlg.IPAddress, ref sType);
						Cursor = Cursors.Default;
						if (sError.Length == 0 && sType.Length == 0)
							sError = String.Format("The printer at {0} is not a type this program can use.", dlg.IPAddress);
					}
					if (sError.Length == 0)
					{
						// modeler is written only once the entry is accepted.
						modeler.Name = dlg.ModelerName;
						modeler.IPAddress = dlg.IPAddress;
						modeler.Location = dlg.ModelerLocation;
						modeler.InternalModel = sType;
						return true;
					}
					RaiseModalMessage(sError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void SaveAndReport(string sOldName, string sNewName, string sCurrent, bool bRefresh)
		{
			// The file is written before the rows are rebuilt from it, and the event comes last so
			// that handlers see the saved list.
			_modColl.SaveModelerList(_modelerSetupPath);
			LoadModelerSetup(sCurrent);
			if (OnPrinterListChanged != null)
				OnPrinterListChanged(sOldName, sNewName, sCurrent, bRefresh);
		}

		private string RaiseConfirmOldModelerInfo(string sIPAddress, ref string sInternalType)
		{
			// Without a handler, no error is reported and the type stays as it was passed in.
			if (ConfirmOldModelerInfo == null)
				return "";
			string sResult = ConfirmOldModelerInfo(sIPAddress, ref sInternalType);
			return (sResult == null) ? "" : sResult;
		}

		private bool RaiseConfirmCurrentModelerChange(string sOldType, string sNewType, string sMsgPrefix)
		{
			// With no handler, or when the host says the change clears nothing, the change goes
			// ahead without asking.
			if (ConfirmCurrentModelerChange == null)
				return true;
			if (QueryTypeChangeCausesClear != null && !QueryTypeChangeCausesClear())
				return true;
			return ConfirmCurrentModelerChange(sOldType, sNewType, sMsgPrefix);
		}

		private DialogResult RaiseModalMessage(string sText, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			if (ModalDialogUp != null)
				ModalDialogUp();
			DialogResult res = MessageBox.Show(this, sText, "3D Printers", buttons, icon);
			if (ModalDialogDown != null)
				ModalDialogDown();
			return res;
		}

		#endregion

		/// <summary>
		/// Name, IP address and location of one printer.
		/// </summary>
		private class ModelerEntryForm : Form
		{
			private TextBox tbName = new TextBox();
			private TextBox tbIP = new TextBox();
			private TextBox tbLocation = new TextBox();

			/// <summary>
			/// OK and Cancel close the dialog through their DialogResult values, and Enter and
			/// Escape press them.
			/// </summary>
			public ModelerEntryForm(string sTitle, string sName, string sIP, string sLocation)
			{
				Text = sTitle;
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MinimizeBox = false;
				MaximizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				ClientSize = new Size(340, 140);
				AddField("Name:", tbName, sName, 12);
				AddField("IP Address:", tbIP, sIP, 42);
				AddField("Location:", tbLocation, sLocation, 72);
				Button btnOK = new Button();
				btnOK.Text = "OK";
				btnOK.DialogResult = DialogResult.OK;
				btnOK.SetBounds(170, 106, 75, 24);
				Button btnCancel = new Button();
				btnCancel.Text = "Cancel";
				btnCancel.DialogResult = DialogResult.Cancel;
				btnCancel.SetBounds(255, 106, 75, 24);
				Controls.Add(btnOK);
				Controls.Add(btnCancel);
				AcceptButton = btnOK;
				CancelButton = btnCancel;
			}

			private void AddField(string sLabel, TextBox textBox, string sValue, int y)
			{
				Label label = new Label();
				label.Text = sLabel;
				label.SetBounds(12, y + 3, 90, 20);
				textBox.SetBounds(110, y, 220, 20);
				textBox.Text = sValue;
				Controls.Add(label);
				Controls.Add(textBox);
			}

			public string ModelerName
			{
				// Values are trimmed, so a name made only of spaces counts as empty in
				// EditModeler.
				get { return tbName.Text.Trim(); }
			}

			public string IPAddress
			{
				get { return tbIP.Text.Trim(); }
			}

			public string ModelerLocation
			{
				get { return tbLocation.Text.Trim(); }
			}
		}
	}
}
