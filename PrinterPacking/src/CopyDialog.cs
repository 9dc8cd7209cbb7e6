/*
 * Asks for a copy count in a dialog and keeps it for the caller. The OK click handler copies the
 * spinner value into _copies, which Copies returns, so the value is only set after OK is clicked
 * and stays 0 otherwise.
 */
namespace PrinterPacking
{
    using commonnet;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    public class CopyDialog : DialogFormBase
    {
        private int _copies;
        private ClippedPanel groupBox1;
        private Label lblCopiesLabel;
        private NumericUpDown numericUpDown1;
        private Container components;

        public CopyDialog()
        {
            bool completed = false;
            try
            {
                this.InitializeComponent();
                Size groupSize = this.groupBox1.Size;
                Point groupLocation = this.groupBox1.Location;
                Size cancelSize = this.bcCancel.Size;
                // Both buttons keep Y = 80; only X is recomputed. Cancel's right edge lines up
                // with the panel's, and OK sits left of it with a gap equal to the panel's X:
                // panel at X 10, 200 wide, buttons 75 wide gives Cancel 135, OK 50.
                Point location = new Point(0xb0, 80);
                location.X = (groupSize.Width + groupLocation.X) - cancelSize.Width;
                this.bcCancel.Location = location;
                Size okSize = this.bcOK.Size;
                Point point = this.bcCancel.Location;
                location.X = (point.X - okSize.Width) - groupLocation.X;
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

        public int Copies =>
            this._copies;

        private void DisposeComponents()
        {
            Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// The 1 to 500 range and initial value 1 are set after ApplyResources on the spinner, so
        /// they override any resource values.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(CopyDialog));
            this.groupBox1 = new ClippedPanel();
            this.numericUpDown1 = new NumericUpDown();
            this.lblCopiesLabel = new Label();
            this.groupBox1.SuspendLayout();
            this.numericUpDown1.BeginInit();
            base.SuspendLayout();
            manager.ApplyResources(this.bcCancel, "bcCancel");
            manager.ApplyResources(this.bcOK, "bcOK");
            this.bcOK.Click += new EventHandler(this.bcOK_Click);
            this.groupBox1.BackColor = SystemColors.ControlLightLight;
            this.groupBox1.ClipBottomLeft = false;
            this.groupBox1.ClipBottomRight = false;
            this.groupBox1.ClipTopLeft = false;
            this.groupBox1.ClipTopRight = false;
            this.groupBox1.ColoredBorder = false;
            this.groupBox1.Controls.Add(this.numericUpDown1);
            this.groupBox1.Controls.Add(this.lblCopiesLabel);
            manager.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            manager.ApplyResources(this.numericUpDown1, "numericUpDown1");
            int[] bits = new int[] { 500, 0, 0, 0 };
            decimal maximum = new decimal(bits);
            this.numericUpDown1.Maximum = maximum;
            bits = new int[] { 1, 0, 0, 0 };
            decimal minimum = new decimal(bits);
            this.numericUpDown1.Minimum = minimum;
            this.numericUpDown1.Name = "numericUpDown1";
            bits = new int[] { 1, 0, 0, 0 };
            decimal initialValue = new decimal(bits);
            this.numericUpDown1.Value = initialValue;
            manager.ApplyResources(this.lblCopiesLabel, "lblCopiesLabel");
            this.lblCopiesLabel.Name = "lblCopiesLabel";
            manager.ApplyResources(this, "$this");
            base.Controls.Add(this.groupBox1);
            base.Name = "CopyDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.numericUpDown1.EndInit();
            base.ResumeLayout(false);
        }

        private void bcOK_Click(object sender, EventArgs e)
        {
            decimal value = this.numericUpDown1.Value;
            this._copies = (int) value;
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
