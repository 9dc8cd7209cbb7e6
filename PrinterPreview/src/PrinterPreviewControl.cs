/*
 * Hosts a 3D print preview: a panel that carries an OpenGL window driven by text commands sent
 * through Module1, plus a readout of the model's X/Y/Z size. Keys, mouse-wheel moves and
 * context-menu picks are each turned into a command string and sent with Module1.doInsightCmd;
 * some calls pass a buffer whose text is then read back as the reply. Setup has an order:
 * ExportSubjects creates the size subject, ImportSubjects picks up the shared DisplayUnits object,
 * and initializeGL builds the GL window once the panel has a handle. Left and middle button
 * releases in the GL window are passed on to this control's own events, and a left release also
 * ends a pending measurement.
 */
namespace PrinterPreview
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using commonnet;

    public class PrinterPreviewControl : UserControl
    {
        /// <summary>
        /// Set by each constructor call, so it points at the most recently built instance;
        /// StaticSetStlSize uses it so callers without a reference can update the size readout.
        /// </summary>
        public static PrinterPreviewControl PrinterPreviewControlPtr;
        private LButtonUpEventHandler lButtonUpEventHandler;
        private MButtonUpEventHandler mButtonUpEventHandler;
        private StlSize _stlSize;
        private DisplayUnits _displayUnits;
        /// <summary>
        /// Set by the Measure menu item and cleared after the next left-button release reports its
        /// width, height and diagonal, so a measurement is shown only once.
        /// </summary>
        private bool _doingMeasure;
        private ResizeGLMode _previewSize;
        private ResourceManager _rmApp;
        private ResourceManager _rmStr;
        private ClippedPanel gbcPreview;
        private GLNativeWindow glWindow;
        private ContextMenu cxmPreviewMenu;
        private MenuItem mnuViewFit;
        private MenuItem mnuEnvFit;
        private MenuItem mnuTopView;
        private MenuItem mnuFrontView;
        private MenuItem mnuRightView;
        private MenuItem mnuIsoView;
        private Label lblStlSize;
        private Label xSize;
        private Label ySize;
        private Label zSize;
        private Label xLabel;
        private Label yLabel;
        private Label zLabel;
        private MenuItem menuItem1;
        private MenuItem mnuOrientFacet;
        private MenuItem mnuOrientFacetDown;
        private MenuItem mnuOrientFacetUp;
        private MenuItem mnuOrientFacetFront;
        private MenuItem mnuMeasure;
        private MenuItem mnuZoomBox;
        private MenuItem menuItem2;
        private MenuItem mnuShadeToolpaths;
        private MenuItem menuItem5;
        private ClippedPanel gbcStlSize;
        private ToolTip toolTip1;
        private IContainer components;

        public void ExportDelegates()
        {
        }

        /// <summary>
        /// Needs ExportSubjects to have run first, since that is where _stlSize is created.
        /// </summary>
        public void SetStlSize(float x, float y, float z)
        {
            float[] size = new float[] { x, y, z };
            this._stlSize.SetSize(this, size);
        }

        /// <summary>
        /// Does nothing while no instance has been constructed.
        /// </summary>
        public static void StaticSetStlSize(float x, float y, float z)
        {
            PrinterPreviewControl printerPreviewControlPtr = PrinterPreviewControlPtr;
            if (printerPreviewControlPtr != null)
                printerPreviewControlPtr.SetStlSize(x, y, z);
        }

        /// <summary>
        /// The flag is set only after every step succeeds; if any step throws, the finally block
        /// disposes the base control so a half-built control does not linger.
        /// </summary>
        public PrinterPreviewControl()
        {
            bool flag = false;
            try
            {
                this.InitializeComponent();
                this._previewSize = ResizeGLMode.Original;
                this._doingMeasure = false;
                this._rmApp = RaldezaUtil.GetApplicationResources();
                this._rmStr = RaldezaUtil.GetStringResources();
                PrinterPreviewControlPtr = this;
                flag = true;
            }
            finally
            {
                if (!flag)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// When disposing, the finally block makes sure the base control is disposed even if
        /// InnerDispose throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([In, MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.InnerDispose();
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

        public event LButtonUpEventHandler LButtonUpEvent
        {
            // Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
            // calls cannot lose a handler while combining delegates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.lButtonUpEventHandler = (LButtonUpEventHandler)Delegate.Combine(this.lButtonUpEventHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.lButtonUpEventHandler = (LButtonUpEventHandler)Delegate.Remove(this.lButtonUpEventHandler, value);
            }
        }

        [SpecialName]
        protected void raise_LButtonUpEvent()
        {
            // The handler is copied to a local first, so a removal on another thread between the
            // null check and the call cannot leave a null delegate to invoke.
            LButtonUpEventHandler handler = this.lButtonUpEventHandler;
            if (handler != null)
                handler();
        }

        public event MButtonUpEventHandler MButtonUpEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.mButtonUpEventHandler = (MButtonUpEventHandler)Delegate.Combine(this.mButtonUpEventHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.mButtonUpEventHandler = (MButtonUpEventHandler)Delegate.Remove(this.mButtonUpEventHandler, value);
            }
        }

        [SpecialName]
        protected void raise_MButtonUpEvent()
        {
            MButtonUpEventHandler handler = this.mButtonUpEventHandler;
            if (handler != null)
                handler();
        }

        private void InnerDispose()
        {
            IContainer container = this.components;
            if (container != null)
                container.Dispose();
        }

        /// <summary>
        /// Builds the context menu in the order given by each item's Index, from 0 to 12. Every
        /// view, orient, measure and zoom item shares mnuViewMenu_Click, shading has its own
        /// handler, and menuItem1, menuItem2 and menuItem5 get no click handler. The size panel
        /// sits inside the preview panel, and the mouse wheel is wired on the control itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterPreview.PrinterPreviewControl));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.gbcPreview = new commonnet.ClippedPanel();
            this.cxmPreviewMenu = new System.Windows.Forms.ContextMenu();
            this.mnuOrientFacet = new System.Windows.Forms.MenuItem();
            this.mnuOrientFacetDown = new System.Windows.Forms.MenuItem();
            this.mnuOrientFacetUp = new System.Windows.Forms.MenuItem();
            this.mnuOrientFacetFront = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuMeasure = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mnuViewFit = new System.Windows.Forms.MenuItem();
            this.mnuEnvFit = new System.Windows.Forms.MenuItem();
            this.mnuZoomBox = new System.Windows.Forms.MenuItem();
            this.mnuTopView = new System.Windows.Forms.MenuItem();
            this.mnuFrontView = new System.Windows.Forms.MenuItem();
            this.mnuRightView = new System.Windows.Forms.MenuItem();
            this.mnuIsoView = new System.Windows.Forms.MenuItem();
            this.mnuShadeToolpaths = new System.Windows.Forms.MenuItem();
            this.gbcStlSize = new commonnet.ClippedPanel();
            this.lblStlSize = new System.Windows.Forms.Label();
            this.zSize = new System.Windows.Forms.Label();
            this.ySize = new System.Windows.Forms.Label();
            this.xSize = new System.Windows.Forms.Label();
            this.zLabel = new System.Windows.Forms.Label();
            this.yLabel = new System.Windows.Forms.Label();
            this.xLabel = new System.Windows.Forms.Label();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.gbcPreview.SuspendLayout();
            this.gbcStlSize.SuspendLayout();
            base.SuspendLayout();
            this.gbcPreview.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcPreview.ClipBottomLeft = false;
            this.gbcPreview.ClipBottomRight = false;
            this.gbcPreview.ClipTopLeft = false;
            this.gbcPreview.ClipTopRight = false;
            this.gbcPreview.ColoredBorder = false;
            this.gbcPreview.ContextMenu = this.cxmPreviewMenu;
            this.gbcPreview.Controls.Add(this.gbcStlSize);
            resources.ApplyResources(this.gbcPreview, "gbcPreview");
            this.gbcPreview.Name = "gbcPreview";
            this.cxmPreviewMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.mnuOrientFacet, this.menuItem1, this.mnuMeasure, this.menuItem2, this.mnuViewFit, this.mnuEnvFit, this.mnuZoomBox, this.mnuTopView, this.mnuFrontView, this.mnuRightView, this.mnuIsoView, this.menuItem5, this.mnuShadeToolpaths });
            this.cxmPreviewMenu.Popup += new System.EventHandler(this.mnuViewMenu_Popup);
            this.mnuOrientFacet.Index = 0;
            this.mnuOrientFacet.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.mnuOrientFacetDown, this.mnuOrientFacetUp, this.mnuOrientFacetFront });
            resources.ApplyResources(this.mnuOrientFacet, "mnuOrientFacet");
            this.mnuOrientFacetDown.Index = 0;
            resources.ApplyResources(this.mnuOrientFacetDown, "mnuOrientFacetDown");
            this.mnuOrientFacetDown.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.mnuOrientFacetUp.Index = 1;
            resources.ApplyResources(this.mnuOrientFacetUp, "mnuOrientFacetUp");
            this.mnuOrientFacetUp.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.mnuOrientFacetFront.Index = 2;
            resources.ApplyResources(this.mnuOrientFacetFront, "mnuOrientFacetFront");
            this.mnuOrientFacetFront.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.menuItem1.Index = 1;
            resources.ApplyResources(this.menuItem1, "menuItem1");
            this.mnuMeasure.Index = 2;
            resources.ApplyResources(this.mnuMeasure, "mnuMeasure");
            this.mnuMeasure.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.menuItem2.Index = 3;
            resources.ApplyResources(this.menuItem2, "menuItem2");
            this.mnuViewFit.Index = 4;
            resources.ApplyResources(this.mnuViewFit, "mnuViewFit");
            this.mnuViewFit.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.mnuEnvFit.Index = 5;
            resources.ApplyResources(this.mnuEnvFit, "mnuEnvFit");
            this.mnuEnvFit.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.mnuZoomBox.Index = 6;
            resources.ApplyResources(this.mnuZoomBox, "mnuZoomBox");
            this.mnuZoomBox.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.mnuTopView.Index = 7;
            resources.ApplyResources(this.mnuTopView, "mnuTopView");
            this.mnuTopView.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.mnuFrontView.Index = 8;
            resources.ApplyResources(this.mnuFrontView, "mnuFrontView");
            this.mnuFrontView.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.mnuRightView.Index = 9;
            resources.ApplyResources(this.mnuRightView, "mnuRightView");
            this.mnuRightView.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.mnuIsoView.Index = 10;
            resources.ApplyResources(this.mnuIsoView, "mnuIsoView");
            this.mnuIsoView.Click += new System.EventHandler(this.mnuViewMenu_Click);
            this.mnuShadeToolpaths.Index = 12;
            resources.ApplyResources(this.mnuShadeToolpaths, "mnuShadeToolpaths");
            this.mnuShadeToolpaths.Click += new System.EventHandler(this.mnuShadeToolpaths_Click);
            resources.ApplyResources(this.gbcStlSize, "gbcStlSize");
            this.gbcStlSize.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcStlSize.ClipBottomLeft = false;
            this.gbcStlSize.ClipBottomRight = false;
            this.gbcStlSize.ClipTopLeft = false;
            this.gbcStlSize.ClipTopRight = false;
            this.gbcStlSize.ColoredBorder = false;
            this.gbcStlSize.Controls.Add(this.lblStlSize);
            this.gbcStlSize.Controls.Add(this.zSize);
            this.gbcStlSize.Controls.Add(this.ySize);
            this.gbcStlSize.Controls.Add(this.xSize);
            this.gbcStlSize.Controls.Add(this.zLabel);
            this.gbcStlSize.Controls.Add(this.yLabel);
            this.gbcStlSize.Controls.Add(this.xLabel);
            this.gbcStlSize.Name = "gbcStlSize";
            resources.ApplyResources(this.lblStlSize, "lblStlSize");
            this.lblStlSize.Name = "lblStlSize";
            resources.ApplyResources(this.zSize, "zSize");
            this.zSize.Name = "zSize";
            resources.ApplyResources(this.ySize, "ySize");
            this.ySize.Name = "ySize";
            resources.ApplyResources(this.xSize, "xSize");
            this.xSize.Name = "xSize";
            resources.ApplyResources(this.zLabel, "zLabel");
            this.zLabel.Name = "zLabel";
            resources.ApplyResources(this.yLabel, "yLabel");
            this.yLabel.Name = "yLabel";
            resources.ApplyResources(this.xLabel, "xLabel");
            this.xLabel.Name = "xLabel";
            this.menuItem5.Index = 11;
            resources.ApplyResources(this.menuItem5, "menuItem5");
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            base.Controls.Add(this.gbcPreview);
            base.Name = "PrinterPreviewControl";
            resources.ApplyResources(this, "$this");
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.MouseWheelHandler);
            this.gbcPreview.ResumeLayout(false);
            this.gbcStlSize.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Creates the size subject, subscribes to its change event and adds it to the shared list;
        /// SetStlSize and both change handlers use _stlSize, so they must not run before this.
        /// </summary>
        public void ExportSubjects(ArrayList subjects)
        {
            this._stlSize = new StlSize();
            this._stlSize.StlSizeChangeEvent += new StlSize.StlSizeEventHandler(this.StlSizeChangeHandler);
            subjects.Add(this._stlSize);
        }

        /// <summary>
        /// Matches on the exact runtime type name, so a subclass of DisplayUnits is not picked up.
        /// If the list holds several matches, each one is subscribed and the last one is kept in
        /// _displayUnits.
        /// </summary>
        public void ImportSubjects(ArrayList subjects)
        {
            IEnumerator enumerator = subjects.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    object current = enumerator.Current;
                    if (current.GetType().ToString().Equals("commonnet.DisplayUnits"))
                    {
                        this._displayUnits = (DisplayUnits)current;
                        this._displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(this.DisplayUnitsChangeHandler);
                    }
                }
                while (enumerator.MoveNext());
            }
        }

        /// <summary>
        /// Skipped in the designer. Reading gbcPreview.Handle gives the GL window a parent handle
        /// before the native window is made.
        /// </summary>
        public void initializeGL()
        {
            if (!base.DesignMode)
            {
                IntPtr hwnd = this.gbcPreview.Handle;
                this.glWindow = new GLNativeWindow(hwnd, base.Width, base.Height);
                this.glWindow.LButtonUpEvent += new GLNativeWindow.LButtonUpEventHandler(this.LButtonUpHandler);
                this.glWindow.MButtonUpEvent += new GLNativeWindow.MButtonUpEventHandler(this.MButtonUpHandler);
                this.glWindow.ButtonDownEvent += new GLNativeWindow.ButtonDownEventHandler(this.ButtonDownHandler);
                StringBuilder resultBuffer = new StringBuilder(200);
                Module1.doInsightCmd("loadColorData", resultBuffer, resultBuffer.Capacity);
                // The process handle and the GL window's handle are cast to int and passed to
                // Module1.makeGLWindow.
                int processID = (int)Process.GetCurrentProcess().Handle;
                int windowID = (int)this.glWindow.Handle;
                Module1.makeGLWindow(processID, windowID);
                // Display lists default to on when the setting is absent. Only the exact,
                // case-sensitive value "on" keeps them on, so "On" or "yes" turns them off.
                string displayListVal = "on";
                NameValueCollection appSettings = ConfigurationManager.AppSettings;
                if (appSettings.Get("DisplayList") != null)
                    displayListVal = appSettings.Get("DisplayList");
                if (displayListVal.Equals("on"))
                {
                    Module1.doInsightCmd("set ::useDisplayList true", resultBuffer, resultBuffer.Capacity);
                }
                else
                {
                    Module1.doInsightCmd("set ::useDisplayList false", resultBuffer, resultBuffer.Capacity);
                }
            }
        }

        /// <summary>
        /// Original mode turns the view sphere off and any other mode turns it on. The GL area is
        /// smaller than the control: with width 800, height 600 and a 60-pixel size panel, the GL
        /// window gets 780 by 532, leaving room for the size readout and margins.
        /// </summary>
        public void resize(int width, int height, ResizeGLMode setting)
        {
            this.SuspendLayout();
            if (setting == ResizeGLMode.Original)
            {
                this._previewSize = ResizeGLMode.Original;
                Module1.doInsightCmd("viewsphere off", null, 0);
            }
            else
            {
                this._previewSize = ResizeGLMode.Expand;
                Module1.doInsightCmd("viewsphere on", null, 0);
            }
            int glPointHeight = (height - this.gbcStlSize.Height) - 8;
            Size newSize1 = new Size(width, height);
            base.Size = newSize1;
            Size newSize2 = new Size(width, height);
            this.gbcPreview.Size = newSize2;
            Module1.resizeGLWindow(width - 20, glPointHeight);
            this.ResumeLayout();
        }

        /// <summary>
        /// Returns true when the key was handled here, so the caller can stop processing it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ProcessAccelKey([In] ValueType msg, Keys key)
        {
            string viewCmd = null;
            bool accelKeyDone = false;
            // Keys that entry or grid widgets use are left to them while one of those is active,
            // so typing there is not taken over by view commands.
            bool bypass = (RaldezaUtil.IsEntryWidgetKey(key) && RaldezaUtil.IsEntryOrGridWidget());
            if (bypass)
                return false;

            // PageUp, PageDown, Home and End step through layers; plain or Ctrl arrows pan, Shift
            // arrows rotate, and the function keys pick fixed views, fits and Z rotation. Strings
            // such as $rotfactor and $zoomfactor are sent exactly as written, and this method
            // never replaces them with numbers.
            switch (key)
            {
                case Keys.PageUp:
                    this.LayerControl("next");
                    accelKeyDone = true;
                    break;

                case Keys.PageDown:
                    this.LayerControl("previous");
                    accelKeyDone = true;
                    break;

                case Keys.End:
                    this.LayerControl("bottom");
                    accelKeyDone = true;
                    break;

                case Keys.Home:
                    this.LayerControl("top");
                    accelKeyDone = true;
                    break;

                case Keys.Left:
                case (Keys.Control | Keys.Left):
                    viewCmd = "view pan left";
                    accelKeyDone = true;
                    break;

                case Keys.Up:
                case (Keys.Control | Keys.Up):
                    viewCmd = "view pan up";
                    accelKeyDone = true;
                    break;

                case Keys.Right:
                case (Keys.Control | Keys.Right):
                    viewCmd = "view pan right";
                    accelKeyDone = true;
                    break;

                case Keys.Down:
                case (Keys.Control | Keys.Down):
                    viewCmd = "view pan down";
                    accelKeyDone = true;
                    break;

                case Keys.F5:
                    viewCmd = "viewCustomFit top";
                    accelKeyDone = true;
                    break;

                case Keys.F6:
                    viewCmd = "viewCustomFit front";
                    accelKeyDone = true;
                    break;

                case Keys.F7:
                    viewCmd = "viewCustomFit right";
                    accelKeyDone = true;
                    break;

                case Keys.F8:
                    viewCmd = "viewCustomFit iso";
                    accelKeyDone = true;
                    break;

                case Keys.F9:
                    viewCmd = "view fit";
                    accelKeyDone = true;
                    break;

                case Keys.F10:
                    viewCmd = "viewEnvelopeFit";
                    accelKeyDone = true;
                    break;

                case Keys.F11:
                    viewCmd = "view rotate z -$rotfactor";
                    accelKeyDone = true;
                    break;

                case Keys.F12:
                    viewCmd = "view rotate z $rotfactor";
                    accelKeyDone = true;
                    break;

                case (Keys.Shift | Keys.Left):
                    viewCmd = "view rotate x -$rotfactor";
                    accelKeyDone = true;
                    break;

                case (Keys.Shift | Keys.Right):
                    viewCmd = "view rotate x $rotfactor";
                    accelKeyDone = true;
                    break;

                case (Keys.Shift | Keys.Up):
                    viewCmd = "view rotate y $rotfactor";
                    accelKeyDone = true;
                    break;

                case (Keys.Shift | Keys.Down):
                    viewCmd = "view rotate y -$rotfactor";
                    accelKeyDone = true;
                    break;

                case Keys.Add:
                case Keys.Oemplus:
                case (Keys.Shift | Keys.Oemplus):
                    viewCmd = "view zoom +$zoomfactor";
                    accelKeyDone = true;
                    break;

                case Keys.Subtract:
                case Keys.OemMinus:
                case (Keys.Shift | Keys.OemMinus):
                    viewCmd = "view zoom -$zoomfactor";
                    accelKeyDone = true;
                    break;
            }

            // Layer keys leave viewCmd null because LayerControl has already sent its own
            // commands.
            if (viewCmd != null)
                Module1.doInsightCmd(viewCmd, null, 0);
            return accelKeyDone;
        }

        /// <summary>
        /// Relies on ImportSubjects having set _displayUnits. Only the exact unit "inches" gives
        /// two decimals; any other unit is shown as millimetres with one, so 12.345 reads "12.35"
        /// in inches and "12.3" in mm.
        /// </summary>
        private void StlSizeChangeHandler(object subj, object owner)
        {
            float[] stlSize = this._stlSize.Size;
            if (string.Equals(this._displayUnits.Units, "inches"))
            {
                this.lblStlSize.Text = this._rmStr.GetString("PrinterPreview.STLSizeInches");
                this.xSize.Text = string.Format("{0:F2}", stlSize[0]);
                this.ySize.Text = string.Format("{0:F2}", stlSize[1]);
                this.zSize.Text = string.Format("{0:F2}", stlSize[2]);
            }
            else
            {
                this.lblStlSize.Text = this._rmStr.GetString("PrinterPreview.STLSizeMm");
                this.xSize.Text = string.Format("{0:F1}", stlSize[0]);
                this.ySize.Text = string.Format("{0:F1}", stlSize[1]);
                this.zSize.Text = string.Format("{0:F1}", stlSize[2]);
            }
        }

        /// <summary>
        /// When the units change, asks the engine for the model size as display text and passes
        /// that text to the size subject.
        /// </summary>
        private void DisplayUnitsChangeHandler(object subj, object owner)
        {
            StringBuilder sb = new StringBuilder(50);
            Module1.doInsightCmd("varDisplayValue stlSize", sb, sb.Capacity);
            this._stlSize.SetSize(this, sb.ToString());
        }

        /// <summary>
        /// In measure mode it reads width, height and diagonal from the engine in turn. Each reply
        /// is parsed with the invariant culture, so a non-numeric reply throws. In mm the value is
        /// multiplied by 25.4 and shown with two decimals, so a reply of 2 reads 50.80; in other
        /// units it keeps three decimals, as 2.000.
        /// </summary>
        private void LButtonUpHandler()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder resultBuffer = new StringBuilder(0x18);
            if (this._doingMeasure)
            {
                Module1.doInsightCmd("set measureWidth", resultBuffer, resultBuffer.Capacity);
                float width = float.Parse(resultBuffer.ToString(), CultureInfo.InvariantCulture);
                if (string.Equals(this._displayUnits.Units, "mm"))
                {
                    width *= 25.4f;
                    sb.AppendFormat("{0}  w = {1:F2}", this._rmStr.GetString("PrinterPreview.Measure"), width);
                }
                else
                {
                    sb.AppendFormat("{0}  w = {1:F3}", this._rmStr.GetString("PrinterPreview.Measure"), width);
                }
                // The buffer is emptied before each reuse so one reply's text does not run into
                // the next.
                resultBuffer.Remove(0, resultBuffer.Length);
                Module1.doInsightCmd("set measureHeight", resultBuffer, resultBuffer.Capacity);
                float height = float.Parse(resultBuffer.ToString(), CultureInfo.InvariantCulture);
                if (string.Equals(this._displayUnits.Units, "mm"))
                {
                    height *= 25.4f;
                    sb.AppendFormat("   h = {0:F2}", height);
                }
                else
                {
                    sb.AppendFormat("   h = {0:F3}", height);
                }
                resultBuffer.Remove(0, resultBuffer.Length);
                Module1.doInsightCmd("set measureDiagonal", resultBuffer, resultBuffer.Capacity);
                float diagonal = float.Parse(resultBuffer.ToString(), CultureInfo.InvariantCulture);
                if (string.Equals(this._displayUnits.Units, "mm"))
                {
                    diagonal *= 25.4f;
                    sb.AppendFormat("   d = {0:F2}", diagonal);
                }
                else
                {
                    sb.AppendFormat("   d = {0:F3}", diagonal);
                }
                commonnet.RaldezaStatusBar.SetStatusText(sb.ToString(), StatusMsgType.Help);
                this._doingMeasure = false;
            }
            else
            {
                commonnet.RaldezaStatusBar.ClearAll();
            }
            // The engine's last message is cleared and subscribers are notified on every left
            // release, measuring or not.
            Module1.doInsightCmd("set ::lastMessage \"\"", null, 0);
            this.raise_LButtonUpEvent();
        }

        private void MButtonUpHandler()
        {
            this.raise_MButtonUpEvent();
        }

        /// <summary>
        /// Moves focus to the preview panel whenever a button is pressed in the GL window.
        /// </summary>
        private void ButtonDownHandler()
        {
            this.gbcPreview.Focus();
        }

        /// <summary>
        /// The four stepping modes move to a layer, turn toolpath display on and show the current
        /// layer Z with three decimals, so a reply of "1.25" reads "1.250". The "all" mode turns
        /// toolpaths off and clears the status bar, showing no Z. Any other string does nothing.
        /// </summary>
        private void LayerControl(string layerMode)
        {
            StringBuilder resultBuffer = new StringBuilder(0x18);
            string viewCmd = null;
            if (layerMode.Equals("top"))
            {
                viewCmd = "viewLayer top";
            }
            else if (layerMode.Equals("next"))
            {
                viewCmd = "viewLayer next";
            }
            else if (layerMode.Equals("previous"))
            {
                viewCmd = "viewLayer previous";
            }
            else if (layerMode.Equals("bottom"))
            {
                viewCmd = "viewLayer bottom";
            }
            else if (layerMode.Equals("all"))
            {
                Module1.doInsightCmd("set showToolpath false", null, 0);
                Module1.doInsightCmd("set viewTheseLayers all", null, 0);
                commonnet.RaldezaStatusBar.ClearAll();
            }
            if (viewCmd != null)
            {
                Module1.doInsightCmd(viewCmd, null, 0);
                Module1.doInsightCmd("set showToolpath true", null, 0);
                Module1.doInsightCmd("varDisplayValue currentLayerZ", resultBuffer, resultBuffer.Capacity);
                // Parsed as decimal with the invariant culture; a non-numeric reply throws here.
                decimal divam = decimal.Parse(resultBuffer.ToString(), CultureInfo.InvariantCulture);
                commonnet.RaldezaStatusBar.SetStatusText(string.Format("{0} {1:F3}", this._rmStr.GetString("CurrentLayerZEquals"), divam), StatusMsgType.Help);
            }
        }

        /// <summary>
        /// Wheel delta below zero zooms with +$zoomfactor and above zero with the negative factor,
        /// centred on the pointer. For example, a downward turn at (120, 45) sends "view zoomRefLoc
        /// +$zoomfactor 120 45". The invariant culture keeps the coordinates free of locale
        /// separators.
        /// </summary>
        private void MouseWheelHandler(object sender, MouseEventArgs e)
        {
            string viewCmd;
            if (e.Delta < 0)
            {
                viewCmd = string.Format("view zoomRefLoc +$zoomfactor {0} {1}", Convert.ToString(e.X, CultureInfo.InvariantCulture), Convert.ToString(e.Y, CultureInfo.InvariantCulture));
            }
            else
            {
                viewCmd = string.Format("view zoomRefLoc -$zoomfactor {0} {1}", Convert.ToString(e.X, CultureInfo.InvariantCulture), Convert.ToString(e.Y, CultureInfo.InvariantCulture));
            }
            Module1.doInsightCmd(viewCmd, null, 0);
        }

        /// <summary>
        /// Runs each time the menu opens, so the items follow the engine's state. Orient by facet
        /// is disabled once slices exist, and the shading checkmark mirrors the engine's
        /// shadeToolpath value.
        /// </summary>
        private void mnuViewMenu_Popup(object sender, EventArgs e)
        {
            StringBuilder resultBuffer = new StringBuilder(0x10);
            Module1.doInsightCmd("slicesExist", resultBuffer, resultBuffer.Capacity);
            if (resultBuffer.ToString().Equals("true"))
            {
                this.mnuOrientFacet.Enabled = false;
            }
            else
            {
                this.mnuOrientFacet.Enabled = true;
            }
            Module1.doInsightCmd("set shadeToolpath", resultBuffer, resultBuffer.Capacity);
            if (resultBuffer.ToString().Equals("true"))
            {
                this.mnuShadeToolpaths.Checked = true;
            }
            else
            {
                this.mnuShadeToolpaths.Checked = false;
            }
        }

        /// <summary>
        /// Finds the clicked item by comparing the sender against each menu field; an unmatched
        /// sender sends nothing.
        /// </summary>
        private void mnuViewMenu_Click(object sender, EventArgs e)
        {
            string viewCmd = null;
            if (sender.Equals(this.mnuViewFit))
            {
                viewCmd = "view fit";
            }
            else if (sender.Equals(this.mnuEnvFit))
            {
                viewCmd = "viewEnvelopeFit";
            }
            else if (sender.Equals(this.mnuTopView))
            {
                viewCmd = "viewCustomFit top";
            }
            else if (sender.Equals(this.mnuFrontView))
            {
                viewCmd = "viewCustomFit front";
            }
            else if (sender.Equals(this.mnuRightView))
            {
                viewCmd = "viewCustomFit right";
            }
            else if (sender.Equals(this.mnuIsoView))
            {
                viewCmd = "viewCustomFit iso";
            }
            else if (sender.Equals(this.mnuOrientFacetDown))
            {
                // The three orient items also ask the user on the status bar to pick a surface.
                viewCmd = "orientByFacet down";
                commonnet.RaldezaStatusBar.SetStatusText(this._rmStr.GetString("SelectSurface"), StatusMsgType.Help);
            }
            else if (sender.Equals(this.mnuOrientFacetUp))
            {
                viewCmd = "orientByFacet up";
                commonnet.RaldezaStatusBar.SetStatusText(this._rmStr.GetString("SelectSurface"), StatusMsgType.Help);
            }
            else if (sender.Equals(this.mnuOrientFacetFront))
            {
                viewCmd = "orientByFacet front";
                commonnet.RaldezaStatusBar.SetStatusText(this._rmStr.GetString("SelectSurface"), StatusMsgType.Help);
            }
            else if (sender.Equals(this.mnuMeasure))
            {
                viewCmd = "setDynamicBoxMode measure";
                // Arms a one-shot measurement that LButtonUpHandler reports and then clears.
                this._doingMeasure = true;
                Module1.doInsightCmd("set dynamicBoxFunction measure", null, 0);
            }
            else if (sender.Equals(this.mnuZoomBox))
            {
                viewCmd = "setDynamicBoxMode zoom";
                Module1.doInsightCmd("set dynamicBoxFunction zoom2", null, 0);
            }
            if (viewCmd != null)
                Module1.doInsightCmd(viewCmd, null, 0);
        }

        /// <summary>
        /// The command sent is the opposite of the current checkmark, and then the checkmark is
        /// flipped to match; mnuViewMenu_Popup resyncs it from the engine the next time the menu
        /// opens.
        /// </summary>
        private void mnuShadeToolpaths_Click(object sender, EventArgs e)
        {
            bool chek = true;
            if (this.mnuShadeToolpaths.Checked == chek)
            {
                Module1.doInsightCmd("setVar shadeToolpath false", null, 0);
            }
            else
            {
                Module1.doInsightCmd("setVar shadeToolpath true", null, 0);
            }
            this.mnuShadeToolpaths.Checked = !this.mnuShadeToolpaths.Checked;
        }

        /// <summary>
        /// Parameterless, so subscribers learn only that a button was released, not where.
        /// </summary>
        public delegate void LButtonUpEventHandler();

        public delegate void MButtonUpEventHandler();
    }
}
