using System;
using System.Windows.Forms;

namespace LordaRen
{
    partial class ProcessHistoryControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null) components.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessHistoryControl));
            this.gbcProcessHistory = new commonnet.ClippedPanel();
            this.dgProcessHistory = new commonnet.ConfigDataGrid();
            this.tsHistoryStyle = new System.Windows.Forms.DataGridTableStyle();
            this.tbcolStlName = new commonnet.DataGridROTextColumn();
            this.tbcolStlSize = new commonnet.DataGridROTextColumn();
            this.tbcolStlScale = new commonnet.DataGridROTextColumn();
            this.tbcolDate = new commonnet.DataGridROTextColumn();
            this.tbcolEstBuildTime = new commonnet.DataGridRODurationColumn();
            this.tbcolModelMatl = new commonnet.DataGridROTextColumn();
            this.tbcolSupportMatl = new commonnet.DataGridROTextColumn();
            this.tbcolModelerType = new commonnet.DataGridROTextColumn();
            this.tbcolLayerRes = new commonnet.DataGridROTextColumn();
            this.tbcolPartInterior = new commonnet.DataGridROTextColumn();
            this.tbcolSupportStyle = new commonnet.DataGridROTextColumn();
            this.bcCloseHistory = new System.Windows.Forms.Button();
            this.bcDeleteHistory = new System.Windows.Forms.Button();
            this.bcSaveHistory = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.gbcProcessHistory.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgProcessHistory)).BeginInit();
            this.SuspendLayout();
            // 
            // gbcProcessHistory
            // 
            this.gbcProcessHistory.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcProcessHistory.ClipBottomLeft = false;
            this.gbcProcessHistory.ClipBottomRight = false;
            this.gbcProcessHistory.ClipTopLeft = false;
            this.gbcProcessHistory.ClipTopRight = false;
            this.gbcProcessHistory.ColoredBorder = false;
            this.gbcProcessHistory.Controls.Add(this.dgProcessHistory);
            this.gbcProcessHistory.Controls.Add(this.bcCloseHistory);
            this.gbcProcessHistory.Controls.Add(this.bcDeleteHistory);
            this.gbcProcessHistory.Controls.Add(this.bcSaveHistory);
            resources.ApplyResources(this.gbcProcessHistory, "gbcProcessHistory");
            this.gbcProcessHistory.Name = "gbcProcessHistory";
            // 
            // dgProcessHistory
            // 
            this.dgProcessHistory.AlternatingBackColor = System.Drawing.SystemColors.InactiveCaptionText;
            resources.ApplyResources(this.dgProcessHistory, "dgProcessHistory");
            this.dgProcessHistory.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgProcessHistory.CaptionVisible = false;
            this.dgProcessHistory.DataMember = "";
            this.dgProcessHistory.DragColumnDisplay = commonnet.DragColumnDisplayMode.ConfigureOnly;
            this.dgProcessHistory.HeaderFont = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dgProcessHistory.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgProcessHistory.Name = "dgProcessHistory";
            this.dgProcessHistory.ParentRowsVisible = false;
            this.dgProcessHistory.RowHeadersVisible = false;
            this.dgProcessHistory.RowHeaderWidth = 10;
            this.dgProcessHistory.RowSelectable = false;
            this.dgProcessHistory.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.tsHistoryStyle});
            this.toolTip1.SetToolTip(this.dgProcessHistory, resources.GetString("dgProcessHistory.ToolTip"));
            // 
            // tsHistoryStyle
            // 
            this.tsHistoryStyle.DataGrid = this.dgProcessHistory;
            this.tsHistoryStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.tbcolStlName,
            this.tbcolStlSize,
            this.tbcolStlScale,
            this.tbcolDate,
            this.tbcolEstBuildTime,
            this.tbcolModelMatl,
            this.tbcolSupportMatl,
            this.tbcolModelerType,
            this.tbcolLayerRes,
            this.tbcolPartInterior,
            this.tbcolSupportStyle});
            resources.ApplyResources(this.tsHistoryStyle, "tsHistoryStyle");
            // 
            // tbcolStlName
            // 
            resources.ApplyResources(this.tbcolStlName, "tbcolStlName");
            // 
            // tbcolStlSize
            // 
            resources.ApplyResources(this.tbcolStlSize, "tbcolStlSize");
            // 
            // tbcolStlScale
            // 
            resources.ApplyResources(this.tbcolStlScale, "tbcolStlScale");
            // 
            // tbcolDate
            // 
            resources.ApplyResources(this.tbcolDate, "tbcolDate");
            // 
            // tbcolEstBuildTime
            // 
            resources.ApplyResources(this.tbcolEstBuildTime, "tbcolEstBuildTime");
            // 
            // tbcolModelMatl
            // 
            resources.ApplyResources(this.tbcolModelMatl, "tbcolModelMatl");
            // 
            // tbcolSupportMatl
            // 
            resources.ApplyResources(this.tbcolSupportMatl, "tbcolSupportMatl");
            // 
            // tbcolModelerType
            // 
            resources.ApplyResources(this.tbcolModelerType, "tbcolModelerType");
            // 
            // tbcolLayerRes
            // 
            resources.ApplyResources(this.tbcolLayerRes, "tbcolLayerRes");
            // 
            // tbcolPartInterior
            // 
            resources.ApplyResources(this.tbcolPartInterior, "tbcolPartInterior");
            // 
            // tbcolSupportStyle
            // 
            resources.ApplyResources(this.tbcolSupportStyle, "tbcolSupportStyle");
            // 
            // bcCloseHistory
            // 
            resources.ApplyResources(this.bcCloseHistory, "bcCloseHistory");
            this.bcCloseHistory.Name = "bcCloseHistory";
            this.toolTip1.SetToolTip(this.bcCloseHistory, resources.GetString("bcCloseHistory.ToolTip"));
            this.bcCloseHistory.Click += new System.EventHandler(this.bcCloseHistory_Click);
            // 
            // bcDeleteHistory
            // 
            resources.ApplyResources(this.bcDeleteHistory, "bcDeleteHistory");
            this.bcDeleteHistory.Name = "bcDeleteHistory";
            this.toolTip1.SetToolTip(this.bcDeleteHistory, resources.GetString("bcDeleteHistory.ToolTip"));
            this.bcDeleteHistory.Click += new System.EventHandler(this.bcDeleteHistory_Click);
            // 
            // bcSaveHistory
            // 
            resources.ApplyResources(this.bcSaveHistory, "bcSaveHistory");
            this.bcSaveHistory.Name = "bcSaveHistory";
            this.toolTip1.SetToolTip(this.bcSaveHistory, resources.GetString("bcSaveHistory.ToolTip"));
            this.bcSaveHistory.Click += new System.EventHandler(this.bcSaveHistory_Click);
            // 
            // ProcessHistoryControl
            // 
            this.Controls.Add(this.gbcProcessHistory);
            this.Name = "ProcessHistoryControl";
            resources.ApplyResources(this, "$this");
            this.gbcProcessHistory.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgProcessHistory)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private commonnet.ClippedPanel gbcProcessHistory;
        private Button bcSaveHistory;
        private ToolTip toolTip1;
        private Button bcDeleteHistory;
        private Button bcCloseHistory;
        private commonnet.ConfigDataGrid dgProcessHistory;
        private DataGridTableStyle tsHistoryStyle;
        private commonnet.DataGridROTextColumn tbcolStlName;
        private commonnet.DataGridROTextColumn tbcolStlScale;
        private commonnet.DataGridROTextColumn tbcolDate;
        private commonnet.DataGridROTextColumn tbcolModelerType;
        private commonnet.DataGridROTextColumn tbcolStlSize;
        private commonnet.DataGridRODurationColumn tbcolEstBuildTime;
        private commonnet.DataGridROTextColumn tbcolModelMatl;
        private commonnet.DataGridROTextColumn tbcolSupportMatl;
        private commonnet.DataGridROTextColumn tbcolLayerRes;
        private commonnet.DataGridROTextColumn tbcolPartInterior;
        private commonnet.DataGridROTextColumn tbcolSupportStyle;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    }
}
