/*
 * Shows a modeler's name, type, serial number, software version, material and status, plus lists
 * of temperatures, odometers, tips and material amounts. Callers on any thread fill it through
 * public setters and Add/Clear methods. Each of those checks InvokeRequired and, when called off
 * the form's thread, re-enters itself through a delegate cached in the constructor, so control
 * work runs on the UI thread. The odometer list holds either volume rows or time rows; a flag
 * tracks which, and switching kinds clears the list and swaps the column header. Volumes pass
 * through the caller's DisplayUnits before being formatted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using commonnet;

namespace PrinterServices
{
	/// <summary>
	/// Dialog showing modeler information.
	/// </summary>
	public class TClassInfoForm : commonnet.DialogFormBase
	{
        /// <summary>
        /// Supplied by the caller; gives the cubic-volume unit text for headers and converts raw
        /// volumes in AddVolumeOdoInfo and AddMaterialInfo.
        /// </summary>
        DisplayUnits    _displayUnits;
        /// <summary>
        /// True while lvOdometers holds volume rows, false while it holds time rows; the two
        /// odometer Add methods compare it to decide whether to clear the list and swap the header
        /// first.
        /// </summary>
        private bool _bUsingVolumeOdo;
        /// <summary>
        /// Built once in the constructor from the designer header text, so swapping headers later
        /// never appends the unit suffix twice.
        /// </summary>
        private string _sVolumeOdoHeader;
        private string _sTimeOdoHeader;
        /// <summary>
        /// Source of the time-odometer header text.
        /// </summary>
        private ResourceManager _rmApp;

        // Declare the delegates
        private SetWindowTextDelegate   _setWindowTextDelegate;
        /// <summary>
        /// Each is assigned once in the constructor and handed to Invoke by the matching public
        /// member when a call arrives off the UI thread.
        /// </summary>
        private SetModelerNameDelegate  _setModelerNameDelegate;
        private SetStatusDelegate       _setStatusDelegate;
        private SetModelerTypeDelegate  _setModelerTypeDelegate;
        private SetSerialNumDelegate    _setSerialNumDelegate;
        private SetSWVersionDelegate    _setSWVersionDelegate;
        private SetModelMaterialDelegate _setModelMaterialDelegate;
        private ClearTempDelegate       _clearTempDelegate;
        private SetTempDelegate         _setTempDelegate;
        private ClearOdoDelegate        _clearOdoDelegate;
        private SetVolumeOdoDelegate    _setVolumeOdoDelegate;
        private SetTimeOdoDelegate      _setTimeOdoDelegate;
        private ClearTipDelegate      _clearTipDelegate;
        private SetTipDelegate        _setTipDelegate;
        private ClearMaterialDelegate _clearMaterialDelegate;
        private SetMaterialDelegate   _setMaterialDelegate;
        private ClearAllDelegate      _clearAllDelegate;

        /// <summary>
        /// Holds every label and list; the constructor uses its size and location to place the OK
        /// button.
        /// </summary>
        private commonnet.ClippedPanel groupBox1;
        private System.Windows.Forms.Label lblModelerName;
        private System.Windows.Forms.Label lblModelerNameTxt;
        private System.Windows.Forms.Label lblModelerType;
        private System.Windows.Forms.Label lblModelerTypeTxt;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblSerialNumberTxt;
        private System.Windows.Forms.Label lblSWVersion;
        private System.Windows.Forms.Label lblSWVersionTxt;
        private System.Windows.Forms.Label lblPrinterStatusTxt;
        private System.Windows.Forms.Label lblPrinterStatus;
        private System.Windows.Forms.ListView lvTemps;
        private System.Windows.Forms.ColumnHeader lvcRowHeader;
        private System.Windows.Forms.ColumnHeader lvcCurrentTemp;
        private System.Windows.Forms.ColumnHeader lvcSetTemp;
        /// <summary>
        /// Its second column header is reused for either volume or time, depending on
        /// _bUsingVolumeOdo.
        /// </summary>
        private System.Windows.Forms.ListView lvOdometers;
        private System.Windows.Forms.ColumnHeader lvcOdoHeader;
        private System.Windows.Forms.ColumnHeader lvcOdoVolume;
        private System.Windows.Forms.ListView lvMaterial;
        private System.Windows.Forms.ColumnHeader lvcMatlHeader;
        private System.Windows.Forms.ColumnHeader lvcMatlAmount;
        private System.Windows.Forms.ListView lvTips;
        private System.Windows.Forms.ColumnHeader lvcTipName;
        private System.Windows.Forms.ColumnHeader lvcTipSize;
        private System.Windows.Forms.Label lblModelMaterialTxt;
        private System.Windows.Forms.Label lblModelMaterial;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        // Delegate declarations
        private delegate void SetWindowTextDelegate(string text);
        /// <summary>
        /// The signatures mirror the public members they marshal, because Invoke passes its
        /// object[] arguments positionally and they must match in count and type.
        /// </summary>
        private delegate void SetModelerNameDelegate(string name);
        private delegate void SetStatusDelegate(string status);
        private delegate void SetModelerTypeDelegate(string val);
        private delegate void SetSerialNumDelegate(string val);
        private delegate void SetSWVersionDelegate(string val);
        private delegate void SetModelMaterialDelegate(string val);
        private delegate void ClearTempDelegate();
        private delegate void SetTempDelegate(string label, string curTemp, string setTemp);
        private delegate void ClearOdoDelegate();
        private delegate void SetVolumeOdoDelegate(string label, double vol);
        private delegate void SetTimeOdoDelegate(string label, System.TimeSpan time);
        private delegate void ClearTipDelegate();
        private delegate void SetTipDelegate(string label, string tip);
        private delegate void ClearMaterialDelegate();
        private delegate void SetMaterialDelegate(string label, double vol);
        private delegate void ClearAllDelegate();

        /// <summary>
        /// Builds the controls, adjusts the button layout and header texts, then caches one
        /// delegate per marshalled member; the form must finish construction before any member is
        /// called from another thread.
        /// </summary>
        public TClassInfoForm(DisplayUnits dspUnits)
		{
            // On any failure the half-built form is disposed and the original exception rethrown
            // unchanged, so the caller never receives a partly initialised dialog.
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                _rmApp = RaldezaUtil.GetApplicationResources();

                // Only OK stays visible; bcCancel's Click is still wired to bcOK_Click in
                // InitializeComponent.
                bcCancel.Visible = false;

                //place ok button by itself
                Size PanelSize = groupBox1.Size;
                Point PanelLocation = groupBox1.Location;
                Point ButtonLocation = bcOK.Location;
                Size ButtonSize = bcOK.Size;

                //place btn right below Panel, Right justify
                int XLocation = PanelLocation.X - ButtonSize.Width;
                // Right-aligns the button with the panel: X = panel X + panel width - button
                // width. For a panel at X=10, 400 wide, and a 75-wide button, X = 335, so the
                // button spans 335 to 410, ending at the panel's right edge. The button keeps its
                // designer Y.
                ButtonLocation.X = PanelSize.Width + XLocation;
                bcOK.Location = ButtonLocation;

                #region Delegates
                // Initialize the delegates
                _displayUnits = dspUnits;
                // Starts in volume mode to match the header set just below.
                _bUsingVolumeOdo = true;

                //Add degree symbol to temp headings
                lvcCurrentTemp.Text = string.Format("{0} ({1}C)", lvcCurrentTemp.Text.ToString(), System.Char.ToString('°'));
                lvcSetTemp.Text = string.Format("{0} ({1}C)", lvcSetTemp.Text.ToString(), System.Char.ToString('°'));

                //set model material volume header to cubic volume based on locale
                string sVolUnits = _displayUnits.CubicVolumeUnits;
                lvcMatlAmount.Text = string.Format("{0} ({1})", lvcMatlAmount.Text.ToString(), sVolUnits);

                //prestage odometer headers
                _sVolumeOdoHeader = string.Format("{0} ({1})", lvcOdoVolume.Text.ToString(), sVolUnits);
                _sTimeOdoHeader = _rmApp.GetString("TClassInfoForm.lvcOdoTime.Text");

                //Set default odometer header
                lvcOdoVolume.Text = _sVolumeOdoHeader;

				// Each delegate targets the member that uses it, with lambdas for property
				// setters, so Invoke re-enters the same code on the UI thread, where
				// InvokeRequired is false.
				_setWindowTextDelegate = new SetWindowTextDelegate(SetTitle);
				_setModelerNameDelegate = new SetModelerNameDelegate(v => ModelerName = v);
				_setStatusDelegate = new SetStatusDelegate(v => ModelerStatus = v);
				_setModelerTypeDelegate = new SetModelerTypeDelegate(v => ModelerType = v);
				_setSerialNumDelegate = new SetSerialNumDelegate(v => SerialNumber = v);
				_setSWVersionDelegate = new SetSWVersionDelegate(v => SWVersion = v);
				_setModelMaterialDelegate = new SetModelMaterialDelegate(v => ModelMaterial = v);
				_clearTempDelegate = new ClearTempDelegate(ClearTempInfo);
				_setTempDelegate = new SetTempDelegate(AddTempInfo);
				_clearOdoDelegate = new ClearOdoDelegate(ClearOdometerInfo);
				_setVolumeOdoDelegate = new SetVolumeOdoDelegate(AddVolumeOdoInfo);
                _setTimeOdoDelegate = new SetTimeOdoDelegate(AddTimeOdoInfo);
				_clearTipDelegate = new ClearTipDelegate(ClearTipInfo);
                _setTipDelegate = new SetTipDelegate(AddTipInfo);
				_clearMaterialDelegate = new ClearMaterialDelegate(ClearMaterialInfo);
				_setMaterialDelegate = new SetMaterialDelegate(AddMaterialInfo);
				_clearAllDelegate = new ClearAllDelegate(ClearAll);
                #endregion

            }
            catch
            {
                Dispose();  //Failed initialization
                throw;
            }

        }
		
        #region Delegate Methods
        public void SetTitle(string text)
		{

			// InvokeRequired is true when the caller is not the thread that owns the form's
			// handle; Invoke then blocks the caller until the UI thread has run the delegate.
			if(this.InvokeRequired)
			{
				object[] args = {text};
				this.Invoke(_setWindowTextDelegate, args);
			}
			else
			{
				this.Text = text;
			}
		}
		
		public string ModelerName
        {
			get {return this.lblModelerNameTxt.Text;}
			set 
			{
                if (this.InvokeRequired)
				{
					object[] args = { value };
					this.Invoke(_setModelerNameDelegate, args);
				}
				else
				{
                    this.lblModelerNameTxt.Text = value;
				}
			}
		}

		public string ModelerType
        {
			set 
			{
				if(this.InvokeRequired)
				{
					object[] args = {value};
					this.Invoke(_setModelerTypeDelegate, args);
				}
				else
				{
                    this.lblModelerTypeTxt.Text = value;
                    // Update repaints the label at once instead of waiting for the next paint
                    // message.
                    this.lblModelerTypeTxt.Update();
                }
			}
		}
		
		public string ModelerStatus
        {
			set
			{
				if(this.InvokeRequired)
				{
					object[] args = {value};
					this.Invoke(_setStatusDelegate, args);
				}
				else
				{
                    this.lblPrinterStatusTxt.Text = value;
                    // The status label uses AutoEllipsis, so long text can be cut off on screen;
                    // the tooltip shows it in full.
                    this.toolTip1.SetToolTip(this.lblPrinterStatusTxt, value);
                }
			}
		}

		public string SerialNumber
        {
			set
			{
				if(this.InvokeRequired)
				{
					object[] args = { value };
					this.Invoke(_setSerialNumDelegate, args);
				}
				else
				{
                    this.lblSerialNumberTxt.Text = value;
				}
			}
		}
		
		public string SWVersion
        {
			set
			{
				if(this.InvokeRequired)
				{
					object[] args = {value};
					this.Invoke(_setSWVersionDelegate, args);
				}
				else
				{
                    this.lblSWVersionTxt.Text = value;
                }
			}
		}

        public string ModelMaterial
        {
            set
            {
                if(this.InvokeRequired)
                {
                    object[] args = {value};
                    this.Invoke(_setModelMaterialDelegate, args);
                }
                else
                {
                    lblModelMaterialTxt.Text = value;
                    lblModelMaterialTxt.Update();
                }
            }
        }
        
        public void ClearTempInfo()
		{
			if(this.InvokeRequired)
			{
				this.Invoke(_clearTempDelegate);
			}
			else
			{
                lvTemps.Items.Clear();
			}
		}
		
		public void AddTempInfo(string label, string curTemp, string setTemp)
		{
			if(this.InvokeRequired)
			{
				object[] args = {label, curTemp, setTemp};
				this.Invoke(_setTempDelegate, args);
			}
			else
			{
				// The first column holds the label, and the subitems follow in column order:
				// current, then set temperature.
				ListViewItem item = new ListViewItem(label);
				item.SubItems.Add(curTemp);
				item.SubItems.Add(setTemp);
                lvTemps.Items.Add(item);
            }
		}
		
		public void ClearOdometerInfo()
		{
			if(this.InvokeRequired)
			{
				this.Invoke(_clearOdoDelegate);
			}
			else
			{
                lvOdometers.Items.Clear();
            }
		}

		public void AddVolumeOdoInfo(string label, double vol)
		{
			if(this.InvokeRequired)
			{
				object[] args = {label, vol};
				this.Invoke(_setVolumeOdoDelegate, args);
			}
			else
			{
				// Switching from time rows to volume rows removes the old time rows and restores
				// the volume header. After an AddTimeOdoInfo call the flag is false, so the next
				// volume call clears the list once; later volume calls just append.
				if (!_bUsingVolumeOdo)
				{
					this.ClearOdometerInfo();
					this.lvcOdoVolume.Text = _sVolumeOdoHeader;
                }
				_bUsingVolumeOdo = true;

				ListViewItem item = new ListViewItem(label);
                // The value is converted to display units, then shown with two decimals, so a
                // converted 3.14159 appears as "3.14".
                vol = _displayUnits.VolumeToDisplayUnits(vol);
				item.SubItems.Add(string.Format("{0:F2}", vol));
                lvOdometers.Items.Add(item);
            }
		}
        public void AddTimeOdoInfo(string label, TimeSpan time)
        {
            if (this.InvokeRequired)
            {
                object[] args = { label, time };
                this.Invoke(_setTimeOdoDelegate, args);
            }
            else
            {
                int iTotalHours;
                string sTime;
                // Taken from the current culture, for example ":" under en-US, so the
                // hours/minutes text follows local convention.
                string sTimeSep = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;

                // Mirror of the volume case: the first time row after volume rows clears the list
                // and switches the header.
                if (_bUsingVolumeOdo)
                {
                    this.ClearOdometerInfo();
                    this.lvcOdoVolume.Text = _sTimeOdoHeader;
                }
                _bUsingVolumeOdo = false;

                ListViewItem item = new ListViewItem(label);

                //Add days as hours
                iTotalHours = time.Days * 24;

                // Days are folded into hours, so the hour count can go past 24. A span of 2 days,
                // 5 hours and 7 minutes gives 48 + 5 = 53 hours, shown as "53:07"; minutes are
                // zero-padded and seconds are dropped.
                sTime = string.Format("{0:F0}{1}{2:D2}", time.Hours + iTotalHours, sTimeSep, time.Minutes);

                item.SubItems.Add(sTime);

                lvOdometers.Items.Add(item);
            }
        }
        
        public void ClearTipInfo()
		{
			if(this.InvokeRequired)
			{
				this.Invoke(_clearTipDelegate);
			}
			else
			{
                lvTips.Items.Clear();
            }
		}
		
		public void AddTipInfo(string label, string tip)
		{
			if(this.InvokeRequired)
			{
				object[] args = {label, tip};
				this.Invoke(_setTipDelegate, args);
			}
			else
			{
				ListViewItem item = new ListViewItem(label);
				item.SubItems.Add(tip);
                lvTips.Items.Add(item);
			}
		}
		
		public void ClearMaterialInfo()
		{
			if(this.InvokeRequired)
			{
				this.Invoke(_clearMaterialDelegate);
			}
			else
			{
                lvMaterial.Items.Clear();
            }
		}
		
		public void AddMaterialInfo(string label, double vol)
		{
			if(this.InvokeRequired)
			{
				object[] args = {label, vol};
				this.Invoke(_setMaterialDelegate, args);
			}
			else
			{
				ListViewItem item = new ListViewItem(label);
                // Uses the same conversion and two-decimal format as the volume odometer, but this
                // list has no mode switch, so rows simply accumulate until ClearMaterialInfo.
                vol = this._displayUnits.VolumeToDisplayUnits(vol);
                item.SubItems.Add(string.Format("{0:F2}", vol));
                lvMaterial.Items.Add(item);
            }
		}

		/// <summary>
		/// Resets the four lists and all value labels and the title to empty text. It leaves
		/// _bUsingVolumeOdo, the odometer header and the status tooltip as they were, so the header
		/// still shows whichever odometer kind was added last.
		/// </summary>
		public void ClearAll()
		{
			if(this.InvokeRequired)
			{
				this.Invoke(_clearAllDelegate);
			}
			else
			{
				// These calls run directly, because this branch already runs on the UI thread.
				this.ClearMaterialInfo();
				this.ClearTempInfo();
				this.ClearOdometerInfo();
				this.ClearTipInfo();
				this.lblModelerNameTxt.Text = "";
				this.lblModelerTypeTxt.Text = "";
				this.lblSerialNumberTxt.Text = "";
				this.lblSWVersionTxt.Text = "";
                lblModelMaterialTxt.Text = "";
				this.lblPrinterStatusTxt.Text = "";
				this.Text = "";
            }
		}
        #endregion

        /// <summary>
        /// Sizes every list's columns from lvTemps' width less 5. At width 305 the usable 300
        /// splits into three temperature columns of 100 and two-column halves of 150. At 301 the
        /// usable 296 gives 98, 98 and 100, because the last column takes the remainder.
        /// </summary>
        private void TClassInfoForm_Load(object sender, System.EventArgs e)
        {
            int iListWidth = lvTemps.Width - 5;
            int iThirdWidth = iListWidth / 3;
            int iHalfWidth = iListWidth / 2;

            lvcRowHeader.Width = iThirdWidth;
            lvcCurrentTemp.Width = iThirdWidth;
            lvcSetTemp.Width = iListWidth - iThirdWidth * 2;

            lvcOdoHeader.Width = iHalfWidth;
            int iRestWidth = iListWidth - iHalfWidth;
            lvcOdoVolume.Width = iRestWidth;
            lvcMatlHeader.Width = iHalfWidth;
            lvcMatlAmount.Width = iRestWidth;
            lvcTipName.Width = iHalfWidth;
            lvcTipSize.Width = iRestWidth;

            // Focus goes to OK, the only visible button, so Enter closes the dialog.
            bcOK.Focus();
        }

        /// <summary>
        /// Handles Click for both OK and the hidden Cancel button.
        /// </summary>
        private void bcOK_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns toolTip1, which was created with it in
            // InitializeComponent.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Sizes, positions and texts come from the form's resource file through ApplyResources;
        /// bcOK and bcCancel are inherited from DialogFormBase and are only configured and wired
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TClassInfoForm));
            this.groupBox1 = new commonnet.ClippedPanel();
            this.lvTips = new System.Windows.Forms.ListView();
            this.lvcTipName = new System.Windows.Forms.ColumnHeader();
            this.lvcTipSize = new System.Windows.Forms.ColumnHeader();
            this.lvTemps = new System.Windows.Forms.ListView();
            this.lvcRowHeader = new System.Windows.Forms.ColumnHeader();
            this.lvcCurrentTemp = new System.Windows.Forms.ColumnHeader();
            this.lvcSetTemp = new System.Windows.Forms.ColumnHeader();
            this.lvOdometers = new System.Windows.Forms.ListView();
            this.lvcOdoHeader = new System.Windows.Forms.ColumnHeader();
            this.lvcOdoVolume = new System.Windows.Forms.ColumnHeader();
            this.lvMaterial = new System.Windows.Forms.ListView();
            this.lvcMatlHeader = new System.Windows.Forms.ColumnHeader();
            this.lvcMatlAmount = new System.Windows.Forms.ColumnHeader();
            this.lblPrinterStatusTxt = new System.Windows.Forms.Label();
            this.lblPrinterStatus = new System.Windows.Forms.Label();
            this.lblSWVersionTxt = new System.Windows.Forms.Label();
            this.lblSWVersion = new System.Windows.Forms.Label();
            this.lblSerialNumberTxt = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.lblModelerTypeTxt = new System.Windows.Forms.Label();
            this.lblModelerType = new System.Windows.Forms.Label();
            this.lblModelerNameTxt = new System.Windows.Forms.Label();
            this.lblModelerName = new System.Windows.Forms.Label();
            this.lblModelMaterial = new System.Windows.Forms.Label();
            this.lblModelMaterialTxt = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bcCancel
            // 
            resources.ApplyResources(this.bcCancel, "bcCancel");
            this.bcCancel.Click += new System.EventHandler(this.bcOK_Click);
            // 
            // bcOK
            // 
            resources.ApplyResources(this.bcOK, "bcOK");
            this.bcOK.Click += new System.EventHandler(this.bcOK_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.groupBox1.ClipBottomLeft = false;
            this.groupBox1.ClipBottomRight = false;
            this.groupBox1.ClipTopLeft = false;
            this.groupBox1.ClipTopRight = false;
            this.groupBox1.ColoredBorder = false;
            this.groupBox1.Controls.Add(this.lblModelMaterialTxt);
            this.groupBox1.Controls.Add(this.lblModelMaterial);
            this.groupBox1.Controls.Add(this.lvTips);
            this.groupBox1.Controls.Add(this.lvTemps);
            this.groupBox1.Controls.Add(this.lvOdometers);
            this.groupBox1.Controls.Add(this.lvMaterial);
            this.groupBox1.Controls.Add(this.lblPrinterStatusTxt);
            this.groupBox1.Controls.Add(this.lblPrinterStatus);
            this.groupBox1.Controls.Add(this.lblSWVersionTxt);
            this.groupBox1.Controls.Add(this.lblSWVersion);
            this.groupBox1.Controls.Add(this.lblSerialNumberTxt);
            this.groupBox1.Controls.Add(this.lblSerialNumber);
            this.groupBox1.Controls.Add(this.lblModelerTypeTxt);
            this.groupBox1.Controls.Add(this.lblModelerType);
            this.groupBox1.Controls.Add(this.lblModelerNameTxt);
            this.groupBox1.Controls.Add(this.lblModelerName);
            this.groupBox1.Name = "groupBox1";
            // 
            // lvTips
            // 
            this.lvTips.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvcTipName,
            this.lvcTipSize});
            resources.ApplyResources(this.lvTips, "lvTips");
            this.lvTips.FullRowSelect = true;
            this.lvTips.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvTips.HideSelection = false;
            this.lvTips.MultiSelect = false;
            this.lvTips.Name = "lvTips";
            this.lvTips.Scrollable = false;
            this.lvTips.UseCompatibleStateImageBehavior = false;
            this.lvTips.View = System.Windows.Forms.View.Details;
            // 
            // lvcTipName
            // 
            resources.ApplyResources(this.lvcTipName, "lvcTipName");
            // 
            // lvcTipSize
            // 
            resources.ApplyResources(this.lvcTipSize, "lvcTipSize");
            // 
            // lvTemps
            // 
            this.lvTemps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvcRowHeader,
            this.lvcCurrentTemp,
            this.lvcSetTemp});
            resources.ApplyResources(this.lvTemps, "lvTemps");
            this.lvTemps.FullRowSelect = true;
            this.lvTemps.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvTemps.HideSelection = false;
            this.lvTemps.MultiSelect = false;
            this.lvTemps.Name = "lvTemps";
            this.lvTemps.Scrollable = false;
            this.lvTemps.UseCompatibleStateImageBehavior = false;
            this.lvTemps.View = System.Windows.Forms.View.Details;
            // 
            // lvcRowHeader
            // 
            resources.ApplyResources(this.lvcRowHeader, "lvcRowHeader");
            // 
            // lvcCurrentTemp
            // 
            resources.ApplyResources(this.lvcCurrentTemp, "lvcCurrentTemp");
            // 
            // lvcSetTemp
            // 
            resources.ApplyResources(this.lvcSetTemp, "lvcSetTemp");
            // 
            // lvOdometers
            // 
            this.lvOdometers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvcOdoHeader,
            this.lvcOdoVolume});
            resources.ApplyResources(this.lvOdometers, "lvOdometers");
            this.lvOdometers.FullRowSelect = true;
            this.lvOdometers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvOdometers.HideSelection = false;
            this.lvOdometers.MultiSelect = false;
            this.lvOdometers.Name = "lvOdometers";
            this.lvOdometers.Scrollable = false;
            this.lvOdometers.UseCompatibleStateImageBehavior = false;
            this.lvOdometers.View = System.Windows.Forms.View.Details;
            // 
            // lvcOdoHeader
            // 
            resources.ApplyResources(this.lvcOdoHeader, "lvcOdoHeader");
            // 
            // lvcOdoVolume
            // 
            resources.ApplyResources(this.lvcOdoVolume, "lvcOdoVolume");
            // 
            // lvMaterial
            // 
            this.lvMaterial.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvcMatlHeader,
            this.lvcMatlAmount});
            resources.ApplyResources(this.lvMaterial, "lvMaterial");
            this.lvMaterial.FullRowSelect = true;
            this.lvMaterial.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvMaterial.HideSelection = false;
            this.lvMaterial.MultiSelect = false;
            this.lvMaterial.Name = "lvMaterial";
            this.lvMaterial.Scrollable = false;
            this.lvMaterial.UseCompatibleStateImageBehavior = false;
            this.lvMaterial.View = System.Windows.Forms.View.Details;
            // 
            // lvcMatlHeader
            // 
            resources.ApplyResources(this.lvcMatlHeader, "lvcMatlHeader");
            // 
            // lvcMatlAmount
            // 
            resources.ApplyResources(this.lvcMatlAmount, "lvcMatlAmount");
            // 
            // lblPrinterStatusTxt
            // 
            resources.ApplyResources(this.lblPrinterStatusTxt, "lblPrinterStatusTxt");
            this.lblPrinterStatusTxt.AutoEllipsis = true;
            this.lblPrinterStatusTxt.Name = "lblPrinterStatusTxt";
            // 
            // lblPrinterStatus
            // 
            resources.ApplyResources(this.lblPrinterStatus, "lblPrinterStatus");
            this.lblPrinterStatus.Name = "lblPrinterStatus";
            // 
            // lblSWVersionTxt
            // 
            resources.ApplyResources(this.lblSWVersionTxt, "lblSWVersionTxt");
            this.lblSWVersionTxt.Name = "lblSWVersionTxt";
            // 
            // lblSWVersion
            // 
            resources.ApplyResources(this.lblSWVersion, "lblSWVersion");
            this.lblSWVersion.Name = "lblSWVersion";
            // 
            // lblSerialNumberTxt
            // 
            resources.ApplyResources(this.lblSerialNumberTxt, "lblSerialNumberTxt");
            this.lblSerialNumberTxt.Name = "lblSerialNumberTxt";
            // 
            // lblSerialNumber
            // 
            resources.ApplyResources(this.lblSerialNumber, "lblSerialNumber");
            this.lblSerialNumber.Name = "lblSerialNumber";
            // 
            // lblModelerTypeTxt
            // 
            resources.ApplyResources(this.lblModelerTypeTxt, "lblModelerTypeTxt");
            this.lblModelerTypeTxt.Name = "lblModelerTypeTxt";
            // 
            // lblModelerType
            // 
            resources.ApplyResources(this.lblModelerType, "lblModelerType");
            this.lblModelerType.Name = "lblModelerType";
            // 
            // lblModelerNameTxt
            // 
            resources.ApplyResources(this.lblModelerNameTxt, "lblModelerNameTxt");
            this.lblModelerNameTxt.Name = "lblModelerNameTxt";
            // 
            // lblModelerName
            // 
            resources.ApplyResources(this.lblModelerName, "lblModelerName");
            this.lblModelerName.Name = "lblModelerName";
            // 
            // lblModelMaterial
            // 
            resources.ApplyResources(this.lblModelMaterial, "lblModelMaterial");
            this.lblModelMaterial.Name = "lblModelMaterial";
            // 
            // lblModelMaterialTxt
            // 
            resources.ApplyResources(this.lblModelMaterialTxt, "lblModelMaterialTxt");
            this.lblModelMaterialTxt.Name = "lblModelMaterialTxt";
            // 
            // TClassInfoForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBox1);
            this.Name = "TClassInfoForm";
            this.ShowIcon = true;
            this.ShowInTaskbar = true;
            this.Load += new System.EventHandler(this.TClassInfoForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        
	}

}
