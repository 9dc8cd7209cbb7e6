#pragma warning disable 1591

namespace raldeza
{
    partial class userOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(userOptions));
            this.clippedPanel1 = new commonnet.ClippedPanel();
            this.tbCmbSavePath = new System.Windows.Forms.TextBox();
            this.bcBrowseCMBDirectory = new System.Windows.Forms.Button();
            this.cbCmbSaveLocation = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.rbDisplayMillimeter = new System.Windows.Forms.RadioButton();
            this.rbDisplayInch = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.clippedPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bcCancel
            // 
            resources.ApplyResources(this.bcCancel, "bcCancel");
            this.bcCancel.CausesValidation = false;
            // 
            // bcOK
            // 
            resources.ApplyResources(this.bcOK, "bcOK");
            this.bcOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            // 
            // clippedPanel1
            // 
            this.clippedPanel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.clippedPanel1.ClipBottomLeft = false;
            this.clippedPanel1.ClipBottomRight = false;
            this.clippedPanel1.ClipTopLeft = false;
            this.clippedPanel1.ClipTopRight = false;
            this.clippedPanel1.ColoredBorder = false;
            this.clippedPanel1.Controls.Add(this.tbCmbSavePath);
            this.clippedPanel1.Controls.Add(this.bcBrowseCMBDirectory);
            this.clippedPanel1.Controls.Add(this.cbCmbSaveLocation);
            this.clippedPanel1.Controls.Add(this.label3);
            this.clippedPanel1.Controls.Add(this.label2);
            this.clippedPanel1.Controls.Add(this.rbDisplayMillimeter);
            this.clippedPanel1.Controls.Add(this.rbDisplayInch);
            this.clippedPanel1.Controls.Add(this.label1);
            resources.ApplyResources(this.clippedPanel1, "clippedPanel1");
            this.clippedPanel1.Name = "clippedPanel1";
            // 
            // tbCmbSavePath
            // 
            resources.ApplyResources(this.tbCmbSavePath, "tbCmbSavePath");
            this.tbCmbSavePath.Name = "tbCmbSavePath";
            this.toolTip1.SetToolTip(this.tbCmbSavePath, resources.GetString("tbCmbSavePath.ToolTip"));
            // 
            // bcBrowseCMBDirectory
            // 
            this.bcBrowseCMBDirectory.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.bcBrowseCMBDirectory, "bcBrowseCMBDirectory");
            this.bcBrowseCMBDirectory.Name = "bcBrowseCMBDirectory";
            this.toolTip1.SetToolTip(this.bcBrowseCMBDirectory, resources.GetString("bcBrowseCMBDirectory.ToolTip"));
            this.bcBrowseCMBDirectory.UseVisualStyleBackColor = false;
            this.bcBrowseCMBDirectory.Click += new System.EventHandler(this.bcBrowseCMBDirectory_Click);
            // 
            // cbCmbSaveLocation
            // 
            this.cbCmbSaveLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbCmbSaveLocation, "cbCmbSaveLocation");
            this.cbCmbSaveLocation.Items.AddRange(new object[] {
            resources.GetString("cbCmbSaveLocation.Items"),
            resources.GetString("cbCmbSaveLocation.Items1")});
            this.cbCmbSaveLocation.Name = "cbCmbSaveLocation";
            this.toolTip1.SetToolTip(this.cbCmbSaveLocation, resources.GetString("cbCmbSaveLocation.ToolTip"));
            this.cbCmbSaveLocation.SelectedIndexChanged += new System.EventHandler(this.cbCmbSaveLocation_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.toolTip1.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // rbDisplayMillimeter
            // 
            resources.ApplyResources(this.rbDisplayMillimeter, "rbDisplayMillimeter");
            this.rbDisplayMillimeter.Name = "rbDisplayMillimeter";
            this.toolTip1.SetToolTip(this.rbDisplayMillimeter, resources.GetString("rbDisplayMillimeter.ToolTip"));
            // 
            // rbDisplayInch
            // 
            this.rbDisplayInch.Checked = true;
            resources.ApplyResources(this.rbDisplayInch, "rbDisplayInch");
            this.rbDisplayInch.Name = "rbDisplayInch";
            this.rbDisplayInch.TabStop = true;
            this.toolTip1.SetToolTip(this.rbDisplayInch, resources.GetString("rbDisplayInch.ToolTip"));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // userOptions
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.clippedPanel1);
            this.Name = "userOptions";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.clippedPanel1.ResumeLayout(false);
            this.clippedPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private commonnet.ClippedPanel clippedPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.RadioButton rbDisplayInch;
        private System.Windows.Forms.RadioButton rbDisplayMillimeter;
        private System.Windows.Forms.ComboBox cbCmbSaveLocation;
        private System.Windows.Forms.Button bcBrowseCMBDirectory;
        private System.Windows.Forms.TextBox tbCmbSavePath;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
#pragma warning restore 1591
