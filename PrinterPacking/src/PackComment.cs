/*
 * Lets the user edit a pack comment in a dialog. The stored comment is a header chosen by
 * application ID, then the "!!!!!" marker, then the user's text, but the text box shows only what
 * follows the marker. The key-press handler rejects characters that would bring the full UTF-8
 * comment to 499 bytes or more, and the text-changed handler rebuilds the full string, passes it
 * through cmbUtil.CmbCheckCommentSize and writes back the part after the marker.
 */
namespace PrinterPacking
{
    using commonnet;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    public class PackComment : Form
    {
        private ResourceManager _rmApp;
        private ResourceManager _rmStr;
        private Button bcOK;
        private Button bcCancel;
        private Panel pcOKCancel;
        private ClippedPanel gbcCmbComment;
        private TextBox tbUserComment;
        private Container components;

        public PackComment()
        {
            bool completed = false;
            try
            {
                this.InitializeComponent();
                this._rmApp = RaldezaUtil.GetApplicationResources();
                this._rmStr = RaldezaUtil.GetStringResources();
                // Cancel is right-aligned in the button panel, OK gets Cancel's size and sits to
                // its left with a gap equal to the comment panel's X: panel 300 wide, Cancel 75
                // wide, comment panel at X 8 gives Cancel 225, OK 142.
                Size panelSize = this.pcOKCancel.Size;
                Size cancelSize = this.bcCancel.Size;
                Point location = this.bcCancel.Location;
                Point commentLocation = this.gbcCmbComment.Location;
                location.X = panelSize.Width - cancelSize.Width;
                this.bcCancel.Location = location;
                this.bcOK.Size = this.bcCancel.Size;
                int cancelX = this.bcCancel.Location.X;
                int width = cancelSize.Width;
                location.X = (cancelX - width) - commentLocation.X;
                this.bcOK.Location = location;
                completed = true;
            }
            finally
            {
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        public string UserComment
        {
            get
            {
                return this.tbUserComment.Text.ToString();
            }
            set
            {
                // Assigning a new Text raises TextChanged, so the value passes through the same
                // header and size handling before it is shown.
                this.tbUserComment.Text = string.Copy(value);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(PackComment));
            this.bcOK = new Button();
            this.bcCancel = new Button();
            this.pcOKCancel = new Panel();
            this.gbcCmbComment = new ClippedPanel();
            this.tbUserComment = new TextBox();
            this.pcOKCancel.SuspendLayout();
            this.gbcCmbComment.SuspendLayout();
            base.SuspendLayout();
            manager.ApplyResources(this.bcOK, "bcOK");
            this.bcOK.Name = "bcOK";
            this.bcOK.Click += new EventHandler(this.bcOK_Click);
            manager.ApplyResources(this.bcCancel, "bcCancel");
            this.bcCancel.Name = "bcCancel";
            this.bcCancel.Click += new EventHandler(this.bcCancel_Click);
            manager.ApplyResources(this.pcOKCancel, "pcOKCancel");
            this.pcOKCancel.Controls.Add(this.bcCancel);
            this.pcOKCancel.Controls.Add(this.bcOK);
            this.pcOKCancel.Name = "pcOKCancel";
            this.gbcCmbComment.BackColor = Color.White;
            this.gbcCmbComment.ClipBottomLeft = false;
            this.gbcCmbComment.ClipBottomRight = false;
            this.gbcCmbComment.ClipTopLeft = false;
            this.gbcCmbComment.ClipTopRight = false;
            this.gbcCmbComment.ColoredBorder = false;
            this.gbcCmbComment.Controls.Add(this.tbUserComment);
            manager.ApplyResources(this.gbcCmbComment, "gbcCmbComment");
            this.gbcCmbComment.Name = "gbcCmbComment";
            manager.ApplyResources(this.tbUserComment, "tbUserComment");
            this.tbUserComment.Name = "tbUserComment";
            this.tbUserComment.KeyPress += new KeyPressEventHandler(this.tbUserComment_KeyPress);
            this.tbUserComment.TextChanged += new EventHandler(this.tbUserComment_TextChanged);
            manager.ApplyResources(this, "$this");
            base.Controls.Add(this.gbcCmbComment);
            base.Controls.Add(this.pcOKCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "PackComment";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.pcOKCancel.ResumeLayout(false);
            this.gbcCmbComment.ResumeLayout(false);
            this.gbcCmbComment.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Builds the full comment, lets cmbUtil.CmbCheckCommentSize act on it, then keeps what
        /// follows the first marker. If that is shorter than before, say 40 characters cut to 30,
        /// the caret moves to position 30.
        /// </summary>
        private void tbUserComment_TextChanged(object sender, EventArgs e)
        {
            StringBuilder builder = new StringBuilder();
            string header = "";
            string marker = "!!!!!";
            int length = this.tbUserComment.Text.Length;
            if (RaldezaUtil.GetApplicationID() == ApplicationID.applicationDesignjet)
            {
                header = this._rmApp.GetString("PrinterPacking.FileWrittenByDesignjet");
            }
            else if (RaldezaUtil.GetApplicationID() != ApplicationID.applicationOfflineDebug)
            {
                header = this._rmApp.GetString("PrinterPacking.FileWrittenBy");
            }
            // If the user typed the marker, no header is added and the Substring below drops
            // everything up to that first marker.
            if (this.tbUserComment.Text.IndexOf(marker) < 0)
            {
                builder.Append(header);
                builder.Append(marker);
            }
            builder.Append(this.tbUserComment.Text.ToString());
            string comment = cmbUtil.CmbCheckCommentSize(builder.ToString());
            this.tbUserComment.Text = comment.Substring(comment.IndexOf(marker) + marker.Length);
            if (length > this.tbUserComment.Text.Length)
            {
                this.tbUserComment.SelectionStart = this.tbUserComment.Text.Length;
            }
        }

        private void bcOK_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void bcCancel_Click(object sender, EventArgs e)
        {
            RaldezaStatusBar.ClearAll();
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        private void tbUserComment_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringBuilder builder;
            string header;
            string marker;
            int commentBytes;
            int selectedBytes;
            char ch = e.KeyChar;
            char[] chars = new char[] { ch };
            builder = new StringBuilder();
            header = "";
            marker = "!!!!!";
            // Mirrors the header choice in tbUserComment_TextChanged so the byte count matches the
            // string that handler builds.
            if (RaldezaUtil.GetApplicationID() == ApplicationID.applicationDesignjet)
            {
                header = this._rmApp.GetString("PrinterPacking.FileWrittenByDesignjet");
            }
            else if (RaldezaUtil.GetApplicationID() != ApplicationID.applicationOfflineDebug)
            {
                header = this._rmApp.GetString("PrinterPacking.FileWrittenBy");
            }
            if (this.tbUserComment.Text.IndexOf(marker) < 0)
            {
                builder.Append(header);
                builder.Append(marker);
            }
            builder.Append(this.tbUserComment.Text.ToString());
            // Projected size is the full comment minus the bytes of the selection the key
            // replaces, plus the key's bytes. At 497 bytes with no selection, 'a' gives 498 and is
            // accepted, 'é' gives 499 and is rejected; backspace is never blocked.
            commentBytes = Encoding.UTF8.GetByteCount(builder.ToString());
            selectedBytes = Encoding.UTF8.GetByteCount(this.tbUserComment.SelectedText);
            if ((Encoding.UTF8.GetByteCount(chars, 0, 1) + (commentBytes - selectedBytes)) >= 0x1f3 && ch != '\b')
            {
                e.Handled = true;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
