/*
 * Shows a report dialog for the loaded STL model and can write the same report to a text file. The
 * constructor fills a StlReportInfo struct from native code through Module1.getStlReportInfo. The
 * owner can then replace the unit and scale objects through the DisplayUnits and StlSize setters
 * and call populateStlReport, which copies the values into labels and runs ghostReportLabels to
 * dim zero rows and flag errors. bcSaveAs_Click reads _info directly instead of the value labels,
 * so it can save a report before populateStlReport runs. The setters must be called before either
 * path reads units or scale, or the default instances made in the constructor are used.
 */
using commonnet;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Globalization;

namespace raldeza
{
    public class StlReportForm : DialogFormBase
    {        
        private System.Windows.Forms.Label lcStlScale;
        private System.Windows.Forms.Label lcErrorConditions;
        private ErrorProvider errorProvider1;
        private System.Windows.Forms.Label stlScaleValue;
        /// <summary>
        /// Filled once in the constructor by the native call. It is the only data source for both
        /// the displayed labels and the saved file; nothing here refreshes it later.
        /// </summary>
        private StlReportInfo _info;
        /// <summary>
        /// Only its Units string is read. A value equal to "inches" selects inch output, and any
        /// other value, including a default one, selects millimetres.
        /// </summary>
        private DisplayUnits _displayUnits;
        /// <summary>
        /// Only Scale is read from this object. It is shown and saved as it stands, not taken from
        /// _info.
        /// </summary>
        private commonnet.StlSize _stlSize;
        private System.Resources.ResourceManager _rmApp;
        private System.Resources.ResourceManager _rmStr;
        private Button bcSaveAs;
        private Label lcSTLInfo;
        /// <summary>
        /// Receives the total facet count in populateStlReport.
        /// </summary>
        private Label label12;
        private Panel panel1;
        private SaveFileDialog saveFileDialog1;
        private Label lcStlComment;
        private Label stlCommentValue;
        private Label lcStlSize;
        private Label lcTotalFacets;
        private Label lcUniqueVertices;
        private Label uniqueVerticesValue;
        private Label lcUniqueEdges;
        private Label uniqueEdgesValue;
        private Label lcFreeEdges;
        private Label freeEdgesValue;
        private Label lcMemoryKbytes;
        private Label memoryKbytesValue;
        private Label lcCurvesCrossTooManyBadFacets;
        private Label curvesCrossTooManyBadFacetsValue;
        private Label lcOpenIslands;
        private Label openIslandsValue;
        private Label lcSelfIntersectingCurves;
        private Label selfIntersectingCurvesValue;
        private Label lcSmallIslands;
        private Label smallIslandsValue;
        private Label lcAutoCloseIslands;
        private Label autoCloseIslandsValue;
        private Label lcMergedIslands;
        private Label mergedIslandsValue;
        private Label lcSlicingInfo;
        private Label lcInitialStlName;
        private Label initialStlNameValue;
        /// <summary>
        /// Holds all three dimensions in one string, formatted as "(x, y, z)".
        /// </summary>
        private Label stlSizeX;
        private ToolTip toolTip1;
        private System.ComponentModel.IContainer components;


        /// <summary>
        /// Must run before populateStlReport or a save, because it is the only place _info is
        /// loaded from native code.
        /// </summary>
        public StlReportForm()
            : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // For the OkCancelButtonPanel, remove the Cancel button. 
            Size oSize = panel1.Size;
            Point oLocation = panel1.Location;

            Size bcStlReportSize = bcSaveAs.Size;
            Point bcStlReportLocation = bcSaveAs.Location;

            // The "+ (-) sign" is appropriate depending on whether 0,0 location is at the top left or the bottom right.
            int temp = oLocation.X - bcStlReportSize.Width;
            // Puts OK at the panel's right edge. For example, a panel at X=12 with width 400 and a
            // 90-wide button gives X = 400 + (12 - 90) = 322, so the button's right edge lands at
            // 412, the panel's right edge. The Y position is taken from bcSaveAs.
            bcStlReportLocation.X = oSize.Width + temp;

            // OK takes the Save As button's size, so the two buttons match.
            bcOK.Size = bcStlReportSize;
            bcOK.Location = bcStlReportLocation;

            // Hides Cancel because the dialog only reports and has nothing to cancel.
            bcCancel.Visible = false;

            // Retrieve information about the currently loaded and unmodified STL file and the error conditions if any from
            // the native code. Do this now since the user may choose to save the report even before the Auto-Slice-Curve-Repair
            // command is clicked.
            _info.stlPath = new string('x', 256);
            _info.stlComment = new string('x', 256);
            _info.stlSize = new double[3];
            _info.baseStlSize = new double[3];
            // Default instances, so that display and save code never see null fields if the owner
            // skips the setters.
            _displayUnits = new DisplayUnits();
            _stlSize = new commonnet.StlSize();

            Module1.getStlReportInfo(ref _info);
            _info.PrintDebug();

            // Get the resources
            _rmApp = RaldezaUtil.GetApplicationResources();
            _rmStr = RaldezaUtil.GetStringResources();

            // Change the color of the headings to match application color.
            Color c = Color.Empty;
            // Picks the heading colour by product variant. This overrides the Red ForeColor that
            // InitializeComponent gives these three headings.
            if (RaldezaUtil.IsCatalystEX())
                c = Color.FromArgb(255, 170, 0, 0);
            else if (RaldezaUtil.IsDesignjet3D())
                c = Color.FromArgb(255, 0, 51, 0);
            else
                c = Color.FromArgb(255, 0, 0, 170);


            lcSTLInfo.ForeColor = c;
            lcErrorConditions.ForeColor = c;
            lcSlicingInfo.ForeColor = c;
        }

        /// <summary>
        /// Disposes the container that owns toolTip1 and errorProvider1, both of which were created
        /// with this.components.
        /// </summary>
        private void DisposeComponents()
        {
            IContainer container = components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// Write-only property. It affects output only when set before populateStlReport or before
        /// the user saves.
        /// </summary>
        public DisplayUnits DisplayUnits
        {
            set
            {
                _displayUnits = value;
            }
        }

        /// <summary>
        /// Write-only property. Only its Scale is read later, when labels are populated or a report
        /// is saved.
        /// </summary>
        public commonnet.StlSize StlSize
        {
            set
            {
                _stlSize = value;
            }
            
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Text, layout and tooltips come from the form's resources. Every label sits inside
        /// panel1, and only bcSaveAs and panel1 are direct children of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StlReportForm));
            this.bcSaveAs = new System.Windows.Forms.Button();
            this.lcSTLInfo = new System.Windows.Forms.Label();
            this.lcInitialStlName = new System.Windows.Forms.Label();
            this.initialStlNameValue = new System.Windows.Forms.Label();
            this.lcStlComment = new System.Windows.Forms.Label();
            this.stlCommentValue = new System.Windows.Forms.Label();
            this.lcStlSize = new System.Windows.Forms.Label();
            this.stlSizeX = new System.Windows.Forms.Label();
            this.lcStlScale = new System.Windows.Forms.Label();
            this.stlScaleValue = new System.Windows.Forms.Label();
            this.lcTotalFacets = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.lcUniqueVertices = new System.Windows.Forms.Label();
            this.uniqueVerticesValue = new System.Windows.Forms.Label();
            this.lcUniqueEdges = new System.Windows.Forms.Label();
            this.uniqueEdgesValue = new System.Windows.Forms.Label();
            this.lcFreeEdges = new System.Windows.Forms.Label();
            this.freeEdgesValue = new System.Windows.Forms.Label();
            this.lcMemoryKbytes = new System.Windows.Forms.Label();
            this.memoryKbytesValue = new System.Windows.Forms.Label();
            this.lcCurvesCrossTooManyBadFacets = new System.Windows.Forms.Label();
            this.curvesCrossTooManyBadFacetsValue = new System.Windows.Forms.Label();
            this.lcOpenIslands = new System.Windows.Forms.Label();
            this.openIslandsValue = new System.Windows.Forms.Label();
            this.lcSelfIntersectingCurves = new System.Windows.Forms.Label();
            this.selfIntersectingCurvesValue = new System.Windows.Forms.Label();
            this.lcSmallIslands = new System.Windows.Forms.Label();
            this.smallIslandsValue = new System.Windows.Forms.Label();
            this.lcAutoCloseIslands = new System.Windows.Forms.Label();
            this.autoCloseIslandsValue = new System.Windows.Forms.Label();
            this.lcMergedIslands = new System.Windows.Forms.Label();
            this.mergedIslandsValue = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lcErrorConditions = new System.Windows.Forms.Label();
            this.lcSlicingInfo = new System.Windows.Forms.Label();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            //
            // bcCancel
            //
            resources.ApplyResources(this.bcCancel, "bcCancel");
            //
            // bcOK
            //
            resources.ApplyResources(this.bcOK, "bcOK");
            //
            // bcSaveAs
            //
            resources.ApplyResources(this.bcSaveAs, "bcSaveAs");
            this.bcSaveAs.Name = "bcSaveAs";
            this.bcSaveAs.Click += new System.EventHandler(this.bcSaveAs_Click);
            //
            // lcSTLInfo
            //
            resources.ApplyResources(this.lcSTLInfo, "lcSTLInfo");
            this.lcSTLInfo.ForeColor = System.Drawing.Color.Red;
            this.lcSTLInfo.Name = "lcSTLInfo";
            //
            // lcInitialStlName
            //
            resources.ApplyResources(this.lcInitialStlName, "lcInitialStlName");
            this.lcInitialStlName.Name = "lcInitialStlName";
            this.toolTip1.SetToolTip(this.lcInitialStlName, resources.GetString("lcInitialStlName.ToolTip"));
            //
            // initialStlNameValue
            //
            resources.ApplyResources(this.initialStlNameValue, "initialStlNameValue");
            this.initialStlNameValue.Name = "initialStlNameValue";
            this.initialStlNameValue.AutoEllipsis = true;
            this.toolTip1.SetToolTip(this.initialStlNameValue, resources.GetString("initialStlNameValue.ToolTip"));
            //
            // lcStlComment
            //
            resources.ApplyResources(this.lcStlComment, "lcStlComment");
            this.lcStlComment.Name = "lcStlComment";
            this.toolTip1.SetToolTip(this.lcStlComment, resources.GetString("lcStlComment.ToolTip"));
            //
            // stlCommentValue
            //
            resources.ApplyResources(this.stlCommentValue, "stlCommentValue");
            this.stlCommentValue.Name = "stlCommentValue";
            this.toolTip1.SetToolTip(this.stlCommentValue, resources.GetString("stlCommentValue.ToolTip"));
            //
            // lcStlSize
            //
            resources.ApplyResources(this.lcStlSize, "lcStlSize");
            this.lcStlSize.Name = "lcStlSize";
            this.toolTip1.SetToolTip(this.lcStlSize, resources.GetString("lcStlSize.ToolTip"));
            //
            // stlSizeX
            //
            resources.ApplyResources(this.stlSizeX, "stlSizeX");
            this.stlSizeX.Name = "stlSizeX";
            this.toolTip1.SetToolTip(this.stlSizeX, resources.GetString("stlSizeX.ToolTip"));
            //
            // lcStlScale
            //
            resources.ApplyResources(this.lcStlScale, "lcStlScale");
            this.lcStlScale.Name = "lcStlScale";
            this.toolTip1.SetToolTip(this.lcStlScale, resources.GetString("lcStlScale.ToolTip"));
            //
            // stlScaleValue
            //
            resources.ApplyResources(this.stlScaleValue, "stlScaleValue");
            this.stlScaleValue.Name = "stlScaleValue";
            this.toolTip1.SetToolTip(this.stlScaleValue, resources.GetString("stlScaleValue.ToolTip"));
            //
            // lcTotalFacets
            //
            resources.ApplyResources(this.lcTotalFacets, "lcTotalFacets");
            this.lcTotalFacets.Name = "lcTotalFacets";
            this.toolTip1.SetToolTip(this.lcTotalFacets, resources.GetString("lcTotalFacets.ToolTip"));
            //
            // label12
            //
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            this.toolTip1.SetToolTip(this.label12, resources.GetString("label12.ToolTip"));
            //
            // lcUniqueVertices
            //
            resources.ApplyResources(this.lcUniqueVertices, "lcUniqueVertices");
            this.lcUniqueVertices.Name = "lcUniqueVertices";
            this.toolTip1.SetToolTip(this.lcUniqueVertices, resources.GetString("lcUniqueVertices.ToolTip"));
            //
            // uniqueVerticesValue
            //
            resources.ApplyResources(this.uniqueVerticesValue, "uniqueVerticesValue");
            this.uniqueVerticesValue.Name = "uniqueVerticesValue";
            this.toolTip1.SetToolTip(this.uniqueVerticesValue, resources.GetString("uniqueVerticesValue.ToolTip"));
            //
            // lcUniqueEdges
            //
            resources.ApplyResources(this.lcUniqueEdges, "lcUniqueEdges");
            this.lcUniqueEdges.Name = "lcUniqueEdges";
            this.toolTip1.SetToolTip(this.lcUniqueEdges, resources.GetString("lcUniqueEdges.ToolTip"));
            //
            // uniqueEdgesValue
            //
            resources.ApplyResources(this.uniqueEdgesValue, "uniqueEdgesValue");
            this.uniqueEdgesValue.Name = "uniqueEdgesValue";
            this.toolTip1.SetToolTip(this.uniqueEdgesValue, resources.GetString("uniqueEdgesValue.ToolTip"));
            //
            // lcFreeEdges
            //
            resources.ApplyResources(this.lcFreeEdges, "lcFreeEdges");
            this.lcFreeEdges.Name = "lcFreeEdges";
            this.toolTip1.SetToolTip(this.lcFreeEdges, resources.GetString("lcFreeEdges.ToolTip"));
            //
            // freeEdgesValue
            //
            resources.ApplyResources(this.freeEdgesValue, "freeEdgesValue");
            this.freeEdgesValue.Name = "freeEdgesValue";
            this.toolTip1.SetToolTip(this.freeEdgesValue, resources.GetString("freeEdgesValue.ToolTip"));
            //
            // lcMemoryKbytes
            //
            resources.ApplyResources(this.lcMemoryKbytes, "lcMemoryKbytes");
            this.lcMemoryKbytes.Name = "lcMemoryKbytes";
            this.toolTip1.SetToolTip(this.lcMemoryKbytes, resources.GetString("lcMemoryKbytes.ToolTip"));
            //
            // memoryKbytesValue
            //
            resources.ApplyResources(this.memoryKbytesValue, "memoryKbytesValue");
            this.memoryKbytesValue.Name = "memoryKbytesValue";
            this.toolTip1.SetToolTip(this.memoryKbytesValue, resources.GetString("memoryKbytesValue.ToolTip"));
            //
            // lcCurvesCrossTooManyBadFacets
            //
            resources.ApplyResources(this.lcCurvesCrossTooManyBadFacets, "lcCurvesCrossTooManyBadFacets");
            this.lcCurvesCrossTooManyBadFacets.Name = "lcCurvesCrossTooManyBadFacets";
            this.toolTip1.SetToolTip(this.lcCurvesCrossTooManyBadFacets, resources.GetString("lcCurvesCrossTooManyBadFacets.ToolTip"));
            //
            // curvesCrossTooManyBadFacetsValue
            //
            resources.ApplyResources(this.curvesCrossTooManyBadFacetsValue, "curvesCrossTooManyBadFacetsValue");
            this.curvesCrossTooManyBadFacetsValue.Name = "curvesCrossTooManyBadFacetsValue";
            this.toolTip1.SetToolTip(this.curvesCrossTooManyBadFacetsValue, resources.GetString("curvesCrossTooManyBadFacetsValue.ToolTip"));
            //
            // lcOpenIslands
            //
            resources.ApplyResources(this.lcOpenIslands, "lcOpenIslands");
            this.lcOpenIslands.Name = "lcOpenIslands";
            this.toolTip1.SetToolTip(this.lcOpenIslands, resources.GetString("lcOpenIslands.ToolTip"));
            //
            // openIslandsValue
            //
            resources.ApplyResources(this.openIslandsValue, "openIslandsValue");
            this.openIslandsValue.Name = "openIslandsValue";
            this.toolTip1.SetToolTip(this.openIslandsValue, resources.GetString("openIslandsValue.ToolTip"));
            //
            // lcSelfIntersectingCurves
            //
            resources.ApplyResources(this.lcSelfIntersectingCurves, "lcSelfIntersectingCurves");
            this.lcSelfIntersectingCurves.Name = "lcSelfIntersectingCurves";
            this.toolTip1.SetToolTip(this.lcSelfIntersectingCurves, resources.GetString("lcSelfIntersectingCurves.ToolTip"));
            //
            // selfIntersectingCurvesValue
            //
            resources.ApplyResources(this.selfIntersectingCurvesValue, "selfIntersectingCurvesValue");
            this.selfIntersectingCurvesValue.Name = "selfIntersectingCurvesValue";
            this.toolTip1.SetToolTip(this.selfIntersectingCurvesValue, resources.GetString("selfIntersectingCurvesValue.ToolTip"));
            //
            // lcSmallIslands
            //
            resources.ApplyResources(this.lcSmallIslands, "lcSmallIslands");
            this.lcSmallIslands.Name = "lcSmallIslands";
            this.toolTip1.SetToolTip(this.lcSmallIslands, resources.GetString("lcSmallIslands.ToolTip"));
            //
            // smallIslandsValue
            //
            resources.ApplyResources(this.smallIslandsValue, "smallIslandsValue");
            this.smallIslandsValue.Name = "smallIslandsValue";
            this.toolTip1.SetToolTip(this.smallIslandsValue, resources.GetString("smallIslandsValue.ToolTip"));
            //
            // lcAutoCloseIslands
            //
            resources.ApplyResources(this.lcAutoCloseIslands, "lcAutoCloseIslands");
            this.lcAutoCloseIslands.Name = "lcAutoCloseIslands";
            this.toolTip1.SetToolTip(this.lcAutoCloseIslands, resources.GetString("lcAutoCloseIslands.ToolTip"));
            //
            // autoCloseIslandsValue
            //
            resources.ApplyResources(this.autoCloseIslandsValue, "autoCloseIslandsValue");
            this.autoCloseIslandsValue.Name = "autoCloseIslandsValue";
            this.toolTip1.SetToolTip(this.autoCloseIslandsValue, resources.GetString("autoCloseIslandsValue.ToolTip"));
            //
            // lcMergedIslands
            //
            resources.ApplyResources(this.lcMergedIslands, "lcMergedIslands");
            this.lcMergedIslands.Name = "lcMergedIslands";
            this.toolTip1.SetToolTip(this.lcMergedIslands, resources.GetString("lcMergedIslands.ToolTip"));
            //
            // mergedIslandsValue
            //
            resources.ApplyResources(this.mergedIslandsValue, "mergedIslandsValue");
            this.mergedIslandsValue.Name = "mergedIslandsValue";
            this.toolTip1.SetToolTip(this.mergedIslandsValue, resources.GetString("mergedIslandsValue.ToolTip"));
            //
            // panel1
            //
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.lcErrorConditions);
            this.panel1.Controls.Add(this.lcSTLInfo);
            this.panel1.Controls.Add(this.lcInitialStlName);
            this.panel1.Controls.Add(this.lcStlSize);
            this.panel1.Controls.Add(this.lcStlScale);
            this.panel1.Controls.Add(this.lcTotalFacets);
            this.panel1.Controls.Add(this.lcUniqueVertices);
            this.panel1.Controls.Add(this.lcUniqueEdges);
            this.panel1.Controls.Add(this.lcSmallIslands);
            this.panel1.Controls.Add(this.lcMemoryKbytes);
            this.panel1.Controls.Add(this.lcAutoCloseIslands);
            this.panel1.Controls.Add(this.lcSlicingInfo);
            this.panel1.Controls.Add(this.lcMergedIslands);
            this.panel1.Controls.Add(this.lcCurvesCrossTooManyBadFacets);
            this.panel1.Controls.Add(this.lcFreeEdges);
            this.panel1.Controls.Add(this.lcSelfIntersectingCurves);
            this.panel1.Controls.Add(this.lcStlComment);
            this.panel1.Controls.Add(this.lcOpenIslands);
            this.panel1.Controls.Add(this.stlCommentValue);
            this.panel1.Controls.Add(this.stlSizeX);
            this.panel1.Controls.Add(this.stlScaleValue);
            this.panel1.Controls.Add(this.label12);
            this.panel1.Controls.Add(this.uniqueVerticesValue);
            this.panel1.Controls.Add(this.selfIntersectingCurvesValue);
            this.panel1.Controls.Add(this.smallIslandsValue);
            this.panel1.Controls.Add(this.memoryKbytesValue);
            this.panel1.Controls.Add(this.autoCloseIslandsValue);
            this.panel1.Controls.Add(this.curvesCrossTooManyBadFacetsValue);
            this.panel1.Controls.Add(this.uniqueEdgesValue);
            this.panel1.Controls.Add(this.mergedIslandsValue);
            this.panel1.Controls.Add(this.openIslandsValue);
            this.panel1.Controls.Add(this.freeEdgesValue);
            this.panel1.Controls.Add(this.initialStlNameValue);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            //
            // lcErrorConditions
            //
            this.lcErrorConditions.BackColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.lcErrorConditions, "lcErrorConditions");
            this.lcErrorConditions.ForeColor = System.Drawing.Color.Red;
            this.lcErrorConditions.Name = "lcErrorConditions";
            //
            // lcSlicingInfo
            //
            this.lcSlicingInfo.BackColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.lcSlicingInfo, "lcSlicingInfo");
            this.lcSlicingInfo.ForeColor = System.Drawing.Color.Red;
            this.lcSlicingInfo.Name = "lcSlicingInfo";
            //
            // errorProvider1
            //
            this.errorProvider1.ContainerControl = this;
            //
            // $this
            //
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.bcSaveAs);
            this.Name = "StlReportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Builds a .txt report from _info, _stlSize and the current caption labels, and writes it
        /// only if the user confirms the dialog.
        /// </summary>
        private void bcSaveAs_Click(object sender, EventArgs e)
        {
            StringBuilder stlReportName = new StringBuilder(200);
            // The suggested name is the STL file's stem plus a resource suffix. For example, a
            // path ending in "bracket.stl" yields "bracket" followed by that suffix.
            stlReportName.Append(System.IO.Path.GetFileNameWithoutExtension(_info.stlPath));
            stlReportName.Append(_rmStr.GetString("StlReportForm.StlReportSuffix"));

            saveFileDialog1.FileName = stlReportName.ToString();
            saveFileDialog1.Title = _rmStr.GetString("StlReportForm.SaveStlReportTitle");
            saveFileDialog1.Filter = String.Format("{0} (*.txt)|*.txt",
                _rmStr.GetString("StlReportForm.StlReportFilter"));
            // With AddExtension set, ".txt" is appended when the user types a name without an
            // extension.
            saveFileDialog1.DefaultExt = ".txt";
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.OverwritePrompt = true;
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.CheckPathExists = true;


            // If the dialog is cancelled, nothing is created or written.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // FileMode.Create truncates an existing file. OverwritePrompt has already asked
                // the user about replacing it.
                System.IO.StreamWriter myStream =  new System.IO.StreamWriter(
                    new System.IO.FileStream(saveFileDialog1.FileName.ToString(), System.IO.FileMode.Create));

                StringBuilder initialStlName = new StringBuilder(200);
                initialStlName.Append(_info.stlPath);
                // Converts forward slashes to backslashes, the same normalisation
                // populateStlReport applies to the displayed name.
                initialStlName.Replace('/', '\\');

                myStream.WriteLine(_rmStr.GetString("StlReportForm.StlReport"));
                myStream.WriteLine("");
                myStream.WriteLine(_rmStr.GetString("StlReportForm.StlInformation"));
                myStream.WriteLine("");
                // Captions come from the labels' Text, so the file uses the same localized wording
                // as the dialog.
                myStream.WriteLine(String.Format("{0} {1}", lcInitialStlName.Text, initialStlName.ToString()));
                myStream.WriteLine(String.Format("{0} {1}", lcStlComment.Text, _info.stlComment));
                StringBuilder stlSizeString = new StringBuilder();
                String listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                // Sizes in _info are treated as inches. The mm branch multiplies by 25.4, so 2.0
                // becomes 50.8. Inches print with two decimals and mm with one, and the culture's
                // list separator joins the three values.
                if (String.Equals(_displayUnits.Units, "inches"))
                {
                    stlSizeString.Append(_rmStr.GetString("StlReportForm.STLSizeInches"));
                    stlSizeString.AppendFormat(" ({0:F2}{1} ", _info.stlSize[0], listSeparator);
                    stlSizeString.AppendFormat("{0:F2}{1} ", _info.stlSize[1], listSeparator);
                    stlSizeString.AppendFormat("{0:F2})", _info.stlSize[2]);
                    myStream.WriteLine(stlSizeString.ToString());
                }
                else
                {
                    stlSizeString.Append(_rmStr.GetString("StlReportForm.STLSizeMm"));
                    stlSizeString.AppendFormat(" ({0:F1}{1} ", _info.stlSize[0] * 25.4, listSeparator);
                    stlSizeString.AppendFormat("{0:F1}{1} ", _info.stlSize[1] * 25.4, listSeparator);
                    stlSizeString.AppendFormat("{0:F1})", _info.stlSize[2] * 25.4);
                    myStream.WriteLine(stlSizeString.ToString());
                }


                // The scale comes from _stlSize, so it reflects whatever the DisplayUnits and
                // StlSize setters supplied before the click.
                myStream.WriteLine(String.Format("{0} {1}", lcStlScale.Text, _stlSize.Scale));
                myStream.WriteLine(String.Format("{0} {1}", lcTotalFacets.Text, _info.fileFacetCount));
                myStream.WriteLine(String.Format("{0} {1}", lcUniqueEdges.Text, _info.uniqueEdges));
                myStream.WriteLine(String.Format("{0} {1}", lcUniqueVertices.Text, _info.uniqueVertices));
                // memorySize is a float and uses the default float formatting.
                myStream.WriteLine(String.Format("{0} {1}", lcMemoryKbytes.Text, _info.memorySize));
                myStream.WriteLine(String.Format("{0} {1}", lcFreeEdges.Text, _info.freeEdges));
                myStream.WriteLine("");
                myStream.WriteLine(_rmStr.GetString("StlReportForm.AutoSliceCurveRepair"));
                myStream.WriteLine("");
                myStream.WriteLine(String.Format("{0} {1}", lcSmallIslands.Text, _info.smallCurves));
                myStream.WriteLine(String.Format("{0} {1}", lcMergedIslands.Text, _info.mergedCurves));
                myStream.WriteLine(String.Format("{0} {1}", lcAutoCloseIslands.Text, _info.autoClose));
                myStream.WriteLine("");
                myStream.WriteLine(_rmStr.GetString("StlReportForm.ErrorConditions"));
                myStream.WriteLine("");
                myStream.WriteLine(String.Format("{0} {1}", lcCurvesCrossTooManyBadFacets.Text, _info.curveBadFacetOrient));
                myStream.WriteLine(String.Format("{0} {1}", lcSelfIntersectingCurves.Text, _info.selfIntersectCurves));
                myStream.WriteLine(String.Format("{0} {1}", lcOpenIslands.Text, _info.openCurves));
                // The file is flushed and released only here, after the last line is written.
                myStream.Close();
            }
        }

        // Ghost the labels and values that should not be displayed. For example, if a certain property has zero as value,
        // then we dont have to display the label and the value.
        private void ghostReportLabels()
        {
            // Tests label text against "0", which only works after populateStlReport has filled
            // the labels from int.ToString(). Each row is set in both directions, so calling this
            // again after new values updates the dimming correctly.
            if (String.Equals(freeEdgesValue.Text, "0"))
            {
                freeEdgesValue.Enabled = false;
                lcFreeEdges.Enabled = false;
            }
            else
            {
                freeEdgesValue.Enabled = true;
                lcFreeEdges.Enabled = true;
            }


            if (String.Equals(curvesCrossTooManyBadFacetsValue.Text, "0"))
            {
                curvesCrossTooManyBadFacetsValue.Enabled = false;
                lcCurvesCrossTooManyBadFacets.Enabled = false;
            }
            else
            {
                curvesCrossTooManyBadFacetsValue.Enabled = true;
                lcCurvesCrossTooManyBadFacets.Enabled = true;
            }


            if (String.Equals(openIslandsValue.Text, "0"))
            {
                openIslandsValue.Enabled = false;
                lcOpenIslands.Enabled = false;
                // An empty message removes any error icon left from an earlier non-zero value.
                errorProvider1.SetError(openIslandsValue, "");
            }
            else
            {
                openIslandsValue.Enabled = true;
                lcOpenIslands.Enabled = true;
                // Places the icon left of the value with 2 pixels of padding.
                // BlinkIfDifferentError makes the icon blink only when the message text changes.
                errorProvider1.SetIconAlignment(openIslandsValue, ErrorIconAlignment.MiddleLeft);
                errorProvider1.SetIconPadding(openIslandsValue, 2);
                errorProvider1.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
                // The localized message becomes the tooltip shown when hovering over the icon.
                errorProvider1.SetError(openIslandsValue, _rmStr.GetString("StlReportForm.OpenCurves"));
            }


            if (String.Equals(selfIntersectingCurvesValue.Text, "0"))
            {
                selfIntersectingCurvesValue.Enabled = false;
                lcSelfIntersectingCurves.Enabled = false;
                errorProvider1.SetError(selfIntersectingCurvesValue, "");
            }
            else
            {
                selfIntersectingCurvesValue.Enabled = true;
                lcSelfIntersectingCurves.Enabled = true;
                errorProvider1.SetIconAlignment(selfIntersectingCurvesValue, ErrorIconAlignment.MiddleLeft);
                errorProvider1.SetIconPadding(selfIntersectingCurvesValue, 2);
                errorProvider1.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
                errorProvider1.SetError(selfIntersectingCurvesValue, _rmStr.GetString("StlReportForm.SelfIntersectingCurves"));
            }


            if (String.Equals(smallIslandsValue.Text, "0"))
            {
                smallIslandsValue.Enabled = false;
                lcSmallIslands.Enabled = false;
            }
            else
            {
                smallIslandsValue.Enabled = true;
                lcSmallIslands.Enabled = true;
            }


            if (String.Equals(autoCloseIslandsValue.Text, "0"))
            {
                autoCloseIslandsValue.Enabled = false;
                lcAutoCloseIslands.Enabled = false;
                errorProvider1.SetError(autoCloseIslandsValue, "");
            }
            else
            {
                autoCloseIslandsValue.Enabled = true;
                lcAutoCloseIslands.Enabled = true;
            }


            if (String.Equals(mergedIslandsValue.Text, "0"))
            {
                mergedIslandsValue.Enabled = false;
                lcMergedIslands.Enabled = false;
            }
            else
            {
                mergedIslandsValue.Enabled = true;
                lcMergedIslands.Enabled = true;
            }            
        }

        /// <summary>
        /// Not called by the constructor. The owner calls it after setting DisplayUnits and
        /// StlSize, and it finishes by applying ghostReportLabels to the new texts.
        /// </summary>
        public void populateStlReport()
        {
            // Replace "/" by "\\".
            StringBuilder stlName = new StringBuilder(256);
            stlName.Append(_info.stlPath);
            // Converts forward slashes to backslashes so the path displays in Windows style.
            stlName.Replace('/', '\\');
            initialStlNameValue.Text = stlName.ToString();
            // The full path also goes into the tooltip because the value label uses AutoEllipsis
            // and may truncate long paths.
            toolTip1.SetToolTip(initialStlNameValue, stlName.ToString());

            stlCommentValue.Text = _info.stlComment;

            StringBuilder stlSize = new StringBuilder();
            String listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            // Populate "stl size" depending of whether GUI uses inch or mm.
            if (String.Equals(_displayUnits.Units, "inches"))
            {
                // The size caption switches between inch and mm resource strings. The numbers
                // follow the same rules as the saved report: two decimals for inches, and for mm
                // the value times 25.4 with one decimal.
                lcStlSize.Text = _rmStr.GetString("StlReportForm.STLSizeInches");
                stlSize.AppendFormat("({0:F2}{1} ", _info.stlSize[0], listSeparator);
                stlSize.AppendFormat("{0:F2}{1} ", _info.stlSize[1], listSeparator);
                stlSize.AppendFormat("{0:F2})", _info.stlSize[2]);
                stlSizeX.Text = stlSize.ToString();
            }
            else
            {
                lcStlSize.Text = _rmStr.GetString("StlReportForm.STLSizeMm");
                stlSize.AppendFormat("({0:F1}{1} ", _info.stlSize[0] * 25.4, listSeparator);
                stlSize.AppendFormat("{0:F1}{1} ", _info.stlSize[1] * 25.4, listSeparator);
                stlSize.AppendFormat("{0:F1})", _info.stlSize[2] * 25.4);
                stlSizeX.Text = stlSize.ToString();
            }

            // Default formatting of Scale, matching the saved report's "{0}" output.
            stlScaleValue.Text = String.Format("{0}", _stlSize.Scale);
            int fileFacetCount = _info.fileFacetCount;
            label12.Text = fileFacetCount.ToString();
            int uniqueVertices = _info.uniqueVertices;
            uniqueVerticesValue.Text = uniqueVertices.ToString();
            int uniqueEdges = _info.uniqueEdges;
            uniqueEdgesValue.Text = uniqueEdges.ToString();
            int freeEdges = _info.freeEdges;
            freeEdgesValue.Text = freeEdges.ToString();
            float memorySize = _info.memorySize;
            memoryKbytesValue.Text = memorySize.ToString();
            int curveBadFacetOrient = _info.curveBadFacetOrient;
            curvesCrossTooManyBadFacetsValue.Text = curveBadFacetOrient.ToString();
            int openCurves = _info.openCurves;
            openIslandsValue.Text = openCurves.ToString();
            int selfIntersectCurves = _info.selfIntersectCurves;
            selfIntersectingCurvesValue.Text = selfIntersectCurves.ToString();
            int smallCurves = _info.smallCurves;
            smallIslandsValue.Text = smallCurves.ToString();
            int autoClose = _info.autoClose;
            autoCloseIslandsValue.Text = autoClose.ToString();
            int mergedCurves = _info.mergedCurves;
            mergedIslandsValue.Text = mergedCurves.ToString();

            // Must come after all value texts are set, since ghostReportLabels decides what to dim
            // from those texts.
            ghostReportLabels();
        }

        /// <summary>
        /// When disposing, owned components are released first. base.Dispose(true) sits in finally
        /// so the base form still disposes if that step throws. On the finalizer path only
        /// base.Dispose(false) runs, leaving the managed components alone.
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
