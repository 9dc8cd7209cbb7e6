using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Xml.XPath;
using System.Xml.Xsl;
using ButtonPanel;
using commonnet;


namespace OrientPanel
{
    /// <summary>
    /// Summary description for OrientPanel.
    /// </summary>    
    public partial class OrientPanelControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// InitializeComponent must run first, since every step below touches designer controls.
        /// The resource managers are loaded before any handler reads _rmStr.
        /// </summary>
        public OrientPanelControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // instantiate the application and string resource managers
            _rmApp = RaldezaUtil.GetApplicationResources();
            _rmStr = RaldezaUtil.GetStringResources();

            // set the visibility of the main command controls
            gbcMouseAction.Visible    = true;
            // The control starts in orient state with no slices. SlicesExistEventHandler swaps
            // these groups later.
            gbcLayerControls.Visible  = false;
            gbcPauseControl.Visible   = false;
            gbcViewControls.Visible   = true;
            bcUndoStlOrient.Visible   = true;
            bcRestoreStlOrient.Visible   = true;
            ctrlAutoOrient.Visible    = true;
            ctrlManualOrient.Visible  = true;

            // initialize Section Part control
            SectionPartInit();
            // SectionPartInit leaves the checkbox enabled. Disabling it here keeps Section Part
            // unavailable until StlOpenEventHandler runs SectionPartInit again.
            chkSectionPart.Enabled = false;

            // register the callback for when slices enter or leave
            if (null != ButtonPanelControl._buttons)
            {
                // If the button panel does not exist yet, none of these are attached, and the
                // layer and pause groups keep their hidden initial state.
                ButtonPanelControl._buttons.SlicesExistEvent       += new ButtonPanelControl.SlicesExistEventHandler(this.SlicesExistEventHandler);
                ButtonPanelControl._buttons.STLProcessStartedEvent += new ButtonPanelControl.STLProcessStartedEventHandler(this.STLProcessStartedEventHandler);
                ButtonPanelControl._buttons.STLProcessCompleteEvent += new ButtonPanelControl.STLProcessCompleteEventHandler(this.STLProcessCompleteEventHandler);
            }

        } // OrientPanelControl()


        // Exports subject for constructing the current state ModelID
        public void ExportSubjects(ArrayList subjects)
        {
            // forward this message
            ctrlManualOrient.ExportSubjects(subjects);
        }

        // Imports subjects that affect the Model
        public void ImportSubjects(ArrayList subjects)
        {
            // first enumerate subjects of interest to us

            IEnumerator myEnumerator = subjects.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                object subj = myEnumerator.Current;

                // Matching is by exact full type name, so a subclass of StlSize or DisplayUnits is
                // ignored. A null entry throws at GetType.
                string sType = subj.GetType().ToString();
                if (sType.Equals("commonnet.StlSize"))
                {
                    _stlSize = (StlSize)(subj);
                    // Each imported StlSize adds another subscription, and an earlier StlSize
                    // keeps its handlers. Scale and size changes go to the same handler.
                    _stlSize.StlScaleChangeEvent += new StlSize.StlScaleEventHandler(StlSizeScaleChangeHandler);
                    _stlSize.StlSizeChangeEvent += new StlSize.StlSizeEventHandler(StlSizeScaleChangeHandler);
                }
                else if (sType.Equals("commonnet.DisplayUnits"))
                {
                    // _displayUnits stays null until imported. Go To Z and Insert Pause both use
                    // it.
                    _displayUnits =(DisplayUnits) (subj);
                }
            }


            // then forward the entire list to other controls

            ctrlManualOrient.ImportSubjects(subjects);
        }


        // This method is called when the mouse button is released 
        // on the graphic view
        public void LButtonUpHandler()
        {
            // The facet buttons are cleared after each release only in orient state, so a facet
            // choice applies to one pick. View Rotate is left as it is.
            if (gbcMouseAction.Visible)
            {
                // reset the orient by facet
                rbcOrientBottom.Checked = false;
                rbcOrientTop.Checked = false;
                rbcOrientFront.Checked = false;
            }

            if (IsSectionEnabled())
            {
                // restart section line rubberbanding
                Module1.doInsightCmd("setDynamicBoxMode sectionline", null, 0);
            }
        }

        // This method is called when the middle mouse button is released 
        // on the graphic view.
        // For Section Part, this restarts section line rubberbanding (to
        // handle the case of a stl-scaling operation).
        public void MButtonUpHandler()
        {
            if (IsSectionEnabled())
            {
                // restart section line rubberbanding
                Module1.doInsightCmd("setDynamicBoxMode sectionline", null, 0);
            }

        }


        public void StlCloseEventHandler() {
            ctrlAutoOrient.ResultsEnabled = 0;
            // Close leaves the checkbox visible but disabled, while open re-enables it. Both reset
            // it to unchecked and turn section drawing off.
            SectionPartCleanup();
        }

        public void StlOpenEventHandler() {
            ctrlAutoOrient.ResultsEnabled = 0;
            SectionPartInit();
        }


        private void gbcMouseAction_Click(System.Object sender, System.EventArgs e)
        {
            string Command = null;

            if (sender.Equals(rbcOrientBottom))
            {
                Command = "orientByFacet down";
                commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("SelectSurface"),
                    commonnet.StatusMsgType.Normal);
            }
            else if (sender.Equals(rbcOrientTop))
            {
                Command = "orientByFacet up";
                commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("SelectSurface"),
                    commonnet.StatusMsgType.Normal);
            }
            else if (sender.Equals(rbcOrientFront))
            {
                Command = "orientByFacet front";
                commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("SelectSurface"),
                    commonnet.StatusMsgType.Normal);
            }
            else if (sender.Equals(rbcViewRotate))
            {
                // View Rotate sends "none" and posts no status text.
                Command = "orientByFacet none";
            }


            if (Command != null)
            {
                // if section view is on, turn it off
                if (IsSectionEnabled())
                {
                    // Unchecking fires chkSectionPart_CheckedChanged, which turns section line
                    // drawing off before the facet command below is sent.
                    chkSectionPart.Checked = false;
                }

                // send specified command to Insight
                Module1.doInsightCmd(Command, null, 0);
            }
        }


        private void bcLayerControl_Click(System.Object sender, System.EventArgs e)
        {
            string command = null;
            StringBuilder buf = new StringBuilder(24);
            double dLayerZ;
            GoToLayerForm dlg;
            decimal layerZ;


            if (sender.Equals(bcTopLayer))
            {
                command = "viewLayer top";
            }
            else if (sender.Equals(bcStepUp))
            {
                command = "viewLayer next";
            }
            else if (sender.Equals(bcStepDown))
            {
                command = "viewLayer previous";
            }
            else if (sender.Equals(bcBottomLayer))
            {
                command = "viewLayer bottom";
            }
            else if (sender.Equals(bcAllLayers))
            {
                // All Layers sets no command, so the toolpath stays hidden and no layer Z is
                // shown.
                Module1.doInsightCmd("set showToolpath false", null, 0);
                Module1.doInsightCmd("set viewTheseLayers all", null, 0);
                commonnet.RaldezaStatusBar.ClearAll();
            }
            else if (sender.Equals(bcGoToZ))
            {
                dlg = new GoToLayerForm();

                // can't use: double.parse(buf.ToString)
                // because that assumes the current culture is en-US
                Module1.doInsightCmd("varDisplayValue currentLayerZ", 
                    buf, buf.Capacity);
                dLayerZ = Convert.ToDouble(buf.ToString(), 
                    CultureInfo.InvariantCulture);
                dlg.InputLayerZ = dLayerZ;
                // On Cancel, command stays null, so nothing is sent and the status bar is left as
                // it was.
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    dLayerZ = dlg.OutputLayerZ;
                    // The dialog works in display units, and the value is converted to inches
                    // before it is sent.
                    double inches = _displayUnits.DisplayLengthToInches(dLayerZ);
                    // Doubled braces emit literal braces, so 1.5 inches becomes "setGlobal
                    // currentLayerZ {1.5}".
                    command = string.Format(
                        "setGlobal currentLayerZ {{{0}}}",
                        inches.ToString(CultureInfo.InvariantCulture));
                }

                // The read-back below goes into this same buffer, so it is emptied first.
                buf.Remove(0, buf.Length);  // Clear the buf
            }

            if (command != null)
            {
                // send the specified command to Insight
                Module1.doInsightCmd(command, null, 0);
                // display the "up to" layer if we changed it
                Module1.doInsightCmd("set showToolpath true", null, 0);

                // Reads back the Z that Insight reports after the move rather than reusing the
                // requested value.
                Module1.doInsightCmd("varDisplayValue currentLayerZ", 
                    buf, buf.Capacity);
                // can't use: decimal.parse(string)
                // because that assumes the current culture is en-US
                layerZ = Convert.ToDecimal(buf.ToString(), 
                    CultureInfo.InvariantCulture);
                // F3 rounds to three places, so 1.23456 shows as 1.235. No format provider is
                // given, so the current culture picks the decimal separator.
                commonnet.RaldezaStatusBar.SetStatusText(
                    _rmStr.GetString("CurrentLayerZEquals") + 
                    String.Format(" {0:F3}", layerZ),
                    commonnet.StatusMsgType.Normal);
            }


        } // bcLayerControl_Click()


        private void bcViewButton_Click(System.Object sender, System.EventArgs e)
        {
            string command = null;

            if (sender.Equals(bcTopView))
            {
                command = "viewCustomFit top";
            }
            else if (sender.Equals(bcFrontView))
            {
                command = "viewCustomFit front";
            }
            else if (sender.Equals(bcRightView))
            {
                command = "viewCustomFit right";
            }
            else if (sender.Equals(bcIsoView))
            {
                command = "viewCustomFit iso";
            }

            if (command != null)
            {
                // send the specified command to Insight
                Module1.doInsightCmd(command, null, 0);
            }


        } // bcViewButton_Click()


        private void bcRestoreStlOrient_Click(object sender, EventArgs e)
        {
            if (!ButtonPanelControl._buttons.guiBlocked())
            {
                StringBuilder buf = new StringBuilder(24);

                // Only the exact reply "false" stops the restore. Any other text, including an
                // empty reply, goes ahead.
                Module1.doInsightCmd("set stlIsOpen", buf, buf.Capacity);
                // Note OpenGL will return "true" or "false"

                if (!(buf.ToString().Equals("false")))
                {
                    // if there are any layers, prompt the user to confirm
                    if (ButtonPanelControl._buttons.DeleteLayersWithPrompt(this,
                        _rmStr.GetString("OrientPanel.RestoreSTLOrientationDeleteText"),
                        _rmStr.GetString("ConfirmLayerDeletion")) == DialogResult.Yes)
                    {
                        // restore the orientation and go
                        Module1.doInsightCmd("orientSTL original", null, 0);

                        // Restore sets the scale to 1.0 directly, while undo reads the resulting
                        // scale back from Insight. The two calls also pass different last
                        // arguments.
                        _stlSize.SetScale(this, 1.0f, true);

                        // remove any messages that are out of date
                        commonnet.RaldezaStatusBar.ClearAll();
                    }
                }
            }

        } // bcRestoreStlOrient_Click()


        private void bcUndoStlOrient_Click(object sender, EventArgs e)
        {
            if (!ButtonPanelControl._buttons.guiBlocked())
            {
                StringBuilder buf = new StringBuilder(24);
                StringBuilder scale = new StringBuilder(24);

                // As in restore, only the exact reply "false" stops the undo.
                Module1.doInsightCmd("set stlIsOpen", buf, buf.Capacity);
                // Note OpenGL will return "true" or "false"

                if (!(buf.ToString().Equals("false")))
                {
                    // if there are any layers, prompt the user to confirm
                    if (ButtonPanelControl._buttons.DeleteLayersWithPrompt(this,
                        _rmStr.GetString("OrientPanel.RestoreSTLOrientationDeleteText"),
                        _rmStr.GetString("ConfirmLayerDeletion")) == DialogResult.Yes)
                    {
                        // undo the orientation and go
                        Module1.doInsightCmd("orientSTL undo", null, 0);

                        // need to update our scale to match reality
                        Module1.doInsightCmd("view redraw", null, 0);
                        // The scale is read after the redraw and parsed with the invariant
                        // culture, so a reply of "0.5" gives 0.5 in any locale.
                        Module1.doInsightCmd("set ::stlScale", 
                            scale, scale.Capacity);

                        string sScale = scale.ToString();
                        _stlSize.SetScale(this, System.Convert.ToSingle(sScale,
                            CultureInfo.InvariantCulture), false);

                        // remove any messages that are out of date
                        commonnet.RaldezaStatusBar.ClearAll();
                    }
                }
            }

        } // bcUndoStlOrient_Click()


        /// <summary>
        /// This method handles the clicking of the Insert Pause button. 
        /// It will obtain the current layer Z height and send it to 
        /// Insight to be used as a pause point.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void bcInsertPause_Click(object sender, EventArgs e)
        {
	        // let's first make sure that the GUI is not "locked-up"
            if (!ButtonPanelControl._buttons.guiBlocked())
            {
                // The Z text from Insight is passed back to pauseAtZ unchanged, so the pause uses
                // Insight's own value and formatting. The conversion below only feeds the message,
                // which is formatted in the current culture.
                StringBuilder buf = new StringBuilder(100);
                Double dCurrentLayerZHeight;
		        // get the current layer's Z height from Insight
                Module1.doInsightCmd("set ::currentLayerZ", buf, buf.Capacity);
                // set the current layer's Z height as a pause point
                Module1.doInsightCmd(string.Format("pauseAtZ {0}", 
                    buf.ToString()), null, 0);
                // convert the Z height back to display units
                dCurrentLayerZHeight = _displayUnits.LengthToDisplayUnits(
                    Double.Parse(buf.ToString(), CultureInfo.InvariantCulture));
                // post message about the successful pause insert
                commonnet.RaldezaStatusBar.SetStatusText(
                    String.Format(_rmStr.GetString("OrientPanel.InsertPause"), 
                    dCurrentLayerZHeight.ToString()), 
                    commonnet.StatusMsgType.Normal);
                // make sure that the new pause is reflected in the CMB:
                ButtonPanelControl._buttons.InvalidateCMB();
            }
        } // bcInsertPause_Click()



        /// <summary>
        /// This method handles the clicking of the Clear Pause button.
        /// It will delete any pause points defined in the current model.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void bcClearPause_Click(object sender, EventArgs e)
        {
            // let's first make sure that the GUI is not "locked-up"
            if (!ButtonPanelControl._buttons.guiBlocked())
            {
                // clear all pause points from the current model
                Module1.doInsightCmd("clearPause", null, 0);
                // to "refresh" the pause points, the following lines of 
                // code toggle the state of select OFF and then ON.
                Module1.doInsightCmd("select off", null, 0);
                // Select on is sent last so that selection ends up switched on after the toggle.
                Module1.doInsightCmd("select on", null, 0);
                // Post message about the successful pause point clear:
                commonnet.RaldezaStatusBar.SetStatusText(
                    _rmStr.GetString("OrientPanel.ClearPause"),
                    commonnet.StatusMsgType.Normal);
                // make sure that the cleared pause points are reflected in the CMB:
                ButtonPanelControl._buttons.InvalidateCMB();
            }
        } // bcClearPause_Click()




        // callback for the ButtonPanel event
        void SlicesExistEventHandler(object sender, bool slicesExist)
        {
            // Layout is suspended so that the group swaps below cause one relayout at ResumeLayout
            // instead of one per change.
            this.SuspendLayout();

            // The layer and pause groups show only with slices, and the orient controls only
            // without, so the two sets are never visible together.
            gbcLayerControls.Visible   = slicesExist;
            gbcPauseControl.Visible    = slicesExist;

            gbcMouseAction.Visible    = !slicesExist;
            ctrlManualOrient.Visible  = !slicesExist;
            ctrlAutoOrient.Visible    = !slicesExist;            

            // when slices go away we need to turn select back on
            // when slices come back we need to make sure no parts
            // are selected
            if (slicesExist)
            {
                // This is the same on/ifpause pair that STLProcessCompleteEventHandler reapplies
                // when pause editing is enabled.
                Module1.doInsightCmd("select on", null, 0);
                Module1.doInsightCmd("select ifpause", null, 0);
            }
            else
            {
                Module1.doInsightCmd("select off", null, 0);
            }

            // set up visibility of Process Right button
            if (IsSectionEnabled())
            {
                // note: while we're still in orient mode,
                // the Process Right button will be "greyed-out"
                // we only show it as enabled/disabled when in
                // slice state
                btnProcessRight.Visible = true;
            }
            else
            {
                // IsSectionEnabled was read above, before the checkbox is unchecked further down.
                // The orient branch hides the button again. So Process Right only stays visible
                // when slices arrive while Section Part was on.
                btnProcessRight.Visible = false;
            }

            // the Section Part check box is shown only in orient state
            if (slicesExist)
            {
                // turn section control off
                chkSectionPart.Visible = false;
                // uncheck it
                chkSectionPart.Checked = false;
            }
            else
            {
                // show the section control
                chkSectionPart.Visible = true;
                // uncheck it
                chkSectionPart.Checked = false;
                // make sure Process Right is not visible while in orient state:
                btnProcessRight.Visible = false;
            }

            this.ResumeLayout();
        } // SlicesExistEventHandler()


        // callback for the STLProcessStartedEvent event
        void STLProcessStartedEventHandler(PrintSource source, PrintDestination dest)
        {
            // 
            // If we're preparing a new file set, Open or Generic file set
            // to a file, we should enable these buttons;
            // for any other process, disable them
            switch (source)
            {
                // These sources enable pause editing only when printing to a file. Every other
                // source or destination disables it.
                case PrintSource.NewSTLPrint:
                case PrintSource.SectionPart:
                case PrintSource.STLNextFileSet:
                case PrintSource.STLOpenPrint:
                case PrintSource.STLGenericFileSet:
                    if (dest == PrintDestination.PrintToFile)
                    {
                        this.btnClearPause.Enabled = true;
                        this.btnInsertPause.Enabled = true;
                        this.lblPauseControl.Enabled = true;
                    }
                    else
                    {
                        this.btnClearPause.Enabled = false;
                        this.btnInsertPause.Enabled = false;
                        this.lblPauseControl.Enabled = false;
                    }
                    break;
                default:
                    this.btnClearPause.Enabled = false;
                    this.btnInsertPause.Enabled = false;
                    this.lblPauseControl.Enabled = false;
                    break;
            }

        }


        // callback for the STLProcessCompleteEvent event
        void STLProcessCompleteEventHandler(object sender, StlProcessCompleteEventArgs e)
        {
            // The enabled state of Clear Pause, set by STLProcessStartedEventHandler, decides
            // whether pause selection is reapplied.
            if (btnClearPause.Enabled)
            {
                //Re-apply pauseSelection
                Module1.doInsightCmd("select on", null, 0);
                Module1.doInsightCmd("select ifpause", null, 0);
            }


            // Every completion passes -1 back in the shared event args, whatever the source.
            e.PartSummaryInfoID = -1;
        }

        /// <summary>
        /// This method handles the clicking of the Section Part checkbox.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void chkSectionPart_CheckedChanged(object sender, EventArgs e)
        {
            StringBuilder buf = new StringBuilder(64);

            if (chkSectionPart.Checked)
            {
                Module1.doInsightCmd("isPartTwiceEnvelope", buf, buf.Capacity);
                if (buf.ToString().Equals("true"))
                {
                    // Error message if we want to section a part twice
                    // envelope depth
                    MessageBox.Show(_rmStr.GetString("SectionPartTwiceWidth"), _rmStr.GetString("SectionPartErrorCaption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // Unchecking here re-enters this handler with Checked false, which runs
                    // DisableSectionLineDrawing even though drawing was never enabled.
                    chkSectionPart.Checked = false;
                }
                else
                {
                    // turn on drawing of section line
                    EnableSectionLineDrawing();
                }
            }
            else
            {
                // turn off drawing of section line
                DisableSectionLineDrawing();
            }

        } // chkSectionPart_CheckedChanged()


        /// <summary>
        /// This method handles the clicking of the Process Right button.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void btnProcessRight_Click(object sender, EventArgs e)
        {
            commonnet.RaldezaStatusBar.ClearAll();
            // enable the "next scan method" as "Section Part"
            ButtonPanelControl._buttons.Source = PrintSource.SectionPart;

            // process the right section
            Module1.doInsightCmd("doRightSectionWrap", null, 0);

            commonnet.RaldezaStatusBar.ClearAll();

            // Update the point where we show
            // the CMB's new data
            StringBuilder stem = new StringBuilder(512);
            StringBuilder jobNameRight = new StringBuilder(512);

            Module1.doInsightCmd("set jobNameRight", stem, stem.Capacity);
            StringBuilder buf = new StringBuilder(512);
            // A CmbDir of "dir" and a stem of "name" give "dir\name".
            buf.Append(ButtonPanelControl._buttons.CmbDir);
            buf.Append("\\");
            buf.Append(stem.ToString());

            // resets "jobPath" and "iJobNameOnly"
            ButtonPanelControl._buttons.set_JobPath(buf, jobNameRight);

            // make sure section line isn't being drawn until
            // the next time the SlicesExistEventHandler fires
            DisableSectionLineDrawing();

            // turn off the toolpath and show all layers
            Module1.doInsightCmd("set showToolpath false", null, 0);
            Module1.doInsightCmd("set viewTheseLayers all", null, 0);
        } // btnProcessRight_Click()




        // sets the section part drawing off
        private void SectionPartInit()
        {
            // get the controls up
            chkSectionPart.Visible = true;
            chkSectionPart.Enabled = true;
            chkSectionPart.Checked = false;
            btnProcessRight.Visible = false;

            // make sure section drawing is off
            DisableSectionLineDrawing();
        }

        // turns section part drawing off, and
        // displays the control as a disabled checkbox
        private void SectionPartCleanup()
        {
            // get the checkbox up but turned off
            chkSectionPart.Visible = true;
            chkSectionPart.Checked = false;
            chkSectionPart.Enabled = false;
            // Process Right button should not be visible while nothing in Insight:
            btnProcessRight.Visible = false;

            // make sure section drawing is off
            DisableSectionLineDrawing();
        }

        private void EnableSectionLineDrawing()
        {
            // The section state is initialised and registration turned on before rubberband mode
            // starts. The midpoint line is drawn last.
            Module1.doInsightCmd("sectionVInit", null, 0);
            Module1.doInsightCmd("setVar doVRegistration true", null, 0);
            Module1.doInsightCmd("doVRegistrationNotify doVRegistration value", null, 0);
            Module1.doInsightCmd("setDynamicBoxMode sectionline", null, 0);

            // center the initial line on the build platform
            Module1.doInsightCmd("sectionDrawMidpointLine", null, 0);
        }


        private void DisableSectionLineDrawing()
        {
            // This undoes EnableSectionLineDrawing in reverse order. Callers also run it when
            // drawing was never enabled.
            Module1.doInsightCmd("setVar doVRegistration false", null, 0);
            Module1.doInsightCmd("sectionVExit", null, 0);
            Module1.doInsightCmd("setDynamicBoxMode none", null, 0);
        }



        // returns true iff there are some conditions that we care
        // about and they are set accordingly
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSectionEnabled()
        {
            // All three must hold, so a checked box that is hidden in slice state, or disabled
            // with no STL open, counts as off. The result is marshalled as a one-byte bool for
            // native callers.
            return
                chkSectionPart.Visible &&
                chkSectionPart.Enabled &&
                chkSectionPart.Checked;
        }

        // returns true iff the section line is NOT horizontal
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSectionLineValid()
        {
            StringBuilder buf = new StringBuilder(64);

            // Only the exact reply "true" counts. Any other text, empty included, gives false.
            Module1.doInsightCmd("isSectionLineValid", buf, buf.Capacity);

            // handy way of converting OpenGL text to BOOL int
            return buf.ToString().Equals("true");
        }


        private void StlSizeScaleChangeHandler(
            System.Object subj,
            System.Object owner)
        {
            // uncheck Section Part since rubberbanding is now
            // likely messed up (to put it back, the user has
            // to uncheck-recheck Section Part or Orient again,
            // also forcing us to fix rubberbanding as well)
            if (IsSectionEnabled())
            {
                // This runs DisableSectionLineDrawing through CheckedChanged. The user has to
                // check the box again to restart the line.
                chkSectionPart.Checked = false;
            }
        }
    }   // OrientPanelControl
}
