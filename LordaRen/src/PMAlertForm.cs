/*
 * Shows a fixed tool-window alert with up to four rows, each a radio button beside a label in a
 * table. The caller first sets each row's text through the write-only text properties, which greys
 * the row out. It then calls the matching Enable method to bold, enable and check the rows that
 * apply. The title colour is picked once in the constructor from the printer type, and the OK
 * button, serving as both accept and cancel button, closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LordaRen
{
	/// <summary>
	/// Summary description for PMAlertForm.
	/// </summary>
	public class PMAlertForm : System.Windows.Forms.Form
	{
		private Font _boldFont;

		private System.Windows.Forms.Label lblPMTitle;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblReplaceMsg;
		private System.Windows.Forms.TableLayoutPanel tblCRU;
		private System.Windows.Forms.RadioButton rbTipCover;
		private System.Windows.Forms.RadioButton rbTipWipe;
		private System.Windows.Forms.RadioButton rbExtrusionTip;
		private System.Windows.Forms.RadioButton rbFilamentSwitch;
		private System.Windows.Forms.Label lblTipCover;
		private System.Windows.Forms.Label lblExtrusionTip;
		private System.Windows.Forms.Label lblTipWipe;
		private System.Windows.Forms.Label lblFilamentSwitch;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PMAlertForm()
		{
			// Set only once a title colour has been applied; if InitializeComponent or the font
			// creation throws first, the finally block disposes the partly built form before the
			// exception propagates.
			bool disposeRequired = false;
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				_boldFont = new Font("Tahoma", 8.25f,
					System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,		((System.Byte)(0)));

				// Set label color based on printer type
				if (commonnet.RaldezaUtil.IsCatalystEX())
				{
					// The first matching printer check wins, each colour is opaque (alpha 255),
					// and every branch sets the flag so the finally block leaves the form alive.
					Color deepRed = Color.FromArgb(255, 170, 0, 0);
					lblPMTitle.ForeColor = deepRed;
					disposeRequired = true;
				}
				else if (commonnet.RaldezaUtil.IsDesignjet3D())
				{
					Color deepGreen = Color.FromArgb(255, 0, 51, 0);
					lblPMTitle.ForeColor = deepGreen;
					disposeRequired = true;
				}
				else
				{
					Color deepBlue = Color.FromArgb(255, 0, 0, 170);
					lblPMTitle.ForeColor = deepBlue;
					disposeRequired = true;
				}
			}
			finally
			{
				if (!disposeRequired)
				{
					base.Dispose(true);
				}
			}
		}

		public string TipCoverText
		{
			set
			{
				// Shows the radio button but keeps the label disabled, so the row stays greyed
				// until EnableTipCover runs; the other three text setters follow the same pattern.
				lblTipCover.Text = value;
				lblTipCover.Enabled = false;
				rbTipCover.Visible = true;
			}
		}

		public string TipWipeText
		{
			set
			{
				lblTipWipe.Text = value;
				lblTipWipe.Enabled = false;
				rbTipWipe.Visible = true;
			}
		}

		public string ExtrusionTipText
		{
			set
			{
				lblExtrusionTip.Text = value;
				lblExtrusionTip.Enabled = false;
				rbExtrusionTip.Visible = true;
			}
		}

		public string FilamentSwitchText
		{
			set
			{
				lblFilamentSwitch.Text = value;
				lblFilamentSwitch.Enabled = false;
				rbFilamentSwitch.Visible = true;
			}
		}

		public void EnableTipCover()
		{
			// A row whose text was never set, or was set empty, stays disabled, so this must
			// follow the text setter. The radio buttons have AutoCheck off, so only this
			// assignment checks them, not a user click.
			if (lblTipCover.Text.ToString().Length > 0)
			{
				lblTipCover.Enabled = true;
				lblTipCover.Font = _boldFont;
				rbTipCover.Enabled = true;
				rbTipCover.Checked = true;
			}
		}

		public void EnableTipWipe()
		{
			if (lblTipWipe.Text.ToString().Length > 0)
			{
				lblTipWipe.Enabled = true;
				lblTipWipe.Font = _boldFont;
				rbTipWipe.Enabled = true;
				rbTipWipe.Checked = true;
			}
		}

		public void EnableExtrusionTip()
		{
			if (lblExtrusionTip.Text.ToString().Length > 0)
			{
				lblExtrusionTip.Enabled = true;
				lblExtrusionTip.Font = _boldFont;
				rbExtrusionTip.Enabled = true;
				rbExtrusionTip.Checked = true;
			}
		}

		public void EnableFilamentSwitch()
		{
			if (lblFilamentSwitch.Text.ToString().Length > 0)
			{
				lblFilamentSwitch.Enabled = true;
				lblFilamentSwitch.Font = _boldFont;
				rbFilamentSwitch.Enabled = true;
				rbFilamentSwitch.Checked = true;
			}
		}

		/// <summary>
		/// The designer container is released only on explicit disposal, while base.Dispose runs in
		/// both cases.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PMAlertForm));
            this.lblPMTitle = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tblCRU = new System.Windows.Forms.TableLayoutPanel();
            this.lblFilamentSwitch = new System.Windows.Forms.Label();
            this.lblExtrusionTip = new System.Windows.Forms.Label();
            this.lblTipCover = new System.Windows.Forms.Label();
            this.lblTipWipe = new System.Windows.Forms.Label();
            this.rbTipWipe = new System.Windows.Forms.RadioButton();
            this.rbTipCover = new System.Windows.Forms.RadioButton();
            this.rbExtrusionTip = new System.Windows.Forms.RadioButton();
            this.rbFilamentSwitch = new System.Windows.Forms.RadioButton();
            this.lblReplaceMsg = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.tblCRU.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblPMTitle
            // 
            resources.ApplyResources(this.lblPMTitle, "lblPMTitle");
            this.lblPMTitle.Name = "lblPMTitle";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.tblCRU);
            this.panel1.Controls.Add(this.lblReplaceMsg);
            this.panel1.Name = "panel1";
            // 
            // tblCRU
            // 
            resources.ApplyResources(this.tblCRU, "tblCRU");
            this.tblCRU.Controls.Add(this.lblFilamentSwitch, 1, 3);
            this.tblCRU.Controls.Add(this.lblExtrusionTip, 1, 2);
            this.tblCRU.Controls.Add(this.lblTipCover, 1, 1);
            this.tblCRU.Controls.Add(this.lblTipWipe, 1, 0);
            this.tblCRU.Controls.Add(this.rbTipWipe, 0, 0);
            this.tblCRU.Controls.Add(this.rbTipCover, 0, 1);
            this.tblCRU.Controls.Add(this.rbExtrusionTip, 0, 2);
            this.tblCRU.Controls.Add(this.rbFilamentSwitch, 0, 3);
            this.tblCRU.Name = "tblCRU";
            // 
            // lblFilamentSwitch
            // 
            resources.ApplyResources(this.lblFilamentSwitch, "lblFilamentSwitch");
            this.lblFilamentSwitch.Name = "lblFilamentSwitch";
            // 
            // lblExtrusionTip
            // 
            resources.ApplyResources(this.lblExtrusionTip, "lblExtrusionTip");
            this.lblExtrusionTip.Name = "lblExtrusionTip";
            // 
            // lblTipCover
            // 
            resources.ApplyResources(this.lblTipCover, "lblTipCover");
            this.lblTipCover.Name = "lblTipCover";
            // 
            // lblTipWipe
            // 
            resources.ApplyResources(this.lblTipWipe, "lblTipWipe");
            this.lblTipWipe.Name = "lblTipWipe";
            // 
            // rbTipWipe
            // 
            this.rbTipWipe.AutoCheck = false;
            resources.ApplyResources(this.rbTipWipe, "rbTipWipe");
            this.rbTipWipe.Name = "rbTipWipe";
            this.rbTipWipe.TabStop = true;
            this.rbTipWipe.UseVisualStyleBackColor = true;
            // 
            // rbTipCover
            // 
            this.rbTipCover.AutoCheck = false;
            resources.ApplyResources(this.rbTipCover, "rbTipCover");
            this.rbTipCover.Name = "rbTipCover";
            this.rbTipCover.TabStop = true;
            this.rbTipCover.UseVisualStyleBackColor = true;
            // 
            // rbExtrusionTip
            // 
            this.rbExtrusionTip.AutoCheck = false;
            resources.ApplyResources(this.rbExtrusionTip, "rbExtrusionTip");
            this.rbExtrusionTip.Name = "rbExtrusionTip";
            this.rbExtrusionTip.TabStop = true;
            this.rbExtrusionTip.UseVisualStyleBackColor = true;
            // 
            // rbFilamentSwitch
            // 
            this.rbFilamentSwitch.AutoCheck = false;
            resources.ApplyResources(this.rbFilamentSwitch, "rbFilamentSwitch");
            this.rbFilamentSwitch.Name = "rbFilamentSwitch";
            this.rbFilamentSwitch.TabStop = true;
            this.rbFilamentSwitch.UseVisualStyleBackColor = true;
            // 
            // lblReplaceMsg
            // 
            resources.ApplyResources(this.lblReplaceMsg, "lblReplaceMsg");
            this.lblReplaceMsg.Name = "lblReplaceMsg";
            // 
            // PMAlertForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblPMTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PMAlertForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tblCRU.ResumeLayout(false);
            this.tblCRU.PerformLayout();
            this.ResumeLayout(false);

		}
#endregion

		/// <summary>
		/// The button's DialogResult already ends a modal dialog; Close also ends a modelessly
		/// shown form.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
