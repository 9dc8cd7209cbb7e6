namespace PrinterPacking {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    
    
    /// <summary>
    /// Summary description for PriorVersion.
    /// </summary>
    public partial class PriorVersionDlg : System.Windows.Forms.Form {
        
        private System.Windows.Forms.Label PriorText;
        private System.Windows.Forms.Button bcYes;
        private System.Windows.Forms.Button bcNo;
        private System.Windows.Forms.CheckBox cbDontAsk;
        private System.Windows.Forms.Label lcContinueInsert;
        private System.Windows.Forms.PictureBox pbQuestion;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PriorVersionDlg));
            this.PriorText = new System.Windows.Forms.Label();
            this.bcYes = new System.Windows.Forms.Button();
            this.bcNo = new System.Windows.Forms.Button();
            this.cbDontAsk = new System.Windows.Forms.CheckBox();
            this.lcContinueInsert = new System.Windows.Forms.Label();
            this.pbQuestion = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbQuestion)).BeginInit();
            this.SuspendLayout();
            // 
            // PriorText
            // 
            resources.ApplyResources(this.PriorText, "PriorText");
            this.PriorText.Name = "PriorText";
            // 
            // bcYes
            // 
            resources.ApplyResources(this.bcYes, "bcYes");
            this.bcYes.Name = "bcYes";
            this.bcYes.Click += new System.EventHandler(this.bcYes_Click);
            // 
            // bcNo
            // 
            this.bcNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.bcNo, "bcNo");
            this.bcNo.Name = "bcNo";
            this.bcNo.Click += new System.EventHandler(this.bcNo_Click);
            // 
            // cbDontAsk
            // 
            resources.ApplyResources(this.cbDontAsk, "cbDontAsk");
            this.cbDontAsk.Name = "cbDontAsk";
            this.cbDontAsk.CheckedChanged += new System.EventHandler(this.cbDontAsk_CheckedChanged);
            // 
            // lcContinueInsert
            // 
            resources.ApplyResources(this.lcContinueInsert, "lcContinueInsert");
            this.lcContinueInsert.Name = "lcContinueInsert";
            // 
            // pbQuestion
            // 
            this.pbQuestion.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this.pbQuestion, "pbQuestion");
            this.pbQuestion.Name = "pbQuestion";
            this.pbQuestion.TabStop = false;
            // 
            // PriorVersionDlg
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pbQuestion);
            this.Controls.Add(this.lcContinueInsert);
            this.Controls.Add(this.cbDontAsk);
            this.Controls.Add(this.bcNo);
            this.Controls.Add(this.bcYes);
            this.Controls.Add(this.PriorText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PriorVersionDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pbQuestion)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
