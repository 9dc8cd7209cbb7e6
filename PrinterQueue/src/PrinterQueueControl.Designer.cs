using System;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace PrinterQueue
{
    public partial class PrinterQueueControl
    {
        private ClippedPanel gbcBuildQueue;
        private System.Windows.Forms.Button bcQDelete;
        private System.Windows.Forms.Button bcQDown;
        private System.Windows.Forms.Button bcQUp;
        private ConfigDataGrid gcBuildQueue;
        private System.Windows.Forms.DataGridTableStyle tsQueueStyle;
        private DataGridQueueIndicatorColumn tbcolWarning;
        private DataGridROTextColumn tbcolJob;
        private DataGridROTextColumn tbcolOwner;
        private DataGridROTextColumn tbcolSubmit;
        private DataGridROTextColumn tbcolEstimate;
        private DataGridROTextColumn tbcolComplete;
        private DataGridROTextColumn tbcolModelTip;
        private DataGridROTextColumn tbcolModelMatl;
        private DataGridROTextColumn tbcolModelVol;
        private DataGridROTextColumn tbcolSupportVol;
        private DataGridROTextColumn tbcolModelRemain;
        private DataGridROTextColumn tbcolSupportRemain;
        private DataGridROTextColumn tbcolPack;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button bcQTop;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterQueueControl));
            this.gbcBuildQueue = new ClippedPanel();
            this.bcQTop = new System.Windows.Forms.Button();
            this.gcBuildQueue = new ConfigDataGrid();
            this.tsQueueStyle = new System.Windows.Forms.DataGridTableStyle();
            this.tbcolWarning = new DataGridQueueIndicatorColumn();
            this.tbcolJob = new DataGridROTextColumn();
            this.tbcolOwner = new DataGridROTextColumn();
            this.tbcolSubmit = new DataGridROTextColumn();
            this.tbcolEstimate = new DataGridRODurationColumn();
            this.tbcolComplete = new DataGridROTextColumn();
            this.tbcolModelTip = new DataGridROTextColumn();
            this.tbcolModelMatl = new DataGridROTextColumn();
            this.tbcolModelVol = new DataGridROTextColumn();
            this.tbcolSupportVol = new DataGridROTextColumn();
            this.tbcolModelRemain = new DataGridROTextColumn();
            this.tbcolSupportRemain = new DataGridROTextColumn();
            this.tbcolPack = new DataGridROTextColumn();
            this.bcQDelete = new System.Windows.Forms.Button();
            this.bcQDown = new System.Windows.Forms.Button();
            this.bcQUp = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.gbcBuildQueue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcBuildQueue)).BeginInit();
            this.SuspendLayout();
            // 
            // gbcBuildQueue
            // 
            resources.ApplyResources(this.gbcBuildQueue, "gbcBuildQueue");
            this.gbcBuildQueue.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcBuildQueue.ClipBottomLeft = false;
            this.gbcBuildQueue.ClipBottomRight = false;
            this.gbcBuildQueue.ClipTopLeft = false;
            this.gbcBuildQueue.ClipTopRight = false;
            this.gbcBuildQueue.ColoredBorder = false;
            this.gbcBuildQueue.Controls.Add(this.bcQTop);
            this.gbcBuildQueue.Controls.Add(this.gcBuildQueue);
            this.gbcBuildQueue.Controls.Add(this.bcQDelete);
            this.gbcBuildQueue.Controls.Add(this.bcQDown);
            this.gbcBuildQueue.Controls.Add(this.bcQUp);
            this.gbcBuildQueue.Name = "gbcBuildQueue";
            // 
            // bcQTop
            // 
            resources.ApplyResources(this.bcQTop, "bcQTop");
            this.bcQTop.Name = "bcQTop";
            this.toolTip1.SetToolTip(this.bcQTop, resources.GetString("bcQTop.ToolTip"));
            this.bcQTop.Click += new System.EventHandler(this.bcQ_Click);
            // 
            // gcBuildQueue
            // 
            this.gcBuildQueue.AllowSorting = false;
            resources.ApplyResources(this.gcBuildQueue, "gcBuildQueue");
            this.gcBuildQueue.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.gcBuildQueue.CaptionVisible = false;
            this.gcBuildQueue.DataMember = "";
            this.gcBuildQueue.DragColumnDisplay = DragColumnDisplayMode.Outline;
            this.gcBuildQueue.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
            this.gcBuildQueue.HeaderFont = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gcBuildQueue.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gcBuildQueue.Name = "gcBuildQueue";
            this.gcBuildQueue.ParentRowsVisible = false;
            this.gcBuildQueue.ReadOnly = true;
            this.gcBuildQueue.RowHeadersVisible = false;
            this.gcBuildQueue.RowSelectable = true;
            this.gcBuildQueue.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.tsQueueStyle});
            // 
            // tsQueueStyle
            // 
            resources.ApplyResources(this.tsQueueStyle, "tsQueueStyle");
            this.tsQueueStyle.DataGrid = this.gcBuildQueue;
            this.tsQueueStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.tbcolWarning,
            this.tbcolJob,
            this.tbcolOwner,
            this.tbcolSubmit,
            this.tbcolEstimate,
            this.tbcolComplete,
            this.tbcolModelTip,
            this.tbcolModelMatl,
            this.tbcolModelVol,
            this.tbcolSupportVol,
            this.tbcolModelRemain,
            this.tbcolSupportRemain,
            this.tbcolPack});
            // 
            // grid columns
            // 
            resources.ApplyResources(this.tbcolWarning, "tbcolWarning");
            resources.ApplyResources(this.tbcolJob, "tbcolJob");
            resources.ApplyResources(this.tbcolOwner, "tbcolOwner");
            resources.ApplyResources(this.tbcolSubmit, "tbcolSubmit");
            resources.ApplyResources(this.tbcolEstimate, "tbcolEstimate");
            resources.ApplyResources(this.tbcolComplete, "tbcolComplete");
            resources.ApplyResources(this.tbcolModelTip, "tbcolModelTip");
            resources.ApplyResources(this.tbcolModelMatl, "tbcolModelMatl");
            resources.ApplyResources(this.tbcolModelVol, "tbcolModelVol");
            resources.ApplyResources(this.tbcolSupportVol, "tbcolSupportVol");
            resources.ApplyResources(this.tbcolModelRemain, "tbcolModelRemain");
            resources.ApplyResources(this.tbcolSupportRemain, "tbcolSupportRemain");
            resources.ApplyResources(this.tbcolPack, "tbcolPack");
            // 
            // bcQDelete
            // 
            resources.ApplyResources(this.bcQDelete, "bcQDelete");
            this.bcQDelete.Name = "bcQDelete";
            this.toolTip1.SetToolTip(this.bcQDelete, resources.GetString("bcQDelete.ToolTip"));
            this.bcQDelete.Click += new System.EventHandler(this.bcQ_Click);
            // 
            // bcQDown
            // 
            resources.ApplyResources(this.bcQDown, "bcQDown");
            this.bcQDown.Name = "bcQDown";
            this.toolTip1.SetToolTip(this.bcQDown, resources.GetString("bcQDown.ToolTip"));
            this.bcQDown.Click += new System.EventHandler(this.bcQ_Click);
            // 
            // bcQUp
            // 
            resources.ApplyResources(this.bcQUp, "bcQUp");
            this.bcQUp.Name = "bcQUp";
            this.toolTip1.SetToolTip(this.bcQUp, resources.GetString("bcQUp.ToolTip"));
            this.bcQUp.Click += new System.EventHandler(this.bcQ_Click);
            // 
            // PrinterQueueControl
            // 
            this.Controls.Add(this.gbcBuildQueue);
            this.Name = "PrinterQueueControl";
            resources.ApplyResources(this, "$this");
            this.gbcBuildQueue.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcBuildQueue)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
