/*
 * Shows the printer's name, type and serial number on one label and collects the setup code the
 * user types, which the host reads through UserSetupCode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace ButtonPanel
{
	/// <summary>
	/// Asks for the setup code of the printer it names (name, type and serial number).
	/// </summary>
	public class SetupCode : DialogFormBase
	{
		private Label lblPrinter;
		private Label lblCode;
		private TextBox tbCode;

		private string _modelerName;
		private string _modelerType;
		private string _modelerSerialNumber;

		public SetupCode()
		{
			InitializeComponent();
			_modelerName = "";
			_modelerType = "";
			_modelerSerialNumber = "";
		}

		public string ModelerName
		{
			// Each setter redraws the label, so the three can be set in any order.
			set { _modelerName = value; ShowPrinter(); }
		}

		public string ModelerType
		{
			set { _modelerType = value; ShowPrinter(); }
		}

		public string ModelerSerialNumber
		{
			set { _modelerSerialNumber = value; ShowPrinter(); }
		}

		public string UserSetupCode
		{
			// Trimmed, so spaces around a pasted code are dropped.
			get { return tbCode.Text.Trim(); }
		}

		private void ShowPrinter()
		{
			lblPrinter.Text = String.Format("{0}  {1}  {2}", _modelerName, _modelerType, _modelerSerialNumber);
		}

		private void InitializeComponent()
		{
			this.lblPrinter = new System.Windows.Forms.Label();
			this.lblCode = new System.Windows.Forms.Label();
			this.tbCode = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			//
			// lblPrinter
			//
			this.lblPrinter.Location = new System.Drawing.Point(12, 16);
			this.lblPrinter.Name = "lblPrinter";
			this.lblPrinter.Size = new System.Drawing.Size(344, 20);
			//
			// lblCode
			//
			this.lblCode.Location = new System.Drawing.Point(12, 48);
			this.lblCode.Name = "lblCode";
			this.lblCode.Size = new System.Drawing.Size(100, 20);
			this.lblCode.Text = "Setup code:";
			//
			// tbCode
			//
			this.tbCode.Location = new System.Drawing.Point(116, 46);
			this.tbCode.Name = "tbCode";
			this.tbCode.Size = new System.Drawing.Size(240, 20);
			this.tbCode.TabIndex = 0;
			//
			// SetupCode
			//
			this.ClientSize = new System.Drawing.Size(368, 114);
			this.bcOK.Location = new System.Drawing.Point(200, 80);
			this.bcCancel.Location = new System.Drawing.Point(281, 80);
			this.Controls.Add(this.lblPrinter);
			this.Controls.Add(this.lblCode);
			this.Controls.Add(this.tbCode);
			this.Name = "SetupCode";
			this.Text = "Setup Code";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
