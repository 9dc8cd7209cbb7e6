/*
 * A dialog for editing packing options: the gutter distance, auto-print, auto-center on initial
 * placement and allow-overlap download. Callers set the properties before showing it and read them
 * afterwards. Gutter, auto-print and auto-center live in fields, with the gutter held in inches.
 * On load the fields are copied into the controls, with the gutter converted to display units. The
 * OK click copies the controls back into the fields, converting the gutter back to inches.
 */
using System;
using System.Text;
using System.Windows.Forms;


namespace PrinterPacking
{
	/// <summary>
	/// Summary description for PackOptions.
	/// </summary>
	public class PackOptions : commonnet.DialogFormBase
    {
        #region Implementation Details

        #region Data Members

        /// <summary>
        /// Gutter distance in inches. It defaults to 0.25 and is overwritten only by the OK click
        /// or the XYGutter setter.
        /// </summary>
        double _XYGutter;

        double _RotateAngle;

        bool _AutoPrint;

        // Auto Center on initial placement
        bool _AutoCenter;

        /// <summary>
        /// Converts lengths between inches and display units. Its Units string also selects the
        /// control limits on load.
        /// </summary>
        commonnet.DisplayUnits _displayUnits;

        #endregion

		private commonnet.ClippedPanel groupBox1;
		private System.Windows.Forms.CheckBox chkAutoPrint;
		private System.Windows.Forms.NumericUpDown ncXYGutter;
        private System.Windows.Forms.CheckBox chkAllowOverlapDownload;
        private System.Windows.Forms.Label lblXYGutter;
        private CheckBox chkAutoCenter;
        private ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        #region Construction/Destruction

        /// <summary>
        /// If building the form throws, Dispose releases the components already created before the
        /// exception is rethrown.
        /// </summary>
        public PackOptions( commonnet.DisplayUnits dspUunits )
        {
            try
            {
                InitializeComponent();

                _XYGutter = 0.25;

                _AutoPrint = false;

                _RotateAngle = 90;

                _displayUnits = dspUunits;
            }
            catch
            {
                Dispose();
                throw;
            }
        }// end constructor

        #endregion  Construction/Destruction

        /// <summary>
        /// The setter clamps against the numeric control's current Minimum and Maximum, which are
        /// in display units. A value above Maximum is stored as Maximum.
        /// </summary>
        public double XYGutter
        {
            set
			{
				// Check again that the value is within a valid range.
				if ( value > (double)ncXYGutter.Maximum )
				{
                    _XYGutter = (double)ncXYGutter.Maximum;
				}
				else if ( value < (double)ncXYGutter.Minimum )
				{
					_XYGutter = (double)ncXYGutter.Minimum;
				}
				else
				{
					_XYGutter = value;
				}
            }
            get
            {
                // Return the XYGutter distance in inches
                return _XYGutter;
            }
        }

        public bool AutoPrint
        {
            set
			{
				_AutoPrint = value;
			}
			get
			{
				return _AutoPrint;
			}
		}

        // Auto Center on initial placement
		public bool AutoCenter
		{
			set
			{
				_AutoCenter = value;
			}
			get
			{
				return _AutoCenter;
			}
		}

        /// <summary>
        /// This option is not buffered in a field. It always reports the checkbox's live state,
        /// whatever button closed the dialog.
        /// </summary>
        public bool AllowOverlapDownload
        {
            set
            {
                this.chkAllowOverlapDownload.Checked = value;
            }

            get
            {
                return this.chkAllowOverlapDownload.Checked;
            }
        }
             

        #endregion // Implementation Details

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackOptions));
            this.groupBox1 = new commonnet.ClippedPanel();
            this.chkAllowOverlapDownload = new System.Windows.Forms.CheckBox();
            this.chkAutoCenter = new System.Windows.Forms.CheckBox();
            this.chkAutoPrint = new System.Windows.Forms.CheckBox();
            this.ncXYGutter = new System.Windows.Forms.NumericUpDown();
            this.lblXYGutter = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ncXYGutter)).BeginInit();
            this.SuspendLayout();
            // 
            // bcCancel
            // 
            resources.ApplyResources(this.bcCancel, "bcCancel");
            // 
            // bcOK
            // 
            resources.ApplyResources(this.bcOK, "bcOK");
            this.bcOK.Click += new System.EventHandler(this.bcOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.groupBox1.ClipBottomLeft = false;
            this.groupBox1.ClipBottomRight = false;
            this.groupBox1.ClipTopLeft = false;
            this.groupBox1.ClipTopRight = false;
            this.groupBox1.ColoredBorder = false;
            this.groupBox1.Controls.Add(this.chkAllowOverlapDownload);
            this.groupBox1.Controls.Add(this.chkAutoCenter);
            this.groupBox1.Controls.Add(this.chkAutoPrint);
            this.groupBox1.Controls.Add(this.ncXYGutter);
            this.groupBox1.Controls.Add(this.lblXYGutter);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            // 
            // chkAllowOverlapDownload
            // 
            resources.ApplyResources(this.chkAllowOverlapDownload, "chkAllowOverlapDownload");
            this.chkAllowOverlapDownload.Name = "chkAllowOverlapDownload";
            this.toolTip1.SetToolTip(this.chkAllowOverlapDownload, resources.GetString("chkAllowOverlapDownload.ToolTip"));
            this.chkAllowOverlapDownload.UseVisualStyleBackColor = true;
            // 
            // chkAutoCenter
            // 
            resources.ApplyResources(this.chkAutoCenter, "chkAutoCenter");
            this.chkAutoCenter.Checked = true;
            this.chkAutoCenter.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoCenter.Name = "chkAutoCenter";
            this.toolTip1.SetToolTip(this.chkAutoCenter, resources.GetString("chkAutoCenter.ToolTip"));
            // 
            // chkAutoPrint
            // 
            resources.ApplyResources(this.chkAutoPrint, "chkAutoPrint");
            this.chkAutoPrint.Name = "chkAutoPrint";
            this.toolTip1.SetToolTip(this.chkAutoPrint, resources.GetString("chkAutoPrint.ToolTip"));
            // 
            // ncXYGutter
            // 
            this.ncXYGutter.DecimalPlaces = 2;
            resources.ApplyResources(this.ncXYGutter, "ncXYGutter");
            this.ncXYGutter.Increment = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            this.ncXYGutter.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.ncXYGutter.Name = "ncXYGutter";
            this.ncXYGutter.Value = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            // 
            // lblXYGutter
            // 
            resources.ApplyResources(this.lblXYGutter, "lblXYGutter");
            this.lblXYGutter.Name = "lblXYGutter";
            this.toolTip1.SetToolTip(this.lblXYGutter, resources.GetString("lblXYGutter.ToolTip"));
            // 
            // PackOptions
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBox1);
            this.Name = "PackOptions";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PackOptions_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ncXYGutter)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Fields change only here, so closing the dialog any other way leaves the earlier gutter,
        /// auto-print and auto-center values in place.
        /// </summary>
        private void bcOK_Click(object sender, EventArgs e)
        {
            StringBuilder strMsg = new StringBuilder( 100 ); 

            // Update the gutter distance public property.  The numeric control
            // is set to be in display units (will need to be converted before
            // updating the public XYGutter property).

            decimal displayunits = this.ncXYGutter.Value;
            // The control's value is in display units and must be converted back to inches before
            // it is stored.
            _XYGutter = _displayUnits.DisplayLengthToInches( (double)displayunits );

            _AutoPrint = chkAutoPrint.Checked;

        // Auto Center on initial placement
            _AutoCenter = chkAutoCenter.Checked;
        }

        /// <summary>
        /// Copies the stored options into the controls each time the form loads.
        /// </summary>
        private void PackOptions_Load(object sender, EventArgs e)
        {
            double maximumvalue = 50.0;

            double incrementvalue = 5.0;

            const string STR_MILLIMETER = "mm";

            string strDisplyUnits = _displayUnits.Units;

            #region Set Max & Increment to suit display

            // The comparison is exact and case-sensitive. Only "mm" widens the range to 50 with a
            // step of 5; other units keep the designer limits.
            if (string.Equals(strDisplyUnits, STR_MILLIMETER))
            {
                this.ncXYGutter.Maximum = (decimal)maximumvalue;

                this.ncXYGutter.Increment = (decimal)incrementvalue;
            }

            #endregion

            #region Menu Panel - Gutter distance

            // The limits are set above first because this value is clamped against Maximum before
            // being assigned.
            double value = _displayUnits.LengthToDisplayUnits(_XYGutter);

            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum and Maximum,
            // so an over-large stored gutter is capped here.
            if (value > (double)ncXYGutter.Maximum)
            {
                value = (double)ncXYGutter.Maximum;
            }

            decimal num = (decimal)value;

            ncXYGutter.Value = num;

            #endregion

            // _AutoCenter is not set in the constructor, so unless a caller sets it, this load
            // unchecks the box even though the designer checks it.
            chkAutoPrint.Checked = _AutoPrint;

            // Auto Center on initial placement
            chkAutoCenter.Checked = _AutoCenter;
        }

        protected override void Dispose(bool disposing)
        {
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
                    // The finally block ensures base cleanup runs even if disposing the components
                    // throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
	}// end class
}// end namespace
