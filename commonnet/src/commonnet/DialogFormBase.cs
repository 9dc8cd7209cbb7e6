using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Base of the modal dialogs: a form with an OK and a Cancel button.
    /// </summary>
    public class DialogFormBase : Form
    {
        protected Button bcOK;
        protected Button bcCancel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        public DialogFormBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when OK is clicked, before the dialog closes; set DialogResult to None to keep it open.
        /// </summary>
        protected virtual void OnOkClick(EventArgs e)
        {
        }

        // The OK check runs while the dialog closes: Mono closes a modal form as soon as the
        // button sets DialogResult, before the button's Click handlers run.
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close carrying OK runs the check. Cancel and the close box skip it.
            if (DialogResult == DialogResult.OK)
            {
                OnOkClick(e);
                // A subclass that sets DialogResult to None cancels the close and keeps the dialog
                // open.
                e.Cancel = (DialogResult == DialogResult.None);
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// bcOK's DialogResult of OK is what lets an OK click reach OnFormClosing with DialogResult
        /// OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.bcOK = new System.Windows.Forms.Button();
            this.bcCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // bcOK
            // 
            this.bcOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bcOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bcOK.Location = new System.Drawing.Point(232, 238);
            this.bcOK.Name = "bcOK";
            this.bcOK.Size = new System.Drawing.Size(75, 23);
            this.bcOK.TabIndex = 100;
            this.bcOK.Text = "OK";
            // 
            // bcCancel
            // 
            this.bcCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bcCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bcCancel.Location = new System.Drawing.Point(313, 238);
            this.bcCancel.Name = "bcCancel";
            this.bcCancel.Size = new System.Drawing.Size(75, 23);
            this.bcCancel.TabIndex = 101;
            this.bcCancel.Text = "Cancel";
            // 
            // DialogFormBase
            // 
            this.AcceptButton = this.bcOK;
            this.CancelButton = this.bcCancel;
            this.ClientSize = new System.Drawing.Size(400, 273);
            this.Controls.Add(this.bcCancel);
            this.Controls.Add(this.bcOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogFormBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
