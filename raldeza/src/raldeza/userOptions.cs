/*
 * Runs a modal options dialog whose settings the caller reads and writes as strings: display units
 * ("inches" or "mm") and a save location ("STL" or "CMB") plus a directory used with "CMB". The
 * caller loads the dialog through the set methods, shows it, then reads the results back through
 * the get methods. Picking the second save-location entry enables the path box and browse button,
 * and picking the first disables them. On OK the path is checked only for the second entry, and a
 * failed check keeps the dialog open.
 */
using commonnet;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace raldeza
{
    public partial class userOptions : DialogFormBase
    {
        private ResourceManager _rmStr;
        private ResourceManager _rmApp;
        public userOptions()
        {
            InitializeComponent();
            // Setting the index here raises SelectedIndexChanged, which InitializeComponent has
            // already wired up, so the path box and browse button start disabled.
            this.cbCmbSaveLocation.SelectedIndex = 0;

			//Don't change either horizontal or vertical scaling for this dialog - it doesn't play well with auto-size.

            // 
            // Get any localized resources
            // 
            _rmApp = RaldezaUtil.GetApplicationResources();
            _rmStr = RaldezaUtil.GetStringResources();

            if ( RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D() )
            {
                //Standard size
            }
            else
            {
                //Don't need the CMB control for Procera
                Size originalSize = this.clippedPanel1.Size;

                // Trims the panel from label2's top edge downward, dropping that part of the
                // layout. For example, a panel 200 high with label2 at y 120 gives diff 80, so
                // both the dialog and the panel shrink by 80 pixels.
                int diff = originalSize.Height - this.label2.Location.Y;

                Size dialogSize = this.Size;
                Size panelSize = this.clippedPanel1.Size;
                dialogSize.Height -= diff;
                panelSize.Height -= diff;

                this.Size = dialogSize;
                this.clippedPanel1.Size = panelSize;
            }
        }

        #region Clean up.
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal, and the finally makes
            // sure the base dispose still runs if that cleanup throws.
            if (disposing)
            {
                try
                {
                    CleanUpResources();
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

        // Clean up resources, especially unmanaged resources.
        private void CleanUpResources()
        {
            // components starts null and is set by InitializeComponent, so the check covers
            // disposal before that call has run.
            IContainer local0 = this.components;
            if (local0 != null)
            {
                local0.Dispose();
            }
        }
        #endregion

        public void
        setCmbSaveDir(String cmbDir)
        {
            // The tooltip is kept equal to the path text, as the browse handler also does.
            this.tbCmbSavePath.Text = cmbDir;
            toolTip1.SetToolTip(this.tbCmbSavePath, tbCmbSavePath.Text);
        }

        public String
        getCmbSaveDir()
        {
            return this.tbCmbSavePath.Text;
        }

        public void
        setCmbSaveLocation(String stlDir)
        {
            // Only the exact string "STL" selects the first entry, and any other value, including
            // "stl", selects the second. A null argument throws.
            if (stlDir.Equals("STL")) {
                this.cbCmbSaveLocation.SelectedIndex = 0;
            } else {
                this.cbCmbSaveLocation.SelectedIndex = 1;			
			}			
        }

        public String
        getCmbSaveLocation()
        {
            // Index 0 maps to "STL" and any other index to "CMB", which mirrors the mapping in
            // setCmbSaveLocation.
            String retCmbSaveLocation = "STL";
            if (! (this.cbCmbSaveLocation.SelectedIndex == 0) ) {
                retCmbSaveLocation = "CMB"; 
            } 
            return retCmbSaveLocation;
        }

        public void
        setDialogUnits(String unitstr)
        {
            // Strings other than "inches" and "mm" leave both radio buttons as they were.
            if (unitstr.Equals("inches"))
            {
                rbDisplayInch.Checked = true;
                rbDisplayMillimeter.Checked = false;
            }
            else if (unitstr.Equals("mm"))
            {
                rbDisplayInch.Checked = false;
                rbDisplayMillimeter.Checked = true;
            }
        }

        public String
        getDialogUnits()
        {
        	bool inchChecked = true;
        	String retunitstr = "inches";
            // Returns "mm" only when the millimeter button is checked, and "inches" otherwise.
            if (rbDisplayMillimeter.Checked == inchChecked) 
            {
                retunitstr = "mm";
            } 
            return retunitstr;
        }

        private void
        bcBrowseCMBDirectory_Click(object sender, System.EventArgs e)
        {
            folderBrowserDialog1.Description = _rmStr.GetString("UserOptions.CMBSaveDirectory");
            // If the folder dialog is cancelled, the path and its tooltip stay unchanged.
            if( folderBrowserDialog1.ShowDialog() == DialogResult.OK ) 
            {
                tbCmbSavePath.Text = folderBrowserDialog1.SelectedPath;
                toolTip1.SetToolTip(this.tbCmbSavePath, tbCmbSavePath.Text);				
            }
        }

        private void
        enableCmbSaveDirectory([MarshalAs(UnmanagedType.U1)] bool doEnable)
        {
        	bool enableDir = true;
            if (doEnable == enableDir) {
                this.tbCmbSavePath.Enabled = true;
                this.bcBrowseCMBDirectory.Enabled = true;		
            } else {
                this.tbCmbSavePath.Enabled = false;
                this.bcBrowseCMBDirectory.Enabled = false;			
            }
        }

        private void
        cbCmbSaveLocation_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (cbCmbSaveLocation.SelectedIndex == 0) {
                // Index 0 disables the directory controls and any other index enables them.
                enableCmbSaveDirectory(false);
            } else {
                enableCmbSaveDirectory(true);
            }
        }
        protected override void 
        OnOkClick(EventArgs e) {
            if (!tbCmbSavePath_Validate()){	
                // Resetting DialogResult to None keeps the modal form open so the user can correct
                // the path.
                this.DialogResult = DialogResult.None;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)] 
        private bool
        tbCmbSavePath_Validate () {

                bool doValidate = true;
                
                // Only the second save location needs a directory, so with index 0 the path is not
                // checked and the result is true. Otherwise the checks run in the order empty,
                // missing, not writable, and only the first failure shows a message.
                if (! (this.cbCmbSaveLocation.SelectedIndex == 0) ) {

                    if (this.tbCmbSavePath.Text.Equals("")) {
                        MessageBox.Show(_rmStr.GetString("UserOptions.NoCMBSavePath"), 
                            _rmStr.GetString("UserOptions.NoDirectory"),
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Stop);
                        doValidate = false;
                    }
                    else if (!Directory.Exists(this.tbCmbSavePath.Text))
                    {
                        MessageBox.Show(_rmStr.GetString("UserOptions.InvalidCMBDirectoryText"), 
                            _rmStr.GetString("UserOptions.InvalidCMBDirectoryTitle"),
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Stop);
                        doValidate = false;
                    }
                    else if (!RaldezaUtil.HasWriteAccessToDirectory(this.tbCmbSavePath.Text.ToString()))
                    {
                        MessageBox.Show(_rmStr.GetString("UserOptions.ReadOnlyDirectoryText"), 
                            _rmStr.GetString("UserOptions.ReadOnlyDirectoryTitle"),
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Stop);
                        doValidate = false;
                    }
                }

                return doValidate;
        }
    }
}

#pragma warning restore 1591
