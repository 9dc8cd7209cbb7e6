/*
 * A dialog that edits a StatusNotifySettings. The constructor fills the controls from the settings
 * and lists every printer in the setup file, checking those named in settings.Modelers.
 * SaveSettings copies the controls back into any settings object. Test builds a fresh settings
 * object through SaveSettings and passes it to the TestNotify delegate. OK and Cancel only close
 * the dialog through their DialogResult, so nothing reaches the caller's settings unless
 * SaveSettings is called.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using commonnet;
using ModelServerTypes;

namespace StatusNotifyGUI
{
	/// <summary>
	/// The e-mail notification options: whether printer state changes are mailed, the SMTP server,
	/// the sender, the recipients and the printers reported; Test sends a message with the values shown.
	/// </summary>
	public class StatusNotifyOptions : System.Windows.Forms.Form
	{
		/// <returns>An error text, or an empty string when the test message was sent.</returns>
		public delegate string TestNotifyDelegate(StatusNotifySettings settings);

		/// <summary>
		/// Stays null until TestNotify is set; btnTest_Click then returns without testing.
		/// </summary>
		private TestNotifyDelegate _testNotify = null;

		private System.Windows.Forms.CheckBox cbEnabled;
		private System.Windows.Forms.Label lblSmtpServer;
		private System.Windows.Forms.TextBox tbSmtpServer;
		private System.Windows.Forms.Label lblFrom;
		private System.Windows.Forms.TextBox tbFrom;
		private System.Windows.Forms.Label lblRecipients;
		private System.Windows.Forms.TextBox tbRecipients;
		private System.Windows.Forms.Label lblModelers;
		private System.Windows.Forms.CheckedListBox clbModelers;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <param name="settings">The settings shown.</param>
		/// <param name="setupPath">modeler.setup, the printers that can be reported.</param>
		public StatusNotifyOptions(StatusNotifySettings settings, string setupPath)
		{
			InitializeComponent();

			cbEnabled.Checked = settings.Enabled;
			tbSmtpServer.Text = settings.SMTPServer;
			tbFrom.Text = settings.FromEmail;
			// Each recipient address is a key of EMailRecipients; the values are not shown.
			if (settings.EMailRecipients != null)
				tbRecipients.Lines = settings.EMailRecipients.AllKeys;

			ModelerSetupCollection modColl = new ModelerSetupCollection(setupPath);
			for (int index = 0; index < modColl.ModelerList.Count; index++)
			{
				string sName = modColl.ModelerList.GetByIndex(index).Name;
				// An item is checked only when Modelers is non-null and holds the exact name.
				// Names in Modelers that the setup file no longer lists are not shown, so
				// SaveSettings drops them.
				clbModelers.Items.Add(sName, settings.Modelers != null && settings.Modelers.Contains(sName));
			}
		}

		private void InitializeComponent()
		{
			this.cbEnabled = new System.Windows.Forms.CheckBox();
			this.lblSmtpServer = new System.Windows.Forms.Label();
			this.tbSmtpServer = new System.Windows.Forms.TextBox();
			this.lblFrom = new System.Windows.Forms.Label();
			this.tbFrom = new System.Windows.Forms.TextBox();
			this.lblRecipients = new System.Windows.Forms.Label();
			this.tbRecipients = new System.Windows.Forms.TextBox();
			this.lblModelers = new System.Windows.Forms.Label();
			this.clbModelers = new System.Windows.Forms.CheckedListBox();
			this.btnTest = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cbEnabled
			// 
			this.cbEnabled.Location = new System.Drawing.Point(12, 12);
			this.cbEnabled.Name = "cbEnabled";
			this.cbEnabled.Size = new System.Drawing.Size(360, 20);
			this.cbEnabled.Text = "Send e-mail when a printer's state changes";
			// 
			// lblSmtpServer, tbSmtpServer
			// 
			this.lblSmtpServer.Location = new System.Drawing.Point(12, 44);
			this.lblSmtpServer.Name = "lblSmtpServer";
			this.lblSmtpServer.Size = new System.Drawing.Size(110, 20);
			this.lblSmtpServer.Text = "SMTP server:";
			this.tbSmtpServer.Location = new System.Drawing.Point(130, 41);
			this.tbSmtpServer.Name = "tbSmtpServer";
			this.tbSmtpServer.Size = new System.Drawing.Size(240, 20);
			// 
			// lblFrom, tbFrom
			// 
			this.lblFrom.Location = new System.Drawing.Point(12, 74);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(110, 20);
			this.lblFrom.Text = "From:";
			this.tbFrom.Location = new System.Drawing.Point(130, 71);
			this.tbFrom.Name = "tbFrom";
			this.tbFrom.Size = new System.Drawing.Size(240, 20);
			// 
			// lblRecipients, tbRecipients
			// 
			this.lblRecipients.Location = new System.Drawing.Point(12, 104);
			this.lblRecipients.Name = "lblRecipients";
			this.lblRecipients.Size = new System.Drawing.Size(110, 34);
			this.lblRecipients.Text = "Recipients (one a line):";
			this.tbRecipients.Location = new System.Drawing.Point(130, 101);
			this.tbRecipients.Multiline = true;
			this.tbRecipients.Name = "tbRecipients";
			this.tbRecipients.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbRecipients.Size = new System.Drawing.Size(240, 60);
			// 
			// lblModelers, clbModelers
			// 
			this.lblModelers.Location = new System.Drawing.Point(12, 174);
			this.lblModelers.Name = "lblModelers";
			this.lblModelers.Size = new System.Drawing.Size(110, 20);
			this.lblModelers.Text = "Printers:";
			this.clbModelers.CheckOnClick = true;
			this.clbModelers.Location = new System.Drawing.Point(130, 171);
			this.clbModelers.Name = "clbModelers";
			this.clbModelers.Size = new System.Drawing.Size(240, 64);
			// 
			// btnTest, btnOK, btnCancel
			// 
			this.btnTest.Location = new System.Drawing.Point(12, 250);
			this.btnTest.Name = "btnTest";
			this.btnTest.Size = new System.Drawing.Size(75, 24);
			this.btnTest.Text = "&Test";
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(214, 250);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.Text = "OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(295, 250);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.Text = "Cancel";
			// 
			// StatusNotifyOptions
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 286);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.cbEnabled, this.lblSmtpServer, this.tbSmtpServer, this.lblFrom, this.tbFrom,
				this.lblRecipients, this.tbRecipients, this.lblModelers, this.clbModelers, this.btnTest, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StatusNotifyOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Printer Status Notification";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public TestNotifyDelegate TestNotify
		{
			get { return _testNotify; }
			set { _testNotify = value; }
		}

		/// <summary>
		/// Copies the values shown into settings.
		/// </summary>
		public void SaveSettings(StatusNotifySettings settings)
		{
			settings.Enabled = cbEnabled.Checked;
			settings.SMTPServer = tbSmtpServer.Text.Trim();
			settings.FromEmail = tbFrom.Text.Trim();
			NameValueCollection recipients = new NameValueCollection();
			// Blank lines are skipped and each address is trimmed. The address is the key, so
			// duplicate lines collapse into one entry.
			foreach (string sLine in tbRecipients.Lines)
			{
				if (sLine.Trim().Length > 0)
					recipients[sLine.Trim()] = "true";
			}
			settings.EMailRecipients = recipients;
			StringCollection modelers = new StringCollection();
			foreach (object item in clbModelers.CheckedItems)
				modelers.Add(item.ToString());
			settings.Modelers = modelers;
		}

		private void btnTest_Click(object sender, EventArgs e)
		{
			if (_testNotify == null)
				return;
			StatusNotifySettings settings = new StatusNotifySettings();
			SaveSettings(settings);
			Cursor = Cursors.WaitCursor;
			// Runs on the UI thread, so the wait cursor stays until the delegate returns; a null
			// or empty result means the message was sent.
			string sError = _testNotify(settings);
			Cursor = Cursors.Default;
			if (sError == null || sError.Length == 0)
				MessageBox.Show(this, "The test message was sent.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				MessageBox.Show(this, String.Format("The test message could not be sent: {0}", sError), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
