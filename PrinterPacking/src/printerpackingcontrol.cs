/*
 * Lets the user build a pack of toolpath files (.cmb or .cmb.gz), lay the parts out on a scaled
 * drawing of the build envelope, and then save, download or schedule the combined job. A
 * PackMethod instance (_pm) owns the part list, bounding boxes, estimates and pack rules.
 * lvPackList and packingGridControl1 mirror that list on screen, and most edits change _pm first
 * and then call OverlapAllWithWaitCursor, redrawPack and selectGridNode to refresh both views.
 * Machine parameters arrive through ImportSubjects and the modeler-type change event; they are
 * read with Module1.doInsightCmd and pushed back with Module1.doSpdqCmd. Other panels reach this
 * control through static events wired in the constructor. Temporary copies of renamed files are
 * kept in _tmpCmbList and deleted when the pack is cleared or the control is disposed.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using commonnet;
using ButtonPanel;
using StatusBarProgress;
using PackMethods;
using ModelServerTypes;

namespace PrinterPacking
{
	public partial class PrinterPackingControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Shared by all instances. Each file picked in the open dialog increments it, and its
		/// negated value becomes that part's id, so the first manual add in the process gets -1 and
		/// the second gets -2; ids passed in by callers are left untouched.
		/// </summary>
		static int _numInserted = 0;

		/// <summary>
		/// Builds the designer controls, loads both resource managers, sets defaults, prepares the
		/// draw window and subscribes to static events. initialized is set only by the last
		/// statement of the try, so any exception before it makes the finally block dispose the
		/// base control before the exception propagates.
		/// </summary>
		public PrinterPackingControl()
		{
			bool initialized = false;
			try{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				_rmApp = RaldezaUtil.GetApplicationResources();
				_rmStr = RaldezaUtil.GetStringResources();
				gbcPackPreview.Text = _rmApp.GetString("PrinterPacking.gbcPackPreview.Text");

				// Show the extra option buttons unless running as CatalystEX or Designjet 3D...
				if(!(RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D()))
				{
					bcCmbInfo.Visible = true;
					bcPackOptions.Visible = true;
					bcCenterPack.Visible = true;
				}
				else
				{
					// bcCenterPack is made invisible in InitializeComponent, so in this branch it
					// stays hidden, and the envelope-size panel is hidden as well.
					gbcEnvSize.Visible = false;
				}
				bcRepack.Visible = true;

				// initialize variables
				_modelerInfo = null;    // not available now, set to null until overriden
				_displayUnits = null;   // not available now, set to null until overriden
				_rndOptions = null;     // not available now, set to null until overriden
				_pm = new PackMethod(); // implements the packing functions
				// Both gutters are later replaced by the modeler's packGutterX and packGutterY
				// values in ModelerTypeChangeHandler and by the single XY value from the pack
				// options dialog.
				_gutterX = 0.25;        // default gutter
				_gutterY = 0.25;        // default gutter
				_autoPrint = false;     // print on download dialog
				_autoPackCenter = true; // auto packing center option

				_envelopeHeight = 10.3; // can be re-written with model parameters
				_envelopeWidth = 10.3;  // can be re-written with model parameters
				// rescalePackWindow recomputes _envelopePixel and _hw as soon as packPanel is
				// larger than 10 pixels in each direction.
				_envelopePixel = 300.0; // number of pixels in the draw environment
				_hw = 1.0;              // dynamic scale factor for draw environment
        
				_updatePackedList = true;
        
				_firstPaint = true;       // first paint of draw environment
				// Records which side started a selection change: 0 idle, 1 while the grid drives
				// the list (selectedPartsChanged), 2 while the list drives the grid
				// (selectGridNode). The guard stops the two selection handlers from feeding each
				// other in a loop.
				_selectionSource = 0;

				// These two flags tell tbPackName_TextChanged whether a text change came from code
				// or from typing. Once _manualPackName is true, setPackNameText stops overwriting
				// the name until resetPackVariables or a save clears it.
				_packNameFromProgram = false;       // test pack Name origin
				_manualPackName = false;            // test pack name origin
				_dontShowPriorVersionDlg = false;
    
				_prgCmbComment = "";
				_initialUserComment = "";

				_tmpCmbList = new ArrayList();
				// -1 means no list row is highlighted as a drop target; the drag handlers restore
				// the row colour before resetting it.
				_insertIndex = -1;

				// initialize some state variables
				resetPackWindow(true);

				// Connect the wires
				ButtonPanelControl.PrinterPackingEvent    += new ButtonPanelControl.PrinterPackingEventHandler(PackingOp);
				// These static events let the button panel, printer options and printer select
				// controls clear the pack or ask for its part count, compatibility and packed
				// files without holding a reference to this control.
				ButtonPanelControl.AddToPackEvent         += new ButtonPanelControl.AddToPackEventHandler(AddToPack);
				ButtonPanelControl.PartsInPackEvent       += new ButtonPanelControl.PartsInPackEventHandler(getPackCount);
				ButtonPanelControl.PackCompatibleEvent    += new ButtonPanelControl.PackCompatibleEventHandler(isPackCompatible);
				ButtonPanelControl.CmbInPackEvent         += new ButtonPanelControl.CmbInPackEventHandler(isPartPacked);
				PrinterOptions.PrinterOptionsControl.ClearPackEvent += new PrinterOptions.PrinterOptionsControl.ClearPackEventHandler(ClearPack);
				PrinterOptions.PrinterOptionsControl.PartsInPackEvent += new PrinterOptions.PrinterOptionsControl.PartsInPackEventHandler(getPackCount);
				PrinterOptions.PrinterOptionsControl.PackCompatibleEvent += new PrinterOptions.PrinterOptionsControl.PackCompatibleEventHandler(isPackCompatible);
				PrinterSelect.PrinterSelectControl.ClearPackEvent += new PrinterSelect.PrinterSelectControl.ClearPackEventHandler(ClearPack);
				PrinterSelect.PrinterSelectControl.PartsInPackEvent += new PrinterSelect.PrinterSelectControl.PartsInPackEventHandler(getPackCount);
				PrinterSelect.PrinterSelectControl.PackCompatibleEvent += new PrinterSelect.PrinterSelectControl.PackCompatibleEventHandler(isPackCompatible);


				// JSGridLib event wire
				PackingGrid.PackingGridControl.GridSelectionChangedEvent += new PackingGrid.PackingGridControl.GridSelectionChangedEventHandler(selectedPartsChanged);
				// Selection changes and drag moves made on the grid come back here;
				// selectedPartsMoved turns the move into MoveCmb commands sent through
				// Module1.doSpdqCmd.
				PackingGrid.PackingGridControl.SelectedPartsMovedEvent   += new PackingGrid.PackingGridControl.SelectedPartsMovedEventHandler(selectedPartsMoved);

				// PackMethod calls ExcludePriorVersionCmb through this event with a version string
				// and uses its bool answer to decide on such a file.
				_pm.DisallowCmbPriorVersionEvent += new PackMethod.DisallowCmbPriorVersionHandler(ExcludePriorVersionCmb);
				initialized = true;
			}
			finally{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public void ExportSubjects(ArrayList subjects)
		{
		}

		/// <summary>
		/// Recognises the shared subject objects by their exact runtime type name, keeps references
		/// to them, and subscribes to change events on ModelerInfo and DisplayUnits. Objects of
		/// other types are ignored here, but the whole list is still handed to _pm. Setting
		/// _runtime enables the printer-specific parts of resetPackWindow and rescalePackWindow
		/// (rotation controls, sensor points, auto-rotate), so those draw only a bare grid before
		/// this call.
		/// </summary>
		public void ImportSubjects(ArrayList subjects)
		{
			// Identify the kind of subjects we've been passed
			foreach(Object obj in subjects){
				// Matching the full type name string means derived types of these classes are not
				// recognised.
				string t = obj.GetType().ToString();
        
				if(t.Equals("commonnet.ModelerInfo")){
					_modelerInfo = (ModelerInfo)obj;
					_modelerInfo.ModelerTypeChangeEvent += new ModelerInfo.ModelerTypeEventHandler(ModelerTypeChangeHandler);
				}else if(t.Equals("commonnet.DisplayUnits")){
					_displayUnits = (commonnet.DisplayUnits)obj;
					_displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(DisplayUnitChangeHandler);
				}else if(t.Equals("commonnet.LayerResolution")){
					_layerResolution = (LayerResolution)obj;
				}else if(t.Equals("commonnet.RandDOptions")){
					// The same RandDOptions object is shared with _pm, so overlap-download changes
					// made here are seen by both.
					_rndOptions = (RandDOptions)obj;

					// from the model server interface...
					_pm.RndOptions = (RandDOptions)obj;
				}else if(t.Equals("commonnet.ModelerStatusData")){
					_modelerStatusData = (ModelerStatusData)obj;
				}
			}
			_pm.ImportSubjects(subjects);
			_runtime = true;
		}

		/// <summary>
		/// Writes one PrinterPackingSettings record holding the entry assembly's revision number,
		/// the don't-show flag and the auto-print flag. RestoreSettings must read the same record
		/// at the same stream position. Gutters and auto-centre are not stored.
		/// </summary>
		public void SaveSettings(
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf,
			FileStream fs)
		{
			PrinterPackingSettings ps = new PrinterPackingSettings();

			ps.LastBuild = getBuildNumber();
			ps.DontShow = _dontShowPriorVersionDlg;
			ps.PrintOnDownload = _autoPrint;
		
			bf.Serialize(fs, ps);
		}

		public void RestoreSettings(
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf,
			FileStream fs)
		{
			PrinterPackingSettings ps = bf.Deserialize(fs) as PrinterPackingSettings;
			int lastBuild = ps.LastBuild;
			_autoPrint = ps.PrintOnDownload;

			// The don't-show choice only survives while the revision is unchanged. Example:
			// settings saved under revision 120 and restored under 121 reset the flag, so the
			// prior-version dialog appears again.
			if(lastBuild != getBuildNumber())
			{
				_dontShowPriorVersionDlg = false;
			}
			else
			{
				_dontShowPriorVersionDlg = ps.DontShow;
			}

			// Resends the in-memory X gutter (0.25 from the constructor unless changed since) to
			// the command interpreter. Invariant culture makes 0.25 go out as 0.25 rather than
			// 0,25 on comma-decimal systems. Only the X value is sent.
			double gutterX = _gutterX;
			Module1.doSpdqCmd(String.Format("SetGutter {0}", gutterX.ToString(System.Globalization.CultureInfo.InvariantCulture)), null, 0);
		}

		public event PrintScreenEventHandler PrintScreenEvent;
		protected void raise_PrintScreenEvent()
		{
			if(PrintScreenEvent != null)
				PrintScreenEvent();
		}

		public event AddToScheduleHandler AddToScheduleEvent;
		protected void raise_AddToScheduleEvent(String cmbPath)
		{
			// Raised by PackingOp for a Schedule request with the path of the job file, so another
			// component can queue it.
			if(AddToScheduleEvent != null)
				AddToScheduleEvent(cmbPath);
		}
   
    /// <summary>
    /// Called from Dispose. Besides disposing the designer component container, it deletes every
    /// temporary copy listed in _tmpCmbList that still exists, working from last to first. The list
    /// itself is not emptied.
    /// </summary>
    private void deleteCmbFromTmpList()
    {
      if (components != null)
      {
          components.Dispose();
      }

      // remove the tempory cmbs made by additional part packing...
      int i = _tmpCmbList.Count - 1;

				// The check skips the do-while for an empty list; without it the loop body would
				// run once with index -1.
				if (i >= 0)
				{
					do
		    {
		        string tempCmb = _tmpCmbList[i] as String;
		        if (File.Exists(tempCmb))
		        {
		          File.Delete(tempCmb);
		        }
		        i--;
				} while (i >= 0);
      }
    }

    private delegate void ModelerTypeChangeHandlerDelegate(Object subj, Object owner);
    /// <summary>
    /// Runs when the connected printer type changes. It clears the pack first, so parts placed
    /// against the old envelope are removed, then reads the new build limit and gutters from the
    /// modeler variables, passes them to _pm and the grid, and rebuilds the draw window for the new
    /// type.
    /// </summary>
    private void ModelerTypeChangeHandler(Object subj, Object owner)
    {
      // Invoke blocks the calling thread until the handler has finished on the control's UI
      // thread; the marshalled call then takes the other branch.
      if( InvokeRequired )
      {
        Object[] args = new Object[]{subj, owner};
        // Because the event might occur on some other thread,
        // ask our thread to execute the event handler with the specified arguments.
        Invoke(new ModelerTypeChangeHandlerDelegate(
          this.ModelerTypeChangeHandler), args );

        return;
      }
      
      // update the model size...
      this.ClearPack();
      StringBuilder modelerInsightVarsBuf = new StringBuilder(100);
      Module1.doInsightCmd(String.Format("set $::modelerType:buildLimit"), modelerInsightVarsBuf, modelerInsightVarsBuf.Capacity);
      // The reply is split on single spaces, and tokens 1 and 2 are read as width and height, so
      // it must contain at least three tokens; token 0 is skipped. Example: a reply of "a 10.0
      // 8.0" gives a 10.0 wide, 8.0 high envelope.
      string[] buildDimensions = modelerInsightVarsBuf.ToString().Split(new char[] {' '});
      this._envelopeWidth = Double.Parse(buildDimensions[1], System.Globalization.CultureInfo.InvariantCulture);
      this._envelopeHeight = Double.Parse(buildDimensions[2], System.Globalization.CultureInfo.InvariantCulture);
      this.UpdateEnvelopeSize();
      
      // update x,y gutter...
      modelerInsightVarsBuf.Remove(0, modelerInsightVarsBuf.Length);   //Empty the buffer
      Module1.doInsightCmd("set $::modelerType:packGutterX", modelerInsightVarsBuf, modelerInsightVarsBuf.Capacity);
      _gutterX = Double.Parse(modelerInsightVarsBuf.ToString(), System.Globalization.CultureInfo.InvariantCulture);
      
      modelerInsightVarsBuf.Remove(0, modelerInsightVarsBuf.Length);   //Empty the buffer
      Module1.doInsightCmd("set $::modelerType:packGutterY", modelerInsightVarsBuf, modelerInsightVarsBuf.Capacity);
      _gutterY = Double.Parse(modelerInsightVarsBuf.ToString(), System.Globalization.CultureInfo.InvariantCulture);
      double gutterX = _gutterX;
      Module1.doSpdqCmd(String.Format("SetGutter {0}", gutterX.ToString(System.Globalization.CultureInfo.InvariantCulture)), null, 0);
      
			// _pm receives both gutters while the grid needs only the envelope size; both must
			// match _envelopeWidth and _envelopeHeight, which rescalePackWindow uses for scaling.
			_pm.printerDimensions(_envelopeHeight, _envelopeWidth, _gutterX, _gutterY);
      packingGridControl1.printerDimensions(_envelopeHeight, _envelopeWidth);
      
      // reset the window...
      resetPackWindow(false);

      Debug.WriteLine("Printer Packing - modeler type change");
    }

	  private void DisplayUnitChangeHandler(Object subj, Object owner)
	  {
		  // Volumes and the envelope size are the two displays that depend on units, so both are
		  // refreshed on a unit change.
		  updateTimeEstimate();
		  UpdateEnvelopeSize();
	  }
 
    /// <summary>
    ///  Create an instance of the Packing Control
    /// </summary>
    private void InitializeComponent()
    {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterPackingControl));
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.bcSavePack = new System.Windows.Forms.Button();
			this.bcRemoveModel = new System.Windows.Forms.Button();
			this.bcCopyModel = new System.Windows.Forms.Button();
			this.bcAddModel = new System.Windows.Forms.Button();
			this.tbPackName = new System.Windows.Forms.TextBox();
			this.lcTimeEstimate = new System.Windows.Forms.Label();
			this.lcPackNameLabel = new System.Windows.Forms.Label();
			this.bcClearPack = new System.Windows.Forms.Button();
			this.bcPackOptions = new System.Windows.Forms.Button();
			this.bcCmbInfo = new System.Windows.Forms.Button();
			this.lbSupportVolume = new System.Windows.Forms.Label();
			this.lbPartVolume = new System.Windows.Forms.Label();
			this.lbSupportMatl = new System.Windows.Forms.Label();
			this.lbPartMatl = new System.Windows.Forms.Label();
			this.lcTimeLabel = new System.Windows.Forms.Label();
			this.lvPackList = new System.Windows.Forms.ListView();
			this.colNumber = new System.Windows.Forms.ColumnHeader();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.bcShowCmbComment = new System.Windows.Forms.Button();
			this.cmbComment = new System.Windows.Forms.TextBox();
			this.lcCmbComment = new System.Windows.Forms.Label();
			this.bcRepack = new System.Windows.Forms.Button();
			this.bcCenterPack = new System.Windows.Forms.Button();
			this.bcRotateModel = new System.Windows.Forms.Button();
			this.bcRotateModelCCW = new System.Windows.Forms.Button();
			this.bcRotateModelCW = new System.Windows.Forms.Button();
			this.ncRotateDegrees = new System.Windows.Forms.NumericUpDown();
			this.gbcPackPreview = new commonnet.ClippedPanel();
			this.gbcEnvSize = new commonnet.ClippedPanel();
			this.lblEnvSize = new System.Windows.Forms.Label();
			this.yEnvSize = new System.Windows.Forms.Label();
			this.xEnvSize = new System.Windows.Forms.Label();
			this.yEnvLabel = new System.Windows.Forms.Label();
			this.xEnvLabel = new System.Windows.Forms.Label();
			this.packPanel = new System.Windows.Forms.Panel();
			this.packingGridControl1 = new PackingGrid.PackingGridControl();
			this.clippedPanel4 = new commonnet.ClippedPanel();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			((System.ComponentModel.ISupportInitialize)(this.ncRotateDegrees)).BeginInit();
			this.gbcPackPreview.SuspendLayout();
			this.gbcEnvSize.SuspendLayout();
			this.packPanel.SuspendLayout();
			this.clippedPanel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// bcSavePack
			// 
			resources.ApplyResources(this.bcSavePack, "bcSavePack");
			this.bcSavePack.BackColor = System.Drawing.SystemColors.Control;
			this.bcSavePack.Name = "bcSavePack";
			this.toolTip1.SetToolTip(this.bcSavePack, resources.GetString("bcSavePack.ToolTip"));
			this.bcSavePack.UseVisualStyleBackColor = false;
			this.bcSavePack.Click += new System.EventHandler(this.bcSavePack_Click);
			// 
			// bcRemoveModel
			// 
			resources.ApplyResources(this.bcRemoveModel, "bcRemoveModel");
			this.bcRemoveModel.BackColor = System.Drawing.SystemColors.Control;
			this.bcRemoveModel.Name = "bcRemoveModel";
			this.toolTip1.SetToolTip(this.bcRemoveModel, resources.GetString("bcRemoveModel.ToolTip"));
			this.bcRemoveModel.UseVisualStyleBackColor = false;
			this.bcRemoveModel.Click += new System.EventHandler(this.bcRemoveModel_Click);
			// 
			// bcCopyModel
			// 
			resources.ApplyResources(this.bcCopyModel, "bcCopyModel");
			this.bcCopyModel.BackColor = System.Drawing.SystemColors.Control;
			this.bcCopyModel.Name = "bcCopyModel";
			this.toolTip1.SetToolTip(this.bcCopyModel, resources.GetString("bcCopyModel.ToolTip"));
			this.bcCopyModel.UseVisualStyleBackColor = false;
			this.bcCopyModel.Click += new System.EventHandler(this.bcCopyModel_Click);
			// 
			// bcAddModel
			// 
			resources.ApplyResources(this.bcAddModel, "bcAddModel");
			this.bcAddModel.BackColor = System.Drawing.SystemColors.Control;
			this.bcAddModel.Name = "bcAddModel";
			this.toolTip1.SetToolTip(this.bcAddModel, resources.GetString("bcAddModel.ToolTip"));
			this.bcAddModel.UseVisualStyleBackColor = false;
			this.bcAddModel.Click += new System.EventHandler(this.bcAddModel_Click);
			// 
			// tbPackName
			// 
			resources.ApplyResources(this.tbPackName, "tbPackName");
			this.tbPackName.Name = "tbPackName";
			this.toolTip1.SetToolTip(this.tbPackName, resources.GetString("tbPackName.ToolTip"));
			this.tbPackName.Validating += new System.ComponentModel.CancelEventHandler(this.tbPackName_Validating);
			this.tbPackName.TextChanged += new System.EventHandler(this.tbPackName_TextChanged);
			// 
			// lcTimeEstimate
			// 
			this.lcTimeEstimate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lcTimeEstimate, "lcTimeEstimate");
			this.lcTimeEstimate.Name = "lcTimeEstimate";
			this.toolTip1.SetToolTip(this.lcTimeEstimate, resources.GetString("lcTimeEstimate.ToolTip"));
			// 
			// lcPackNameLabel
			// 
			this.lcPackNameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lcPackNameLabel, "lcPackNameLabel");
			this.lcPackNameLabel.Name = "lcPackNameLabel";
			this.toolTip1.SetToolTip(this.lcPackNameLabel, resources.GetString("lcPackNameLabel.ToolTip"));
			// 
			// bcClearPack
			// 
			resources.ApplyResources(this.bcClearPack, "bcClearPack");
			this.bcClearPack.BackColor = System.Drawing.SystemColors.Control;
			this.bcClearPack.Name = "bcClearPack";
			this.toolTip1.SetToolTip(this.bcClearPack, resources.GetString("bcClearPack.ToolTip"));
			this.bcClearPack.UseVisualStyleBackColor = false;
			this.bcClearPack.Click += new System.EventHandler(this.bcClearPack_Click);
			// 
			// bcPackOptions
			// 
			resources.ApplyResources(this.bcPackOptions, "bcPackOptions");
			this.bcPackOptions.BackColor = System.Drawing.SystemColors.Control;
			this.bcPackOptions.Name = "bcPackOptions";
			this.toolTip1.SetToolTip(this.bcPackOptions, resources.GetString("bcPackOptions.ToolTip"));
			this.bcPackOptions.UseVisualStyleBackColor = false;
			this.bcPackOptions.Click += new System.EventHandler(this.bcPackOptions_Click);
			// 
			// bcCmbInfo
			// 
			resources.ApplyResources(this.bcCmbInfo, "bcCmbInfo");
			this.bcCmbInfo.BackColor = System.Drawing.SystemColors.Control;
			this.bcCmbInfo.Name = "bcCmbInfo";
			this.toolTip1.SetToolTip(this.bcCmbInfo, resources.GetString("bcCmbInfo.ToolTip"));
			this.bcCmbInfo.UseVisualStyleBackColor = false;
			this.bcCmbInfo.Click += new System.EventHandler(this.bcCmbInfo_Click);
			// 
			// lbSupportVolume
			// 
			resources.ApplyResources(this.lbSupportVolume, "lbSupportVolume");
			this.lbSupportVolume.Name = "lbSupportVolume";
			this.toolTip1.SetToolTip(this.lbSupportVolume, resources.GetString("lbSupportVolume.ToolTip"));
			// 
			// lbPartVolume
			// 
			resources.ApplyResources(this.lbPartVolume, "lbPartVolume");
			this.lbPartVolume.Name = "lbPartVolume";
			this.toolTip1.SetToolTip(this.lbPartVolume, resources.GetString("lbPartVolume.ToolTip"));
			// 
			// lbSupportMatl
			// 
			resources.ApplyResources(this.lbSupportMatl, "lbSupportMatl");
			this.lbSupportMatl.Name = "lbSupportMatl";
			this.toolTip1.SetToolTip(this.lbSupportMatl, resources.GetString("lbSupportMatl.ToolTip"));
			// 
			// lbPartMatl
			// 
			resources.ApplyResources(this.lbPartMatl, "lbPartMatl");
			this.lbPartMatl.Name = "lbPartMatl";
			this.toolTip1.SetToolTip(this.lbPartMatl, resources.GetString("lbPartMatl.ToolTip"));
			// 
			// lcTimeLabel
			// 
			resources.ApplyResources(this.lcTimeLabel, "lcTimeLabel");
			this.lcTimeLabel.Name = "lcTimeLabel";
			this.toolTip1.SetToolTip(this.lcTimeLabel, resources.GetString("lcTimeLabel.ToolTip"));
			// 
			// lvPackList
			// 
			resources.ApplyResources(this.lvPackList, "lvPackList");
			this.lvPackList.AllowDrop = true;
			this.lvPackList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNumber,
            this.colName});
			this.lvPackList.FullRowSelect = true;
			this.lvPackList.HideSelection = false;
			this.lvPackList.Name = "lvPackList";
			this.lvPackList.ShowItemToolTips = true;
			this.lvPackList.UseCompatibleStateImageBehavior = false;
			this.lvPackList.View = System.Windows.Forms.View.Details;
			this.lvPackList.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvPackList_DragDrop);
			this.lvPackList.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvPackList_DragEnter);
			this.lvPackList.DragLeave += new System.EventHandler(this.lvPackList_DragLeave);
			this.lvPackList.DragOver += new System.Windows.Forms.DragEventHandler(this.lvPackList_DragOver);
			this.lvPackList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvPackList_ItemDrag);
			this.lvPackList.SelectedIndexChanged += new System.EventHandler(this.lvPackList_SelectedIndexChanged);
			// 
			// colNumber
			// 
			resources.ApplyResources(this.colNumber, "colNumber");
			// 
			// colName
			// 
			resources.ApplyResources(this.colName, "colName");
			// 
			// bcShowCmbComment
			// 
			this.bcShowCmbComment.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.bcShowCmbComment, "bcShowCmbComment");
			this.bcShowCmbComment.Name = "bcShowCmbComment";
			this.toolTip1.SetToolTip(this.bcShowCmbComment, resources.GetString("bcShowCmbComment.ToolTip"));
			this.bcShowCmbComment.UseVisualStyleBackColor = false;
			this.bcShowCmbComment.Click += new System.EventHandler(this.bcShowCmbComment_Click);
			// 
			// cmbComment
			// 
			resources.ApplyResources(this.cmbComment, "cmbComment");
			this.cmbComment.Name = "cmbComment";
			this.toolTip1.SetToolTip(this.cmbComment, resources.GetString("cmbComment.ToolTip"));
			// 
			// lcCmbComment
			// 
			resources.ApplyResources(this.lcCmbComment, "lcCmbComment");
			this.lcCmbComment.Name = "lcCmbComment";
			this.toolTip1.SetToolTip(this.lcCmbComment, resources.GetString("lcCmbComment.ToolTip"));
			// 
			// bcRepack
			// 
			resources.ApplyResources(this.bcRepack, "bcRepack");
			this.bcRepack.BackColor = System.Drawing.SystemColors.Control;
			this.bcRepack.Name = "bcRepack";
			this.toolTip1.SetToolTip(this.bcRepack, resources.GetString("bcRepack.ToolTip"));
			this.bcRepack.UseVisualStyleBackColor = false;
			this.bcRepack.Click += new System.EventHandler(this.bcRepack_Click);
			// 
			// bcCenterPack
			// 
			resources.ApplyResources(this.bcCenterPack, "bcCenterPack");
			this.bcCenterPack.BackColor = System.Drawing.SystemColors.Control;
			this.bcCenterPack.Name = "bcCenterPack";
			this.toolTip1.SetToolTip(this.bcCenterPack, resources.GetString("bcCenterPack.ToolTip"));
			this.bcCenterPack.UseVisualStyleBackColor = false;
			this.bcCenterPack.Visible = false;
			this.bcCenterPack.Click += new System.EventHandler(this.bcCenterPack_Click);
			// 
			// bcRotateModel
			// 
			resources.ApplyResources(this.bcRotateModel, "bcRotateModel");
			this.bcRotateModel.BackColor = System.Drawing.SystemColors.Control;
			this.bcRotateModel.Name = "bcRotateModel";
			this.toolTip1.SetToolTip(this.bcRotateModel, resources.GetString("bcRotateModel.ToolTip"));
			this.bcRotateModel.UseVisualStyleBackColor = false;
			this.bcRotateModel.Click += new System.EventHandler(this.bcRotateModel_Click);
			// 
			// bcRotateModelCCW
			// 
			resources.ApplyResources(this.bcRotateModelCCW, "bcRotateModelCCW");
			this.bcRotateModelCCW.BackColor = System.Drawing.SystemColors.Control;
			this.bcRotateModelCCW.Name = "bcRotateModelCCW";
			this.toolTip1.SetToolTip(this.bcRotateModelCCW, resources.GetString("bcRotateModelCCW.ToolTip"));
			this.bcRotateModelCCW.UseVisualStyleBackColor = false;
			this.bcRotateModelCCW.Click += new System.EventHandler(this.bcRotateModel_Click);
			// 
			// bcRotateModelCW
			// 
			resources.ApplyResources(this.bcRotateModelCW, "bcRotateModelCW");
			this.bcRotateModelCW.BackColor = System.Drawing.SystemColors.Control;
			this.bcRotateModelCW.Name = "bcRotateModelCW";
			this.toolTip1.SetToolTip(this.bcRotateModelCW, resources.GetString("bcRotateModelCW.ToolTip"));
			this.bcRotateModelCW.UseVisualStyleBackColor = false;
			this.bcRotateModelCW.Click += new System.EventHandler(this.bcRotateModelCW_Click);
			// 
			// ncRotateDegrees
			// 
			resources.ApplyResources(this.ncRotateDegrees, "ncRotateDegrees");
			this.ncRotateDegrees.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.ncRotateDegrees.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
			this.ncRotateDegrees.Name = "ncRotateDegrees";
			this.toolTip1.SetToolTip(this.ncRotateDegrees, resources.GetString("ncRotateDegrees.ToolTip"));
			this.ncRotateDegrees.Value = new decimal(new int[] {
            90,
            0,
            0,
            0});
			// 
			// gbcPackPreview
			// 
			resources.ApplyResources(this.gbcPackPreview, "gbcPackPreview");
			this.gbcPackPreview.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.gbcPackPreview.ClipBottomLeft = false;
			this.gbcPackPreview.ClipBottomRight = false;
			this.gbcPackPreview.ClipTopLeft = false;
			this.gbcPackPreview.ClipTopRight = false;
			this.gbcPackPreview.ColoredBorder = false;
			this.gbcPackPreview.Controls.Add(this.bcRepack);
			this.gbcPackPreview.Controls.Add(this.bcCenterPack);
			this.gbcPackPreview.Controls.Add(this.ncRotateDegrees);
			this.gbcPackPreview.Controls.Add(this.bcRotateModelCW);
			this.gbcPackPreview.Controls.Add(this.bcRotateModelCCW);
			this.gbcPackPreview.Controls.Add(this.gbcEnvSize);
			this.gbcPackPreview.Controls.Add(this.bcClearPack);
			this.gbcPackPreview.Controls.Add(this.bcPackOptions);
			this.gbcPackPreview.Controls.Add(this.bcCmbInfo);
			this.gbcPackPreview.Controls.Add(this.packPanel);
			this.gbcPackPreview.Controls.Add(this.bcRotateModel);
			this.gbcPackPreview.Controls.Add(this.bcSavePack);
			this.gbcPackPreview.Controls.Add(this.bcRemoveModel);
			this.gbcPackPreview.Controls.Add(this.bcCopyModel);
			this.gbcPackPreview.Controls.Add(this.bcAddModel);
			this.gbcPackPreview.Name = "gbcPackPreview";
			this.gbcPackPreview.Resize += new System.EventHandler(this.packPanel_Resize);
			this.gbcPackPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.gbcPackPreview_Paint);
			// 
			// gbcEnvSize
			// 
			this.gbcEnvSize.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.gbcEnvSize.ClipBottomLeft = false;
			this.gbcEnvSize.ClipBottomRight = false;
			this.gbcEnvSize.ClipTopLeft = false;
			this.gbcEnvSize.ClipTopRight = false;
			this.gbcEnvSize.ColoredBorder = false;
			this.gbcEnvSize.Controls.Add(this.lblEnvSize);
			this.gbcEnvSize.Controls.Add(this.yEnvSize);
			this.gbcEnvSize.Controls.Add(this.xEnvSize);
			this.gbcEnvSize.Controls.Add(this.yEnvLabel);
			this.gbcEnvSize.Controls.Add(this.xEnvLabel);
			resources.ApplyResources(this.gbcEnvSize, "gbcEnvSize");
			this.gbcEnvSize.Name = "gbcEnvSize";
			// 
			// lblEnvSize
			// 
			resources.ApplyResources(this.lblEnvSize, "lblEnvSize");
			this.lblEnvSize.Name = "lblEnvSize";
			// 
			// yEnvSize
			// 
			resources.ApplyResources(this.yEnvSize, "yEnvSize");
			this.yEnvSize.Name = "yEnvSize";
			// 
			// xEnvSize
			// 
			resources.ApplyResources(this.xEnvSize, "xEnvSize");
			this.xEnvSize.Name = "xEnvSize";
			// 
			// yEnvLabel
			// 
			resources.ApplyResources(this.yEnvLabel, "yEnvLabel");
			this.yEnvLabel.Name = "yEnvLabel";
			// 
			// xEnvLabel
			// 
			resources.ApplyResources(this.xEnvLabel, "xEnvLabel");
			this.xEnvLabel.Name = "xEnvLabel";
			// 
			// packPanel
			// 
			resources.ApplyResources(this.packPanel, "packPanel");
			this.packPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.packPanel.Controls.Add(this.packingGridControl1);
			this.packPanel.Name = "packPanel";
			// 
			// packingGridControl1
			// 
			resources.ApplyResources(this.packingGridControl1, "packingGridControl1");
			this.packingGridControl1.Name = "packingGridControl1";
			this.packingGridControl1.SizingFactor = 0F;
			// 
			// clippedPanel4
			// 
			resources.ApplyResources(this.clippedPanel4, "clippedPanel4");
			this.clippedPanel4.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.clippedPanel4.ClipBottomLeft = false;
			this.clippedPanel4.ClipBottomRight = false;
			this.clippedPanel4.ClipTopLeft = false;
			this.clippedPanel4.ClipTopRight = false;
			this.clippedPanel4.ColoredBorder = false;
			this.clippedPanel4.Controls.Add(this.bcShowCmbComment);
			this.clippedPanel4.Controls.Add(this.cmbComment);
			this.clippedPanel4.Controls.Add(this.lcCmbComment);
			this.clippedPanel4.Controls.Add(this.lvPackList);
			this.clippedPanel4.Controls.Add(this.lcTimeLabel);
			this.clippedPanel4.Controls.Add(this.lcTimeEstimate);
			this.clippedPanel4.Controls.Add(this.tbPackName);
			this.clippedPanel4.Controls.Add(this.lbSupportMatl);
			this.clippedPanel4.Controls.Add(this.lcPackNameLabel);
			this.clippedPanel4.Controls.Add(this.lbPartMatl);
			this.clippedPanel4.Controls.Add(this.lbSupportVolume);
			this.clippedPanel4.Controls.Add(this.lbPartVolume);
			this.clippedPanel4.Name = "clippedPanel4";
			// 
			// printDialog1
			// 
			this.printDialog1.UseEXDialog = true;
			// 
			// PrinterPackingControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.clippedPanel4);
			this.Controls.Add(this.gbcPackPreview);
			resources.ApplyResources(this, "$this");
			this.Name = "PrinterPackingControl";
			this.Load += new System.EventHandler(this.PrinterPackingControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.ncRotateDegrees)).EndInit();
			this.gbcPackPreview.ResumeLayout(false);
			this.gbcEnvSize.ResumeLayout(false);
			this.packPanel.ResumeLayout(false);
			this.clippedPanel4.ResumeLayout(false);
			this.clippedPanel4.PerformLayout();
			this.ResumeLayout(false);

    }
    
  /// <summary>
  /// Write-only; ExcludePriorVersionCmb reads the flag, and SaveSettings saves it.
  /// </summary>
  public bool DontShowPriorVersion
  {
    set {_dontShowPriorVersionDlg = value;}
  }
    
  /// <summary>
  /// Pixels per envelope unit. The setter also updates the grid; rescalePackWindow writes
  /// _sizingFactor and the grid property separately instead of going through this setter.
  /// </summary>
  public float SizingFactor
	{
		get
		{
			return _sizingFactor;
		}
		set
		{
			_sizingFactor = value;  // the factor that scales the draw environment
			packingGridControl1.SizingFactor = value;
		}
	}

	public bool AutoPrint
	{
		get
		{
			return _autoPrint;
		}
		set
		{
			_autoPrint = value;
		}
	}
    
    public void set_allowDrop(bool allowGoDrop)
		{
			packingGridControl1.allowDrop = allowGoDrop;
		}

		/// <summary>
		/// Clear text fields in 'Pack Options' tool pad.
		/// </summary>
		private void resetPackVariables()
		{
			// Called when the last part leaves the pack. _packNameFromProgram is set before
			// tbPackName is cleared, so the clear counts as a program change. Clearing
			// _manualPackName lets the next added part name the pack again. ValidateChildren runs
			// tbPackName_Validating, which leaves _pm.PackName alone when the text is empty.
			this.saveFileDialog1.FileName = "";
			_manualPackName = false;
			_packNameFromProgram = true;
			this.tbPackName.Text = "";
			this.ValidateChildren();
			this.cmbComment.Enabled = false;
			_prgCmbComment = "";
			_initialUserComment = "";
			this.cmbComment.Text = "";

			// Zeroing the cumulative estimates before updateTimeEstimate makes the labels show
			// zero hours, 00 minutes and zero volumes.
			_pm.ClearCumulativeEstimates();
			this.updateTimeEstimate();

			ghostPackButtons(true);
		}

		public void ClearPack()
		{
			// The rows are copied into a separate list because removeModels removes them from
			// lvPackList.Items, which cannot change while being enumerated.
			List<ListViewItem> removeList = new List<ListViewItem>();
			foreach (ListViewItem lvi in lvPackList.Items)
			{
				removeList.Add(lvi);
			}
			removeModels(removeList);
			_pm.Shift = true;
			// The null-conditional call is skipped when no RandDOptions subject was imported.
			_rndOptions?.SetAllowOverlapDownload(this, false);
		}

    /// <summary>
    /// Adds one toolpath file and returns the resulting pack status. An empty name opens the file
    /// dialog: a chosen file gets the next negative id, and a cancel returns CanceledByOperator. If
    /// the validated name differs from the file's own base name, the file is copied under the
    /// validated name into the temp directory and that copy is packed, while the list shows the
    /// original base name. On PartsOverlap the user may accept an unrestricted retry, which calls
    /// AddModel again with the possibly copied path.
    /// </summary>
    private PackErrorCode AddModel(string cmbname, int partID)
    {
      int partMod = partID;
      RaldezaStatusBar.ClearAll();

      if (String.Compare(cmbname, "") == 0)
      {
        openFileDialog1.Title = _rmStr.GetString("PrinterPacking.AddModelTitle");
        openFileDialog1.Filter = String.Format("{0} (*.cmb.gz; *.cmb)|*.cmb.gz;*.cmb", _rmStr.GetString("ToolpathFiles"));
        openFileDialog1.DefaultExt = "cmb.gz";
        openFileDialog1.RestoreDirectory = true;
        openFileDialog1.CheckFileExists = true;
        openFileDialog1.CheckPathExists = true;

        if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
          cmbname = openFileDialog1.FileName.ToString();
          // Example: the third file picked this way in the process makes the counter 3 and the
          // part id -3.
          PrinterPackingControl._numInserted += 1;
          partMod = -PrinterPackingControl._numInserted;
        }
        else
        {
          return PackErrorCode.CanceledByOperator;
        }
      }

      string strCmbPath = ValidateCmbName(cmbname);
			string strFullPath = cmbname;
      // Calling GetFileNameWithoutExtension twice removes both parts of a double extension:
      // C:\jobs\part.cmb.gz becomes part.cmb and then part, while part.cmb becomes part on the
      // first call and stays part on the second. The copy branch below runs whenever the validated
      // name differs from this trimmed base name.
      string strTemp = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(cmbname));
      strTemp = strTemp.Trim();
      
      if(!strCmbPath.Equals(strTemp))
      {
        //** wrong name: copy cmb to tmp dir
        StringBuilder tempFileBuf = new StringBuilder(200);
        // The temp name is produced by a command string. EscapeTclWord backslash-escapes the
        // characters that are special in a command word, so a name containing spaces or brackets
        // stays one literal word. File.Copy throws if the target file already exists, because it
        // is called without the overwrite flag.
        Module1.doSpdqCmd(String.Format("tempFilename [file join [set ::tempFileDir] {0}.cmb.gz]", EscapeTclWord(strCmbPath)), tempFileBuf, tempFileBuf.Capacity);
        File.Copy(cmbname, tempFileBuf.ToString());
        cmbname = tempFileBuf.ToString();
        // The path is recorded so bcClearPack_Click or Dispose can delete the copy later.
        _tmpCmbList.Add(cmbname);
      }

			// _pm gets the path to pack, which may be the temp copy, and also the user's original
			// full path, which is used in messages and for the pack name.
			PackCompatInfo pc = _pm.AddModelToPack(cmbname, strFullPath, partMod);

			if (pc.PackStatus == PackErrorCode.OneModelOK)
			{
				// A successful add appends the part at the end of _pm, so its index is the new
				// count minus one.
				addModelToGui(getPackCount() - 1, strTemp, false);
				StringBuilder cmbStatus = new StringBuilder();
				// A file from a prior version shows a warning in the status bar as an error
				// instead of the normal added message.
				if (pc.PriorVersionCMB)
				{
					cmbStatus.Append(_rmStr.GetString("PrinterPacking.PriorVersionWarning"));
					RaldezaStatusBar.SetStatusText(cmbStatus.ToString(), StatusMsgType.AppError);
				}
				else
				{
					cmbStatus.AppendFormat(_rmStr.GetString("PrinterPacking.AddedCMB"), strFullPath);
					RaldezaStatusBar.SetStatusText(cmbStatus.ToString(), StatusMsgType.AppStatus);
				}
			}

			if (pc.PackStatus == PackErrorCode.PartsOverlap)
			{
				// The user is asked once. On Yes the add is retried with UnrestrictedPack on and
				// Shift off; the retry's own status is not returned, and control falls through to
				// the final OneModelOK. On No the errors are shown and PartsOverlap is returned.
				if (OverlapPackQuery(OverlapAction.AddCmb, 0, 1, false))
				{
					_pm.UnrestrictedPack = true;
					_pm.Shift = false;
					AddModel(cmbname, partID);
				}
				else
				{
					reportPackErrors(pc);
					return PackErrorCode.PartsOverlap;
				}
			}
			else if (pc.PackStatus != PackErrorCode.OneModelOK)
			{
				reportPackErrors(pc);
				return pc.PackStatus;
			}
			return PackErrorCode.OneModelOK;
		}

		/// <summary>
		/// Escapes the characters that have a special meaning in a command word
		/// </summary>
		private static string EscapeTclWord(string word)
		{
			// Each character in the special set is preceded by a backslash. Backslash is in the
			// set, so existing backslashes stay literal. Example: a b[1] becomes a\ b\[1\]. An
			// empty word gives an empty string.
			StringBuilder escaped = new StringBuilder(word.Length);
			foreach (char c in word)
			{
				if ("\\[]${}\"; ".IndexOf(c) >= 0)
				{
					escaped.Append('\\');
				}
				escaped.Append(c);
			}
			return escaped.ToString();
		}

		/// <summary>
		/// Appends a list row for the part at partIndex in _pm, showing its model number and its
		/// base name without .gz and .cmb. For the first part it also sets the pack name from that
		/// part's full path and splits the file's stored comment into program and user parts. For
		/// later parts it keeps the current name, adding the Pack_ prefix unless the name was typed
		/// by hand, and resets the program comment. copy is true when called from CreateCopies,
		/// which skips the estimate refresh, button enabling and selection done at the end.
		/// </summary>
		private bool addModelToGui(int partIndex, string originalCmbName, bool copy)
		{
			// create a new listview item...
			// and update the handles to it.
			string tempStr = Path.GetFileName(originalCmbName);
			// Both suffix tests ignore case. Example: Part.CMB.GZ loses .GZ here and .CMB below,
			// leaving Part.
			if(tempStr.EndsWith("gz", true, System.Globalization.CultureInfo.InvariantCulture))
			{
				// strip the double extension (.cmb.gz)...
				tempStr = Path.GetFileNameWithoutExtension(tempStr);
			}

			if(tempStr.EndsWith("cmb", true, System.Globalization.CultureInfo.InvariantCulture))
			{
				// strip the double extension (.cmb.gz)...
				tempStr = Path.GetFileNameWithoutExtension(tempStr);
			}
			tempStr = tempStr.Trim();
			// The first column holds the model number from _pm, not the list position.
			// removeModels, redrawPack, selectGridNode, RotateModel and FindInListView all key on
			// this text.
			int partModel = _pm.ModelNumberAt(partIndex);
			ListViewItem newItem = new ListViewItem(partModel.ToString());

			//
			// Add a list item corresponding to the newly added cmb
			// 
			newItem.SubItems.Add(tempStr);
			lvPackList.Items.Add(newItem);

			// getPackCount already includes the part just added, so a count of 1 or less means it
			// is the first part.
			if (getPackCount() <= 1)
			{
				// set the pack name to the part that was just added...
				string tmpComment = _pm.CmbComment;
				setPackNameText(_pm.FullPathAt(partIndex), false);
				parseCmbComment(tmpComment);
        // 80 char limit, if more than 80, only add the generic comment
        string strTest = commonnet.cmbUtil.CmbCheckCommentSize(tmpComment);
        
        // Add user coment to comment box if there is one 
        string sSep = "!!!!!";
        // The checked comment may contain the five-exclamation separator written by
        // buildCmbComment; only the text after it, the user part, goes into the comment box.
        // Example: prog!!!!!my note shows my note. Without a separator the whole checked text is
        // shown.
        if (strTest.IndexOf(sSep) >=0)
        {
          cmbComment.Text = strTest.Substring(strTest.IndexOf(sSep) + sSep.Length);
        }
        else cmbComment.Text = strTest.ToString();
			}
			else
			{
				// do not overwite the manually set packname..
				setPackNameText(this.tbPackName.Text.ToString(), true);
				// With more than one part the pack has new content, so the program part of the
				// comment becomes an application-specific resource string, or an empty string for
				// the ID handled by the last branch.
				if( RaldezaUtil.GetApplicationID() == ApplicationID.Designjet )
				{
					_prgCmbComment = _rmApp.GetString("PrinterPacking.FileWrittenByDesignjet");
				}
				else if(RaldezaUtil.GetApplicationID() != ApplicationID.CatalystEX)
				{
					_prgCmbComment = _rmApp.GetString("PrinterPacking.FileWrittenBy");
				}
				else 
				{                                            
					_prgCmbComment = "";
				}
			}

			// Copies skip this block because their callers refresh estimates, the drawing and the
			// selection once after all copies are added.
			if (!copy)
			{
				// update the time estimate...
				this.updateTimeEstimate();

				// unghost the buttons...
				this.ghostPackButtons(false);

				// clear the selection...
				lvPackList.SelectedItems.Clear();

				//focus and select the added part, unless in packopt for designjet...
				if (ButtonPanelControl._buttons.Context == CommandContext.PackOpt)
				{
					// Focus is moved only in the PackOpt command context, so other screens keep
					// their focus.
					lvPackList.Focus();
				}
				
				// Selecting the row raises SelectedIndexChanged, which pushes the selection to the
				// grid while _selectionSource is 0.
				newItem.Selected = true;
				_pm.resetListPck();
			}
			return true;
		}

		/// <summary>
		/// Entry point for other panels through AddToPackEvent. It adds cmbPath with partID, may
		/// retry after an overlap prompt, and then tries copies - 1 more copies of the last packed
		/// part. It returns true only when the final status of the first add is OneModelOK.
		/// </summary>
		public bool AddToPack(String cmbPath, int copies, int partID)
		{
      bool ReturnValue = true;
      
			_pm.UnrestrictedPack = false;

			PackErrorCode stat = AddModel(cmbPath, partID);

			// Add Remaining copies if overlap in initial add
			// Note: Prompt for copies, unlike option of rest of copies
			// during call to CreateCopies for copies > 1 below.
			if (stat != PackErrorCode.PartsNamesExceedLimit)
			{
				if (stat == PackErrorCode.PartsOverlap &&
					OverlapPackQuery(OverlapAction.AddCmb, 0, copies, true) == ReturnValue)
				{
					_pm.UnrestrictedPack = true;
					_pm.Shift = false;
					stat = AddModel(cmbPath, partID);
				}
			}

			// Add Rest of copies
			if (copies > 1 && getPackCount() > 0)
			{
				int num = getPackCount();
				CmbInfo cmb = _pm._cmbList[num - 1];
				PackCompatInfo packCompat = new PackCompatInfo();
				int cmbsFit = CreateCopies(cmb, copies - 1, true, ref packCompat);
				cmbsFit += 1;
				if (cmbsFit > 1)
				{
					reportCopyNumber(cmbsFit, copies, packCompat);
				}
			}

			// Overlap marking, redraw and grid selection run even when nothing was added, so the
			// views match _pm after a failed add.
			OverlapAllWithWaitCursor();
			redrawPack();
			selectGridNode();
			return (stat == PackErrorCode.OneModelOK) ? ReturnValue : !ReturnValue;
		}

		/// <summary>
		/// Handles Download, Schedule and Clear requests from the button panel. It returns false
		/// only when overlap blocks the download or the material check fails; every other path
		/// returns true. For Download and Schedule it checks the part count, the modeler state,
		/// overlap and material, decides whether a merge is needed, locks the GUI, merges into the
		/// job file if needed, and then downloads to the modeler's address or raises
		/// AddToScheduleEvent with the job path.
		/// </summary>
		private bool PackingOp(PackOperation operation)
    {
      bool ReturnValue = true;
			
			PackCompatInfo pc;

			switch (operation)
			{
				case PackOperation.Download:
				case PackOperation.Schedule:
          // The grid position of the first model is read before the checks below; it is converted
          // further down from pixels to envelope units for isMergeNeeded.
          PointF pt = new PointF();
          int cmbNum = _pm.ModelNumberAt(0);
          pt = packingGridControl1.findCurrentLocation(cmbNum);
					if (_pm.PartCount() < 1)
					{
						RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.NoModels"), StatusMsgType.AppError);
						return true;
					}
					else if (_modelerInfo.ModelerState == ModelerState.Upgrading)
					{
						RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.CannotDownloadWhileUpgrading"), StatusMsgType.AppError);
						return true;
					}
					else if (_modelerInfo.ModelerState == ModelerState.Disconnected)
					{
						RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterDisconnected"), StatusMsgType.AppError);
						return true;
					}
					else if( _modelerInfo.ModelerState == ModelerState.NotConfigured)
					{
						RaldezaStatusBar.SetStatusText(_rmApp.GetString("InvalidConfiguration"), StatusMsgType.AppError);
						return true;
					}
					else if (OverlapAllWithWaitCursor() >= 0)
					{
						if( _rndOptions != null && !_rndOptions.AllowOverlapDownload)
						{
							redrawPack();
							RaldezaStatusBar.SetStatusText( _rmApp.GetString("PrinterPacking.OverlappingCMBsStatus"), StatusMsgType.AppError);
							MessageBox.Show(_rmApp.GetString("PrinterPacking.OverlappingCMBsText"), _rmApp.GetString("PrinterPacking.OverlappingCMBsTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}
					}

          //check the empty/incompatible model material
					pc = _pm.isPackMaterialOK();
					if (pc.PackStatus != PackErrorCode.OneModelOK)
					{
						RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.ModelMatlNotAvailable"), StatusMsgType.AppError);
            System.IO.StringWriter sw = new System.IO.StringWriter();
            string strHdr = _rmApp.GetString("PrinterPacking.CannotDownload");
            sw.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlNotAvailable"));
            sw.WriteLine();
            sw.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlSystem"), pc.ModelerPrereq);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlCMB"), pc.CMBActual);
            MessageBox.Show(sw.ToString(), strHdr, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
            
          // Pixels become envelope units and y is flipped, because screen y grows downward while
          // envelope y grows upward. Example: factor 30 and envelope height 10 turn the grid point
          // (60, 90) into (2, 3) and then into (2, 7).
          pt.X = (float)(pt.X / _sizingFactor);
          pt.Y = (float)(pt.Y / _sizingFactor);
          pt.Y = (float)(_envelopeHeight - pt.Y);
          
					// A changed user comment forces a merge so the new comment is written into the
					// job file.
					bool merge = _pm.isMergeNeeded(pt);
					if (userCommentChanged() == ReturnValue)
						merge = true;
							
					// If the GUI cannot be locked, the request ends quietly and reports it as
					// handled.
					if (!ButtonPanelControl._buttons.BlockGui(true))
					{
						return true;
					}

					try
					{
						// The returned path is the file used for the merge and then for the
						// download or schedule call.
						string tempPath = _pm.findJobName(merge, buildCmbComment());
           
					// Merge (save) if required
          bool bxcResultMerge = true;
          if (merge)
          {
            // A null or empty job path when a merge is needed counts as a failed merge.
            if ( null != tempPath  &&  !String.Equals(tempPath, ""))
            {
              // The interpreter's modelerType is set to the current printer type right before the
              // save, as bcSavePack_Click also does.
              Module1.doSpdqCmd(String.Format("set modelerType {0}", _modelerInfo.ModelerType), null, 0);
              bxcResultMerge = SaveAndUpdatePack(tempPath, buildCmbComment());
              if (ButtonPanelControl._buttons.printCanceled())
              {
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.MergedCanceledShort"));
                bxcResultMerge = false;
              }
              else if (!bxcResultMerge)
              {
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.MergedFailed"), StatusMsgType.AppError);
              }
            }
            else
            {
              bxcResultMerge = false;
            }
            // A cancelled, failed or pathless merge ends the request here; the finally block below
            // still unlocks the GUI.
            if (bxcResultMerge != ReturnValue)
            {
              return true;
            }
          }
          // Repaints invalidated areas now, before the download call.
          this.Update();

          // Download or Schedule
					if (!ButtonPanelControl._buttons.printCanceled())
					{
						if (operation == PackOperation.Download)
						{
							// For Schedule, pc still holds the OneModelOK result of the material
							// check, so the checks below treat a scheduled job as successful.
							pc = _pm.sendToModeler(true, tempPath, _modelerInfo.ModelerIP);
							if (pc.PackStatus == PackErrorCode.OneModelOK)
							{
								RaldezaStatusBar.SetStatusText(String.Format(_rmApp.GetString("PrinterPacking.DownloadCMBName"), tbPackName.Text), StatusMsgType.AppStatus);
							}
						}
            else
            {
              raise_AddToScheduleEvent(tempPath);
            }

						// Print after a download...
						if (_autoPrint)
							PrintScreen();

						if (pc.PackStatus == PackErrorCode.OneModelOK)
						{
							CheckPMConditions(tempPath);
						}
					}
					else
					{
            StringBuilder sbReason = new StringBuilder();
            sbReason.Append(_rmStr.GetString("DownloadCanceled"));
						RaldezaStatusBar.SetStatusText (sbReason.ToString(), StatusMsgType.AppStatus);
            _pm.resetListPck();
          }
					// The GUI is unlocked here and again in the finally block; the finally also
					// covers the early return after a failed merge and any exception.
					ButtonPanelControl._buttons.BlockGui(false);
					if (pc.PackStatus != PackErrorCode.OneModelOK)
					{
            reportPackErrors(pc);
          }
						break;
					}
					finally
					{
						ButtonPanelControl._buttons.BlockGui(false);
					}

				case PackOperation.Clear:
					ClearPack();
					break;

				default:
					break;
			}
			return true;		
		}

		private void bcAddModel_Click(object sender, System.EventArgs e)
		{
				// Packing is restricted while the user's file is added and set back to
				// unrestricted at the end, whether or not the add succeeded.
				_pm.UnrestrictedPack = false;

				if (AddModel("", 0) == PackErrorCode.OneModelOK)
				{
					OverlapAllWithWaitCursor();
					redrawPack();
					selectGridNode();

					// Fix for TIR 31433 -- bug in CATEX 2.5.2
					if (_pm.PartCount() == 1 && _pm.PostAddMergeNeeded)
					{
						// With exactly one part whose PostAddMergeNeeded flag is set, a repack
						// runs at once; bcRepack_Click keeps the status text in this case, so the
						// add message stays visible.
						bcRepack_Click(sender, e);
					}
				}

				_pm.UnrestrictedPack = true;
		}

		/// <summary>
		/// Restores a minimized form and brings it to the foreground so that the screen capture
		/// made in PrintPageEventHandler shows the control. It then prints one landscape page after
		/// the print dialog is accepted. Any exception shows an error box and is written to debug
		/// output.
		/// </summary>
		private void PrintScreen()
		{
			try{
				Form form = FindForm();

				if(form.WindowState == FormWindowState.Minimized)
				{
					form.WindowState = FormWindowState.Normal;
				}

				IntPtr previous = Module1.GetForegroundWindow();
				IntPtr current = form.Handle;

				if(previous != current)
				{
					// Workaround for XP bug when installed on PCs with TabletPC
					Module1.SetActiveWindow(form.Handle);
					Module1.SwitchToThisWindow(form.Handle, true);
				}

				string printerLabel;

				if(RaldezaUtil.IsDesignjet3D())
				{
					printerLabel = _rmApp.GetString("ProductNameDesignjet");
				}
				else
				{
					printerLabel = _rmApp.GetString("ProductName");
				}

				PrintDocument pd = new PrintDocument();
				PageSettings ps = new PageSettings();
				ps.Landscape = true;
				pd.DefaultPageSettings = ps;
				pd.DocumentName = printerLabel;
				pd.PrintPage += new PrintPageEventHandler(this.PrintPageEventHandler);
				pd.EndPrint += new PrintEventHandler(PrintEndPageEventHandler);
				// StandardPrintController prints without the progress dialog that the default
				// controller shows.
				pd.PrintController = new StandardPrintController();
				this.printDialog1.Document = pd;

				if (this.printDialog1.ShowDialog() == DialogResult.OK)
				{
					pd.Print();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(_rmStr.GetString("PrintScreen.ErrorText"), _rmStr.GetString("PrintScreen.ErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterPackingControl.PrintScreen(), [{0}]", ex.ToString()));
			}
		}

		/// <summary>
		/// Invalidates the parent and pumps pending messages so it repaints before the screenshot.
		/// The capture starts at the parent's client origin and uses the parent's full Size.
		/// </summary>
		private Image CaptureScreen()
		{
			Rectangle screenRect, clientRect;
			Point pt;
			Size sz;

			this.Parent.Invalidate();
			Application.DoEvents();
			clientRect = this.Parent.ClientRectangle;
			screenRect = this.Parent.ClientRectangle;
			pt = new Point(screenRect.X, clientRect.Y);
			sz = this.Parent.Size;

			return ScreenImage.GetScreenshot( this.Parent.Handle, pt, sz ); 
		}

		private void PrintPageEventHandler(object sender, PrintPageEventArgs ev)
		{
			try
			{
				Region[] rs = new Region[1];
				float newWidth, newHeight;
				float scaleWidth, scaleHeight;
				float scaleFactor;
				float xPos, yPos;
				int margin = (int)ev.PageBounds.Width;
				int footerMargin;  
				int headerMargin;
				Font printFont =  new Font("Tahoma", 12.0f);
				Image screenImage = CaptureScreen();

				// Scale captured image by page margin for printPageEvent

				Size imageSize = screenImage.Size;

				margin = Math.Max(50, (int)(ev.PageSettings.HardMarginX * 1.666));    // scale for 150 dpi -- TIR 32332
				margin = Math.Max(margin, (int)(ev.PageSettings.HardMarginY * 1.333));

				// pageArea holds the page bounds, which include the hard margins; twice the margin
				// is subtracted from each direction below.
				Rectangle pageArea = ev.PageSettings.Bounds;
				int targetMarginH = margin + margin;
				int targetMarginV = pageArea.Width - targetMarginH;
				int targetHeightH = pageArea.Height - targetMarginH;

				scaleWidth = targetMarginV;
				newWidth = (float)scaleWidth / (float)imageSize.Width;
				newHeight = (float)(targetHeightH);
				scaleHeight = (float)newHeight / (float)imageSize.Height;

				// The image is scaled by the smaller ratio so it fits both ways. Example: bounds
				// 1100 x 850, margin 50 and an 800 x 600 capture give 1000 / 800 = 1.25 and 750 /
				// 600 = 1.25, so the factor is 1.25; the header margin is 50 * 0.6 = 30 and the
				// footer margin 37.
				scaleFactor = (float)Math.Min(newWidth, scaleHeight);

				yPos = (float)margin;
				footerMargin = (int)((float)(yPos * 0.75));
				headerMargin = (int)((float)(yPos * 0.60));

				// Downsize header text as necessary to fit page area,
				// by measuring it and adjusting scaleFactor as needed
				string theFileName = this.cmbComment.Text;
				StringFormat printStringFormat = new StringFormat();
				RectangleF boundsLayout = new RectangleF(0.0f, 0.0f, scaleWidth, newHeight);
				CharacterRange[] ranges = new CharacterRange[1];
				CharacterRange range = new CharacterRange(0,theFileName.Length);
				ranges[0] = range;
				Region[] regions = new Region[1];
				printStringFormat.Trimming = StringTrimming.Word;
				printStringFormat.SetMeasurableCharacterRanges(ranges);
				// Measures the comment wrapped by word within the available width; the bounds of
				// the single range give the height of the header text.
				regions = ev.Graphics.MeasureCharacterRanges(theFileName, printFont, boundsLayout, printStringFormat);
				SizeF sz = new SizeF(0.0f,0.0f);
				SizeF headerSize = sz;

				if (theFileName.Length > 0 && regions.Length > 0) // guard against an empty comment
				{
					boundsLayout = regions[0].GetBounds(ev.Graphics);
					sz = new SizeF(boundsLayout.Width, boundsLayout.Height);
					headerSize = sz;
				}

				// A header taller than the header margin shrinks the image by the excess.
				// Continuing the example: a header 40 high against a maximum of 30 turns 600 *
				// 1.25 = 750 into 740, the factor into 740 / 600, about 1.233, and the header
				// margin into 40.
				float headerMax = (float) headerMargin;
				if (headerSize.Height > headerMax)
				{
					double scaleHeaderWidth = (double)(float)(imageSize.Height) * (double)scaleFactor;
					double scaleHeaderHeight = scaleHeaderWidth - ((double)headerSize.Height - headerMax);
					scaleFactor = (float)(scaleHeaderHeight / (float)(imageSize.Height));
					headerMargin = (int)headerSize.Height;
				}

        // footerMargin is used as the left edge and headerMargin as the top, so the image sits
        // below the header text, which is drawn from y = 0.
        var rect = new Rectangle(
					footerMargin, 
					headerMargin, 
					(int)((float)imageSize.Width * scaleFactor), 
					(int)((float)imageSize.Height * scaleFactor)
					);

				// Now draw image and comment text
				ev.Graphics.DrawImage(screenImage, rect);
				if (theFileName.Length > 0)
				{
					RectangleF printRect = new RectangleF((float)(rect.Left), 0.0f, scaleWidth, headerSize.Height);
					ev.Graphics.DrawString (theFileName, printFont, Brushes.Black, printRect);
				}
				// Everything fits on a single page.
				ev.HasMorePages = false;
			}
			catch(Exception ex)
			{
				MessageBox.Show(_rmStr.GetString("PrintScreen.ErrorText"), _rmStr.GetString("PrintScreen.ErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterPackingControl.PrintPageEventHandler(), [{0}]", ex.ToString()));
			}
		}

		private void PrintEndPageEventHandler(object sender, PrintEventArgs ev)
		{
			// Delay by half a second to allow printer job to empty printer queue before closing PrintDocument.
			System.Threading.Thread.Sleep(500);
			// Because of the sleep, the UI thread is blocked for the half second before pending
			// messages are processed.
			Application.DoEvents();
		}

		private void drawSensorLocation(string printerType)
		{
			// Picks a fixed set of touch-point coordinates, in envelope units, from the printer
			// type string and hands them to the grid. The first three groups have six points and
			// the two class checks have four; any other type clears the points instead. The
			// literal string tests run first, so a type that matches one of them never reaches the
			// Module1 class checks.
			System.Drawing.PointF pf = new System.Drawing.PointF();
      System.Drawing.PointF pf2 = new System.Drawing.PointF();
      System.Drawing.PointF pf3 = new System.Drawing.PointF();
      System.Drawing.PointF pf4 = new System.Drawing.PointF();

      System.Drawing.PointF[] sensor;
      
      if ((printerType.Equals("hana")) || (printerType.Equals("lahaina")) || (printerType.Equals("kaila")))
			{
				// back corner			
				pf.X = (float)0.25;
				pf.Y = (float)6;
      
				pf2.X = (float)0.25;
				pf2.Y = (float)1.85;
                    
				pf3.X = (float)8;
				pf3.Y = (float)1.85;
            
				pf4.X = (float)8;
				pf4.Y = (float)6;
                                  
        PointF n1 = new System.Drawing.PointF((float)1.75,(float)4);
        PointF n2 = new System.Drawing.PointF((float)6.75,(float)4);
        
        System.Drawing.PointF[] tpp = { pf, pf2, pf3, pf4, n1, n2 };
      
        sensor = tpp;

      }    
      else if ((printerType.Equals("kapalua")) || (printerType.Equals("paia")) || (printerType.Equals("molokai")))
      {
      	pf.X = (float)0.25;
        pf.Y = (float)7;
      
        pf2.X = (float)2.3;
        pf2.Y = (float)4.85;
                    
        pf3.X = (float)0.25;
        pf3.Y = (float)1.85;
            
        pf4.X = (float)8;
        pf4.Y = (float)1.85;

        PointF n1 = new System.Drawing.PointF((float)5.9,(float)4.85);
        PointF n2 = new System.Drawing.PointF((float)8,(float)7);              
      
        System.Drawing.PointF[] j700 = { pf, pf2, pf3, pf4, n1, n2 }; 
        sensor =   j700;                  
      }
      else if ((printerType.Equals("kapaa")))
      {
      	pf.X = (float)5.2;
        pf.Y = (float)8.7;
      
        pf2.X = (float)1;
        pf2.Y = (float)7.35;
                    
        pf3.X = (float)1;
        pf3.Y = (float)3.1;
            
        pf4.X = (float)9.4;
        pf4.Y = (float)3.1;
                                
        System.Drawing.PointF n1 = new System.Drawing.PointF((float)9.4,(float)7.35);
        System.Drawing.PointF n2 = new System.Drawing.PointF((float)5.2,(float)5.25);  
        
        System.Drawing.PointF[] j700hd = { pf, pf2, pf3, pf4, n1, n2 };   
        sensor = j700hd;   
      }
      else if ( Module1.isModelerHClassChar(printerType))
      {
      	pf.X = (float)2.4;
        pf.Y = (float)8.05;
      
        pf2.X = (float)8.1;
        pf2.Y = (float)8.05;
                    
        pf3.X = (float)1;
        pf3.Y = (float)2.85;
            
        pf4.X = (float)10;
        pf4.Y = (float)2.85;
                                
        PointF [] eH  = { pf, pf2, pf3, pf4 };     
        sensor = eH;
      }
      else if ( Module1.isModelerPNotHClassChar(printerType) )
      {
      	pf.X = (float)1.8445;
        pf.Y = (float)7.1695;
      
        pf2.X = (float)7.8445;
        pf2.Y = (float)7.1695;
                    
        pf3.X = (float)1.8445;
        pf3.Y = (float)4.6695;
            
        pf4.X = (float)7.8445;
        pf4.Y = (float)4.6695;
                                
        PointF [] pnoth  = { pf, pf2, pf3, pf4 };     
        sensor = pnoth;        
      }
      else
      {
        this.packingGridControl1.clearTouchPoints();
        return;
      }
      
      this.packingGridControl1.drawSensorLocation(sensor);
      return;
		}

    private void drawSmallSheetLimit(string printerType)
    {
      // Only the lffs type has a small sheet. The buildLimitSmall reply is split like the build
      // limit, and tokens 1 and 2 become its width and height when there are at least three
      // tokens. Example: "a 8 6" draws an 8 by 6 sheet. A parse error is caught and only logged,
      // and then no sheet is drawn.
      if(printerType.Equals("lffs"))
      {
        try
        {
          SizeF smallDims = new System.Drawing.SizeF(0.0f, 0.0f);
          StringBuilder modelerInsightVarsBuf = new StringBuilder(100);
          Module1.doInsightCmd("set $::modelerType:buildLimitSmall", modelerInsightVarsBuf, modelerInsightVarsBuf.Capacity);
          string[] buildDimensions = modelerInsightVarsBuf.ToString().Split(new char[] {' '});
          if (buildDimensions.Length >=3)
          {
            smallDims.Width = float.Parse(buildDimensions[1], System.Globalization.CultureInfo.InvariantCulture);
            smallDims.Height = float.Parse(buildDimensions[2], System.Globalization.CultureInfo.InvariantCulture);
            this.packingGridControl1.drawSmallSheet(smallDims);
          }
        }
        catch(Exception ex)
        {
          Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterPackingControl.drawSmallSheetLimit(), [{0}]", ex.ToString()));
        }
      }
      return;
    }

		/// <summary>
		/// Make application specific modifications to the UI
		/// </summary>
		/// <param name="printerType">Printer type to check against black-list</param>
		private void ghostRotateModel(string printerType)
    {
      // For the P-but-not-H class all four rotate controls are hidden; otherwise the clockwise and
      // counterclockwise buttons and the degree box are shown. bcRotateModel stays hidden in both
      // branches.
      if( Module1.isModelerPNotHClassChar(printerType))
			{
        // printer P class, NO rotation
        this.bcRotateModel.Visible = false;
        this.bcRotateModelCCW.Visible = false;
        this.bcRotateModelCW.Visible = false;
        this.ncRotateDegrees.Visible = false;
      }
      else
      {
        this.bcRotateModel.Visible = false;
        this.bcRotateModelCCW.Visible = true;
        this.bcRotateModelCW.Visible = true;
        this.ncRotateDegrees.Visible = true;
        }
		}

		/// <summary>
		/// Make application specific modifications to the UI in 'Pack Options' tool pad
		/// </summary>
		/// <param name="doGhost">Ghost the controls if true</param>
		private void ghostPackButtons(bool doGhost)
    {
      // Ghosting disables every per-part control. The comment box stays disabled in both branches,
      // so it is edited only through the dialog opened by bcShowCmbComment. Printing is disabled
      // only when the button panel reports packing as disabled, while unghosting enables printing
      // unconditionally.
      bool ReturnValue = true;
      
      if (doGhost == ReturnValue)
      {
        this.bcCopyModel.Enabled = false;
        this.bcRemoveModel.Enabled = false;
        this.bcRepack.Enabled = false;
        this.bcCenterPack.Enabled = false;
        this.bcRotateModel.Enabled = false;
        this.bcRotateModelCCW.Enabled = false;
        this.bcRotateModelCW.Enabled = false;
        this.ncRotateDegrees.Enabled = false;
        this.bcSavePack.Enabled = false;
        cmbComment.Enabled = false;
        bcShowCmbComment.Enabled = false;
        this.bcCmbInfo.Enabled = false;
        if (!ButtonPanelControl._buttons.isPackEnabled())
        {
          ButtonPanelControl._buttons.PrintEnable(false);
        }
      }
      else
      {
        this.bcCopyModel.Enabled = true;
        this.bcRemoveModel.Enabled = true;
        this.bcRepack.Enabled = true;
        this.bcCenterPack.Enabled = true;
        this.bcRotateModel.Enabled = true;
        this.bcRotateModelCCW.Enabled = true;
        this.bcRotateModelCW.Enabled = true;
        this.ncRotateDegrees.Enabled = true;
        this.bcSavePack.Enabled = true;
        cmbComment.Enabled = false;
        bcShowCmbComment.Enabled = true;
        this.bcCmbInfo.Enabled = true;
        ButtonPanelControl._buttons.PrintEnable(true);
      }
    }

		/// <summary>
		/// initializes the draw environment and/or scales the draw environment when the machine is changed
		/// </summary>
		/// <param name="initial">True on the first initialization of the draw environment</param>
    private delegate void resetPackWindowDelegate( bool initial );
		/// <summary>
		/// Rebuilds the draw window at start-up (initial true) or after a printer change (false).
		/// The start-up call initializes the grid and keeps the literal default type, because no
		/// ModelerInfo exists yet; later calls use the current type. Rotation controls and the
		/// auto-rotate flag are set only after ImportSubjects has set _runtime.
		/// </summary>
		public void resetPackWindow(bool initial)
		{
			bool IsTrue = true;
			string curModelerType;

			if( InvokeRequired )
			{
				Object[] args = new Object[] {initial};
				// Because the event might occur on some other thread,
				// ask our thread to execute the event handler with the specified arguments.
				Invoke(new resetPackWindowDelegate(resetPackWindow), args );

				return;
			}

			curModelerType = "kona";

			if (initial == IsTrue)
			{
				// simply load the gird
				packingGridControl1.initializePackWindow();
      }
      else
      {
        curModelerType = _modelerInfo.ModelerType;
      }
        
      rescalePackWindow(initial);
      this.cmbComment.Text = "";

			if(_runtime)
			{
				ghostRotateModel(curModelerType);
			}

      ghostPackButtons(true);
			
			
			if(_runtime){
				// Auto-rotate is allowed only for types accepted by the T, QM or S class checks.
				if( !(Module1.isModelerTClassChar(curModelerType)) &&
					!(Module1.isModelerQMClassChar(curModelerType)) &&
					!(Module1.isModelerSClassChar(curModelerType))){
					_pm.AllowAutoRotate = false;
				}else{
					_pm.AllowAutoRotate = true;
				}
			}
    }
    
    /// <summary>
    /// Fits the envelope into packPanel with 5 pixels of slack and skips everything until the panel
    /// is larger than 10 pixels in each direction. Example: a 305 x 205 panel and a 10 x 8 envelope
    /// give 30 and 25 pixels per unit, so the factor is 25, the drawn envelope is 250 x 200 and the
    /// grid is sized 205 high by 255 wide. At runtime it also sets the cell offset, sensor points
    /// and small sheet, and redraws the parts at the new scale.
    /// </summary>
    public void rescalePackWindow(bool initial)
    {
      string curModelerType = "kona";
      double drawWidth; 
      double drawHeight;
      
      if ((this.packPanel.Width != 0) && (this.packPanel.Width > 10) && (this.packPanel.Height > 10))
      {
        if(!initial)
        {
          if (_modelerInfo != null)
          {
            curModelerType = _modelerInfo.ModelerType;
          }
        }

        //
        // Calculate the new sizing factor 
        //
        float sizingFactor;
        

        drawWidth = ((float)this.packPanel.Width - 5.0) / _envelopeWidth;
        drawHeight = ((float)this.packPanel.Height - 5.0) / _envelopeHeight;
        
        sizingFactor = (float)(Math.Min(drawWidth, drawHeight));
        _sizingFactor = sizingFactor;

				float newWidth = (float)(_envelopeWidth * sizingFactor);
        float newHeight = (float)(_envelopeHeight * sizingFactor);
        
        // _envelopePixel is the drawn width in pixels, and _hw * _envelopePixel is the drawn
        // height (200 in the example), which drawModel and updateCmbBBoxes use to flip y.
        _envelopePixel = newWidth;
        this.packingGridControl1.setEnvelopePixel(_envelopePixel);
        _hw = _envelopeHeight / _envelopeWidth;

        //
        // Insert the pack grid in the panel
        //
        this.packingGridControl1.SizingFactor = _sizingFactor;
        this.packingGridControl1.setGridSize(newHeight + 5, newWidth + 5);
				
				if (_runtime)
				{
					float SmallCellOffset;
					if (Module1.isModelerHClassChar(curModelerType))
					{
						SmallCellOffset = (float)2.1;
					}
					else if (Module1.isModelerPNotHClassChar(curModelerType))
					{
						SmallCellOffset = (float)2.075;
					}
					else
					{
						SmallCellOffset = 1;
					}
         
					packingGridControl1.setCell(SmallCellOffset, (float)(_hw * _envelopePixel));
					this.drawSensorLocation(curModelerType);
          if(curModelerType.Equals("lffs"))
          {
            drawSmallSheetLimit(curModelerType);
          }

					//
					// Repaint all the packed models
					//
					if (getPackCount() > 0)
					{
						this.redrawPack();
					}
				}
			}
		}

		/// <summary>
		/// Hooked to gbcPackPreview.Resize in InitializeComponent; it rescales using the current
		/// modeler type.
		/// </summary>
		private void packPanel_Resize(object sender, System.EventArgs e)
		{
			rescalePackWindow(false);
		}
        
		private void removeSelectedModels()
		{
			// The selected rows are copied first because removing rows changes SelectedItems
			// during enumeration.
			List<ListViewItem> removeList = new List<ListViewItem>();
			foreach (ListViewItem lvi in lvPackList.SelectedItems)
			{
				removeList.Add(lvi);
			}
			removeModels(removeList);
		}

		/// <summary>
		/// For each row, the model number in the first column names both the grid node and the _pm
		/// part to remove. Afterwards the estimates are refreshed; an empty pack resets the name,
		/// comment and buttons, while a non-empty one resets _pm's list state. Overlap, drawing and
		/// grid selection are refreshed last.
		/// </summary>
		private void removeModels(List<ListViewItem> removeList)
		{
			RaldezaStatusBar.ClearAll();

			foreach (ListViewItem lvi in removeList)
			{
				int packIndex = int.Parse(lvi.SubItems[0].Text);
				packingGridControl1.removeModelFromGrid(packIndex);
				lvPackList.Items.Remove(lvi);
				_pm.RemovePart(lvi.SubItems[0].Text);
			}

			updateTimeEstimate();
			if(getPackCount() <= 0)
			{
				resetPackVariables();
			}
			else
			{
				_pm.resetListPck();			
			}
			OverlapAllWithWaitCursor();
			redrawPack();
			selectGridNode();
		}

		/// <summary>
		///  draws a model...
		/// </summary>
		/// <param name="partIndex"></param>
		private void drawModel(int partIndex)
		{
			// Draws the part at position partIndex in _pm, centred on its bounding box, whose rows
			// are the min and max corners with x, y and z columns. Example: x 1..3, y 2..6, factor
			// 25 and drawn height 200 give the centre (2, 4), pixels (50, 100) and a flipped y of
			// 100. The centre in envelope units is stored back in _pm before drawing.
			int pn;

			double[,] bbox = _pm.BBoxAt(partIndex);
			bool overlapping =_pm.overlapAt(partIndex);

			double bboxWidth = bbox[1, 0] - bbox[0, 0];   // x dimension
			double bboxHeight = bbox[1, 1] - bbox[0, 1];   // y dimension
		
			PointF location = new System.Drawing.PointF();
			location.X = (float)(bbox[0, 0] + bboxWidth * .5);
			location.Y = (float)(bbox[0, 1] + bboxHeight * .5);

			PointF displayLocation = new System.Drawing.PointF();
			displayLocation.X = (float)((location.X)*this._sizingFactor);
			displayLocation.Y = (float)((location.Y)*this._sizingFactor);

			double displayHeight = (float)(_envelopePixel * _hw);
			displayLocation.Y = (float)(displayHeight - displayLocation.Y);

			_pm.updateNodeLocationAt(partIndex, location);

			List<PointF[]> contour = _pm.rotatedContourListAt(partIndex);
			pn = _pm.ModelNumberAt(partIndex);

			packingGridControl1.drawPackModel(pn, displayLocation, bboxHeight, contour, overlapping);
		}

		/// <summary>
		/// Walks the list rows in order, removes the grid node named by each row's model number and
		/// draws the part at the same position in _pm. List order and _pm order must therefore
		/// match; MoveSelectedItemTo keeps them in step through ReorderCmbList.
		/// </summary>
		private void redrawPack()
		{
			int count =0;
			foreach (ListViewItem lvi in lvPackList.Items)
			{
				int partIndex = int.Parse(lvi.SubItems[0].Text);
				this.packingGridControl1.removeModelFromGrid(partIndex);
				drawModel(count);
				count++;
			}
		}

    private void bcRemoveModel_Click(object sender, System.EventArgs e)
    {
      this.removeSelectedModels();
    }

    private void bcCopyModel_Click(object sender, System.EventArgs e)
    {
			RaldezaStatusBar.ClearAll();

			CopyDialog copyDlg = new CopyDialog();

			if (copyDlg.ShowDialog() == DialogResult.OK)
			{
				int copies = copyDlg.Copies;

				// Pending messages are processed so the closed dialog is repainted away before the
				// wait cursor and the copy work start.
				Application.DoEvents();
				Cursor = Cursors.WaitCursor;
				CopyPackModel(copies);
				OverlapAllWithWaitCursor();
				this.redrawPack();
				this.selectGridNode();
				Cursor = Cursors.Arrow;
			}

    }

    /// <summary>
    /// Copies the first selected part copies times, reports how many fitted, and when any fitted
    /// refreshes the estimates and the drawing and reselects the original row. With no selection
    /// only an error status is shown.
    /// </summary>
    private void CopyPackModel(int copies)
    {
      if (lvPackList.SelectedIndices.Count > 0)
      {
				// The list position is used directly as the index into _pm._cmbList, which relies
				// on both having the same order.
				int index = lvPackList.SelectedIndices[0];
				CmbInfo cmb = _pm._cmbList[index];

        PackCompatInfo packCompat = new PackCompatInfo();
        int cmbsAdded = CreateCopies(cmb, copies, false, ref packCompat);
        
        reportCopyNumber(cmbsAdded, copies, packCompat);

        //
        // Update the GUI
        //
        if (cmbsAdded > 0 )
        {
          // update the bin view...
          this.updateTimeEstimate();
          this.redrawPack();
          lvPackList.SelectedItems.Clear();
          
					// Avoid UI focus change if designjet screen 1 pack opt
          if( ButtonPanelControl._buttons.Context == CommandContext.PackOpt )
          {
            lvPackList.Focus();
          }
          
          lvPackList.Items[index].Selected = true;
          _pm.resetListPck();
        }
      }
      else
      {
				RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.SelectOneModelToCopy"), StatusMsgType.AppError);
      }
    }

		/// <summary>
		/// Adds deep copies of cmbinfo one at a time until cmbsFit reaches copies or something
		/// stops it. ModelerMaxCount stops at once. Any other failure asks OverlapPackQuery: No
		/// stops, and Yes switches to unrestricted packing, where the decrement and increment
		/// cancel this round's later ++ and --, so the same copy is tried again. Rows for
		/// successful copies are numbered from the part count at entry. packCompat ends with the
		/// last status, and copies of 0 or less add nothing and return 0.
		/// </summary>
		private int CreateCopies(CmbInfo cmbinfo, int copies, bool countOriginal, ref PackCompatInfo packCompat)
    {
			int cmbsFit = 0;
			int extra = _pm.PartCount();

			_pm.UnrestrictedPack = false;

			if (0 < copies)
			{
				int remainder = copies;
				do
				{
					CmbInfo T = _pm.DeepCopyCmb(cmbinfo);
					PackCompatInfo pc = _pm.addModelToGrid(T, true);
					packCompat = pc;

					if (pc.PackStatus == PackErrorCode.ModelerMaxCount)
					{
						break;
					}
					else if (packCompat.PackStatus != PackErrorCode.OneModelOK)
					{
						if (!OverlapPackQuery(OverlapAction.CopyCmb, cmbsFit, remainder, countOriginal))
						{
							break;
						}
						_pm.UnrestrictedPack = true;
						cmbsFit--;
						remainder++;
					}
					else
					{
						// Example: with 2 parts already packed, successful copies are added to the
						// list as the parts at indexes 2, 3 and 4.
						int mnumber = extra++;
						string originalCmbName = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(T.originalPath));
						addModelToGui(mnumber, originalCmbName, true);
					}
					cmbsFit++;
					remainder--;
				} while (cmbsFit < copies);
			}
			_pm.UnrestrictedPack = true;
			return cmbsFit;
    }

		/// <summary>
		/// Returns true at once, without asking, when the pack already has overlapping parts.
		/// Otherwise it asks a Yes/No question and returns false only on No. For CopyCmb the text
		/// says how many fitted, counting the original when countOriginal is true, and how many
		/// remain; for AddCmb a fixed text is used. Example: cmbsFit 1, additional 3 and
		/// countOriginal true give the some-fit text with 2 and the many-remaining text with 3.
		/// </summary>
		private bool OverlapPackQuery(OverlapAction action, int cmbsFit, int additional, bool countOriginal)
		{
			bool YES = true;

			if (OverlapAllWithWaitCursor() > -1)
			{
				return YES;
			}

			if (countOriginal == YES)
			{
				cmbsFit++;
			}

			string cannotAdd, remainingHeader, remainder;
			if (additional == 1)
			{
				remainder = _rmStr.GetString("PrinterPacking.CMBAddOneOverlap");
			}
			else
			{
				int n = additional;
				remainder = String.Format(_rmStr.GetString("PrinterPacking.CMBAddManyOverlap"), n.ToString());
			}

			if (cmbsFit == 0)
			{
				cannotAdd = _rmStr.GetString("PrinterPacking.CMBNotFit");
			}
			else if (cmbsFit == 1)
			{
				cannotAdd = _rmStr.GetString("PrinterPacking.CMBOnlyOneFit");
			}
			else
			{
				int n = cmbsFit;
				cannotAdd = String.Format(_rmStr.GetString("PrinterPacking.CMBOnlySome"), n.ToString());
			}

			string questionText;
			if (action == OverlapAction.CopyCmb)
			{
				remainingHeader = _rmStr.GetString("PrinterPacking.CouldNotAddAllCMBsTitle");
				questionText = String.Format("{0}\n{1}", cannotAdd, remainder);
			}
			else
			{
				remainingHeader = _rmStr.GetString("PrinterPacking.CouldNotAddCMBTitle");
				questionText = _rmStr.GetString("PrinterPacking.CouldNotAddCMBText");
			}
			return (MessageBox.Show(questionText, remainingHeader, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) ? false : true;
		}

		/// <summary>
		/// Shows the wait cursor while _pm checks every part for overlap and returns its result
		/// unchanged; callers treat a value of 0 or more as overlap.
		/// </summary>
		private int OverlapAllWithWaitCursor()
		{
			Cursor savedCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			int rxcOverlap = _pm.partsOverlap();
			this.Cursor = savedCursor;

			return rxcOverlap;
		}

		/// <summary>
		/// Seeds the save dialog with only the name part of cmbPath; on OK, cmbPath is replaced by
		/// the chosen full path, and on cancel it keeps its old value.
		/// </summary>
		private bool PromptForCmbFileName(String dlgTitle, ref String cmbPath)
		{
			this.saveFileDialog1.Title = dlgTitle;
			this.saveFileDialog1.Filter = String.Format("{0} (*.cmb.gz)|*.cmb.gz", _rmStr.GetString("ToolpathFiles"));
			this.saveFileDialog1.DefaultExt = "cmb.gz";
			this.saveFileDialog1.AddExtension = true;
			this.saveFileDialog1.OverwritePrompt = true;
			this.saveFileDialog1.ValidateNames = true;
			this.saveFileDialog1.CheckPathExists = true;
			FileInfo FI = new FileInfo(cmbPath);
			saveFileDialog1.FileName = FI.Name;

			if (this.saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				cmbPath = this.saveFileDialog1.FileName;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Saves the pack as one merged file. The save is blocked when parts overlap and overlap
		/// download is forbidden. The dialog proposes the validated pack name, and as long as the
		/// chosen path is a file already in the pack the user must rename or cancel. After a
		/// successful save the new file is envelope-checked and deleted if it fails; the pack name
		/// then follows the chosen file.
		/// </summary>
		private void bcSavePack_Click(object sender, System.EventArgs e)
		{
			bool ReturnValue = true;
			int overlap = OverlapAllWithWaitCursor();
			RaldezaStatusBar.ClearAll();

			if (overlap >= 0)
			{
				RandDOptions rndOpt = _rndOptions;
        if ( rndOpt != null && !rndOpt.AllowOverlapDownload)
				{
					redrawPack();
					selectGridNode();
					RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.OverlapCMBStatus"), StatusMsgType.AppError);
					MessageBox.Show(_rmStr.GetString("PrinterPacking.OverlapCMBMessage"), _rmStr.GetString("PrinterPacking.OverlapCMBTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			string path = ValidateCmbName(this.tbPackName.Text.ToString());
			bool OKPressed = PromptForCmbFileName(_rmStr.GetString("PrinterPacking.SavePackToFile"), ref path);

      if (OKPressed && path.Length >= 1)
      {
        if (_pm.isPartPacked(path) == ReturnValue)
        {
          do
          {
            StringBuilder sbReplyString = new StringBuilder();
            sbReplyString.AppendFormat(_rmStr.GetString("PrinterPacking.CannotOverwritePackedFile"), saveFileDialog1.FileName);
            if (MessageBox.Show(this, sbReplyString.ToString(), _rmStr.GetString("PrinterPacking.RenameCMB"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            {
              return;
            }

            OKPressed = PromptForCmbFileName(_rmStr.GetString("SelectDifferentName"), ref path);

            if (!OKPressed)
            {
              return;
            }
          } while (_pm.isPartPacked(path) == ReturnValue);
        }
      }

      if (OKPressed && path.Length >= 1)
      {
				// The manual flag is cleared so setPackNameText accepts the saved file's name.
				_manualPackName = false;
				_packNameFromProgram = true;
				
        setPackNameText(path, false);
				RaldezaStatusBar.ClearAll();
				Application.DoEvents();

				if (ButtonPanelControl._buttons.BlockGui(true))
				{
					try
					{
						// Cancel is enabled only while the save runs; the finally block disables
						// it and unlocks the GUI even if the save throws.
						ButtonPanelControl._buttons.cancel_Enable(true);
						Module1.doSpdqCmd(String.Format("set modelerType {0}", _modelerInfo.ModelerType), null, 0);
           PackMethods.PackCompatInfo pc;
						bool resultSaveAndUpdate = SaveAndUpdatePack(path, buildCmbComment());
						if (ButtonPanelControl._buttons.printCanceled())
						{
							RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.MergedCanceled"));
						}
						else if (resultSaveAndUpdate == ReturnValue)
						{
							RaldezaStatusBar.SetStatusText(String.Format(_rmStr.GetString("PrinterPacking.MergedPackedCMBs"), path));
							CmbInfo cmb = new CmbInfo(path, false, -1);
							pc = _pm.envelopeCheck(cmb);
							if (pc.PackStatus != PackErrorCode.OneModelOK)
							{
								reportPackErrors(pc);
								File.Delete(path);
							}
						}
						else
						{
							RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.MergedFailed"), StatusMsgType.AppError);
						}

						if (saveFileDialog1.FileName.Length > 1)
						{
							this.setPackNameText(this.saveFileDialog1.FileName, false);
						}
					}
					finally
					{
						ButtonPanelControl._buttons.cancel_Enable(false);
						ButtonPanelControl._buttons.BlockGui(false);
					}
				}
			}
		}

		/// <summary>
		/// Copies the modeler's time-estimate factor from the insight variables into the
		/// buildTimeEstFactor variable before _pm writes the file, then refreshes the estimates if
		/// the write succeeded.
		/// </summary>
		private bool SaveAndUpdatePack(string sPackFile, string sCmbComment)
		{
			StringBuilder buildTimeEstFactor = new StringBuilder(32);
			string LID_RaldezaInsight = "modelerType";
			string LID_BldTimeEstFactor = "buildTimeEstFactor";
			Module1.doInsightCmd(string.Format("set ${0}:timeEstFactor", LID_RaldezaInsight), buildTimeEstFactor, buildTimeEstFactor.Capacity);
			Module1.doSpdqCmd(string.Format("set {0} {1}", LID_BldTimeEstFactor, buildTimeEstFactor.ToString()), null, 0);
			bool b = _pm.savePackFile(sPackFile, sCmbComment);
			if (b)
			{
				updateTimeEstimate();
			}
			return b;
		}

    /// <summary>
    /// Wired to both bcRotateModel and bcRotateModelCCW, so either one rotates counterclockwise.
    /// </summary>
    private void bcRotateModel_Click(object sender, System.EventArgs e)
    {
      this._pm.UnrestrictedPack = true;
      RotateModel(true);
    }

		/// <summary>
		/// Rotates the single selected part by the degree box value, negated for clockwise, so 90
		/// becomes -90. A selection of zero rows or of several rows only shows the error status. If
		/// _pm refuses the rotation because the part does not fit, nothing is redrawn; on success
		/// the part's grid node is removed and the whole pack is redrawn.
		/// </summary>
		private void RotateModel(bool ccw)
		{
      double rotateDegrees = (double)this.ncRotateDegrees.Value;
      if (!ccw)
      {
        rotateDegrees = 0 - rotateDegrees;
      }

			RaldezaStatusBar.ClearAll();

			// Avoid UI focus change if screen is Designjet screen 1 pack opt...
			if( ButtonPanelControl._buttons.Context == CommandContext.PackOpt )
			{
				lvPackList.Focus();
			}
			int lvselect = lvPackList.SelectedIndices.Count;
			if (lvselect != 1)
			{
				if (lvselect < 1)
				{
					RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.SelectOneToRotate"), StatusMsgType.AppError);
				}
				else
				{
					RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.SelectOneToRotate"), StatusMsgType.AppError);
				}
			}
			else
			{
				ListViewItem lvi;
				lvi = lvPackList.SelectedItems[0];
        String itemModelIndex = lvi.SubItems[0].Text;
				if (!_pm.doRotateModel(itemModelIndex, rotateDegrees))
        {
				RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.CouldNotFitRotate"), StatusMsgType.AppError);
				}
				else
				{
					int removeID = int.Parse(itemModelIndex);
						packingGridControl1.removeModelFromGrid(removeID);
					int redrawPosition = lvi.Index;
					OverlapAllWithWaitCursor();
					redrawPack();
					selectGridNode();
					_pm.resetListPck();
          selectGridNode();
				}
			}
		}
    

    /// <summary>
    /// Shows the cumulative build time as whole hours, the culture's time separator and zero-padded
    /// minutes; hours are not capped at 24. Example: 9000 s gives 2 hours and 30 minutes, and 90000
    /// s gives 25 hours and 00, because TimeSpan.Minutes ignores whole days and hours. Volumes are
    /// converted to display units and shown with N2 and the unit text.
    /// </summary>
    private void updateTimeEstimate()
    {
			TimeSpan timeEstimate = new System.TimeSpan(0, 0, (int)_pm.CumulativeBuildTime);
			int hours = (int)_pm.CumulativeBuildTime / 3600;
			string separator = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
			lcTimeEstimate.Text = string.Format("{0:D1}{1}{2:D2}", hours, separator, timeEstimate.Minutes);

			double partVolInDU = _displayUnits.VolumeToDisplayUnits(_pm.CumulativePartVolume);
			double supVolInDU = _displayUnits.VolumeToDisplayUnits(_pm.CumulativeSupportVolume);

			string cubicVolUnitsInDU = _displayUnits.CubicVolumeUnits;
			StringBuilder formattedVol = new StringBuilder();
			formattedVol.AppendFormat("{0} {1}", partVolInDU.ToString("N2"), cubicVolUnitsInDU);
			string displayPartVol = formattedVol.ToString();
			StringBuilder fmtSupVol = new StringBuilder();
			fmtSupVol.AppendFormat("{0} {1}", supVolInDU.ToString("N2"), cubicVolUnitsInDU);
			string displaySupVol = fmtSupVol.ToString();

			lbPartVolume.Text = displayPartVol;
			lbSupportVolume.Text = displaySupVol;
		}

		/// <summary>
		/// Sets the cmb filename in the gui
		/// </summary>
		/// <param name="fullPath">The full pathname</param>
		/// <param name="addPackPrefix"></param>
		private void setPackNameText(string fullPath, bool addPackPrefix)
		{
			// Nothing changes once the name was typed by hand. Otherwise .gz and .cmb are removed
			// from the file name, and with addPackPrefix the prefix Pack_ is added unless the name
			// already starts with it, compared case-sensitively over five characters. Example:
			// C:\jobs\wheel.cmb.gz becomes Pack_wheel, and Pack_wheel stays Pack_wheel.
			// ValidateChildren then runs tbPackName_Validating, which copies the name into
			// _pm.PackName.
			bool IsTrue = true;
			StringBuilder packNameBuf = new StringBuilder(200);

			//
			// Don't change the cmbName if user has done so manually
			//
			if(_manualPackName != IsTrue)
			{
				string separator;

				_packNameFromProgram = true;

				separator = Path.GetFileName(fullPath);
				if(separator.EndsWith("gz", true, System.Globalization.CultureInfo.InvariantCulture))
				{
					// strip the double extension (.cmb.gz)...
					separator = Path.GetFileNameWithoutExtension(separator);
				}
				if(separator.EndsWith("cmb", true, System.Globalization.CultureInfo.InvariantCulture))
				{
					// strip the double extension (.cmb.gz)...
					separator = Path.GetFileNameWithoutExtension(separator);
				}

        int match = String.Compare("Pack_", 0, separator, 0, 5);
        if (addPackPrefix == IsTrue && match != 0)
        {    // do not duplicate prefix if packed cmb already has pack_
          packNameBuf.Append("Pack_");
        }
				packNameBuf.Append(separator);

				tbPackName.Text = packNameBuf.ToString();
				this.ValidateChildren();
			}
		}
        
    private void lvPackList_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // A change that starts in the list (source 0) is marked as source 2 and pushed to the grid;
      // during selectedPartsChanged (source 1) nothing is pushed back.
      if( _selectionSource == 0)
      {
        _selectionSource = 2;
      }
      
      if( _selectionSource == 2 )
      {
        selectGridNode();
      }
    }

		public int getPackCount()
		{
			return _pm.PartCount();
		}

		public string getPackName()
		{
			return _pm.PackName;
		}

    public double getCumulativeBuildTime(int index)
    {
      // Returns the stored timeEstimate of the one part at index, a position in _pm._cmbList.
      return this._pm._cmbList[index].timeEstimate;
    }

    public String getCmbFile(int index)
    {
      return this._pm._cmbList[index].fullPath;
    }

    private void autoPackCenter()
    {
			bool IsTrue = true;
      StringBuilder singleValueBuf = new StringBuilder(24);
      Module1.doInsightCmd("set ::autoCenterToolpath", singleValueBuf, singleValueBuf.Capacity);
      // Centring is on only when the autoCenterToolpath variable reads exactly true and the user's
      // auto-centre option is set.
      if( singleValueBuf.ToString().Equals("true") && _autoPackCenter == IsTrue)
      {
        this._pm.packAtCenter(true);
      }
      else
      {
        this._pm.packAtCenter(false);
      }
    }
    
    /// <summary>
    /// Compares the pack's slice height with the current layer resolution within 0.0001, dividing
    /// by 25.4 when the display units are mm. Example: a resolution of 0.254 mm becomes 0.01 and
    /// matches a pack slice height of 0.01.
    /// </summary>
    private bool isPackCompatible()
    {
			bool READY = true;
      //for slice height, the printer / modeler name comes via the status block in the model server
      //but the layer resolution comes through the insight command vector instead.
      double layerResolution = double.Parse(_layerResolution.layerResolution);

      if (_displayUnits.Units.Equals("mm"))
        layerResolution = layerResolution / 25.40;
			if (Math.Abs(_pm.PackSliceHeight - layerResolution) > 0.0001)
      {
        READY = false;
      }
      return READY;
    }
    
    /// <summary>
    /// Rebuilds each part's bounding box from where the grid currently draws it, the inverse of
    /// drawModel. Example: centre (50, 100) pixels, factor 25, drawn height 200 and a 2 x 4 box
    /// give y 200 - 100 = 100 and the origin (2 - 1, 4 - 2) = (1, 2). The z values are kept.
    /// bcRepack_Click calls this after a failed repack so _pm matches the drawing.
    /// </summary>
    private void updateCmbBBoxes()
    {
      double[,] bbox;
      double[,] newbbox;
      int count=-1;
        
      foreach (ListViewItem lvi in lvPackList.Items)
      {
        count++;
				int number;
				double xLength, yLength;
				double originX, originY;
        double displayHeight;

        bbox = _pm.BBoxAt(count);
        newbbox = new double[2,3];
        number = int.Parse(lvi.SubItems[0].Text);
        PointF ptf = new System.Drawing.PointF();
        ptf = packingGridControl1.findCurrentLocation(number);
        
				xLength = bbox[1, 0] - bbox[0, 0];
				yLength = bbox[1, 1] - bbox[0, 1];

        originX = (double)ptf.X / (double)_sizingFactor - xLength * 0.5;
        displayHeight = (float)(_envelopePixel*_hw);
        ptf.Y = (float)(displayHeight - ptf.Y);
        originY = (double)ptf.Y / (double)_sizingFactor - yLength * 0.5;       

        newbbox[0, 0] = originX ;
        newbbox[0, 1] = originY ;
        newbbox[1, 0] = newbbox[0, 0] + xLength;
        newbbox[1, 1] = newbbox[0, 1] + yLength;
        newbbox[0, 2] = bbox[0, 2];
        newbbox[1, 2] = bbox[1, 2];
        _pm.SetBBoxAt(count, newbbox);
      }
    }
        
    private void selectGridNode()
    {
      // _selectionSource stays at 2 while each row's selected state is copied to the grid node
      // with the same model number, and is set back to 0 at the end.
      _updatePackedList = false;
      _selectionSource = 2;
      
      foreach (ListViewItem lvi in lvPackList.Items)
      {
        // select in the gui first
        String gridNodeName = lvi.SubItems[0].Text;
        packingGridControl1.selectGridNode(gridNodeName, lvi.Selected);
      }
      
      if( _selectionSource == 2 )
      {
        _selectionSource = 0; 
      }
		}

    private void bcClearPack_Click(object sender, System.EventArgs e)
    {
			RaldezaStatusBar.ClearAll();
			this.ClearPack();

      // remove the tempory cmbs made by additional part packing...
      int i = _tmpCmbList.Count - 1;
      if (i >= 0)
      {
        do
        {
          string tempCmb = _tmpCmbList[i] as String;
          if (File.Exists(tempCmb))
          {
            File.Delete(tempCmb);
          }
          i--;
        } while (i >= 0);
      }
      if (_tmpCmbList.Count > 0)
      {
        _tmpCmbList.Clear();
      }
    }

    private void bcPackOptions_Click(object sender, System.EventArgs e)
    {
			// Edits gutter, auto print, auto centre and overlap download in one dialog. Its single
			// XY gutter replaces both _gutterX and _gutterY. When the gutter changed, SetGutter is
			// sent and the pack redrawn before _pm receives the new gutter through
			// printerDimensions.
			PackOptions packOptions = new PackOptions(_displayUnits);

			packOptions.XYGutter = _gutterX;
			packOptions.AutoPrint = _autoPrint;
			packOptions.AutoCenter = _autoPackCenter;

			RandDOptions rndOpt = _rndOptions;
      if (null != rndOpt)
        packOptions.AllowOverlapDownload = rndOpt.AllowOverlapDownload;
      else
        packOptions.AllowOverlapDownload = false;

			
			if (packOptions.ShowDialog() == DialogResult.Cancel)
			{
				RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.PackOptionsChangeCancel"));
			}
			else
			{
        if (packOptions.XYGutter != _gutterX)
        {
          double gutterX = packOptions.XYGutter;
          Module1.doSpdqCmd(String.Format("SetGutter {0}", gutterX.ToString(System.Globalization.CultureInfo.InvariantCulture)), null, 0);
          OverlapAllWithWaitCursor();
          redrawPack();
          selectGridNode();
        }
        
				double XYGutter = packOptions.XYGutter;
				_gutterX = XYGutter;
				_gutterY = XYGutter;
        
				_autoPrint = packOptions.AutoPrint;
				_autoPackCenter = packOptions.AutoCenter;

				// set the gutter for pm
				_pm.printerDimensions(_envelopeHeight, _envelopeWidth, XYGutter, XYGutter);
				if (null != rndOpt)
				{
					rndOpt.SetAllowOverlapDownload(this, packOptions.AllowOverlapDownload);
				}
      }
    }

    private void bcCmbInfo_Click(object sender, System.EventArgs e)
    {
			// Only the first selected part is shown; with no selection nothing happens.
			if (this.lvPackList.SelectedIndices.Count > 0)  // An item is selected
			{
				CmbInfo cmb = this._pm._cmbList[this.lvPackList.SelectedIndices[0]];
				CmbInfoDlg cmbInfo = new CmbInfoDlg(cmb, this._displayUnits, new BuildModeStringHandler(this.mapBuildModeToDisplayString));
				cmbInfo.ShowDialog();
			}
		}

		private bool isPartPacked(string cmbPath)
		{
			return _pm.isPartPacked(cmbPath);
		}

		private delegate void UpdateEnvelopeSizeDelegate();
		/// <summary>
		/// Shows the envelope size in display units with the culture's default number of decimals
		/// (the F format) and a unit suffix. The reply is split like the build limit in
		/// ModelerTypeChangeHandler, using tokens 1 and 2. The marshalled call goes through Invoke
		/// because it can be reached from ModelerTypeChangeHandler.
		/// </summary>
		private void UpdateEnvelopeSize()
	{
			if (InvokeRequired)
			{
				Invoke(new UpdateEnvelopeSizeDelegate(UpdateEnvelopeSize));
				return;
			}
			string buildEnvelope = "";
			double xEnv, yEnv;
			StringBuilder xBuildEnv = new StringBuilder(100);
			char[] SplitChar = { ' ' };
			Module1.doInsightCmd("set $::modelerType:envelope", xBuildEnv, xBuildEnv.Capacity);
			string[] buildEnv = xBuildEnv.ToString().Split(SplitChar);
			xEnv = double.Parse(buildEnv[1], CultureInfo.InvariantCulture);
			yEnv = double.Parse(buildEnv[2], CultureInfo.InvariantCulture);
			xEnv = _displayUnits.LengthToDisplayUnits(xEnv);
			yEnv = _displayUnits.LengthToDisplayUnits(yEnv);
			DisplayUnits displayUnits = _displayUnits;
			if (null != displayUnits)
			{
				if (displayUnits.Units.Equals("inches"))
				{
					buildEnvelope = _rmStr.GetString("UnitStringIn");
				}
				else
				{
					buildEnvelope = _rmStr.GetString("UnitStringMm");
				}
			}
			this.xEnvSize.Text = String.Format("{0:F} {1}", xEnv, buildEnvelope);
			this.yEnvSize.Text = String.Format("{0:F} {1}", yEnv, buildEnvelope);
		}

		public List<CmbInfo> GetCmbList()
		{
			return _pm._cmbList;
		}

		/// <summary>
		/// Returns the first row whose first column equals sText exactly, compared ordinally, or
		/// null when no row matches.
		/// </summary>
		public ListViewItem FindInListView(ListView lv, string sText)
    {
      ListViewItem lviRtn = null;

			foreach (ListViewItem lvi in lv.Items)
			{
				if (string.Equals(lvi.SubItems[0].Text, sText))
				{
					lviRtn = lvi; 
					break;
				}
			}
      return lviRtn;
    }

    /// <summary>
    /// Passes the name through ValidateFileName.GetValidName in a StringBuilder, which may change
    /// it in place, and shows an error status when the name was truncated. _packNameFromProgram is
    /// true only during the call and is false afterwards, even if the call throws.
    /// </summary>
    private string ValidateCmbName(string cmbName)
    {
      string oldPath = cmbName.ToString(); 
      StringBuilder sbCmbName = new StringBuilder();

      try
			{
        _packNameFromProgram = true;
        sbCmbName.Append(oldPath);
        if (ValidateFileName.GetValidName(sbCmbName) == CmbFileNameValid.TruncatedName)
        {
          RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.TruncatedName"), StatusMsgType.AppError);
        }
      }
      finally
      {
        _packNameFromProgram = false;
      }
      return sbCmbName.ToString();
    }

		private void tbPackName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (tbPackName.Text.Length >= 1)
      {
			  string oldPath = tbPackName.Text;
			  // If validation changes the text, the assignment raises TextChanged while
			  // _packNameFromProgram is already false again, so tbPackName_TextChanged marks the
			  // name as manual.
			  tbPackName.Text = this.ValidateCmbName(oldPath);
			  _pm.PackName = tbPackName.Text;
      }
		}

    private void tbPackName_TextChanged(object sender, System.EventArgs e)
    {
      // A change made by code uses up the flag, one change per setting; any other change marks the
      // name as typed by hand until resetPackVariables or a save clears the mark.
      if (_packNameFromProgram != true)
      {
        _manualPackName = true;
      }
      else
      {
        _packNameFromProgram = false;
      }
    }

    /// <summary>
    /// Builds one error message box for a failed status, filled with the pack and file values, and
    /// clears the status bar before showing it. The connect, download-status, envelope and cancel
    /// statuses start a new writer and switch the caption. PartsNamesExceedLimit, and statuses
    /// without a case, show an empty message under the default caption.
    /// </summary>
    private void reportPackErrors(PackCompatInfo packInfo)
    {
      if (packInfo.PackStatus != PackErrorCode.OneModelOK)
      {
				string units;
				double x;

				System.IO.StringWriter sw = new System.IO.StringWriter();
        string caption = _rmStr.GetString("PrinterPacking.CouldNotAddCMBTitle");

				if (_displayUnits.Units.Equals("inches"))
				{
					units = _rmStr.GetString("UnitStringIn");
				}
				else
				{
					units = _rmStr.GetString("UnitStringMm");
				}

        switch (packInfo.PackStatus)
        {
          case PackErrorCode.MissingCMBDimsOrPartCount:
            sw.WriteLine(_rmStr.GetString("PrinterPacking.MissingCMB"));
            break;

          case PackErrorCode.CMBTypeMismatch:
            sw.WriteLine(_rmApp.GetString("PrinterPacking.TypeIncompatible"));
            sw.WriteLine();
						sw.WriteLine(_rmApp.GetString("PrinterPacking.PrinterType"), Modeler.DisplayTypeFromInternalMType(packInfo.ModelerPrereq));
						sw.WriteLine(_rmApp.GetString("PrinterPacking.PrinterTypeCMB"), Modeler.DisplayTypeFromInternalMType(packInfo.CMBActual));
            break;

          case PackErrorCode.CMBModelFormulationIncompat:
            sw.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlNotAvailable"));
            sw.WriteLine();
            sw.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlSystem"), packInfo.ModelerPrereq);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlCMB"), packInfo.CMBActual);
            break;

          case PackErrorCode.CMBLayerResolutionIncompat:
            // Both values are parsed with invariant culture and converted from file units to
            // display units before being printed with three decimals.
            double displayUnitsCMB = double.Parse(packInfo.CMBPrereq, CultureInfo.InvariantCulture);
            double displayUnitsPrinter = double.Parse(packInfo.CMBActual, CultureInfo.InvariantCulture);

            sw.WriteLine(_rmStr.GetString("PrinterPacking.LayerIncompatible"));
            sw.WriteLine();

						double displayCMB = _displayUnits.LengthToDisplayUnits(displayUnitsCMB);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.LayerPack"), displayCMB.ToString("f3"), units);

						double displayPrinter = _displayUnits.LengthToDisplayUnits(displayUnitsPrinter);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.LayerCMB"), displayPrinter.ToString("f3"), units);
            break;

          case PackErrorCode.CMBModelTypeIncompat:
            sw.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlNotCompatible"));
            sw.WriteLine();
            sw.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlPack"), packInfo.CMBPrereq);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlCMB"), packInfo.CMBActual);
            break;

          case PackErrorCode.CMBSupportTypeIncompat:
            sw.WriteLine(_rmStr.GetString("PrinterPacking.SupportMatIncompatible"));
            sw.WriteLine();
            sw.WriteLine(_rmStr.GetString("PrinterPacking.SupportMatlPack"), packInfo.CMBPrereq);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.SupportMatlCMB"), packInfo.CMBActual);
            break;

          case PackErrorCode.CMBPartTipSizeIncompat:
            sw.WriteLine(_rmStr.GetString("PrinterPacking.PartTipIncompatible"));
            sw.WriteLine();
            sw.WriteLine(_rmStr.GetString("PrinterPacking.PartTipPack"), packInfo.CMBPrereq);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.PartTipCMB"), packInfo.CMBActual);
            break;

          case PackErrorCode.CMBSupportTipSizeIncompat:
            sw.WriteLine(_rmStr.GetString("PrinterPacking.SupportTipIncompatible"));
            sw.WriteLine();
            sw.WriteLine(_rmStr.GetString("PrinterPacking.SupportTipPack"), packInfo.CMBPrereq);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.SupportTipCMB"), packInfo.CMBActual);
            break;

          case PackErrorCode.CMBBuildModeIncompat:
            sw.WriteLine(_rmStr.GetString("PrinterPacking.BuildModeIncompatible"));
            sw.WriteLine();

            string buildModeDisplayPacked = mapBuildModeToDisplayString(packInfo.CMBPrereq);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.BuildModePack"), buildModeDisplayPacked);
            string buildModeDisplayCmb = mapBuildModeToDisplayString(packInfo.CMBActual);
            sw.WriteLine(_rmStr.GetString("PrinterPacking.BuildModeCMB"), buildModeDisplayCmb);
            break;

          case PackErrorCode.PartsOverlap:
					case PackErrorCode.CannotFit:   // From PackMethods: no place in pack for part
            sw.WriteLine(_rmStr.GetString("PrinterPacking.CMBNotFitTitle"));
            sw.WriteLine();
            // display x, y information if this was because of model not fitting in envelope,
            // otherwise the generic text is enough.
            if (packInfo.CMBMismatch)
            {
							x = _displayUnits.LengthToDisplayUnits(packInfo.CmbXSize);
              sw.Write(_rmStr.GetString("PrinterPacking.CMBSizeTitle"));
              sw.Write(_rmStr.GetString("PrinterPacking.CMBSizeX"), x.ToString("f3"), units);
              sw.Write("   ");
							double yDimDisp = _displayUnits.LengthToDisplayUnits(packInfo.CmbYSize);
              sw.WriteLine(_rmStr.GetString("PrinterPacking.CMBSizeY"), yDimDisp.ToString("f3"), units);
            }
            break;
            
          case PackErrorCode.PriorVersionCmb:
            sw.WriteLine( _rmStr.GetString("PrinterPacking.PriorVersionMsg"), packInfo.CMBActual);
            break;

          case PackErrorCode.CouldNotConnectToModer: // couldn't connect to printer....
            sw = new System.IO.StringWriter();
            caption = _rmApp.GetString("PrinterPacking.PrintFailed");
            sw.WriteLine(_rmApp.GetString("PrinterPacking.UnableToConnectMsg"));
            break;

					case PackErrorCode.DownloadedStatusOnModeler: // server has downloaded status
						sw = new System.IO.StringWriter();
            caption = _rmApp.GetString("PrinterPacking.PrintFailed");
            sw.WriteLine(_rmApp.GetString("PrinterPacking.PrintDownloadFailed"));
            break;

          case PackErrorCode.CMBOutsideEnvelopeOrMissingEnvelope:
					case PackErrorCode.CMBXOutsideEnvelope:
					case PackErrorCode.CMBYOutsideEnvelope:
					case PackErrorCode.CMBXYOutsideEnvelope:
					case PackErrorCode.CMBZOutsideEnvelope:  // from PrinterQS: bbox in pack > Modeler build envelope
            sw = new System.IO.StringWriter();
            caption = _rmApp.GetString("PrinterPacking.PrintFailed");
            sw.WriteLine(_rmApp.GetString("PrinterPacking.CMBOutsideEnvelope"));
            // display x, y information if this was because of model not fitting in envelope,
            // otherwise the generic text is enough.
            if (packInfo.CMBMismatch)
            {
              sw.WriteLine();
              // The generic envelope status prints both sizes; the axis statuses print one size,
              // with the raw unit name from _displayUnits.Units instead of the localized unit
              // string.
              if (packInfo.PackStatus == PackErrorCode.CMBOutsideEnvelopeOrMissingEnvelope)
              {
							x = _displayUnits.LengthToDisplayUnits(packInfo.CmbXSize);
              sw.Write(_rmStr.GetString("PrinterPacking.CMBSizeTitle"));
              sw.Write(_rmStr.GetString("PrinterPacking.CMBSizeX"), x.ToString("f3"), units);
              sw.Write("   ");
							double yDimDisp = _displayUnits.LengthToDisplayUnits(packInfo.CmbYSize);
              sw.WriteLine(_rmStr.GetString("PrinterPacking.CMBSizeY"), yDimDisp.ToString("f3"), units);
              }
						else if ((packInfo.PackStatus == PackErrorCode.CMBXOutsideEnvelope)||(packInfo.PackStatus == PackErrorCode.CMBXYOutsideEnvelope))
						{
							x = _displayUnits.LengthToDisplayUnits(packInfo.CmbXSize);
							sw.Write(_rmApp.GetString("PrinterPacking.CMBXOutsideOfEnvelope"), x.ToString("f3"), _displayUnits.Units);
						}
						else if ((packInfo.PackStatus == PackErrorCode.CMBYOutsideEnvelope)||(packInfo.PackStatus == PackErrorCode.CMBZOutsideEnvelope))
						{
							double d = _displayUnits.LengthToDisplayUnits(packInfo.CmbYSize);
							sw.Write(_rmApp.GetString("PrinterPacking.CMBYOutsideOfEnvelope"), d.ToString("f3"), _displayUnits.Units);
						}
            }
						break;
					
          case PackErrorCode.CanceledByOperator: // download canceled, 
            sw = new System.IO.StringWriter();
            caption = _rmApp.GetString("PrinterPacking.PrintCanceledTitle");
            sw.WriteLine(_rmApp.GetString("PrinterPacking.PrintCanceledMsg"));
            break;
            
          case PackErrorCode.PartsNamesExceedLimit:
            break;

					case PackErrorCode.ModelerMaxCount:	// Count Limit
						sw.WriteLine(_rmStr.GetString("PrinterPacking.MaxCountLimit"), packInfo.ModelerPrereq);
						break;

        } // end switch (pc.packStatus)

				RaldezaStatusBar.ClearAll();
				MessageBox.Show(sw.ToString(), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
		}

		/// <summary>
		/// Convert the Insight build mode into the Raldeza build type, and return a translated string
		/// </summary>
		/// <param name="buildMode">The cmb string</param>
		/// <returns>Translated string</returns>
		private string mapBuildModeToDisplayString(string buildMode)
    {
			// The file's build mode token must match exactly, including case; draft and hsdraft
			// share one display string, and any other token maps to BuildModeNone.
			string displayBuildMode;

			if (buildMode.Equals("fine"))
			{
				displayBuildMode = _rmStr.GetString("PrinterPacking.BuildModeFine");
			}
			else if (buildMode.Equals("bri"))
			{
				displayBuildMode = _rmStr.GetString("PrinterPacking.BuildModeBrick");
			}
			else if (buildMode.Equals("brs"))
			{
				displayBuildMode = _rmStr.GetString("PrinterPacking.BuildModeFineBrick");
			}
			else if (buildMode.Equals("draft"))
			{
				displayBuildMode = _rmStr.GetString("PrinterPacking.BuildModeDraft");
			}
			else if (buildMode.Equals("hsdraft"))
			{
				displayBuildMode = _rmStr.GetString("PrinterPacking.BuildModeDraft");
			}
			else if (buildMode.Equals("normal"))
			{
				displayBuildMode = _rmStr.GetString("PrinterPacking.BuildModeNormal");
			}
			else if (buildMode.Equals("thinwall"))
			{
				displayBuildMode = _rmStr.GetString("PrinterPacking.BuildModeThinwall");
			}
			else
			{
				displayBuildMode = _rmStr.GetString("PrinterPacking.BuildModeNone");
			}

			return displayBuildMode;
    }

    
		// Called from the packing grid when the grid selection changes.
		// input is a list with the grid node names of the models that are now selected.

    private void selectedPartsChanged(ArrayList gridSelections)
    {
      //
      // deselect all the items in the pack view
      // if they are selected...
      //
      _selectionSource = 1;
      // Source 1 during the update keeps lvPackList_SelectedIndexChanged from sending the
      // selection back to the grid. Grid names are matched against the first column from last to
      // first, and names with no row are skipped.
      lvPackList.SelectedItems.Clear();
      
      //
      // select the items that need to be selected...
      //
      for(int i=(gridSelections.Count-1); i>=0; i--)
      {
				if (ButtonPanelControl._buttons.Context == CommandContext.PackOpt)
				{
					lvPackList.Focus();
				}
        ListViewItem foundItem = FindInListView(lvPackList, gridSelections[i].ToString());
        if (null != foundItem)
          foundItem.Selected = true;
      }

      _selectionSource = 0;

    }    

    /// <summary>
    /// Converts the drag from pixels to envelope units, flipping y, sends one MoveCmb command per
    /// selected part, and then shifts the stored bounding boxes by the same amount. Example: a drag
    /// of (50, -25) pixels at factor 25 becomes (2, 1), because dragging up on the screen is
    /// positive y in the envelope. Shift is switched off before the move.
    /// </summary>
    private void selectedPartsMoved(PointF displace)
    {
      ArrayList gridEntries = new ArrayList();
      RaldezaStatusBar.ClearAll();
			Cursor = Cursors.WaitCursor;
			_pm.Shift = false;
      // Build a list of the models that need to be shifted..
			foreach (ListViewItem lvi in lvPackList.SelectedItems)
			{
				gridEntries.Add(lvi.SubItems[0].Text);
			}
      
      float sendDisplaceX = displace.X / _sizingFactor;
      float sendDisplaceY = -displace.Y / _sizingFactor;

      this.Cursor = Cursors.WaitCursor;

      for(int i=0; i<gridEntries.Count; i++)
      {
        StringBuilder MoveCmDCmd = new StringBuilder();
        StringBuilder moveCmdResult = new StringBuilder(200);
        MoveCmDCmd.AppendFormat("MoveCmb {0} {1} {2}", gridEntries[i], sendDisplaceX.ToString(CultureInfo.InvariantCulture), sendDisplaceY.ToString(CultureInfo.InvariantCulture));
				Module1.doSpdqCmd(MoveCmDCmd.ToString(), moveCmdResult, moveCmdResult.Capacity);
      }
			moveCmbBBoxes(sendDisplaceX, sendDisplaceY);
			OverlapAllWithWaitCursor();
			redrawPack();
			selectGridNode();
			_pm.resetListPck();
			this.Cursor = Cursors.Arrow;
		}
    
    private void gbcPackPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {    
			// Kick off the packpanel size + draw initialization
      bool IsTrue = true;
      // Only the first paint rescales the window; later size changes arrive through
      // packPanel_Resize. Every paint copies the list selection to the grid again.
      if (_firstPaint == IsTrue)
      {
      _firstPaint = false;
        rescalePackWindow(false);      
      }
      
      // Paint the PackList
      this.selectGridNode();
    }


		/// <summary>
		/// Adds the drag offset, in envelope units, to x and y of each selected part's box and
		/// keeps its size and z. The row index is used as the _pm index.
		/// </summary>
		private void moveCmbBBoxes(float dragX, float dragY)
    {
      double[,] bbox, newbbox;
      double bboxWidth, bboxHeight;
      foreach (ListViewItem lvi in this.lvPackList.SelectedItems)
      {
        int count = lvi.Index;

        bbox = _pm.BBoxAt(count);   // read
        newbbox = new double[2, 3];
        bboxWidth = bbox[1, 0] - bbox[0, 0];
        bboxHeight = bbox[1, 1] - bbox[0, 1];

        newbbox[0, 0] = bbox[0, 0] + dragX;
        newbbox[0, 1] = bbox[0, 1] + dragY;
        newbbox[1, 0] = newbbox[0, 0] + bboxWidth;
        newbbox[1, 1] = newbbox[0, 1] + bboxHeight;
        newbbox[0, 2] = bbox[0, 2];
        newbbox[1, 2] = bbox[1, 2];
        _pm.SetBBoxAt(count, newbbox);
      }
		}

		private int getBuildNumber()
		{
			// Only the revision part of the entry assembly's version is used; RestoreSettings
			// compares it to decide whether the saved don't-show flag still applies.
			return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Revision;
		}

		private void bcRotateModelCW_Click(object sender, System.EventArgs e)
    {
      _pm.UnrestrictedPack = true;
      RotateModel(false);
    }

		/// <summary>
		/// Joins the program part and the comment box text with the five-exclamation separator that
		/// parseCmbComment and addModelToGui split on. Example: prog and note give prog!!!!!note.
		/// </summary>
		private string buildCmbComment()
		{
			StringBuilder cmbFileComment = new StringBuilder();

			cmbFileComment.AppendFormat("{0}!!!!!{1}", _prgCmbComment, this.cmbComment.Text.ToString());
			return cmbFileComment.ToString();
		}

		/// <summary>
		/// Without a separator the whole text becomes both the program part and the initial user
		/// comment. With one, the text before it is the program part and the text after it is the
		/// user part. Example: a!!!!!b has length 7 and the separator at index 1, so the user part
		/// length is 7 - 1 - 5 = 1 and the user part is b.
		/// </summary>
		private void parseCmbComment(string cmbFileComment)
		{
			int nIndex;
			string csSep = "!!!!!";

			nIndex = cmbFileComment.IndexOf(csSep);
			if (nIndex < 0)
			{
				_prgCmbComment = String.Copy(cmbFileComment);
				_initialUserComment = String.Copy(cmbFileComment);
			}
			else
			{
				_prgCmbComment = cmbFileComment.Substring(0, nIndex);
				int cmbTextLen = cmbFileComment.Length - nIndex - csSep.Length;
				_initialUserComment = cmbFileComment.Substring(csSep.Length + nIndex, cmbTextLen);
			}
		}

		/// <summary>
		/// Compares the comment box with the user comment read from the first file. On a change,
		/// the program part is reset to the application's own text and true is returned, which
		/// makes PackingOp merge.
		/// </summary>
		private bool userCommentChanged()
		{
			bool changed = false;

			if (0 != String.Compare(_initialUserComment, this.cmbComment.Text.ToString()))
			{
				if( RaldezaUtil.GetApplicationID() == ApplicationID.Designjet )
				{
					_prgCmbComment = _rmApp.GetString("PrinterPacking.FileWrittenByDesignjet");
				}
				else if(RaldezaUtil.GetApplicationID() != ApplicationID.CatalystEX)
				{
					_prgCmbComment = _rmApp.GetString("PrinterPacking.FileWrittenBy");
				}
				else 
				{                                            
					_prgCmbComment = "";
				}
				changed = true;
			}
			return changed;
		}

		private void bcShowCmbComment_Click(object sender, System.EventArgs e)
		{
			PackComment dlgPackComment = new PackComment();

			dlgPackComment.UserComment = this.cmbComment.Text;
			// The comment box itself is disabled, so this dialog is the only way the user edits
			// the comment; cancel keeps the old text.
			if (dlgPackComment.ShowDialog() == DialogResult.OK)
			{
				this.cmbComment.Text = dlgPackComment.UserComment.ToString();
			}
		}

		/// <summary>
		/// Centring is chosen by autoPackCenter before _pm repacks every part. On failure the boxes
		/// are rebuilt from the grid so _pm matches the drawing. The status text is cleared except
		/// in the single-part PostAddMergeNeeded case, where it keeps the add message written just
		/// before by bcAddModel_Click.
		/// </summary>
		private void bcRepack_Click(object sender, System.EventArgs e)
		{
			if( _pm.PartCount() != 1 || !_pm.PostAddMergeNeeded)
			{
				RaldezaStatusBar.ClearAll();
			}
			Cursor = Cursors.WaitCursor;
			autoPackCenter();

			// Start over on single model pack if pack fails on
			// part added before PostAddMergeNeeded flag was fixed.
			if (!_pm.autoPackJob())
			{
				RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.CouldNotRepack"), StatusMsgType.AppError);
				updateCmbBBoxes();
			}

			_pm.Shift = true;
			OverlapAllWithWaitCursor();
			redrawPack();
			selectGridNode();
			Cursor = Cursors.Arrow;
		}

		private void bcCenterPack_Click(object sender, System.EventArgs e)
		{
			RaldezaStatusBar.ClearAll();
			// _pm recentres the pack; the overlap check, redraw and selection refresh then show
			// the new positions.
			_pm.autoCenterJob();
			OverlapAllWithWaitCursor();
			redrawPack();
			selectGridNode();
		}

		/// <summary>
		/// Shows the max-count error box first when that limit stopped the copies, then a status:
		/// none added, some added (as an error, with the count), or all added. Example: 2 of 5
		/// formats NotAllCopiesAddedToPack with 2.
		/// </summary>
		private void reportCopyNumber(int numCopies, int copiesRequested, PackCompatInfo packCompat)
		{
			StringBuilder sbRC = new StringBuilder();

			if( packCompat.PackStatus == PackErrorCode.ModelerMaxCount )
			{
				reportPackErrors(packCompat);
				Application.DoEvents();
			}

			if (numCopies == 0)
			{
				sbRC.Append(_rmStr.GetString("PrinterPacking.CouldNotAddCopy"));
				RaldezaStatusBar.SetStatusText(sbRC.ToString(), StatusMsgType.AppError);
			}
			else if (numCopies < copiesRequested)
			{
				string title;
				if (numCopies == 1)
				{
					title = _rmStr.GetString("PrinterPacking.OnlyOneCopyAddedToPack");
				}
				else
				{
					title = _rmStr.GetString("PrinterPacking.NotAllCopiesAddedToPack");
				}
				sbRC.AppendFormat(title, numCopies);
				RaldezaStatusBar.SetStatusText(sbRC.ToString(), StatusMsgType.AppError);
			}
			else
			{
				string title;
				if (numCopies == 1)
				{
					title = _rmStr.GetString("PrinterPacking.OneCopyAddedToPack");
				}
				else
				{
					title = _rmStr.GetString("PrinterPacking.CopiesAddedToPack");
				}
				sbRC.AppendFormat(title, numCopies);
				RaldezaStatusBar.SetStatusText(sbRC.ToString());
			}
		}

		/// <summary>
		/// Asks only while the don't-show flag is off, and No means the file is excluded. The
		/// dialog's don't-show answer is kept and later saved by SaveSettings; while the flag is
		/// on, prior-version files are included without asking.
		/// </summary>
		private bool ExcludePriorVersionCmb(String cmbSWVersion)
		{
			bool exclude = false;
			if (!_dontShowPriorVersionDlg)
			{
				PriorVersionDlg PriorVersionDlg = new PriorVersionDlg();
				DialogResult result = PriorVersionDlg.ShowDialog();
				exclude = ((result == DialogResult.No) ? true : false);
				_dontShowPriorVersionDlg = PriorVersionDlg.getDontShowAgain();
			}
			return exclude;
		}

		private void PrinterPackingControl_Load(object sender, System.EventArgs e)
		{
			Graphics graphics = CreateGraphics();
			// At exactly 96 DPI both columns are narrowed by fixed amounts; at other DPIs the
			// resource widths are kept.
			if (graphics.DpiX == 96)
			{
				colNumber.Width -= 5;
				colName.Width -= 15;
			}
		}

		/// <summary>
		/// Called by LordaRenFrame's CustomForm receiving the key to the View (Pack Options)
		/// </summary>
		/// <param name="msg">The 'keyDown' message containing the FormsKey enum</param>
		/// <param name="key">The key</param>
		/// <returns>True if the key was processed</returns>
		public bool ProcessAccelKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys key)
		{
      // A key that belongs to an entry or grid widget holding it is left to that widget, so Delete
      // typed there does not remove parts. Otherwise Delete removes the selected parts and returns
      // true, and any other key returns false.
      bool ReturnValue = true;
			bool retVal = false;
      if( (RaldezaUtil.IsEntryWidgetKey( key) && RaldezaUtil.IsEntryOrGridWidget()))
		  {
        return false;
      }
      
      if(key == Keys.Delete)
				{
					removeSelectedModels();
          retVal = ReturnValue;
      }
      return retVal;
    }


    /// <summary>
    /// Rejects null, blank text, and text that starts with error in any case after trimming.
    /// Example: "  Error: x" gives false and "ABC" gives true.
    /// </summary>
    private bool pvtValidPNString(string pnString)
    {
      bool isgood = true;
      if (pnString == null)
        return false;
      // test to see that pnString contents are not null, or have 'error in the return'
      string buf = pnString.Trim();
      if (buf.Length == 0)
        isgood = false;
      else if (buf.Length >= 5 && buf.Substring(0, 5).ToLower().Equals("error"))
        isgood = false;
      return isgood;
    }

    private void lvPackList_ItemDrag(object sender, ItemDragEventArgs e)
    {
        ListViewItem itemDrag = (ListViewItem)e.Item;

			// A move drag starts only with exactly one row selected, so the drop handler can use
			// SelectedIndices[0].
			if( lvPackList.SelectedIndices.Count == 1 )
			{
				_insertIndex = -1;
				lvPackList.DoDragDrop(e.Item, DragDropEffects.Move);
			}
    }

    private void lvPackList_DragEnter(object sender, DragEventArgs e)
    {
      e.Effect = e.AllowedEffect;
    }

    /// <summary>
    /// Screen coordinates are converted to list coordinates to find the row under the cursor. That
    /// row is highlighted and the previously highlighted row gets its normal colour back. When the
    /// cursor is within half a row of the list's bottom and a next row exists, that next row is
    /// scrolled into view.
    /// </summary>
    private void lvPackList_DragOver(object sender, DragEventArgs e)
    {
      ListViewItem tarItem;

      Point clientPoint = new Point(e.X, e.Y);
      Point targetPoint = lvPackList.PointToClient(clientPoint);
      tarItem = lvPackList.GetItemAt(targetPoint.X, targetPoint.Y);
      if (null != tarItem)
      {
        int save_insertIndex = _insertIndex;
        if (tarItem.Index != save_insertIndex && save_insertIndex > -1)
        {
          lvPackList.Items[_insertIndex].BackColor = System.Drawing.SystemColors.ControlLightLight;
        }
        _insertIndex = tarItem.Index;
        tarItem.BackColor = System.Drawing.SystemColors.Control;

      // Keeping the insertion index visible...
      Rectangle rc = lvPackList.GetItemRect(_insertIndex);
      int szListItemRow = rc.Bottom - rc.Top;
      if (_insertIndex + 1 < lvPackList.Items.Count &&
          lvPackList.ClientRectangle.Bottom - targetPoint.Y < szListItemRow / 2)
        {
          lvPackList.Items[_insertIndex + 1].EnsureVisible();
        }
        else
        {
          tarItem.EnsureVisible();
        }
      }
    }

    private void lvPackList_DragDrop(object sender, DragEventArgs e)
    {
      // Only a drop on a highlighted row moves anything; the highlight is cleared and _insertIndex
      // reset in every case.
      if (_insertIndex > -1)
      {
        lvPackList.Items[_insertIndex].BackColor = System.Drawing.SystemColors.ControlLightLight;
        MoveSelectedItemTo(lvPackList.SelectedIndices[0], _insertIndex);
        // Keeping the insertion index visible...
        lvPackList.Items[_insertIndex].EnsureVisible();
      }
      _insertIndex = -1;
    }

    private void lvPackList_DragLeave(object sender, EventArgs e)
    {
      // Restores the colour of the last highlighted row when the drag leaves the list without a
      // drop.
      if (_insertIndex > -1)
      {
        lvPackList.Items[_insertIndex].BackColor = System.Drawing.SystemColors.ControlLightLight;
      }
      _insertIndex = -1;
    }

    /// <summary>
    /// With disposing true, the temporary copies are deleted and the component container disposed
    /// before the base dispose, which the finally block still runs if deletion throws. The
    /// constructor's failure path calls base.Dispose directly and so deletes nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try{
          deleteCmbFromTmpList();
				}finally{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

    /// <summary>
    /// Clones the row before removing it, inserts the clone at insertIndex, counted after the
    /// removal, reselects it, and reorders _pm with the same pair of indexes so list and _pm stay
    /// aligned for redrawPack. Example: moving row 0 to 2 in a list of four rows gives the order 1,
    /// 2, 0, 3.
    /// </summary>
    private void MoveSelectedItemTo(int selectedIndex, int insertIndex)
    {
      ListViewItem removedItem = (ListViewItem)lvPackList.Items[selectedIndex].Clone();
      lvPackList.Items.RemoveAt(selectedIndex);
      lvPackList.Items.Insert(insertIndex, removedItem);
      lvPackList.SelectedItems.Clear();
      lvPackList.SelectedIndices.Add(insertIndex);
      _pm.ReorderCmbList(selectedIndex, insertIndex);
    }

		#region Fields

		private ToolTip toolTip1;
		private PackingGrid.PackingGridControl packingGridControl1;
		private System.Resources.ResourceManager _rmApp;
		private System.Resources.ResourceManager _rmStr;
		private ModelerInfo _modelerInfo;
		private DisplayUnits _displayUnits;
		private LayerResolution _layerResolution;
		private ModelerStatusData _modelerStatusData;
		private RandDOptions _rndOptions;
		/// <summary>
		/// Holds the part data that lvPackList and the grid display; list row order is kept in step
		/// with its part list.
		/// </summary>
		private PackMethod _pm;
		private double _gutterX;
		private double _gutterY;
		private double _envelopeHeight;
		private double _envelopeWidth;
		/// <summary>
		/// Drawn width of the envelope in pixels, set by rescalePackWindow; multiplied by _hw it
		/// gives the drawn height.
		/// </summary>
		private double _envelopePixel;
		private double _hw;     // frequently used scaling factor...
    private System.Windows.Forms.TextBox tbPackName;
    private System.Windows.Forms.Button bcCopyModel;
    private System.Windows.Forms.Button bcAddModel;
    private System.Windows.Forms.Button bcRemoveModel;
    private System.Windows.Forms.Button bcSavePack;
    private commonnet.ClippedPanel gbcPackPreview;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    private System.Windows.Forms.Label lcPackNameLabel;
    private System.Windows.Forms.Label lcTimeEstimate;
    private bool _updatePackedList;
    private bool _firstPaint;
		private bool _packNameFromProgram;
		private bool _manualPackName; // will be set if the user writes a packname everytime this is the case
		private bool _dontShowPriorVersionDlg;
    private bool _autoPrint;

    private bool _autoPackCenter;
		private string _prgCmbComment;
		private string _initialUserComment;
		/// <summary>
		/// Set by ImportSubjects; until then resetPackWindow and rescalePackWindow skip the
		/// printer-specific setup.
		/// </summary>
		private bool _runtime;
    private System.Windows.Forms.PrintDialog printDialog1;
    private System.Windows.Forms.Button bcPackOptions;
    private System.Windows.Forms.Button bcClearPack;
    private System.Windows.Forms.Panel packPanel;
    private System.Windows.Forms.Label lbPartMatl;
    private System.Windows.Forms.Label lbSupportMatl;
    private System.Windows.Forms.Label lbPartVolume;
    private System.Windows.Forms.Label lbSupportVolume;
    private System.Windows.Forms.ListView lvPackList;
    private System.Windows.Forms.Label lcTimeLabel;
    private System.Windows.Forms.TextBox cmbComment;
    private System.Windows.Forms.Button bcCmbInfo;
    private ArrayList _tmpCmbList;
    private commonnet.ClippedPanel clippedPanel4;
    private System.Windows.Forms.ColumnHeader colNumber;
    private System.Windows.Forms.ColumnHeader colName;
    
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    private System.Windows.Forms.NumericUpDown ncRotateDegrees;
    private System.Windows.Forms.Button bcShowCmbComment;
    private System.Windows.Forms.Button bcRepack;
    private System.Windows.Forms.Button bcCenterPack;
    private int _insertIndex;
    private commonnet.ClippedPanel gbcEnvSize;
    private System.Windows.Forms.Label lblEnvSize;
    private System.Windows.Forms.Label yEnvSize;
    private System.Windows.Forms.Label xEnvSize;
    private System.Windows.Forms.Label yEnvLabel;
    private System.Windows.Forms.Label xEnvLabel;
    private System.Windows.Forms.Label lcCmbComment;
    /// <summary>
    /// Pixels per envelope unit; PackingOp, updateCmbBBoxes and selectedPartsMoved divide pixel
    /// values by it to get envelope units.
    /// </summary>
    private float _sizingFactor;
    private System.Windows.Forms.Button bcRotateModelCW;
    private System.Windows.Forms.Button bcRotateModelCCW;
    private System.Windows.Forms.Button bcRotateModel;
    private int _selectionSource;
    private System.ComponentModel.IContainer components;
		#endregion

		#region Delegates
		/// <summary>
		/// Signature of PrintScreenEvent, which raise_PrintScreenEvent raises only when there are
		/// subscribers.
		/// </summary>
		public delegate void PrintScreenEventHandler();
		/// <summary>
		/// Signature of AddToScheduleEvent; the argument is the job file path produced by
		/// PackingOp.
		/// </summary>
		public delegate void AddToScheduleHandler(string cmbPath);
    #endregion
	}
}
