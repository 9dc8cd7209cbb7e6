/*
 * Shows a read-only dialog of printer details: name, type, status, serial number and software
 * version labels, plus lists for temperatures, odometers and material bays. Each public setter and
 * Add or Clear method checks InvokeRequired and, off the UI thread, re-enters itself through a
 * delegate field built in the constructor, so callers on any thread may use them once construction
 * finishes. The constructor hides Cancel, moves OK, and can collapse the odometer area. The Load
 * handler then sizes columns in proportion and appends units to the headers, and ClearAll empties
 * the lists and labels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using commonnet;
using System.Runtime.ExceptionServices;

namespace PrinterServices
{
	public class PrinterInfoForm : DialogFormBase
	{
		/// <summary>
		/// Delegate types match the signatures of the members they marshal, so Invoke can pass
		/// their arguments as an object array.
		/// </summary>
		private delegate void SetStringDelegate( string text );
		/// <summary>
		/// Each delegate field points back at its own member, so Invoke reruns that member on the
		/// UI thread, where InvokeRequired is false and the control is touched directly.
		/// </summary>
		private SetStringDelegate _setWindowTextDelegate;
		private SetStringDelegate _setModelerNameDelegate;
		private SetStringDelegate _setStatusDelegate;
		private SetStringDelegate _setModelerTypeDelegate;
		private SetStringDelegate _setSerialNumDelegate;
		private SetStringDelegate _setSWVersionDelegate;
		private delegate void ClearDelegate();
		private ClearDelegate _clearTempDelegate;
		private delegate void SetTempDelegate( string label, string curTemp, string setTemp );
		private SetTempDelegate _setTempDelegate;
		private ClearDelegate _clearOdoDelegate;
		private delegate void SetTimeOdoDelegate( string label, TimeSpan time );
		private SetTimeOdoDelegate _setTimeOdoDelegate;
		
		private ClearDelegate _clearMaterialDelegate;
		private delegate void SetMaterialDelegate( string bay, string name, double vol );
		private SetMaterialDelegate _setMaterialDelegate;
		
		private ClearDelegate _clearAllDelegate;
		
		private SetStringDelegate _setBayHeaderDelegate;

		/// <summary>
		/// Converts material volumes in AddMaterialInfo and supplies the volume unit text for the
		/// amount header.
		/// </summary>
		private DisplayUnits _displayUnits;
		private bool _bIncludeOperationOdometers = false;

		/// <summary>
		/// Parent of every label and list; its size and location drive where the OK button is
		/// placed.
		/// </summary>
		private ClippedPanel groupBox1;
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
		private System.Windows.Forms.ListView lvOdometers;
		private System.Windows.Forms.ColumnHeader lvcOdoHeader;
		private System.Windows.Forms.ColumnHeader lvcOdoTime;
		private System.Windows.Forms.ListView lvMaterial;
		private System.Windows.Forms.ColumnHeader lvcBayHeader;
		private System.Windows.Forms.ColumnHeader lvcMatlHeader;
		private System.Windows.Forms.ColumnHeader lvcMatlAmount;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;

		public PrinterInfoForm( commonnet.DisplayUnits dspUnits, bool includeOperationOdometers )
		{
			// Stays false if any step below throws, so the finally block disposes the half-built
			// form while the exception still propagates.
			bool constructed = false;
			try
			{
				InitializeComponent();
				bcCancel.Visible = false;
				//Move OK button into column area now that Cancel button isn't around to use it.
				Size gb_size = groupBox1.Size;
				Point gb_location = groupBox1.Location;
				Point bc_location = bcOK.Location;
				Size bc_size = bcOK.Size;
				// Worked example: group box at X=10, width 400, button width 75 gives offset -65
				// and button X=335, so the button's right edge (410) lines up with the group box's
				// right edge.
				int edge_offset = gb_location.X - bc_size.Width;
				bc_location.X = gb_size.Width + edge_offset;
				bcOK.Location = bc_location;
				_displayUnits = dspUnits;
				_bIncludeOperationOdometers = includeOperationOdometers;

				// The list shrink, the two moves and the dialog shrink all use the same 32 pixels
				// so the layout stays consistent; change them together.
				if( !includeOperationOdometers )
				{
					//Shrink size of odometer list (and it will end up hidden).
					Size size = new Size();
					Point pt = new Point();
					size = lvOdometers.Size;
					size.Height -= 32;
					lvOdometers.Size = size;

					//Move Material list up where odo list used to be.
					pt = lvMaterial.Location;
					pt.Y -= 32;
					lvMaterial.Location = pt;

					//Move Temp list up where odo list used to be.
					pt = lvTemps.Location;
					pt.Y -= 32;
					lvTemps.Location = pt;

					//Shrink size of dialog.
					size = this.Size;
					size.Height -= 32;
					this.Size = size;
				}

				//For design jetsers, serial number isn't reported by Lancelot, instead UIs are using TechServer
				// FinishDriverInit API (for CommunicationsInitialized).  So for now we'll just hide the serial number row.
				if ( RaldezaUtil.IsDesignjet3D() )
				{
					lblSerialNumber.Visible = false;
					lblSerialNumberTxt.Visible = false;
				}

				_setWindowTextDelegate = new SetStringDelegate(this.SetTitle);
				// These anonymous delegates call the property setters, which re-check
				// InvokeRequired and so take the direct branch on the UI thread.
				_setModelerNameDelegate = new SetStringDelegate( delegate( string text ) { this.ModelerName = text; } );
				_setStatusDelegate = new SetStringDelegate( delegate( string text ) { this.ModelerStatus = text; } );
				_setModelerTypeDelegate = new SetStringDelegate( delegate( string text ) { this.ModelerType = text; } );
				_setSerialNumDelegate = new SetStringDelegate( delegate( string text ) { this.SerialNumber = text; } );
				_setSWVersionDelegate = new SetStringDelegate( delegate( string text ) { this.SWVersion = text; } );
				_setBayHeaderDelegate = new SetStringDelegate( delegate( string text ) { this.BayHeader = text; } );
				_clearTempDelegate = new ClearDelegate(this.ClearTempInfo);
				_setTempDelegate = new SetTempDelegate(this.AddTempInfo);
				_clearOdoDelegate = new ClearDelegate(this.ClearOdometerInfo);
				_setTimeOdoDelegate = new SetTimeOdoDelegate(this.AddOdoInfo);
				_clearMaterialDelegate = new ClearDelegate(this.ClearMaterialInfo);
				_setMaterialDelegate = new SetMaterialDelegate(this.AddMaterialInfo);
				_clearAllDelegate = new ClearDelegate(this.ClearAll);
				// Set only after every delegate is assigned, because any marshalled call needs its
				// delegate to be non-null.
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		public void SetTitle( string text )
		{
			if( InvokeRequired )
			{
				Invoke( _setWindowTextDelegate, new object[] { text });
			}
			else
			{
				this.Text = text;
			}
		}

		/// <summary>
		/// The getter reads the label without marshalling, unlike the setter.
		/// </summary>
		public string ModelerName
		{
			get
			{
				return( lblModelerNameTxt.Text );
			}
			set 
			{
				if( InvokeRequired )
				{
					Invoke( _setModelerNameDelegate, new object[] { value } );
				}
				else
				{
					lblModelerNameTxt.Text = value;
				}
			}
		}
		public string ModelerType
		{
			set 
			{
				if( InvokeRequired )
				{
					Invoke( _setModelerTypeDelegate, new object[] { value } );
				}
				else
				{
					lblModelerTypeTxt.Text = value;
				}
			}
		}

		public string ModelerStatus
		{
			set 
			{
				if( InvokeRequired )
				{
					Invoke( _setStatusDelegate, new object[] { value } );
				}
				else
				{
					// The label uses AutoEllipsis, so long status text may be cut off; the tooltip
					// carries the full string.
					lblPrinterStatusTxt.Text = value;
					toolTip1.SetToolTip( lblPrinterStatusTxt, value );
				}
			}
		}

		public string SerialNumber
		{
			set 
			{
				if( InvokeRequired )
				{
					Invoke( _setSerialNumDelegate, new object[] { value } );
				}
				else
				{
					lblSerialNumberTxt.Text = value;
				}
			}
		}

		public string SWVersion
		{
			set 
			{
				if( InvokeRequired )
				{
					Invoke( _setSWVersionDelegate, new object[] { value } );
				}
				else
				{
					lblSWVersionTxt.Text = value;
				}
			}
		}

		public string BayHeader
		{
			set 
			{
				if( InvokeRequired )
				{
					Invoke( _setBayHeaderDelegate, new object[] { value } );
				}
				else
				{
					// Renames the first column header of the material list rather than a label.
					lvcBayHeader.Text = value;
				}
			}
		}

		public void ClearTempInfo()
		{
			if( InvokeRequired )
			{
				Invoke( _clearTempDelegate );
			}
			else
			{
				lvTemps.Items.Clear();
			}
		}

		public void AddTempInfo( string label, string curTemp, string setTemp )
		{
			if( InvokeRequired )
			{
				Invoke( _setTempDelegate, new object[] { label, curTemp, setTemp } );
			}
			else
			{
				// Subitems are added in column order: label, current temperature, set temperature.
				ListViewItem item = new ListViewItem( label );
			
				item.SubItems.Add( curTemp );
				item.SubItems.Add( setTemp );
				lvTemps.Items.Add( item );
			}
		}

		public void ClearOdometerInfo()
		{
			if( InvokeRequired )
			{
				Invoke( _clearOdoDelegate );
			}
			else
			{
				lvOdometers.Items.Clear();
			}
		}

		public void AddOdoInfo( string label, TimeSpan time )
		{
			if( InvokeRequired )
			{
				Invoke( _setTimeOdoDelegate, new object[] { label, time } );
			}
			else
			{
				// The same culture separator is used in the odometer header in the Load handler,
				// so rows match their header.
				string sepText = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
				ListViewItem item = new ListViewItem( label );
	
				int hoursPerDay = 24;
				// Days are folded into hours and seconds are dropped; 2 days 5 h 7 min with ':'
				// gives "53:07".
				int daysInHours = time.Days * hoursPerDay;

				item.SubItems.Add( String.Format("{0:F0}{1}{2:D2}",time.Hours + daysInHours, sepText, time.Minutes) );
				lvOdometers.Items.Add( item );
			}
		}

		public void ClearMaterialInfo()
		{
			if( InvokeRequired )
			{
				Invoke( _clearMaterialDelegate );
			}
			else
			{
				lvMaterial.Items.Clear();
			}
		}

		public void AddMaterialInfo( string bay, string name, double vol )
		{
			if( InvokeRequired )
			{
				Invoke( _setMaterialDelegate, new object[] { bay, name, vol } );
			}
			else
			{
				ListViewItem item = new ListViewItem( bay );
			
				item.SubItems.Add( name );
				// The volume is converted to display units before formatting with two decimals, so
				// 1.5 after conversion shows as "1.50".
				vol = _displayUnits.VolumeToDisplayUnits( vol );
				item.SubItems.Add( String.Format("{0:F2}",vol) );
				lvMaterial.Items.Add( item );
			}
		}

		/// <summary>
		/// Calls the clear methods directly, which take their direct branch on the UI thread;
		/// column headers, including BayHeader, are left as they are.
		/// </summary>
		public void ClearAll()
		{
			if( InvokeRequired )
			{
				Invoke( _clearAllDelegate );
			}
			else
			{
				ClearMaterialInfo();
				ClearTempInfo();
				ClearOdometerInfo();
				this.lblModelerNameTxt.Text = "";
				this.lblModelerTypeTxt.Text = "";
				this.lblSerialNumberTxt.Text = "";
				this.lblSWVersionTxt.Text = "";
				this.lblPrinterStatusTxt.Text = "";
				this.Text = "";
			}
		}

	#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			// The try/finally makes base.Dispose run even if disposing the components container
			// throws.
			if( disposing )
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
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}

		private void PrinterInfoForm_Load(object sender, System.EventArgs e)
		{
			//Setup size of columns to be proportional.
			int totalWidth;
			int firstColWidth;
			int secondColWidth;
			int thirdColWidth;
			//remove space for scrollbar.
			totalWidth = lvTemps.Width - 5;
			firstColWidth = totalWidth / 3;
			thirdColWidth = totalWidth/2;

			this.lvcRowHeader.Width = firstColWidth;

			this.lvcCurrentTemp.Width = firstColWidth;

			// The second width absorbs the rounding remainder, so total 301 gives 100, 100 and 101
			// and the columns fill the list.
			secondColWidth = totalWidth - (firstColWidth * 2);
			this.lvcSetTemp.Width = secondColWidth;

			//Set Odometer column widths.
			this.lvcOdoHeader.Width = thirdColWidth;
			this.lvcOdoTime.Width = totalWidth - thirdColWidth;

			//Set Material read-out column widths.
			this.lvcBayHeader.Width = firstColWidth;
			this.lvcMatlHeader.Width = firstColWidth;
			this.lvcMatlAmount.Width = secondColWidth;

			//Add degree sign to temperature rows headers
			this.lvcCurrentTemp.Text = string.Format("{0} ({1}C)",lvcCurrentTemp.Text.ToString(), Char.ToString('°') );
			this.lvcSetTemp.Text = string.Format("{0} ({1}C)",lvcSetTemp.Text.ToString(), Char.ToString('°') );
			
			//Add measurement units to Material Amount column
			string volText = _displayUnits.CubicVolumeUnits;
			// The unit text comes from the same DisplayUnits that converts the amounts in
			// AddMaterialInfo.
			this.lvcMatlAmount.Text = string.Format("{0} ({1})",lvcMatlAmount.Text.ToString(), volText );
	
			//Add Hours/Minutes format to Odometer column
			string sepText = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
			this.lvcOdoTime.Text = string.Format("{0} (HH{1}MM)", lvcOdoTime.Text, sepText );
			
			// TTP 72075 - bcOK button should have the focus so that the user can close the window using the keyboard.
			bcOK.Focus();
		}

		/// <summary>
		/// Also wired to the Cancel button's Click, so either button simply closes the form.
		/// </summary>
		private void bcOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Resource values set the sizes and locations that the constructor then adjusts, so this
		/// must run first; the Load handler is attached at the end.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterInfoForm));
			this.groupBox1 = new commonnet.ClippedPanel();
			this.lvTemps = new System.Windows.Forms.ListView();
			this.lvcRowHeader = new System.Windows.Forms.ColumnHeader();
			this.lvcCurrentTemp = new System.Windows.Forms.ColumnHeader();
			this.lvcSetTemp = new System.Windows.Forms.ColumnHeader();
			this.lvOdometers = new System.Windows.Forms.ListView();
			this.lvcOdoHeader = new System.Windows.Forms.ColumnHeader();
			this.lvcOdoTime = new System.Windows.Forms.ColumnHeader();
			this.lvMaterial = new System.Windows.Forms.ListView();
			this.lvcBayHeader = new System.Windows.Forms.ColumnHeader();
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
            this.lvcOdoTime});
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
			// lvcOdoTime
			// 
			resources.ApplyResources(this.lvcOdoTime, "lvcOdoTime");
			// 
			// lvMaterial
			// 
			this.lvMaterial.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvcBayHeader,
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
			// lvcBayHeader
			// 
			resources.ApplyResources(this.lvcBayHeader, "lvcBayHeader");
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
			this.lblPrinterStatusTxt.AutoEllipsis = true;
			resources.ApplyResources(this.lblPrinterStatusTxt, "lblPrinterStatusTxt");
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
			// PrinterInfoForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupBox1);
			this.Name = "PrinterInfoForm";
			this.ShowInTaskbar = true;
			this.Load += new System.EventHandler(this.PrinterInfoForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

	#endregion

	}
}
