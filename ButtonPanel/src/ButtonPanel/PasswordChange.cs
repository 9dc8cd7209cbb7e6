/*
 * Checks a password change in the dialog itself. OnOkClick compares the typed current password
 * with the one passed in through CurrentPassword and requires the new and confirmation entries to
 * match; otherwise it keeps the dialog open with a red message. The host reads NewPassword after
 * OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace ButtonPanel
{
	/// <summary>
	/// Changes the printer's password: the current one (unless the printer has none, restrictCurrent),
	/// then the new one twice. A new password left empty sets the printer's default password.
	/// </summary>
	public class PasswordChange : DialogFormBase
	{
		private Label lblCurrent;
		private TextBox tbCurrent;
		private Label lblNew;
		private TextBox tbNew;
		private Label lblConfirm;
		private TextBox tbConfirm;
		private Label lblError;

		private string _currentPassword;
		private string _defaultPassword;

		public PasswordChange(bool restrictCurrent)
		{
			InitializeComponent();
			_currentPassword = "";
			_defaultPassword = "";
			// With restrictCurrent the current box is disabled, and OnOkClick skips its check.
			tbCurrent.Enabled = !restrictCurrent;
		}

		public string CurrentPassword
		{
			// Null becomes "", so String.Equals against an empty box succeeds.
			set { _currentPassword = (value == null) ? "" : value; }
		}

		public string DefaultPassword
		{
			set { _defaultPassword = (value == null) ? "" : value; }
		}

		public string NewPassword
		{
			// An empty new entry yields the value set through DefaultPassword, or "" if none was
			// set.
			get { return (tbNew.Text.Length == 0) ? _defaultPassword : tbNew.Text; }
		}

		protected override void OnOkClick(EventArgs e)
		{
			if (tbCurrent.Enabled && !String.Equals(tbCurrent.Text, _currentPassword))
			{
				lblError.Text = "The current password is not correct.";
				// DialogResult None keeps the form open so the user can correct the entry.
				DialogResult = DialogResult.None;
			}
			else if (!String.Equals(tbNew.Text, tbConfirm.Text))
			{
				lblError.Text = "The new password and its confirmation differ.";
				DialogResult = DialogResult.None;
			}
		}

		private void InitializeComponent()
		{
			this.lblCurrent = new System.Windows.Forms.Label();
			this.tbCurrent = new System.Windows.Forms.TextBox();
			this.lblNew = new System.Windows.Forms.Label();
			this.tbNew = new System.Windows.Forms.TextBox();
			this.lblConfirm = new System.Windows.Forms.Label();
			this.tbConfirm = new System.Windows.Forms.TextBox();
			this.lblError = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// lblCurrent
			//
			this.lblCurrent.Location = new System.Drawing.Point(12, 16);
			this.lblCurrent.Name = "lblCurrent";
			this.lblCurrent.Size = new System.Drawing.Size(140, 20);
			this.lblCurrent.Text = "Current password:";
			//
			// tbCurrent
			//
			this.tbCurrent.Location = new System.Drawing.Point(156, 14);
			this.tbCurrent.Name = "tbCurrent";
			this.tbCurrent.PasswordChar = '*';
			this.tbCurrent.Size = new System.Drawing.Size(200, 20);
			this.tbCurrent.TabIndex = 0;
			//
			// lblNew
			//
			this.lblNew.Location = new System.Drawing.Point(12, 48);
			this.lblNew.Name = "lblNew";
			this.lblNew.Size = new System.Drawing.Size(140, 20);
			this.lblNew.Text = "New password:";
			//
			// tbNew
			//
			this.tbNew.Location = new System.Drawing.Point(156, 46);
			this.tbNew.Name = "tbNew";
			this.tbNew.PasswordChar = '*';
			this.tbNew.Size = new System.Drawing.Size(200, 20);
			this.tbNew.TabIndex = 1;
			//
			// lblConfirm
			//
			this.lblConfirm.Location = new System.Drawing.Point(12, 80);
			this.lblConfirm.Name = "lblConfirm";
			this.lblConfirm.Size = new System.Drawing.Size(140, 20);
			this.lblConfirm.Text = "Confirm new password:";
			//
			// tbConfirm
			//
			this.tbConfirm.Location = new System.Drawing.Point(156, 78);
			this.tbConfirm.Name = "tbConfirm";
			this.tbConfirm.PasswordChar = '*';
			this.tbConfirm.Size = new System.Drawing.Size(200, 20);
			this.tbConfirm.TabIndex = 2;
			//
			// lblError
			//
			this.lblError.ForeColor = System.Drawing.Color.Red;
			this.lblError.Location = new System.Drawing.Point(12, 108);
			this.lblError.Name = "lblError";
			this.lblError.Size = new System.Drawing.Size(344, 20);
			//
			// PasswordChange
			//
			this.ClientSize = new System.Drawing.Size(368, 170);
			this.bcOK.Location = new System.Drawing.Point(200, 136);
			this.bcCancel.Location = new System.Drawing.Point(281, 136);
			this.Controls.Add(this.lblCurrent);
			this.Controls.Add(this.tbCurrent);
			this.Controls.Add(this.lblNew);
			this.Controls.Add(this.tbNew);
			this.Controls.Add(this.lblConfirm);
			this.Controls.Add(this.tbConfirm);
			this.Controls.Add(this.lblError);
			this.Name = "PasswordChange";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
