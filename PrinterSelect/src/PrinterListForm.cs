/*
 * A window that hosts a PrinterList control and a close button. It passes the control's events
 * outward through its own events of the same shape, and passes status, current-modeler and column
 * settings inward to the control. The constructor loads resources, sets the title and icon, then
 * subscribes the form's handler methods to the control's events. The confirm and query handlers
 * raise the form's matching event when it has a subscriber and otherwise return null or false. A
 * size given to ApplySettings is applied in the Load handler, and Resize records the size whenever
 * the window is in normal state.
 */
using System.Drawing;
using System.Drawing.Imaging;

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace PrinterSelect {
	public class PrinterListForm : System.Windows.Forms.Form {

		public delegate void PrinterListChangedHandler( 
			String sOldModelerName,
			String sNewModelerName,
			String sCurrentModelerName,
						bool   bCurrNeedsRefresh );

        public event PrinterListChangedHandler PrinterListChanged;



        /// <summary>
        /// Update repaints any invalidated parts of the form before the wait cursor goes up, so the
        /// window looks current while listeners run; the arrow cursor is restored once they return.
        /// </summary>
        public void OnPrinterListChanged(

			String sOldModelerName,
			String sNewModelerName,
			String sCurrentModelerName,
			bool   bCurrNeedsRefresh )
        {
            Update();
            Cursor = Cursors.WaitCursor;
			// An event with no subscribers is null, so the raise is skipped and only the cursor
			// changes happen.
			if ( PrinterListChanged != null )
                PrinterListChanged(sOldModelerName,
                                   sNewModelerName,
                                   sCurrentModelerName, 
                                   bCurrNeedsRefresh);
            Cursor = Cursors.Arrow;
        }   
     

        public void SendStatusToPrinterList(string sModelerName, string sStatus, string sModelTip, string sModelMaterialName, string sModelMaterialVolume, string sSupportMaterialVolume, string sElapsedTime, string sTimeRemaining)
        {
            // Pure pass-through: all eight status strings reach the hosted control unchanged.
            ctlPrinterList.SendStatusToPrinterList(sModelerName, sStatus, sModelTip, sModelMaterialName, sModelMaterialVolume, sSupportMaterialVolume, sElapsedTime, sTimeRemaining);
        }
        public void SetCurrentModeler(string sModelerName)
        {
            ctlPrinterList.SetCurrentModeler(sModelerName);
        }

        /// <summary>
        /// Called from the control's ModalDialogUp event; OnModalDialogDown undoes it when the
        /// dialog closes.
        /// </summary>
        public void OnModalDialogUp()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void OnModalDialogDown()
        {
            Cursor = Cursors.Arrow;
            // Focus returns to the form once the dialog is gone.
            Focus();
        }

        public delegate string ConfirmUPnPModelerInfoHandler(
            string sUDN,
            ref string sIPAddress,
            ref string sInternalType);

        public event ConfirmUPnPModelerInfoHandler ConfirmUPnPModelerInfo;
        /// <summary>
        /// The form and the control get the same cursor, but only the control receives the busy
        /// flag.
        /// </summary>
        public void ChangeCursor(Cursor cursor, bool busy)
        {

            Cursor = cursor;
            ctlPrinterList.ChangeCursor(cursor, busy);
        }

        public delegate string ConfirmOldModelerInfoHandler(
            string sIPAddress,
            ref string sInternalType);

        public event ConfirmOldModelerInfoHandler ConfirmOldModelerInfo;

        public String OnConfirmUPnPModelerInfo(
            string sUDN,
            ref string sIPAddress,
            ref string sInternalType)
        {
            // With no subscriber this returns null and leaves sIPAddress and sInternalType as the
            // caller passed them.
            if (ConfirmUPnPModelerInfo != null)
                return ConfirmUPnPModelerInfo(sUDN,
                                                 ref sIPAddress,
                                                 ref sInternalType);
            return null;
        }

        public String OnConfirmOldModelerInfo(
            string sIPAddress,
            ref string sInternalType)
        {
            // As above: null with no subscriber, and sInternalType is left untouched.
            if (ConfirmOldModelerInfo != null)
                return ConfirmOldModelerInfo(sIPAddress,
                                                 ref sInternalType);
            return null;
        }

        public delegate
        bool
        ConfirmCurrentModelerChangeHandler(
            String sOldType,
            String sNewType,
            String sMsgPrefix);
        public event ConfirmCurrentModelerChangeHandler ConfirmCurrentModelerChange;
        public delegate void CurrentModelerChangedHandler(
            String sModelerName);
        public event CurrentModelerChangedHandler CurrentModelerChanged;

        public bool OnConfirmCurrentModelerChange(
            String sOldType,
            String sNewType,
            String sMsgPrefix) 
        {
            // With no subscriber the answer is false, so the change counts as not confirmed.
            if ( ConfirmCurrentModelerChange != null )
                return ConfirmCurrentModelerChange(sOldType,sNewType, sMsgPrefix);
            return false;
        }

        public void OnCurrentModelerChanged(
            String sModelerName) 
        {
             if ( CurrentModelerChanged != null )
                CurrentModelerChanged(sModelerName);
        }

        public delegate
        bool
        QueryTypeChangeCausesClearHandler();
        public event QueryTypeChangeCausesClearHandler QueryTypeChangeCausesClear;

        public bool OnQueryTypeChangeCausesClear()
        {
            // Defaults to false when nobody answers the query.
            if ( QueryTypeChangeCausesClear != null )
                return QueryTypeChangeCausesClear();
            return false;
        }
        /// <summary>
        /// A size of (0,0) means no saved size, and the Load handler then keeps the designer size.
        /// </summary>
        System.Drawing.Size   _formSize     = new System.Drawing.Size(0,0);
        /// <summary>
        /// Column data reaches the control at once, but formSize is only stored; it takes effect in
        /// the Load handler, so this must be called before the form loads for the size to apply.
        /// </summary>
        public void ApplySettings(
            SaveListView.ListViewSettings   lvSettings,
            System.Drawing.Size             formSize)
        {
            _formSize = formSize;

            ctlPrinterList.ApplyColumnData(lvSettings);
        }

        public void ExtractSettings(
            SaveListView.ListViewSettings   lvSettings)
        {
            ctlPrinterList.ExtractColumnData(lvSettings);
        }

		public PrinterListForm()
		{
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                // _rmApp supplies the localized window title on the next lines.
                _rmApp = commonnet.RaldezaUtil.GetApplicationResources();
                _rmStr = commonnet.RaldezaUtil.GetStringResources();
                this.Text = _rmApp.GetString("PrinterListForm.Text");

                // Unless either RaldezaUtil check returns true, the window icon is built from the
                // first image in imageList1, converted to an icon handle.
                if (!commonnet.RaldezaUtil.IsCatalystEX() && !commonnet.RaldezaUtil.IsDesignjet3D())
                {
                    IntPtr bimp = (new Bitmap(this.imageList1.Images[0])).GetHicon();
                    this.Icon = System.Drawing.Icon.FromHandle(bimp);
                }


                _normalFormSize = new System.Drawing.Size(0,0);

                // Each control event is routed to the form method of the same name, which
                // re-raises it to the form's own subscribers.
                ctlPrinterList.OnPrinterListChanged += new 
                      PrinterList.PrinterListChangedHandler(
                          OnPrinterListChanged);
                ctlPrinterList.ModalDialogUp += new 
                      PrinterList.ModalDialogHandler(
                          OnModalDialogUp);
                ctlPrinterList.ModalDialogDown += new 
                      PrinterList.ModalDialogHandler(
                          OnModalDialogDown);

                ctlPrinterList.ConfirmUPnPModelerInfo += new 
                      PrinterList.ConfirmUPnPModelerInfoHandler(
                          OnConfirmUPnPModelerInfo);
                ctlPrinterList.ConfirmOldModelerInfo += new 
                      PrinterList.ConfirmOldModelerInfoHandler(
                          OnConfirmOldModelerInfo);
                ctlPrinterList.ConfirmCurrentModelerChange += new 
                      PrinterList.ConfirmCurrentModelerChangeHandler(
                          OnConfirmCurrentModelerChange);
                ctlPrinterList.CurrentModelerChanged += new 
                      PrinterList.CurrentModelerChangedHandler(
                          OnCurrentModelerChanged);
                ctlPrinterList.QueryTypeChangeCausesClear += new 
                      PrinterList.QueryTypeChangeCausesClearHandler(
                          OnQueryTypeChangeCausesClear);
            }
            catch
            {
                // If any setup step throws, the partly built form is disposed and the same
                // exception is rethrown to the caller.
                Dispose();
                throw;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// 
		/// If disposing equals true, dispose all managed 
		/// and unmanaged resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the tooltip and image list created in InitializeComponent.
			if ( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterListForm));
			this.ctlPrinterList = new PrinterSelect.PrinterList();
			this.btnClose = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// ctlPrinterList
			// 
			resources.ApplyResources(this.ctlPrinterList, "ctlPrinterList");
			this.ctlPrinterList.ModelerSetupPath = null;
			this.ctlPrinterList.Name = "ctlPrinterList";
			// 
			// btnClose
			// 
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.BackColor = System.Drawing.SystemColors.Control;
			this.btnClose.Name = "btnClose";
			this.toolTip1.SetToolTip(this.btnClose, resources.GetString("btnClose.ToolTip"));
			this.btnClose.UseVisualStyleBackColor = false;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "fdmcc.ico");
			// 
			// PrinterListForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.ctlPrinterList);
			this.Name = "PrinterListForm";
			this.Load += new System.EventHandler(this.PrinterListForm_Load);
			this.Resize += new System.EventHandler(this.PrinterListForm_Resize);
			this.ResumeLayout(false);
		}
		#endregion
                                                                           
        private void btnClose_Click(object sender, System.EventArgs e)
        {          
       
            Close();
        }

        private void PrinterListForm_Load(object sender, System.EventArgs e)
        {
            // The saved size is applied when either dimension is nonzero, and it also becomes the
            // recorded normal size.
            if (_formSize.Width != 0 || _formSize.Height != 0)            
            {
                Size = _formSize;
                NormalFormSize = _formSize;
            }

            int delta;
            // The minimum form size adds the control's left offset twice to its minimum width and
            // keeps the form's extra height over the control. Example: control minimum 400x300 at
            // X=8, control height 250, form height 350 gives delta 50 and a minimum of 416x400.
            Size minControlSize = ctlPrinterList.MinimumControlSize;

            Point minControlLocation = ctlPrinterList.Location;
            int controlDouble = minControlLocation.X * 2;

            minControlSize.Width = minControlSize.Width + controlDouble;

            delta = minControlSize.Height - ctlPrinterList.Height;
            minControlSize.Height = this.Height + delta;

            MinimumSize = minControlSize;
        }

        public Size NormalFormSize
        {
            get { return _normalFormSize; }
            // Only the width and height are copied into the backing field.
            set
            {
                _normalFormSize.Width = value.Width;
                _normalFormSize.Height = value.Height;
            }
        }

        private void PrinterListForm_Resize(object sender, System.EventArgs e)
        {
            // Sizes seen while minimized or maximized are not recorded, so _normalFormSize keeps
            // the last restored size.
            if (WindowState == FormWindowState.Normal)
            {
                Size size = Size;
                _normalFormSize = size;
                
            }          
        }
        
        public bool AddNetworkEnabled
        {
            get { return ctlPrinterList.AddNetworkEnabled; }
            set { ctlPrinterList.AddNetworkEnabled = value; }
        }

        /// <summary>
        /// The setup path is set on the control first, then the control is asked to load with
        /// sDefaultEntry.
        /// </summary>
        public void LoadList(String sModelerSetupPath,String sDefaultEntry)
        {
            ctlPrinterList.ModelerSetupPath = sModelerSetupPath;
            ctlPrinterList.LoadModelerSetup(sDefaultEntry);
        }

        //
        // Data members
        //
        private PrinterList ctlPrinterList;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ImageList imageList1;
        private System.ComponentModel.IContainer components;
        private System.Drawing.Size _normalFormSize;
        private System.Resources.ResourceManager _rmApp;
        private System.Resources.ResourceManager _rmStr;
	}
}
