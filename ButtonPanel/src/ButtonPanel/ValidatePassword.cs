using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using commonnet;

namespace ButtonPanel
{
	/// <summary>
	/// Asks for the current printer's password before a change that needs it
	/// (another user's job in the queue, the printer's software, time or history).
	/// A printer without a password needs none.
	/// </summary>
	public class ValidatePassword : DialogFormBase
	{
		private Label lblPassword;
		private TextBox tbPassword;

		public ValidatePassword(string modelerName)
		{
			InitializeComponent();
			this.Text = modelerName;
		}

		/// <summary>
		/// True when the printer has no password or the user typed it.
		/// </summary>
		public bool ValidatePasswordNeeds()
		{
			StringBuilder result = new StringBuilder(256);
			Module1.doAdminCmd("getAdminPassword", result, result.Capacity);
			string password = result.ToString();
			// An empty reply means the printer has no password. A reply starting with "Error:"
			// gives false without asking.
			bool valid = (password.Length == 0);
			if (!valid && !password.StartsWith("Error:"))
			{
				valid = (ShowDialog() == DialogResult.OK && String.Equals(tbPassword.Text, password));
			}
			// Disposes itself on every path, so an instance serves one check only.
			Dispose();
			return valid;
		}

		private void InitializeComponent()
		{
			this.lblPassword = new System.Windows.Forms.Label();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			//
			// lblPassword
			//
			this.lblPassword.Location = new System.Drawing.Point(12, 16);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(296, 20);
			this.lblPassword.Text = "3D printer password:";
			//
			// tbPassword
			//
			this.tbPassword.Location = new System.Drawing.Point(12, 40);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(296, 20);
			this.tbPassword.TabIndex = 0;
			//
			// ValidatePassword
			//
			this.ClientSize = new System.Drawing.Size(320, 108);
			this.bcOK.Location = new System.Drawing.Point(152, 74);
			this.bcCancel.Location = new System.Drawing.Point(233, 74);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.tbPassword);
			this.Name = "ValidatePassword";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
