using System;
using System.Globalization;
using System.Windows.Forms;
using commonnet;

namespace OrientPanel
{
    /// <summary>
    /// Asks for the Z height (display units) of the layer to show; OrientPanelControl
    /// sets InputLayerZ to the current layer's and reads OutputLayerZ after OK.
    /// </summary>
    public class GoToLayerForm : DialogFormBase
    {
        private System.Windows.Forms.Label lblLayerZ;
        private System.Windows.Forms.TextBox tbLayerZ;
        private double _outputLayerZ;

        public GoToLayerForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Z height shown when the dialog opens
        /// </summary>
        public double InputLayerZ
        {
            set
            {
                // Seeding the output means OutputLayerZ returns the shown height until a valid OK
                // replaces it.
                _outputLayerZ = value;
                // Written with three decimals in the current culture, the same culture OnOkClick
                // parses with.
                tbLayerZ.Text = value.ToString("F3", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// The Z height entered
        /// </summary>
        public double OutputLayerZ
        {
            get { return _outputLayerZ; }
        }

        // A height that is no number, or below the platform, keeps the dialog open
        protected override void OnOkClick(EventArgs e)
        {
            double z;
            if (!double.TryParse(tbLayerZ.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out z) || z < 0)
            {
                MessageBox.Show(this, "Enter the layer height as a number of zero or more.", Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                tbLayerZ.SelectAll();
                tbLayerZ.Focus();
                // DialogResult.None cancels the close that the OK button started.
                DialogResult = DialogResult.None;
                return;
            }
            _outputLayerZ = z;
        }

        private void InitializeComponent()
        {
            this.lblLayerZ = new System.Windows.Forms.Label();
            this.tbLayerZ = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblLayerZ
            // 
            this.lblLayerZ.Location = new System.Drawing.Point(12, 15);
            this.lblLayerZ.Name = "lblLayerZ";
            this.lblLayerZ.Size = new System.Drawing.Size(110, 20);
            this.lblLayerZ.Text = "Layer Z height:";
            // 
            // tbLayerZ
            // 
            this.tbLayerZ.Location = new System.Drawing.Point(128, 12);
            this.tbLayerZ.Name = "tbLayerZ";
            this.tbLayerZ.Size = new System.Drawing.Size(100, 20);
            this.tbLayerZ.TabIndex = 0;
            // 
            // bcOK
            // 
            this.bcOK.Location = new System.Drawing.Point(72, 48);
            // 
            // bcCancel
            // 
            this.bcCancel.Location = new System.Drawing.Point(153, 48);
            // 
            // GoToLayerForm
            // 
            this.ClientSize = new System.Drawing.Size(240, 83);
            this.Controls.Add(this.lblLayerZ);
            this.Controls.Add(this.tbLayerZ);
            this.Name = "GoToLayerForm";
            this.Text = "Go To Layer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
