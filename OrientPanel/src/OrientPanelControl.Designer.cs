namespace OrientPanel
{
    partial class OrientPanelControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrientPanelControl));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.bcUndoStlOrient = new System.Windows.Forms.Button();
            this.bcRestoreStlOrient = new System.Windows.Forms.Button();
            this.bcTopView = new System.Windows.Forms.Button();
            this.bcFrontView = new System.Windows.Forms.Button();
            this.bcRightView = new System.Windows.Forms.Button();
            this.bcIsoView = new System.Windows.Forms.Button();
            this.bcAllLayers = new System.Windows.Forms.Button();
            this.bcBottomLayer = new System.Windows.Forms.Button();
            this.bcGoToZ = new System.Windows.Forms.Button();
            this.bcStepDown = new System.Windows.Forms.Button();
            this.bcStepUp = new System.Windows.Forms.Button();
            this.bcTopLayer = new System.Windows.Forms.Button();
            this.rbcOrientFront = new System.Windows.Forms.RadioButton();
            this.rbcOrientTop = new System.Windows.Forms.RadioButton();
            this.rbcOrientBottom = new System.Windows.Forms.RadioButton();
            this.rbcViewRotate = new System.Windows.Forms.RadioButton();
            this.btnInsertPause = new System.Windows.Forms.Button();
            this.btnClearPause = new System.Windows.Forms.Button();
            this.btnProcessRight = new System.Windows.Forms.Button();
            this.gbcOrientControls = new commonnet.ClippedPanel();
            this.pnlSectionControls = new System.Windows.Forms.Panel();
            this.chkSectionPart = new System.Windows.Forms.CheckBox();
            this.gbcLayerControls = new commonnet.ClippedPanel();
            this.tblLayerButtons = new System.Windows.Forms.TableLayoutPanel();
            this.lblViewControl = new System.Windows.Forms.Label();
            this.gbcPauseControl = new commonnet.ClippedPanel();
            this.tblPauseButtons = new System.Windows.Forms.TableLayoutPanel();
            this.lblPauseControl = new System.Windows.Forms.Label();
            this.ctrlManualOrient = new ModelPreferences.ModelPreferencesControl();
            this.gbcViewControls = new commonnet.ClippedPanel();
            this.tblViewButtons = new System.Windows.Forms.TableLayoutPanel();
            this.pnlSeparator2 = new System.Windows.Forms.Panel();
            this.gbcMouseAction = new commonnet.ClippedPanel();
            this.pnlSeparator1 = new System.Windows.Forms.Panel();
            this.lblOrientByFacet = new System.Windows.Forms.Label();
            this.ctrlAutoOrient = new ModelOrient.ModelOrientControl();
            this.gbcOrientControls.SuspendLayout();
            this.pnlSectionControls.SuspendLayout();
            this.gbcLayerControls.SuspendLayout();
            this.tblLayerButtons.SuspendLayout();
            this.gbcPauseControl.SuspendLayout();
            this.tblPauseButtons.SuspendLayout();
            this.gbcViewControls.SuspendLayout();
            this.tblViewButtons.SuspendLayout();
            this.gbcMouseAction.SuspendLayout();
            this.SuspendLayout();
            // 
            // bcUndoStlOrient
            // 
            resources.ApplyResources(this.bcUndoStlOrient, "bcUndoStlOrient");
            this.bcUndoStlOrient.Name = "bcUndoStlOrient";
            this.toolTip1.SetToolTip(this.bcUndoStlOrient, resources.GetString("bcUndoStlOrient.ToolTip"));
            this.bcUndoStlOrient.Click += new System.EventHandler(this.bcUndoStlOrient_Click);
            // 
            // bcRestoreStlOrient
            // 
            resources.ApplyResources(this.bcRestoreStlOrient, "bcRestoreStlOrient");
            this.bcRestoreStlOrient.Name = "bcRestoreStlOrient";
            this.toolTip1.SetToolTip(this.bcRestoreStlOrient, resources.GetString("bcRestoreStlOrient.ToolTip"));
            this.bcRestoreStlOrient.Click += new System.EventHandler(this.bcRestoreStlOrient_Click);
            // 
            // bcTopView
            // 
            resources.ApplyResources(this.bcTopView, "bcTopView");
            this.bcTopView.Name = "bcTopView";
            this.toolTip1.SetToolTip(this.bcTopView, resources.GetString("bcTopView.ToolTip"));
            this.bcTopView.Click += new System.EventHandler(this.bcViewButton_Click);
            // 
            // bcFrontView
            // 
            resources.ApplyResources(this.bcFrontView, "bcFrontView");
            this.bcFrontView.Name = "bcFrontView";
            this.toolTip1.SetToolTip(this.bcFrontView, resources.GetString("bcFrontView.ToolTip"));
            this.bcFrontView.Click += new System.EventHandler(this.bcViewButton_Click);
            // 
            // bcRightView
            // 
            resources.ApplyResources(this.bcRightView, "bcRightView");
            this.bcRightView.Name = "bcRightView";
            this.toolTip1.SetToolTip(this.bcRightView, resources.GetString("bcRightView.ToolTip"));
            this.bcRightView.Click += new System.EventHandler(this.bcViewButton_Click);
            // 
            // bcIsoView
            // 
            resources.ApplyResources(this.bcIsoView, "bcIsoView");
            this.bcIsoView.Name = "bcIsoView";
            this.toolTip1.SetToolTip(this.bcIsoView, resources.GetString("bcIsoView.ToolTip"));
            this.bcIsoView.Click += new System.EventHandler(this.bcViewButton_Click);
            // 
            // bcAllLayers
            // 
            resources.ApplyResources(this.bcAllLayers, "bcAllLayers");
            this.bcAllLayers.Name = "bcAllLayers";
            this.toolTip1.SetToolTip(this.bcAllLayers, resources.GetString("bcAllLayers.ToolTip"));
            this.bcAllLayers.Click += new System.EventHandler(this.bcLayerControl_Click);
            // 
            // bcBottomLayer
            // 
            resources.ApplyResources(this.bcBottomLayer, "bcBottomLayer");
            this.bcBottomLayer.Name = "bcBottomLayer";
            this.toolTip1.SetToolTip(this.bcBottomLayer, resources.GetString("bcBottomLayer.ToolTip"));
            this.bcBottomLayer.Click += new System.EventHandler(this.bcLayerControl_Click);
            // 
            // bcGoToZ
            // 
            resources.ApplyResources(this.bcGoToZ, "bcGoToZ");
            this.bcGoToZ.Name = "bcGoToZ";
            this.toolTip1.SetToolTip(this.bcGoToZ, resources.GetString("bcGoToZ.ToolTip"));
            this.bcGoToZ.Click += new System.EventHandler(this.bcLayerControl_Click);
            // 
            // bcStepDown
            // 
            resources.ApplyResources(this.bcStepDown, "bcStepDown");
            this.bcStepDown.Name = "bcStepDown";
            this.toolTip1.SetToolTip(this.bcStepDown, resources.GetString("bcStepDown.ToolTip"));
            this.bcStepDown.Click += new System.EventHandler(this.bcLayerControl_Click);
            // 
            // bcStepUp
            // 
            resources.ApplyResources(this.bcStepUp, "bcStepUp");
            this.bcStepUp.Name = "bcStepUp";
            this.toolTip1.SetToolTip(this.bcStepUp, resources.GetString("bcStepUp.ToolTip"));
            this.bcStepUp.Click += new System.EventHandler(this.bcLayerControl_Click);
            // 
            // bcTopLayer
            // 
            resources.ApplyResources(this.bcTopLayer, "bcTopLayer");
            this.bcTopLayer.Name = "bcTopLayer";
            this.toolTip1.SetToolTip(this.bcTopLayer, resources.GetString("bcTopLayer.ToolTip"));
            this.bcTopLayer.Click += new System.EventHandler(this.bcLayerControl_Click);
            // 
            // rbcOrientFront
            // 
            resources.ApplyResources(this.rbcOrientFront, "rbcOrientFront");
            this.rbcOrientFront.Name = "rbcOrientFront";
            this.toolTip1.SetToolTip(this.rbcOrientFront, resources.GetString("rbcOrientFront.ToolTip"));
            this.rbcOrientFront.Click += new System.EventHandler(this.gbcMouseAction_Click);
            // 
            // rbcOrientTop
            // 
            resources.ApplyResources(this.rbcOrientTop, "rbcOrientTop");
            this.rbcOrientTop.Name = "rbcOrientTop";
            this.toolTip1.SetToolTip(this.rbcOrientTop, resources.GetString("rbcOrientTop.ToolTip"));
            this.rbcOrientTop.Click += new System.EventHandler(this.gbcMouseAction_Click);
            // 
            // rbcOrientBottom
            // 
            resources.ApplyResources(this.rbcOrientBottom, "rbcOrientBottom");
            this.rbcOrientBottom.Name = "rbcOrientBottom";
            this.toolTip1.SetToolTip(this.rbcOrientBottom, resources.GetString("rbcOrientBottom.ToolTip"));
            this.rbcOrientBottom.Click += new System.EventHandler(this.gbcMouseAction_Click);
            // 
            // rbcViewRotate
            // 
            this.rbcViewRotate.Checked = true;
            resources.ApplyResources(this.rbcViewRotate, "rbcViewRotate");
            this.rbcViewRotate.Name = "rbcViewRotate";
            this.rbcViewRotate.TabStop = true;
            this.toolTip1.SetToolTip(this.rbcViewRotate, resources.GetString("rbcViewRotate.ToolTip"));
            this.rbcViewRotate.Click += new System.EventHandler(this.gbcMouseAction_Click);
            // 
            // btnInsertPause
            // 
            resources.ApplyResources(this.btnInsertPause, "btnInsertPause");
            this.btnInsertPause.Name = "btnInsertPause";
            this.toolTip1.SetToolTip(this.btnInsertPause, resources.GetString("btnInsertPause.ToolTip"));
            this.btnInsertPause.Click += new System.EventHandler(this.bcInsertPause_Click);
            // 
            // btnClearPause
            // 
            resources.ApplyResources(this.btnClearPause, "btnClearPause");
            this.btnClearPause.Name = "btnClearPause";
            this.toolTip1.SetToolTip(this.btnClearPause, resources.GetString("btnClearPause.ToolTip"));
            this.btnClearPause.Click += new System.EventHandler(this.bcClearPause_Click);
            // 
            // btnProcessRight
            // 
            resources.ApplyResources(this.btnProcessRight, "btnProcessRight");
            this.btnProcessRight.Name = "btnProcessRight";
            this.toolTip1.SetToolTip(this.btnProcessRight, resources.GetString("btnProcessRight.ToolTip"));
            this.btnProcessRight.Click += new System.EventHandler(this.btnProcessRight_Click);
            // 
            // gbcOrientControls
            // 
            resources.ApplyResources(this.gbcOrientControls, "gbcOrientControls");
            this.gbcOrientControls.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcOrientControls.ClipBottomLeft = false;
            this.gbcOrientControls.ClipBottomRight = false;
            this.gbcOrientControls.ClipTopLeft = false;
            this.gbcOrientControls.ClipTopRight = false;
            this.gbcOrientControls.ColoredBorder = false;
            this.gbcOrientControls.Controls.Add(this.pnlSectionControls);
            this.gbcOrientControls.Controls.Add(this.gbcLayerControls);
            this.gbcOrientControls.Controls.Add(this.gbcPauseControl);
            this.gbcOrientControls.Controls.Add(this.ctrlManualOrient);
            this.gbcOrientControls.Controls.Add(this.bcUndoStlOrient);
            this.gbcOrientControls.Controls.Add(this.bcRestoreStlOrient);
            this.gbcOrientControls.Controls.Add(this.gbcViewControls);
            this.gbcOrientControls.Controls.Add(this.gbcMouseAction);
            this.gbcOrientControls.Controls.Add(this.ctrlAutoOrient);
            this.gbcOrientControls.Name = "gbcOrientControls";
            // 
            // pnlSectionControls
            // 
            resources.ApplyResources(this.pnlSectionControls, "pnlSectionControls");
            this.pnlSectionControls.Controls.Add(this.chkSectionPart);
            this.pnlSectionControls.Controls.Add(this.btnProcessRight);
            this.pnlSectionControls.Name = "pnlSectionControls";
            // 
            // chkSectionPart
            // 
            resources.ApplyResources(this.chkSectionPart, "chkSectionPart");
            this.chkSectionPart.Name = "chkSectionPart";
            this.toolTip1.SetToolTip(this.btnProcessRight, resources.GetString("btnProcessRight.ToolTip"));
            this.chkSectionPart.UseVisualStyleBackColor = true;
            this.toolTip1.SetToolTip(this.chkSectionPart, resources.GetString("chkSectionPart.ToolTip"));
            this.chkSectionPart.CheckedChanged += new System.EventHandler(this.chkSectionPart_CheckedChanged);
            // 
            // gbcLayerControls
            // 
            resources.ApplyResources(this.gbcLayerControls, "gbcLayerControls");
            this.gbcLayerControls.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcLayerControls.ClipBottomLeft = false;
            this.gbcLayerControls.ClipBottomRight = false;
            this.gbcLayerControls.ClipTopLeft = false;
            this.gbcLayerControls.ClipTopRight = false;
            this.gbcLayerControls.ColoredBorder = false;
            this.gbcLayerControls.Controls.Add(this.tblLayerButtons);
            this.gbcLayerControls.Controls.Add(this.lblViewControl);
            this.gbcLayerControls.Name = "gbcLayerControls";
            // 
            // tblLayerButtons
            // 
            resources.ApplyResources(this.tblLayerButtons, "tblLayerButtons");
            this.tblLayerButtons.Controls.Add(this.bcTopLayer, 0, 0);
            this.tblLayerButtons.Controls.Add(this.bcBottomLayer, 0, 1);
            this.tblLayerButtons.Controls.Add(this.bcAllLayers, 0, 2);
            this.tblLayerButtons.Controls.Add(this.bcGoToZ, 1, 2);
            this.tblLayerButtons.Controls.Add(this.bcStepDown, 1, 1);
            this.tblLayerButtons.Controls.Add(this.bcStepUp, 1, 0);
            this.tblLayerButtons.Name = "tblLayerButtons";
            // 
            // lblViewControl
            // 
            resources.ApplyResources(this.lblViewControl, "lblViewControl");
            this.lblViewControl.Name = "lblViewControl";
            // 
            // gbcPauseControl
            // 
            resources.ApplyResources(this.gbcPauseControl, "gbcPauseControl");
            this.gbcPauseControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcPauseControl.ClipBottomLeft = false;
            this.gbcPauseControl.ClipBottomRight = false;
            this.gbcPauseControl.ClipTopLeft = false;
            this.gbcPauseControl.ClipTopRight = false;
            this.gbcPauseControl.ColoredBorder = false;
            this.gbcPauseControl.Controls.Add(this.tblPauseButtons);
            this.gbcPauseControl.Controls.Add(this.lblPauseControl);
            this.gbcPauseControl.Name = "gbcPauseControl";
            // 
            // tblPauseButtons
            // 
            resources.ApplyResources(this.tblPauseButtons, "tblPauseButtons");
            this.tblPauseButtons.Controls.Add(this.btnInsertPause, 0, 0);
            this.tblPauseButtons.Controls.Add(this.btnClearPause, 0, 1);
            this.tblPauseButtons.Name = "tblPauseButtons";
            // 
            // lblPauseControl
            // 
            resources.ApplyResources(this.lblPauseControl, "lblPauseControl");
            this.lblPauseControl.Name = "lblPauseControl";
            // 
            // ctrlManualOrient
            // 
            resources.ApplyResources(this.ctrlManualOrient, "ctrlManualOrient");
            this.ctrlManualOrient.Name = "ctrlManualOrient";
            // 
            // gbcViewControls
            // 
            resources.ApplyResources(this.gbcViewControls, "gbcViewControls");
            this.gbcViewControls.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcViewControls.ClipBottomLeft = false;
            this.gbcViewControls.ClipBottomRight = false;
            this.gbcViewControls.ClipTopLeft = false;
            this.gbcViewControls.ClipTopRight = false;
            this.gbcViewControls.ColoredBorder = false;
            this.gbcViewControls.Controls.Add(this.tblViewButtons);
            this.gbcViewControls.Controls.Add(this.pnlSeparator2);
            this.gbcViewControls.Name = "gbcViewControls";
            // 
            // tblViewButtons
            // 
            resources.ApplyResources(this.tblViewButtons, "tblViewButtons");
            this.tblViewButtons.Controls.Add(this.bcTopView, 0, 0);
            this.tblViewButtons.Controls.Add(this.bcIsoView, 0, 1);
            this.tblViewButtons.Controls.Add(this.bcRightView, 1, 1);
            this.tblViewButtons.Controls.Add(this.bcFrontView, 1, 0);
            this.tblViewButtons.Name = "tblViewButtons";
            // 
            // pnlSeparator2
            // 
            resources.ApplyResources(this.pnlSeparator2, "pnlSeparator2");
            this.pnlSeparator2.BackColor = System.Drawing.SystemColors.Control;
            this.pnlSeparator2.Name = "pnlSeparator2";
            // 
            // gbcMouseAction
            // 
            resources.ApplyResources(this.gbcMouseAction, "gbcMouseAction");
            this.gbcMouseAction.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcMouseAction.ClipBottomLeft = false;
            this.gbcMouseAction.ClipBottomRight = false;
            this.gbcMouseAction.ClipTopLeft = false;
            this.gbcMouseAction.ClipTopRight = false;
            this.gbcMouseAction.ColoredBorder = false;
            this.gbcMouseAction.Controls.Add(this.rbcOrientBottom);
            this.gbcMouseAction.Controls.Add(this.pnlSeparator1);
            this.gbcMouseAction.Controls.Add(this.lblOrientByFacet);
            this.gbcMouseAction.Controls.Add(this.rbcOrientFront);
            this.gbcMouseAction.Controls.Add(this.rbcOrientTop);
            this.gbcMouseAction.Name = "gbcMouseAction";
            // 
            // pnlSeparator1
            // 
            resources.ApplyResources(this.pnlSeparator1, "pnlSeparator1");
            this.pnlSeparator1.BackColor = System.Drawing.SystemColors.Control;
            this.pnlSeparator1.Name = "pnlSeparator1";
            // 
            // lblOrientByFacet
            // 
            resources.ApplyResources(this.lblOrientByFacet, "lblOrientByFacet");
            this.lblOrientByFacet.Name = "lblOrientByFacet";
            // 
            // ctrlAutoOrient
            // 
            resources.ApplyResources(this.ctrlAutoOrient, "ctrlAutoOrient");
            this.ctrlAutoOrient.Name = "ctrlAutoOrient";
            // 
            // OrientPanelControl
            // 
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.gbcOrientControls);
            this.Name = "OrientPanelControl";
            resources.ApplyResources(this, "$this");
            this.gbcOrientControls.ResumeLayout(false);
            this.gbcOrientControls.PerformLayout();
            this.pnlSectionControls.ResumeLayout(false);
            this.pnlSectionControls.PerformLayout();
            this.gbcLayerControls.ResumeLayout(false);
            this.gbcLayerControls.PerformLayout();
            this.tblLayerButtons.ResumeLayout(false);
            this.gbcPauseControl.ResumeLayout(false);
            this.gbcPauseControl.PerformLayout();
            this.tblPauseButtons.ResumeLayout(false);
            this.gbcViewControls.ResumeLayout(false);
            this.gbcViewControls.PerformLayout();
            this.tblViewButtons.ResumeLayout(false);
            this.gbcMouseAction.ResumeLayout(false);
            this.gbcMouseAction.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private commonnet.StlSize _stlSize;
        private commonnet.DisplayUnits _displayUnits;
        // Managed "Resource" objects to access localized RESX strings
        private System.Resources.ResourceManager _rmApp; // application resources
        private System.Resources.ResourceManager _rmStr; // string resources
        private commonnet.ClippedPanel gbcOrientControls;
        private commonnet.ClippedPanel gbcMouseAction;
        private System.Windows.Forms.Label lblOrientByFacet;
        private System.Windows.Forms.RadioButton rbcOrientBottom;
        private System.Windows.Forms.RadioButton rbcOrientTop;
        private System.Windows.Forms.RadioButton rbcOrientFront;
        private System.Windows.Forms.RadioButton rbcViewRotate;
        private commonnet.ClippedPanel gbcLayerControls;
        private commonnet.ClippedPanel gbcViewControls;
        private System.Windows.Forms.Button bcTopView;
        private System.Windows.Forms.Button bcFrontView;
        private System.Windows.Forms.Button bcRightView;
        private System.Windows.Forms.Button bcIsoView;
        private System.Windows.Forms.Button bcTopLayer;
        private System.Windows.Forms.Button bcStepUp;
        private System.Windows.Forms.Button bcStepDown;
        private System.Windows.Forms.Button bcBottomLayer;
        private System.Windows.Forms.Button bcAllLayers;
        private System.Windows.Forms.Button bcGoToZ;
        private System.Windows.Forms.Button bcUndoStlOrient;
        private System.Windows.Forms.Button bcRestoreStlOrient;
        private System.Windows.Forms.Panel pnlSeparator1;
        private System.Windows.Forms.Panel pnlSeparator2;
        private System.Windows.Forms.Label lblViewControl;
        private ModelOrient.ModelOrientControl ctrlAutoOrient;
        private ModelPreferences.ModelPreferencesControl ctrlManualOrient;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tblViewButtons;
        private System.Windows.Forms.TableLayoutPanel tblLayerButtons;
        private commonnet.ClippedPanel gbcPauseControl;
        private System.Windows.Forms.TableLayoutPanel tblPauseButtons;
        private System.Windows.Forms.Button btnInsertPause;
        private System.Windows.Forms.Button btnClearPause;
        private System.Windows.Forms.Label lblPauseControl;
        private System.Windows.Forms.Panel pnlSectionControls;
        private System.Windows.Forms.Button btnProcessRight;
        private System.Windows.Forms.CheckBox chkSectionPart;

    }
}
