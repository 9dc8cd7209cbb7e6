/*
 * Shows a read-only summary of one analysed part: file paths, modeler type, build time, material
 * volumes, layer resolution, interior and fill styles, and the application version. UpdateDisplay
 * fills the value labels from a PartSummaryInfo, converting quantities through DisplayUnits. The
 * save button reads those label texts back, either to write a tab-separated text file or to pass
 * the chosen file name to a host-supplied callback that saves an image. The close button raises
 * ResizePartSummaryEvent so the host can collapse the panel. The control starts hidden, so the
 * host must make it visible.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;
using commonnet;

namespace LordaRen
{
    // ************************************************************
    //
    // Name:        PartSummaryControl
    //
    // Description: Displays a part summary for a single ctb selected
    //              by the user.  This control displays, in a readonly
    //              manner, the results of server side analysis and
    //              cost calculations performed on a ctb.
    //
    // Date:        22 Jul 2005
    //
    // ************************************************************

    /// <summary>
    /// UI for Part Summary
    /// </summary>
    public class PartSummaryControl : System.Windows.Forms.UserControl
    {

        /// <summary>
        /// Receives the full output path picked in the save dialog when the image filter is chosen;
        /// the host does the actual image save.
        /// </summary>
        public delegate void ScreenSaveHandler( string filename );

        /// <summary>
        /// Raised only by the close button, with expand false, a fixed English title and the inner
        /// panel as the control.
        /// </summary>
        public delegate void ResizePartSummaryEventHandler(
            bool expand,
            string title,
            Control control );

        public event ResizePartSummaryEventHandler ResizePartSummaryEvent;

        /// <summary>
        /// Stays null until the host sets ScreenSaveCallback; while it is null, choosing the image
        /// format writes nothing and sets no status text.
        /// </summary>
        private ScreenSaveHandler _screenSave;

        #region public Remote and local screen get/set methods
        public ScreenSaveHandler ScreenSaveCallback
        {
            set { _screenSave = value; }
        }

        public Control PreviewControl
        {
            // Each set adds the given control as another child of the inner panel, so it is drawn
            // alongside the summary fields.
            set { gbcPartSummary.Controls.Add(value); }
        }

        /// <summary>
        /// Location is in the inner panel's coordinates, because the anchor panel is a child of it;
        /// the host pairs this with PreviewWidth and PreviewHeight to place its preview control.
        /// </summary>
        public Point PreviewLocation
        {
            get { return pnlPreviewAnchor.Location; }
        }

        public int PreviewHeight
        {
            get { return pnlPreviewAnchor.Size.Height; }
        }

        public int PreviewWidth
        {
            get { return pnlPreviewAnchor.Size.Width; }
        }

        public string STLPath
        {
            // Converts forward slashes, e.g. "C:/parts/a.stl" becomes "C:\parts\a.stl";
            // UpdateDisplay sets the same box without this conversion.
            set { txtStlPath.Text = value.Replace('/', '\\'); }
        }

        public string CMBPath
        {
            set { txtCmbPath.Text = value.Replace('/', '\\'); }
        }
        #endregion

        public PartSummaryControl()
        {
            try
            {
                InitializeComponent();
                _screenSave = null;
                // _rmStr supplies the dialog, file-title and status strings; _rmPucApp turns the
                // interior and fill keys from PartSummaryInfo into display text.
                _rmApp = RaldezaUtil.GetApplicationResources();
                _rmStr = RaldezaUtil.GetStringResources();
                _rmPucApp = RaldezaUtil.GetPucApplicationResources();

                // The control overview display is visible at designer setup
                // to allow the developer to see what is included in the
                // control.  Make it invisible now that we're processing
                // runtime events.
                this.Dock = DockStyle.Fill;
                // The host is expected to show the control once it has content.
                this.Visible = false;
            }
            catch
            {
                // Releases whatever InitializeComponent had already created, then rethrows the
                // original exception to the caller.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Update the display with new values based on the user's latest
        /// part selection.
        /// </summary>
        /// <remarks>
        /// This control is updated each time a new part is selected
        /// for display or analysis.
        /// </remarks>
        public void UpdateDisplay(PartSummaryInfo info, DisplayUnits dspUnits)
        {
            // Uses the user's culture separator, so the build time reads as hours and minutes in
            // the local style.
            string timeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;

            txtStlPath.Text = info.StlPath;
            txtCmbPath.Text = info.CmbPath;
            lblPrinterTypeTxt.Text = info.ModelerType;

            //
            // EstimatedBuildTime is now being stored as a hr:min TimeSpan object
            //
            TimeSpan saveBuildTime = info.EstimatedBuildTime;
            // TimeSpan.Hours only runs 0 to 23, so whole days are folded back in as hours. For 1
            // day 3 h 5 min this gives 24 + 3 = 27 and the text "27:05"; D2 pads the minutes to
            // two digits.
            int totalHours = saveBuildTime.Days * 24;
            TimeSpan totalTime = info.EstimatedBuildTime;
            lblBuildTimeTxt.Text =
                string.Format("{0}{1}{2:D2}", totalTime.Hours + totalHours, timeSeparator, saveBuildTime.Minutes);

            // Volumes are converted to the chosen display units and shown to three decimals,
            // followed by that unit's label.
            lblModelMatlTxt.Text = string.Format("{0:F3} {1}", dspUnits.VolumeToDisplayUnits(info.ModelMatlVolume), dspUnits.CubicVolumeUnits);
            lblSupportMatlTxt.Text = string.Format("{0:F3} {1}", dspUnits.VolumeToDisplayUnits(info.SupportMatlVolume), dspUnits.CubicVolumeUnits);

            lblLayerResTxt.Text = string.Format("{0:F3} {1}", dspUnits.LengthToDisplayUnits(info.LayerRes), dspUnits.LocalizedUnits);

            // The next two strings are built using labels in the stringtable.
            // Thus when the language is changed, these strings will be changed
            // appropriately.
            lblModelInteriorTxt.Text = _rmPucApp.GetString(info.PartInterior);

            // The info value is used as a resource key; ResourceManager.GetString returns null for
            // a missing key, which leaves the label empty.
            lblSupportFillTxt.Text = _rmPucApp.GetString(info.SupportFill);

            lblSWVersionTxt.Text = info.AppVersion;
        }



        #region STL PART SUMMARY UI - Business Logic


        /// <summary>
        /// Save the current part summary info to the indicated file name.
        /// </summary>
        private void SaveSummaryTextFile(string filename)
        {
            // Declared outside the try block so that finally can close whichever stream was opened
            // before a failure.
            FileStream fs = null;
            StreamWriter sw = null;

            try
            {
                // FileMode.Create overwrites an existing file; the save dialog has already asked
                // the user before overwriting.
                fs = new FileStream(filename, FileMode.Create);
                sw = new StreamWriter(fs);


                string modelMatl, suppMatl;
                // Replaces the superscript three with "^3" so the volume unit reads in plain text,
                // e.g. "1.234 in³" becomes "1.234 in^3".
                modelMatl = lblModelMatlTxt.Text.Replace(Char.ToString('\u00B3'), "^3");
                suppMatl = lblSupportMatlTxt.Text.Replace(Char.ToString('\u00B3'), "^3");

                // Writes a title, a blank line, then one caption-tab-value line per field in
                // on-screen order, using the current label texts so the file matches the localized
                // display.
                sw.WriteLine(_rmStr.GetString("Form1.PartSummaryTitle"));
                sw.WriteLine("");
                sw.WriteLine(String.Format("{0}\t{1}", lblStlPath.Text, txtStlPath.Text));
                sw.WriteLine(String.Format("{0}\t{1}", lblCmbPath.Text, txtCmbPath.Text));
                sw.WriteLine(String.Format("{0}\t{1}", lblPrinterType.Text, lblPrinterTypeTxt.Text));
                sw.WriteLine(String.Format("{0}\t{1}", lblBuildTime.Text, lblBuildTimeTxt.Text));
                sw.WriteLine(String.Format("{0}\t{1}", lblModelMatl.Text, modelMatl));
                sw.WriteLine(String.Format("{0}\t{1}", lblSupportMatl.Text, suppMatl));
                sw.WriteLine(String.Format("{0}\t{1}", lblLayerRes.Text, lblLayerResTxt.Text));
                sw.WriteLine(String.Format("{0}\t{1}", lblModelInterior.Text, lblModelInteriorTxt.Text));
                sw.WriteLine(String.Format("{0}\t{1}", lblSupportFill.Text, lblSupportFillTxt.Text));
                sw.WriteLine(String.Format("{0}\t{1}", lblSWVersion.Text, lblSWVersionTxt.Text));

                // Reached only after every line is written; on an exception the status bar is left
                // unchanged.
                RaldezaStatusBar.SetStatusText(string.Format("{0} {1}", _rmStr.GetString("PartSummaryControl.SavedPartSummaryFile"), filename), StatusMsgType.Normal);

            }
            catch (Exception ex)
            {
                // Failures go only to debug output, so the user gets no message when the file
                // cannot be written.
                System.Diagnostics.Debug.WriteLine(
                    "CATEX: ** Excep in PartSummaryControl.SaveSummaryTextFile");
                System.Diagnostics.Debug.WriteLine(_rmStr.GetString(
                    "PartSummaryControl.SavePartSummaryFailed"));
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
            finally
            {
                // Closing the writer flushes its buffered text and also closes the underlying
                // stream, so the later fs.Close has nothing left to do.
                if (sw != null)
                {
                    sw.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
        #endregion



        /// <summary> 
        /// Designer supplied initialization method.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartSummaryControl));
            this.gbcPartSummary = new commonnet.ClippedPanel();
            this.lblSWVersionTxt = new System.Windows.Forms.Label();
            this.lblSWVersion = new System.Windows.Forms.Label();
            this.lblSupportFillTxt = new System.Windows.Forms.Label();
            this.lblSupportFill = new System.Windows.Forms.Label();
            this.lblModelInteriorTxt = new System.Windows.Forms.Label();
            this.lblModelInterior = new System.Windows.Forms.Label();
            this.lblLayerResTxt = new System.Windows.Forms.Label();
            this.lblLayerRes = new System.Windows.Forms.Label();
            this.lblSupportMatlTxt = new System.Windows.Forms.Label();
            this.lblSupportMatl = new System.Windows.Forms.Label();
            this.lblModelMatlTxt = new System.Windows.Forms.Label();
            this.lblModelMatl = new System.Windows.Forms.Label();
            this.lblBuildTimeTxt = new System.Windows.Forms.Label();
            this.lblBuildTime = new System.Windows.Forms.Label();
            this.lblPrinterTypeTxt = new System.Windows.Forms.Label();
            this.lblPrinterType = new System.Windows.Forms.Label();
            this.pnlPreviewAnchor = new System.Windows.Forms.Panel();
            this.pnlSeperator1 = new System.Windows.Forms.Panel();
            this.txtCmbPath = new System.Windows.Forms.TextBox();
            this.txtStlPath = new System.Windows.Forms.TextBox();
            this.lblCmbPath = new System.Windows.Forms.Label();
            this.lblStlPath = new System.Windows.Forms.Label();
            this.bcCloseSummary = new System.Windows.Forms.Button();
            this.bcSaveSummary = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.gbcPartSummary.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbcPartSummary
            // 
            this.gbcPartSummary.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcPartSummary.ClipBottomLeft = false;
            this.gbcPartSummary.ClipBottomRight = false;
            this.gbcPartSummary.ClipTopLeft = false;
            this.gbcPartSummary.ClipTopRight = false;
            this.gbcPartSummary.ColoredBorder = false;
            this.gbcPartSummary.Controls.Add(this.lblSWVersionTxt);
            this.gbcPartSummary.Controls.Add(this.lblSWVersion);
            this.gbcPartSummary.Controls.Add(this.lblSupportFillTxt);
            this.gbcPartSummary.Controls.Add(this.lblSupportFill);
            this.gbcPartSummary.Controls.Add(this.lblModelInteriorTxt);
            this.gbcPartSummary.Controls.Add(this.lblModelInterior);
            this.gbcPartSummary.Controls.Add(this.lblLayerResTxt);
            this.gbcPartSummary.Controls.Add(this.lblLayerRes);
            this.gbcPartSummary.Controls.Add(this.lblSupportMatlTxt);
            this.gbcPartSummary.Controls.Add(this.lblSupportMatl);
            this.gbcPartSummary.Controls.Add(this.lblModelMatlTxt);
            this.gbcPartSummary.Controls.Add(this.lblModelMatl);
            this.gbcPartSummary.Controls.Add(this.lblBuildTimeTxt);
            this.gbcPartSummary.Controls.Add(this.lblBuildTime);
            this.gbcPartSummary.Controls.Add(this.lblPrinterTypeTxt);
            this.gbcPartSummary.Controls.Add(this.lblPrinterType);
            this.gbcPartSummary.Controls.Add(this.pnlPreviewAnchor);
            this.gbcPartSummary.Controls.Add(this.pnlSeperator1);
            this.gbcPartSummary.Controls.Add(this.txtCmbPath);
            this.gbcPartSummary.Controls.Add(this.txtStlPath);
            this.gbcPartSummary.Controls.Add(this.lblCmbPath);
            this.gbcPartSummary.Controls.Add(this.lblStlPath);
            this.gbcPartSummary.Controls.Add(this.bcCloseSummary);
            this.gbcPartSummary.Controls.Add(this.bcSaveSummary);
            resources.ApplyResources(this.gbcPartSummary, "gbcPartSummary");
            this.gbcPartSummary.Name = "gbcPartSummary";
            // 
            // lblSWVersionTxt
            // 
            resources.ApplyResources(this.lblSWVersionTxt, "lblSWVersionTxt");
            this.lblSWVersionTxt.Name = "lblSWVersionTxt";
            this.toolTip1.SetToolTip(this.lblSWVersionTxt, resources.GetString("lblSWVersionTxt.ToolTip"));
            // 
            // lblSWVersion
            // 
            resources.ApplyResources(this.lblSWVersion, "lblSWVersion");
            this.lblSWVersion.Name = "lblSWVersion";
            this.toolTip1.SetToolTip(this.lblSWVersion, resources.GetString("lblSWVersion.ToolTip"));
            // 
            // lblSupportFillTxt
            // 
            resources.ApplyResources(this.lblSupportFillTxt, "lblSupportFillTxt");
            this.lblSupportFillTxt.Name = "lblSupportFillTxt";
            this.toolTip1.SetToolTip(this.lblSupportFillTxt, resources.GetString("lblSupportFillTxt.ToolTip"));
            // 
            // lblSupportFill
            // 
            resources.ApplyResources(this.lblSupportFill, "lblSupportFill");
            this.lblSupportFill.Name = "lblSupportFill";
            this.toolTip1.SetToolTip(this.lblSupportFill, resources.GetString("lblSupportFill.ToolTip"));
            // 
            // lblModelInteriorTxt
            // 
            resources.ApplyResources(this.lblModelInteriorTxt, "lblModelInteriorTxt");
            this.lblModelInteriorTxt.Name = "lblModelInteriorTxt";
            this.toolTip1.SetToolTip(this.lblModelInteriorTxt, resources.GetString("lblModelInteriorTxt.ToolTip"));
            // 
            // lblModelInterior
            // 
            resources.ApplyResources(this.lblModelInterior, "lblModelInterior");
            this.lblModelInterior.Name = "lblModelInterior";
            this.toolTip1.SetToolTip(this.lblModelInterior, resources.GetString("lblModelInterior.ToolTip"));
            // 
            // lblLayerResTxt
            // 
            resources.ApplyResources(this.lblLayerResTxt, "lblLayerResTxt");
            this.lblLayerResTxt.Name = "lblLayerResTxt";
            this.toolTip1.SetToolTip(this.lblLayerResTxt, resources.GetString("lblLayerResTxt.ToolTip"));
            // 
            // lblLayerRes
            // 
            resources.ApplyResources(this.lblLayerRes, "lblLayerRes");
            this.lblLayerRes.Name = "lblLayerRes";
            this.toolTip1.SetToolTip(this.lblLayerRes, resources.GetString("lblLayerRes.ToolTip"));
            // 
            // lblSupportMatlTxt
            // 
            resources.ApplyResources(this.lblSupportMatlTxt, "lblSupportMatlTxt");
            this.lblSupportMatlTxt.Name = "lblSupportMatlTxt";
            this.toolTip1.SetToolTip(this.lblSupportMatlTxt, resources.GetString("lblSupportMatlTxt.ToolTip"));
            // 
            // lblSupportMatl
            // 
            resources.ApplyResources(this.lblSupportMatl, "lblSupportMatl");
            this.lblSupportMatl.Name = "lblSupportMatl";
            this.toolTip1.SetToolTip(this.lblSupportMatl, resources.GetString("lblSupportMatl.ToolTip"));
            // 
            // lblModelMatlTxt
            // 
            resources.ApplyResources(this.lblModelMatlTxt, "lblModelMatlTxt");
            this.lblModelMatlTxt.Name = "lblModelMatlTxt";
            this.toolTip1.SetToolTip(this.lblModelMatlTxt, resources.GetString("lblModelMatlTxt.ToolTip"));
            // 
            // lblModelMatl
            // 
            resources.ApplyResources(this.lblModelMatl, "lblModelMatl");
            this.lblModelMatl.Name = "lblModelMatl";
            this.toolTip1.SetToolTip(this.lblModelMatl, resources.GetString("lblModelMatl.ToolTip"));
            // 
            // lblBuildTimeTxt
            // 
            resources.ApplyResources(this.lblBuildTimeTxt, "lblBuildTimeTxt");
            this.lblBuildTimeTxt.Name = "lblBuildTimeTxt";
            this.toolTip1.SetToolTip(this.lblBuildTimeTxt, resources.GetString("lblBuildTimeTxt.ToolTip"));
            // 
            // lblBuildTime
            // 
            resources.ApplyResources(this.lblBuildTime, "lblBuildTime");
            this.lblBuildTime.Name = "lblBuildTime";
            this.toolTip1.SetToolTip(this.lblBuildTime, resources.GetString("lblBuildTime.ToolTip"));
            // 
            // lblPrinterTypeTxt
            // 
            resources.ApplyResources(this.lblPrinterTypeTxt, "lblPrinterTypeTxt");
            this.lblPrinterTypeTxt.Name = "lblPrinterTypeTxt";
            this.toolTip1.SetToolTip(this.lblPrinterTypeTxt, resources.GetString("lblPrinterTypeTxt.ToolTip"));
            // 
            // lblPrinterType
            // 
            resources.ApplyResources(this.lblPrinterType, "lblPrinterType");
            this.lblPrinterType.Name = "lblPrinterType";
            this.toolTip1.SetToolTip(this.lblPrinterType, resources.GetString("lblPrinterType.ToolTip"));
            // 
            // pnlPreviewAnchor
            // 
            resources.ApplyResources(this.pnlPreviewAnchor, "pnlPreviewAnchor");
            this.pnlPreviewAnchor.BackColor = System.Drawing.Color.Aqua;
            this.pnlPreviewAnchor.Name = "pnlPreviewAnchor";
            // 
            // pnlSeperator1
            // 
            resources.ApplyResources(this.pnlSeperator1, "pnlSeperator1");
            this.pnlSeperator1.BackColor = System.Drawing.SystemColors.Control;
            this.pnlSeperator1.Name = "pnlSeperator1";
            // 
            // txtCmbPath
            // 
            resources.ApplyResources(this.txtCmbPath, "txtCmbPath");
            this.txtCmbPath.Name = "txtCmbPath";
            this.txtCmbPath.ReadOnly = true;
            this.toolTip1.SetToolTip(this.txtCmbPath, resources.GetString("txtCmbPath.ToolTip"));
            // 
            // txtStlPath
            // 
            resources.ApplyResources(this.txtStlPath, "txtStlPath");
            this.txtStlPath.Name = "txtStlPath";
            this.txtStlPath.ReadOnly = true;
            this.toolTip1.SetToolTip(this.txtStlPath, resources.GetString("txtStlPath.ToolTip"));
            // 
            // lblCmbPath
            // 
            resources.ApplyResources(this.lblCmbPath, "lblCmbPath");
            this.lblCmbPath.Name = "lblCmbPath";
            this.toolTip1.SetToolTip(this.lblCmbPath, resources.GetString("lblCmbPath.ToolTip"));
            // 
            // lblStlPath
            // 
            resources.ApplyResources(this.lblStlPath, "lblStlPath");
            this.lblStlPath.Name = "lblStlPath";
            this.toolTip1.SetToolTip(this.lblStlPath, resources.GetString("lblStlPath.ToolTip"));
            // 
            // bcCloseSummary
            // 
            resources.ApplyResources(this.bcCloseSummary, "bcCloseSummary");
            this.bcCloseSummary.Name = "bcCloseSummary";
            this.toolTip1.SetToolTip(this.bcCloseSummary, resources.GetString("bcCloseSummary.ToolTip"));
            this.bcCloseSummary.Click += new System.EventHandler(this.bcCloseSummary_Click);
            // 
            // bcSaveSummary
            // 
            resources.ApplyResources(this.bcSaveSummary, "bcSaveSummary");
            this.bcSaveSummary.Name = "bcSaveSummary";
            this.toolTip1.SetToolTip(this.bcSaveSummary, resources.GetString("bcSaveSummary.ToolTip"));
            this.bcSaveSummary.Click += new System.EventHandler(this.bcSaveSummary_Click);
            // 
            // PartSummaryControl
            // 
            this.Controls.Add(this.gbcPartSummary);
            this.Name = "PartSummaryControl";
            resources.ApplyResources(this, "$this");
            this.gbcPartSummary.ResumeLayout(false);
            this.gbcPartSummary.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Clean up any root-level menu resources independent of Designer supplied
        /// resources are not deterministic; so be sure to Dispose as required.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // For an explicit dispose, owned components are released first, and the finally block
            // ensures the base class is disposed even if that step throws.
            if (disposing)
            {
                try
                {
                    go();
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

        /// <summary>
        /// All of the code to clean up resources for this control
        /// </summary>
        private void go()
        {
	
            //
            // Release any OWNED resources here.
            //
            if (components != null)
            {
                // The container holds the tooltip component; setting it to null makes a second
                // dispose skip this block.
                components.Dispose();
                components = null;
            }            
        }


        #region PartSummaryControl member variables


        /// <summary>
        /// Resource managers are loaded once in the constructor and read when labels, dialogs and
        /// status messages are built.
        /// </summary>
        private ResourceManager _rmApp;
        private ResourceManager _rmStr;
        private ResourceManager _rmPucApp;

        /// <summary>
        /// Parent of every field, button and preview anchor; it is also the control passed to the
        /// host on close.
        /// </summary>
        private commonnet.ClippedPanel gbcPartSummary;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button bcSaveSummary;
        private System.Windows.Forms.Button bcCloseSummary;
        private System.Windows.Forms.Label lblStlPath;
        private System.Windows.Forms.Label lblCmbPath;
        private System.Windows.Forms.TextBox txtStlPath;
        private System.Windows.Forms.TextBox txtCmbPath;
        private System.Windows.Forms.Panel pnlSeperator1;
        /// <summary>
        /// Empty placeholder that only reports a position and size for the host's preview control.
        /// </summary>
        private System.Windows.Forms.Panel pnlPreviewAnchor;
        private System.Windows.Forms.Label lblPrinterType;
        private System.Windows.Forms.Label lblPrinterTypeTxt;
        private System.Windows.Forms.Label lblBuildTimeTxt;
        private System.Windows.Forms.Label lblBuildTime;
        private System.Windows.Forms.Label lblModelMatlTxt;
        private System.Windows.Forms.Label lblModelMatl;
        private System.Windows.Forms.Label lblSupportMatlTxt;
        private System.Windows.Forms.Label lblSupportMatl;
        private System.Windows.Forms.Label lblLayerResTxt;
        private System.Windows.Forms.Label lblLayerRes;
        private System.Windows.Forms.Label lblModelInteriorTxt;
        private System.Windows.Forms.Label lblModelInterior;
        private System.Windows.Forms.Label lblSupportFillTxt;
        private System.Windows.Forms.Label lblSupportFill;
        private System.Windows.Forms.Label lblSWVersionTxt;
        private System.Windows.Forms.Label lblSWVersion;
        /// <summary>
        /// Container that owns the tooltip and is disposed in go.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion


        #region PartSummaryControl UI Event Handlers


        private void bcCloseSummary_Click(object sender, System.EventArgs e)
        {
            // Copied to a local so that a handler removed between the null check and the call
            // cannot cause a null invocation.
            ResizePartSummaryEventHandler handler = this.ResizePartSummaryEvent;
            if (handler != null)
            {
                handler(false, "Part Summary", this.gbcPartSummary);
            }
        }


        private void bcSaveSummary_Click(object sender, System.EventArgs e)
        {
            string outputFilename;
            string stlFilename = txtStlPath.Text;
            string ext;
            string ctbFilename = txtCmbPath.Text;

            //
            // prompt the user for the file name and format
            //
            // TEXT-FILE (.txt)
            // JPG-FILE (.jpg)
            //

            saveFileDialog1.Title       = _rmStr.GetString("PartSummaryControl.SavePartSummary"); 
            // Filter indexes are 1-based: 1 is the text format, 2 is the image format.
            saveFileDialog1.Filter      = String.Format("{0} (*.txt)|*.txt|{1} (*.jpg)|*.jpg", _rmStr.GetString("TextFiles"), _rmStr.GetString("ImageFiles"));
            // Preselects the image format.
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.CheckPathExists = true;
            saveFileDialog1.InitialDirectory = Path.GetDirectoryName(ctbFilename);
            saveFileDialog1.OverwritePrompt = true;
            saveFileDialog1.RestoreDirectory = true;
            // Suggests the STL file's base name, e.g. "part.stl" gives "part".
            saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(stlFilename);

            //
            // Re-evaluate s Catalyst build file - .STL changed to .STL.GZ
            // changes in the STL.Parser.cs module.  Filter the .GZ extention
            // to ensure that the text save is saving the correct name to file.
            //

            ext = Path.GetExtension(stlFilename);
            // For a compressed file such as "part.stl.gz", the first strip leaves "part.stl"; the
            // case-insensitive ".GZ" match strips again, giving "part".
            if (String.Compare(".GZ", ext, true, CultureInfo.InvariantCulture) == 0)
            {
                saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(saveFileDialog1.FileName);
            }

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // With AddExtension set, the name includes the selected filter's extension if the
                // user typed none.
                outputFilename = saveFileDialog1.FileName.ToString();

                // The chosen filter, not the typed extension, decides the format, so "x.jpg" saved
                // under the text filter is still written as text.
                if (saveFileDialog1.FilterIndex == 1)
                {
                    //
                    // save to text file
                    //
                    SaveSummaryTextFile(outputFilename);
                }
                else
                {
                    //
                    // save the screen to jpg file
                    //
                    // userControl is responsible for calling SaveScreen to save to file
                    //
                    if (null != _screenSave)
                    {
                        // The status is set only after the callback returns; if the callback
                        // throws, the exception leaves this handler before any status is shown.
                        _screenSave(outputFilename);
                        RaldezaStatusBar.SetStatusText( 
                            String.Format("{0} {1}",_rmStr.GetString("PartSummaryControl.SavedImageFile"),outputFilename),
                            StatusMsgType.Normal);
                    }
                }
            }
        }

        #endregion
    }
}
