/*
 * A Windows Forms dialog that shows a current date-time string and lets the user pick a new date
 * and time with two separate pickers. The caller sets OldDateTime, shows the dialog, then reads
 * NewYear through NewSecond. Date parts come only from the date picker and time parts only from
 * the time picker.
 */
namespace PrinterServices
{
    using commonnet;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    public class ModelerTime : DialogFormBase
    {
        private ClippedPanel groupBox1;
        private Label lblCurrentLabel;
        private Label lblNewDate;
        private Label lblNewTime;
        private Label lblCurrentTime;
        private DateTimePicker dtpNewDate;
        private DateTimePicker dtpNewTime;
        private Container components;

        public ModelerTime()
        {
            // Stays false if any step below throws, so the finally block disposes the partly built
            // form before the exception leaves the constructor.
            bool flag = false;
            try
            {
                this.InitializeComponent();
                // When both RaldezaUtil checks return false, the label text is replaced by a
                // resource string; otherwise the text applied in InitializeComponent stays.
                if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
                {
                    lblCurrentLabel.Text = RaldezaUtil.GetApplicationResources().GetString("ModelerTime.lblCurrentLabel.Text");
                }
                Size groupSize = this.groupBox1.Size;
                Point groupLocation = this.groupBox1.Location;
                Size size = this.bcCancel.Size;
                Point point = this.bcCancel.Location;
                // Aligns Cancel's right edge with the panel's right edge: a panel at X=10 with
                // width 300 and a Cancel width of 75 gives Cancel X=235.
                int x = groupLocation.X - size.Width;
                point.X = groupSize.Width + x;
                this.bcCancel.Location = point;
                size = this.bcOK.Size;
                point = this.bcOK.Location;
                Point cancelLocation = this.bcCancel.Location;
                // Places OK left of Cancel with a gap equal to the panel's left offset: an OK
                // width of 75 gives 235-75-10=150, leaving 10 pixels.
                int okX = cancelLocation.X - size.Width;
                point.X = okX - groupLocation.X;
                this.bcOK.Location = point;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Write-only; the string is displayed as given, with no parsing.
        /// </summary>
        public string OldDateTime
        {
            set
            {
                this.lblCurrentTime.Text = value;
            }
        }

        /// <summary>
        /// Each getter reads the picker's Value again, so it reflects the picker at the moment of
        /// the call.
        /// </summary>
        public int NewDay
        {
            get
            {
                DateTime time = this.dtpNewDate.Value;
                return time.Day;
            }
        }

        public int NewMonth
        {
            get
            {
                DateTime time = this.dtpNewDate.Value;
                return time.Month;
            }
        }

        public int NewYear
        {
            get
            {
                DateTime time = this.dtpNewDate.Value;
                return time.Year;
            }
        }

        public int NewHour
        {
            get
            {
                DateTime time = this.dtpNewTime.Value;
                return time.Hour;
            }
        }

        public int NewMinute
        {
            get
            {
                DateTime time = this.dtpNewTime.Value;
                return time.Minute;
            }
        }

        public int NewSecond
        {
            get
            {
                DateTime time = this.dtpNewTime.Value;
                return time.Second;
            }
        }

        private void DisposeComponents()
        {
            IContainer components = this.components;
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Layout stays suspended while resources are applied and resumes last; MinDate bounds the
        /// earliest date the user can pick.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(PrinterServices.ModelerTime));
            this.groupBox1 = new commonnet.ClippedPanel();
            this.dtpNewTime = new DateTimePicker();
            this.dtpNewDate = new DateTimePicker();
            this.lblCurrentTime = new Label();
            this.lblNewTime = new Label();
            this.lblNewDate = new Label();
            this.lblCurrentLabel = new Label();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            manager.ApplyResources(this.bcCancel, "bcCancel");
            manager.ApplyResources(this.bcOK, "bcOK");
            this.groupBox1.BackColor = SystemColors.ControlLightLight;
            this.groupBox1.ClipBottomLeft = false;
            this.groupBox1.ClipBottomRight = false;
            this.groupBox1.ClipTopLeft = false;
            this.groupBox1.ClipTopRight = false;
            this.groupBox1.ColoredBorder = false;
            this.groupBox1.Controls.Add(this.dtpNewTime);
            this.groupBox1.Controls.Add(this.dtpNewDate);
            this.groupBox1.Controls.Add(this.lblCurrentTime);
            this.groupBox1.Controls.Add(this.lblNewTime);
            this.groupBox1.Controls.Add(this.lblNewDate);
            this.groupBox1.Controls.Add(this.lblCurrentLabel);
            manager.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            manager.ApplyResources(this.dtpNewTime, "dtpNewTime");
            this.dtpNewTime.Format = DateTimePickerFormat.Time;
            this.dtpNewTime.Name = "dtpNewTime";
            this.dtpNewTime.ShowUpDown = true;
            manager.ApplyResources(this.dtpNewDate, "dtpNewDate");
            DateTime time = new DateTime(0x7b2, 1, 1, 0, 0, 0, 0);
            this.dtpNewDate.MinDate = time;
            this.dtpNewDate.Name = "dtpNewDate";
            manager.ApplyResources(this.lblCurrentTime, "lblCurrentTime");
            this.lblCurrentTime.Name = "lblCurrentTime";
            manager.ApplyResources(this.lblNewTime, "lblNewTime");
            this.lblNewTime.Name = "lblNewTime";
            manager.ApplyResources(this.lblNewDate, "lblNewDate");
            this.lblNewDate.Name = "lblNewDate";
            manager.ApplyResources(this.lblCurrentLabel, "lblCurrentLabel");
            this.lblCurrentLabel.Name = "lblCurrentLabel";
            manager.ApplyResources(this, "$this");
            base.Controls.Add(this.groupBox1);
            base.Name = "ModelerTime";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The finally block runs base disposal even if disposing the components throws.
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
