/*
 * Shows a read-only summary of a CmbInfo record in a dialog. The constructor builds the controls,
 * fills the size panel through UpdateCmbSize, then converts lengths and volumes with the optional
 * DisplayUnits and writes each value into its label. UpdateCmbSize reads and writes the static
 * Module1.u and Module1.v, so the extents shown here become the fallback for a later call with no
 * record. The build mode text comes from the caller's BuildModeStringHandler delegate.
 */
namespace PrinterPacking
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Text;
    using System.Windows.Forms;
    using commonnet;
    using PackMethods;

    public class CmbInfoDlg : DialogFormBase
    {
        private ClippedPanel groupBox1;
        private Label lblTimeEstimateLabel;
        private Label lblFileNameLabel;
        private Label lblCommentLabel;
        private Label lblSliceHeightLabel;
        private Label lblModelTipLabel;
        private Label lblModelMaterialLabel;
        private Label lblModelMaterialAmountLabel;
        private Label lblSupportMaterialAmountLabel;
        private Label lblSupportMaterialLabel;
        private Label lblSupportTipLabel;
        private Label lblBuildModeLabel;
        private Label lblBuildMode;
        private Label lblModelMaterialAmount;
        private Label lblModelMaterial;
        private Label lblModelTip;
        private Label lblSliceHeight;
        private Label lblTimeEstimate;
        private Label lblSupportMaterialAmount;
        private Label lblSupportMaterial;
        private Label lblSupportTip;
        private Panel gbcCmbSize;
        private Label lblCmbSize;
        private Label ySize;
        private Label xSize;
        private Label yLabel;
        private Label xLabel;
        private Label lblFileName;
        private Label lblComment;
        private ToolTip toolTip1;
        private IContainer components;
        /// <summary>
        /// Caller-supplied delegate that turns the lower-cased build mode name into the text shown
        /// in lblBuildMode; it is called without a null check whenever info is non-null.
        /// </summary>
        private BuildModeStringHandler _buildModeHandler;

        public CmbInfoDlg(PackMethods.CmbInfo info, DisplayUnits units, BuildModeStringHandler modeHandler)
        {
            // Stays false until the body finishes, so the finally block disposes the half-built
            // form if any step throws.
            bool completed = false;
            try
            {
                this._buildModeHandler = modeHandler;
                // When units is null, every suffix is empty and values are shown in the record's
                // own units.
                string volumeUnits = (units != null) ? units.CubicVolumeUnits : "";
                this.InitializeComponent();
                this.bcCancel.Visible = false;
                // Runs before info is checked for null, so the size panel is filled even when
                // there is no record.
                this.UpdateCmbSize(info, units);
                double sliceHeight = 0.0;
                double valueInDisplayUnits = 0.0;
                double supportInDisplayUnits = 0.0;
                if (units != null)
                {
                    // With no record the value labels keep their resource-file text; completed is
                    // set first so the finally block leaves the form alive.
                    if (info == null)
                    {
                        completed = true;
                        return;
                    }
                    sliceHeight = units.LengthToDisplayUnits(info.sliceHeight);
                    valueInDisplayUnits = units.VolumeToDisplayUnits(info.partVolume);
                    supportInDisplayUnits = units.VolumeToDisplayUnits(info.supportVolume);
                }
                if (info == null)
                {
                    completed = true;
                    return;
                }
                // timeEstimate is taken as whole seconds. Hours are computed separately as seconds
                // / 3600 so estimates past a day do not wrap, while minutes come from the
                // TimeSpan: 5400 s shows as 1:30 and 90000 s as 25:00.
                TimeSpan estimate = new TimeSpan(0, 0, (int) info.timeEstimate);
                int hours = ((int) info.timeEstimate) / 0xe10;
                string comment = info.comment.ToString();
                this.lblFileName.Text = info.originalPath;
                this.toolTip1.SetToolTip(this.lblFileName, info.originalPath);
                // Shows only the text after the first "!!!!!" marker, the marker that PackComment
                // places between its header and the user's text.
                this.lblComment.Text = comment.Substring(comment.IndexOf("!!!!!") + 5);
                this.toolTip1.SetToolTip(this.lblComment, this.lblComment.Text.ToString());
                this.lblTimeEstimate.Text = string.Format("{0:D1}:{1:D2}", hours, estimate.Minutes);
                this.lblSliceHeight.Text = string.Format("{0:F3} {1}", sliceHeight, (units != null) ? units.Units : "");
                this.lblModelTip.Text = info.partTip.ToString();
                this.lblModelMaterial.Text = info.partMaterial.ToString();
                this.lblModelMaterialAmount.Text = string.Format("{0:F} {1}", valueInDisplayUnits, volumeUnits);
                this.lblSupportTip.Text = info.supportTip.ToString();
                this.lblSupportMaterial.Text = info.supportMaterial.ToString();
                this.lblSupportMaterialAmount.Text = string.Format("{0:F} {1}", supportInDisplayUnits, volumeUnits);
                this.lblBuildMode.Text = this._buildModeHandler(info.buildMode.ToString().ToLower());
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

        /// <summary>
        /// Disposes the container that owns toolTip1; the null check covers a constructor that
        /// failed before InitializeComponent created it.
        /// </summary>
        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// Layout and texts come from the resource file through ApplyResources. CancelButton is set
        /// to bcOK, so Escape closes through the OK button, the only one the constructor leaves
        /// visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(CmbInfoDlg));
            this.groupBox1 = new ClippedPanel();
            this.lblBuildMode = new Label();
            this.lblSupportMaterialAmount = new Label();
            this.lblSupportMaterial = new Label();
            this.lblSupportTip = new Label();
            this.lblModelMaterialAmount = new Label();
            this.lblModelMaterial = new Label();
            this.lblModelTip = new Label();
            this.lblSliceHeight = new Label();
            this.lblTimeEstimate = new Label();
            this.lblFileName = new Label();
            this.lblComment = new Label();
            this.lblBuildModeLabel = new Label();
            this.lblSupportMaterialAmountLabel = new Label();
            this.lblSupportMaterialLabel = new Label();
            this.lblSupportTipLabel = new Label();
            this.lblModelMaterialAmountLabel = new Label();
            this.lblModelMaterialLabel = new Label();
            this.lblModelTipLabel = new Label();
            this.lblSliceHeightLabel = new Label();
            this.lblTimeEstimateLabel = new Label();
            this.lblFileNameLabel = new Label();
            this.lblCommentLabel = new Label();
            this.gbcCmbSize = new Panel();
            this.lblCmbSize = new Label();
            this.ySize = new Label();
            this.xSize = new Label();
            this.yLabel = new Label();
            this.xLabel = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.gbcCmbSize.SuspendLayout();
            base.SuspendLayout();
            manager.ApplyResources(this.bcCancel, "bcCancel");
            manager.ApplyResources(this.bcOK, "bcOK");
            this.groupBox1.BackColor = SystemColors.ControlLightLight;
            this.groupBox1.ClipBottomLeft = false;
            this.groupBox1.ClipBottomRight = false;
            this.groupBox1.ClipTopLeft = false;
            this.groupBox1.ClipTopRight = false;
            this.groupBox1.ColoredBorder = false;
            this.groupBox1.Controls.Add(this.lblBuildMode);
            this.groupBox1.Controls.Add(this.lblSupportMaterialAmount);
            this.groupBox1.Controls.Add(this.lblSupportMaterial);
            this.groupBox1.Controls.Add(this.lblSupportTip);
            this.groupBox1.Controls.Add(this.lblModelMaterialAmount);
            this.groupBox1.Controls.Add(this.lblModelMaterial);
            this.groupBox1.Controls.Add(this.lblModelTip);
            this.groupBox1.Controls.Add(this.lblSliceHeight);
            this.groupBox1.Controls.Add(this.lblTimeEstimate);
            this.groupBox1.Controls.Add(this.lblFileName);
            this.groupBox1.Controls.Add(this.lblComment);
            this.groupBox1.Controls.Add(this.lblBuildModeLabel);
            this.groupBox1.Controls.Add(this.lblSupportMaterialAmountLabel);
            this.groupBox1.Controls.Add(this.lblSupportMaterialLabel);
            this.groupBox1.Controls.Add(this.lblSupportTipLabel);
            this.groupBox1.Controls.Add(this.lblModelMaterialAmountLabel);
            this.groupBox1.Controls.Add(this.lblModelMaterialLabel);
            this.groupBox1.Controls.Add(this.lblModelTipLabel);
            this.groupBox1.Controls.Add(this.lblSliceHeightLabel);
            this.groupBox1.Controls.Add(this.gbcCmbSize);
            this.groupBox1.Controls.Add(this.lblTimeEstimateLabel);
            this.groupBox1.Controls.Add(this.lblFileNameLabel);
            this.groupBox1.Controls.Add(this.lblCommentLabel);
            manager.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            manager.ApplyResources(this.lblBuildMode, "lblBuildMode");
            this.lblBuildMode.Name = "lblBuildMode";
            manager.ApplyResources(this.lblSupportMaterialAmount, "lblSupportMaterialAmount");
            this.lblSupportMaterialAmount.Name = "lblSupportMaterialAmount";
            manager.ApplyResources(this.lblSupportMaterial, "lblSupportMaterial");
            this.lblSupportMaterial.Name = "lblSupportMaterial";
            manager.ApplyResources(this.lblSupportTip, "lblSupportTip");
            this.lblSupportTip.Name = "lblSupportTip";
            manager.ApplyResources(this.lblModelMaterialAmount, "lblModelMaterialAmount");
            this.lblModelMaterialAmount.Name = "lblModelMaterialAmount";
            manager.ApplyResources(this.lblModelMaterial, "lblModelMaterial");
            this.lblModelMaterial.Name = "lblModelMaterial";
            manager.ApplyResources(this.lblModelTip, "lblModelTip");
            this.lblModelTip.Name = "lblModelTip";
            manager.ApplyResources(this.lblSliceHeight, "lblSliceHeight");
            this.lblSliceHeight.Name = "lblSliceHeight";
            manager.ApplyResources(this.lblTimeEstimate, "lblTimeEstimate");
            this.lblTimeEstimate.Name = "lblTimeEstimate";
            this.lblFileName.AutoEllipsis = true;
            manager.ApplyResources(this.lblFileName, "lblFileName");
            this.lblFileName.Name = "lblFileName";
            this.lblComment.AutoEllipsis = true;
            manager.ApplyResources(this.lblComment, "lblComment");
            this.lblComment.Name = "lblComment";
            this.lblBuildModeLabel.BackColor = SystemColors.ControlLightLight;
            manager.ApplyResources(this.lblBuildModeLabel, "lblBuildModeLabel");
            this.lblBuildModeLabel.Name = "lblBuildModeLabel";
            this.lblSupportMaterialAmountLabel.BackColor = SystemColors.ControlLightLight;
            manager.ApplyResources(this.lblSupportMaterialAmountLabel, "lblSupportMaterialAmountLabel");
            this.lblSupportMaterialAmountLabel.Name = "lblSupportMaterialAmountLabel";
            this.lblSupportMaterialLabel.BackColor = SystemColors.ControlLightLight;
            manager.ApplyResources(this.lblSupportMaterialLabel, "lblSupportMaterialLabel");
            this.lblSupportMaterialLabel.Name = "lblSupportMaterialLabel";
            this.lblSupportTipLabel.BackColor = SystemColors.ControlLightLight;
            manager.ApplyResources(this.lblSupportTipLabel, "lblSupportTipLabel");
            this.lblSupportTipLabel.Name = "lblSupportTipLabel";
            this.lblModelMaterialAmountLabel.BackColor = SystemColors.ControlLightLight;
            manager.ApplyResources(this.lblModelMaterialAmountLabel, "lblModelMaterialAmountLabel");
            this.lblModelMaterialAmountLabel.Name = "lblModelMaterialAmountLabel";
            this.lblModelMaterialLabel.BackColor = SystemColors.ControlLightLight;
            manager.ApplyResources(this.lblModelMaterialLabel, "lblModelMaterialLabel");
            this.lblModelMaterialLabel.Name = "lblModelMaterialLabel";
            this.lblModelTipLabel.BackColor = SystemColors.ControlLightLight;
            manager.ApplyResources(this.lblModelTipLabel, "lblModelTipLabel");
            this.lblModelTipLabel.Name = "lblModelTipLabel";
            this.lblSliceHeightLabel.BackColor = SystemColors.ControlLightLight;
            manager.ApplyResources(this.lblSliceHeightLabel, "lblSliceHeightLabel");
            this.lblSliceHeightLabel.Name = "lblSliceHeightLabel";
            manager.ApplyResources(this.lblTimeEstimateLabel, "lblTimeEstimateLabel");
            this.lblTimeEstimateLabel.Name = "lblTimeEstimateLabel";
            manager.ApplyResources(this.lblFileNameLabel, "lblFileNameLabel");
            this.lblFileNameLabel.Name = "lblFileNameLabel";
            manager.ApplyResources(this.lblCommentLabel, "lblCommentLabel");
            this.lblCommentLabel.Name = "lblCommentLabel";
            manager.ApplyResources(this.gbcCmbSize, "gbcCmbSize");
            this.gbcCmbSize.BackColor = SystemColors.ControlLightLight;
            this.gbcCmbSize.Controls.Add(this.lblCmbSize);
            this.gbcCmbSize.Controls.Add(this.ySize);
            this.gbcCmbSize.Controls.Add(this.xSize);
            this.gbcCmbSize.Controls.Add(this.yLabel);
            this.gbcCmbSize.Controls.Add(this.xLabel);
            this.gbcCmbSize.Name = "gbcCmbSize";
            manager.ApplyResources(this.lblCmbSize, "lblCmbSize");
            this.lblCmbSize.Name = "lblCmbSize";
            manager.ApplyResources(this.ySize, "ySize");
            this.ySize.Name = "ySize";
            manager.ApplyResources(this.xSize, "xSize");
            this.xSize.Name = "xSize";
            manager.ApplyResources(this.yLabel, "yLabel");
            this.yLabel.Name = "yLabel";
            manager.ApplyResources(this.xLabel, "xLabel");
            this.xLabel.Name = "xLabel";
            manager.ApplyResources(this, "$this");
            this.AcceptButton = this.bcOK;
            this.CancelButton = this.bcOK;
            base.Controls.Add(this.groupBox1);
            base.Name = "CmbInfoDlg";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.gbcCmbSize.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// With a record, each extent is bounding box row 1 minus row 0 (column 0 for x, column 1
        /// for y) and is stored in Module1.u or Module1.v; without one, the stored values are
        /// shown. Example: boundingBox[0,0] = 5 and boundingBox[1,0] = 25 set Module1.u to 20,
        /// printed as 20.00 plus the unit text when no conversion applies.
        /// </summary>
        private void UpdateCmbSize(PackMethods.CmbInfo info, DisplayUnits units)
        {
            double xLength;
            double yLength;
            string unitText = "";
            xLength = Module1.u;
            yLength = Module1.v;
            if (units != null)
            {
                unitText = units.Units;
                xLength = units.LengthToDisplayUnits(Module1.u);
                yLength = units.LengthToDisplayUnits(Module1.v);
            }
            if (info != null)
            {
                // Writing the shared statics here is what a later call with a null record falls
                // back to.
                Module1.u = info.boundingBox[1, 0] - info.boundingBox[0, 0];
                Module1.v = info.boundingBox[1, 1] - info.boundingBox[0, 1];
                xLength = Module1.u;
                yLength = Module1.v;
                if (units != null)
                {
                    xLength = units.LengthToDisplayUnits(Module1.u);
                    yLength = units.LengthToDisplayUnits(Module1.v);
                }
                this.xSize.Text = string.Format("{0:F} {1}", xLength, unitText);
                this.ySize.Text = string.Format("{0:F} {1}", yLength, unitText);
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                StringBuilder yBuilder = new StringBuilder();
                builder.AppendFormat("{0:F} {1}", xLength, unitText);
                yBuilder.AppendFormat("{0:F} {1}", yLength, unitText);
                this.xSize.Text = builder.ToString();
                this.ySize.Text = yBuilder.ToString();
            }
        }

        private void bcOK_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Owned components are disposed first, and the finally block still reaches
        /// base.Dispose(true) if that throws.
        /// </summary>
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
