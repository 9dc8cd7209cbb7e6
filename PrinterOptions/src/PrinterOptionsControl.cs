/*
 * A Windows Forms control that edits print options: layer resolution, model interior fill, support
 * fill, copy count, STL units and scale. It keeps these in step with a command interpreter reached
 * through Module1.doInsightCmd, sending "setVar" commands and reading values back. It shares state
 * with other components through subject objects: ExportSubjects publishes a LayerResolution, and
 * ImportSubjects takes the others and subscribes to their change events. A subject must be present
 * before the matching list is loaded, since a programmatic resolution change writes into the
 * LayerResolution. Each selection handler either applies a change or, when the button panel blocks
 * the GUI, puts back the previous value while the _restoring flag is set.
 */
namespace PrinterOptions
{
	using System;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using ButtonPanel;
	using System.Collections;
	using System.ComponentModel;
	using System.Globalization;
	using System.Windows.Forms;
	using System.Runtime.Serialization.Formatters.Binary;

	using commonnet;

	public partial class PrinterOptionsControl : System.Windows.Forms.UserControl
	{
		public delegate void ClearPackEventHandler();
		public delegate bool PackCompatibleEventHandler();
		public delegate int PartsInPackEventHandler();
		public delegate void SettingsChangedEventHandler(object sender);

		/// <summary>
		/// Static, so these events reach their subscribers whichever instance raises them.
		/// </summary>
		public static event PartsInPackEventHandler PartsInPackEvent;
		public static event ClearPackEventHandler ClearPackEvent;
		public static event PackCompatibleEventHandler PackCompatibleEvent;
		/// <summary>
		/// Raised only after the user changes the STL units.
		/// </summary>
		public event SettingsChangedEventHandler SettingsChangedEvent;

		/// <summary>
		/// Each table maps an internal mode key to its display text; the combo boxes hold the
		/// values, and the Internal getters map a selection back to its key.
		/// </summary>
		private System.Collections.Hashtable _partFillModes;
		private System.Collections.Hashtable _supportFillModes;
		private System.Collections.Hashtable _stlUnitsModes;
		private commonnet.DisplayUnits _displayUnits;
		private commonnet.ModelerInfo _modelerInfo;
		private commonnet.StlSize _stlSize;
		private commonnet.LayerResolution _layerResolution;
		/// <summary>
		/// When true, the next resolution selection change is a list rebuild. It is written to the
		/// shared LayerResolution without prompting, and the handler then clears the flag.
		/// </summary>
		private bool _unitsChange;
		/// <summary>
		/// Set while a handler puts back a previous value, so that the selection event this raises
		/// does not apply anything.
		/// </summary>
		private bool _restoring;
		/// <summary>
		/// Last accepted values, used to revert a selection that is blocked or refused.
		/// </summary>
		private int _prevResolution;
		private int _prevModelFill;
		private int _prevSupportFill;
		private int _prevCopies;
		private int _prevUnits;
		private float _prevScaleValue;
		/// <summary>
		/// Internal keys last chosen in the fill combos, read by sendModelFill and sendSupportFill.
		/// </summary>
		private string _modelFill;
		private string _supportFill;
		/// <summary>
		/// While true, STL size change notifications do not update the units combo.
		/// </summary>
		private bool _deferStlSizeChange;
		private System.Resources.ResourceManager _rmApp;
		private System.Resources.ResourceManager _rmStr;

		private System.Windows.Forms.ToolTip toolTip1;
		private commonnet.ClippedPanel gbcOptions;
		private System.Windows.Forms.ComboBox cbcResolution;
		private System.Windows.Forms.Label lcResolution;
		private System.Windows.Forms.ComboBox cbcModelFill;
		private System.Windows.Forms.Label lcModelFill;
		private System.Windows.Forms.ComboBox cbcSupportFill;
		private System.Windows.Forms.Label lcSupportFill;
		private System.Windows.Forms.Label lcUnits;
		private System.Windows.Forms.Label lcScale;
		private System.Windows.Forms.ComboBox cbcUnits;
		private System.Windows.Forms.TextBox cbcScale;
		private System.Windows.Forms.NumericUpDown ncCopies;
		private System.Windows.Forms.Label lcCopies;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tblOptions;

		public PrinterOptionsControl()
		{
			InitializeComponent();
			_partFillModes = new Hashtable();
			_supportFillModes = new Hashtable();
			_stlUnitsModes = new Hashtable();
			_displayUnits = null;
			_modelerInfo = null;
			_restoring = false;
			_prevResolution = 0;
			_prevModelFill = 0;
			_prevSupportFill = 0;
			_prevCopies = 0;
			_prevUnits = 0;
			_prevScaleValue = 1f;
			_deferStlSizeChange = false;
			_rmApp = RaldezaUtil.GetApplicationResources();
			_rmStr = RaldezaUtil.GetStringResources();
			// The event is static and would keep this instance alive, so Dispose removes the
			// handler again.
			ButtonPanelControl.SendOptionsEvent += new ButtonPanelControl.SendOptionsEventHandler(SendOptions);
		}

		/// <summary>
		/// With no subscriber the pack counts as empty. For a multicast delegate, the last
		/// handler's return value wins.
		/// </summary>
		protected static int raise_PartsInPackEvent()
		{
			PartsInPackEventHandler handler = PartsInPackEvent;
			if (handler != null)
			{
				return handler();
			}
			return 0;
		}

		protected static void raise_ClearPackEvent()
		{
			ClearPackEventHandler handler = ClearPackEvent;
			if (handler != null)
			{
				handler();
			}
		}

		/// <summary>
		/// With no subscriber the pack is reported as not compatible.
		/// </summary>
		protected static bool raise_PackCompatibleEvent()
		{
			PackCompatibleEventHandler handler = PackCompatibleEvent;
			if (handler != null)
			{
				return handler();
			}
			return false;
		}

		protected void raise_SettingsChangedEvent(object sender)
		{
			SettingsChangedEventHandler handler = SettingsChangedEvent;
			if (handler != null)
			{
				handler(sender);
			}
		}

		/// <summary>
		/// Rebuilds every list from the interpreter. The resolution list sets the combo text, which
		/// can fire the resolution handler and write to _layerResolution, so the subjects must
		/// already be set.
		/// </summary>
		public void initializeDisplayValues()
		{
			_partFillModes.Clear();
			_supportFillModes.Clear();
			_stlUnitsModes.Clear();

			InsightUtil.GetInsightModes("partInteriorStyle", _partFillModes, true);
			FillComboList(_partFillModes, cbcModelFill);
			InsightUtil.MapInsightModeValue("partInteriorStyle", cbcModelFill, _partFillModes);

			InsightUtil.GetInsightModes("supportType", _supportFillModes, true);
			FillComboList(_supportFillModes, cbcSupportFill);
			InsightUtil.MapInsightModeValue("supportType", cbcSupportFill, _supportFillModes);

			InsightUtil.GetInsightModes("stlUnits", _stlUnitsModes, true);
			FillComboList(_stlUnitsModes, cbcUnits);
			InsightUtil.MapInsightModeValue("stlUnits", cbcUnits, _stlUnitsModes);

			initializeSliceHeightDisplayValues();

			StringBuilder result = new StringBuilder(200);
			result.Remove(0, result.Length);
			Module1.doInsightCmd("varDisplayValue stlScale", result, result.Capacity);
			// Parsed with the invariant culture, so "1.5" reads as 1.5 under any locale.
			float scale = Convert.ToSingle(result.ToString(), CultureInfo.InvariantCulture);
			SetScaleText(scale);

			// Selects the interpreter's default support type, which can fire the support handler
			// and send that type back.
			initializeSupportOptionDisplayValues();
		}

		/// <summary>
		/// Reads the possible slice heights as a Tcl list. GetNextTclToken returns the position
		/// after each token, or a negative value at the end.
		/// </summary>
		public void initializeSliceHeightDisplayValues()
		{
			StringBuilder result = new StringBuilder(200);
			Module1.doInsightCmd("getPossibleValuesList sliceHeight length", result, result.Capacity);
			StringBuilder token = new StringBuilder(100);
			_unitsChange = true;	// the list follows insight: no prompt, nothing sent back
			cbcResolution.Items.Clear();
			int position = InsightUtil.GetNextTclToken(result.ToString(), 0, ref token);
			while (position >= 0)
			{
				// List items and the current value both use four decimals, so "0.254" becomes
				// "0.2540" and the current text matches one of the list items.
				double height = Convert.ToDouble(token.ToString(), CultureInfo.InvariantCulture);
				cbcResolution.Items.Add(height.ToString("F4"));
				position = InsightUtil.GetNextTclToken(result.ToString(), position, ref token);
			}

			result.Remove(0, result.Length);
			Module1.doInsightCmd("varDisplayValue sliceHeight", result, result.Capacity);
			double current = Convert.ToDouble(result.ToString(), CultureInfo.InvariantCulture);
			// Set again so the coming selection change is handled as a rebuild even if an earlier
			// change has already used the flag.
			_unitsChange = true;
			cbcResolution.Text = current.ToString("F4");
		}

		public void initializeSupportOptionDisplayValues()
		{
			StringBuilder result = new StringBuilder(100);
			Module1.doInsightCmd("vardata supportType -default", result, result.Capacity);
			// The setter matches internal keys, so the returned default must be a key in
			// _supportFillModes.
			SupportFill = result.ToString();
		}

		/// <summary>
		/// Creates the LayerResolution this control publishes to other components and keeps a
		/// reference to it.
		/// </summary>
		public void ExportSubjects(ArrayList subjects)
		{
			LayerResolution layerResolution = new LayerResolution();
			_layerResolution = layerResolution;
			subjects.Add(layerResolution);
		}

		/// <summary>
		/// Subjects of other types are ignored. A LayerResolution imported here replaces the
		/// exported one. Importing the same subject twice subscribes its handlers twice.
		/// </summary>
		public void ImportSubjects(ArrayList subjects)
		{
			foreach (object subject in subjects)
			{
				// The runtime type's full name is compared, so only these exact types match, not
				// subclasses.
				string typeName = subject.GetType().ToString();
				if (typeName.Equals("commonnet.ModelerInfo"))
				{
					_modelerInfo = (ModelerInfo)subject;
					_modelerInfo.ModelerTypeChangeEvent += new ModelerInfo.ModelerTypeEventHandler(ModelerTypeChangeHandler);
				}
				else if (typeName.Equals("commonnet.DisplayUnits"))
				{
					_displayUnits = (DisplayUnits)subject;
					_displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(DisplayUnitChangeHandler);
				}
				else if (typeName.Equals("commonnet.StlSize"))
				{
					_stlSize = (StlSize)subject;
					_stlSize.StlSizeChangeEvent += new StlSize.StlSizeEventHandler(StlSizeChangeHandler);
					_stlSize.StlScaleChangeEvent += new StlSize.StlScaleEventHandler(StlScaleChangeHandler);
				}
				else if (typeName.Equals("commonnet.LayerResolution"))
				{
					_layerResolution = (LayerResolution)subject;
					_layerResolution.SliceHeightChangeEvent += new LayerResolution.LayerResolutionEventHandler(LayerResolutionChangeHandler);
				}
			}
		}

		/// <summary>
		/// Writes one PrinterOptionSettings object at the stream's current position. Fills are
		/// stored as internal keys, so the setters can match them when restoring.
		/// </summary>
		public void SaveSettings(BinaryFormatter bf, FileStream fs)
		{
			PrinterOptionSettings settings = new PrinterOptionSettings();
			settings.StlUnitsIndex = cbcUnits.SelectedIndex;
			StringBuilder result = new StringBuilder(100);
			// The slice height comes from the interpreter as it stands, not from the displayed
			// combo text.
			Module1.doInsightCmd("set sliceHeight", result, result.Capacity);
			settings.SliceHeight = result.ToString();
			settings.PartInterior = PartInteriorInternal;
			settings.SupportFill = SupportFillInternal;
			settings.Copies = (int)ncCopies.Value;
			bf.Serialize(fs, settings);
		}

		/// <summary>
		/// The stream must be positioned at an object written by SaveSettings. Any other object
		/// makes settings null and the next line throws.
		/// </summary>
		public void RestoreSettings(BinaryFormatter bf, FileStream fs)
		{
			PrinterOptionSettings settings = bf.Deserialize(fs) as PrinterOptionSettings;
			// Changing the index can fire the units handler, which sends the units to the
			// interpreter unless the GUI is blocked.
			cbcUnits.SelectedIndex = settings.StlUnitsIndex;
			// Without a stored slice height, only the units are restored.
			if (settings.SliceHeight != null)
			{
				Module1.doInsightCmd(string.Format("setVar sliceHeight {0}", settings.SliceHeight), null, 0);
				Module1.doInsightCmd("confirmModelerSetup dontCheck", null, 0);
				// The list is rebuilt after the height and setup are sent, so it shows the
				// restored height before the fills are selected.
				initializeSliceHeightDisplayValues();
				PartInterior = settings.PartInterior;
				SupportFill = settings.SupportFill;
				// The copies box accepts 1 to 500; a stored value outside that range throws.
				Copies = settings.Copies;
			}
		}

		/// <summary>
		/// Needs the imported StlSize subject. The copy count is reset first, then the current
		/// options are resent.
		/// </summary>
		public void ResetSettings()
		{
			_stlSize.SetScale(this, 1f, true);
			ncCopies.Value = 1;
			sendResolution();
			// These send the keys last stored by the selection handlers. Before any selection a
			// key is null and the command ends after the variable name.
			sendModelFill();
			sendSupportFill();
		}

		public void SendOptions()
		{
			sendResolution();
			sendModelFill();
			sendSupportFill();
		}

		/// <summary>
		/// Runs the scale validation handler directly; the Cancel value it may set is not read.
		/// </summary>
		public void ValidateScale()
		{
			cbcScale_Validating(this, new CancelEventArgs());
		}

		public void SetScaleText(float val)
		{
			// For example, 1 shows as "1.0", 2.5 as "2.5" and 1.23456 as "1.2346".
			cbcScale.Text = val.ToString("0.0###");
		}

		/// <summary>
		/// Shows the interpreter's current STL units. Setting the combo text can fire the units
		/// handler, which sends the same units back.
		/// </summary>
		public void StlSizeChange()
		{
			StringBuilder result = new StringBuilder(200);
			Module1.doInsightCmd("set stlUnits", result, result.Capacity);
			IDictionaryEnumerator entry = _stlUnitsModes.GetEnumerator();
			while (entry.MoveNext())
			{
				if (result.ToString().Equals(entry.Key))
				{
					cbcUnits.Text = entry.Value.ToString();
					break;
				}
			}
		}

		public int Copies
		{
			set
			{
				ncCopies.Value = value;
			}
		}

		public bool DeferStlSizeChange
		{
			set
			{
				_deferStlSizeChange = value;
			}
		}

		public string LayerRes
		{
			get
			{
				return _layerResolution.layerResolution;
			}
		}

		public string PartInterior
		{
			get
			{
				return cbcModelFill.Text;
			}
			set
			{
				// Works only because FillComboList filled the combo in this same enumeration
				// order. The position of the key in the table is therefore the combo index. An
				// unknown key leaves the selection unchanged.
				IDictionaryEnumerator entry = _partFillModes.GetEnumerator();
				int index = 0;
				while (entry.MoveNext())
				{
					if (entry.Key.Equals(value))
					{
						cbcModelFill.SelectedIndex = index;
						break;
					}
					index++;
				}
			}
		}

		/// <summary>
		/// Looks up the key of the displayed text and asks the interpreter for its display value.
		/// Without a match it returns the combo text.
		/// </summary>
		public string PartInteriorEnglish
		{
			get
			{
				IDictionaryEnumerator entry = _partFillModes.GetEnumerator();
				while (entry.MoveNext())
				{
					if (entry.Value.Equals(cbcModelFill.Text))
					{
						StringBuilder result = new StringBuilder(100);
						Module1.doInsightCmd(string.Format("varDisplayValue partInteriorStyle {0}", entry.Key.ToString()), result, result.Capacity);
						return result.ToString();
					}
				}
				return cbcModelFill.Text;
			}
		}

		/// <summary>
		/// Returns "UNK" when the displayed text matches no mode, for example when nothing is
		/// selected.
		/// </summary>
		public string PartInteriorInternal
		{
			get
			{
				IDictionaryEnumerator entry = _partFillModes.GetEnumerator();
				while (entry.MoveNext())
				{
					if (entry.Value.Equals(cbcModelFill.Text))
					{
						return entry.Key.ToString();
					}
				}
				return "UNK";
			}
		}

		public string SupportFill
		{
			get
			{
				return cbcSupportFill.Text;
			}
			set
			{
				// Same index matching as PartInterior: the combo and the table must come from the
				// same FillComboList call.
				IDictionaryEnumerator entry = _supportFillModes.GetEnumerator();
				int index = 0;
				while (entry.MoveNext())
				{
					if (entry.Key.Equals(value))
					{
						cbcSupportFill.SelectedIndex = index;
						break;
					}
					index++;
				}
			}
		}

		public string SupportFillEnglish
		{
			get
			{
				IDictionaryEnumerator entry = _supportFillModes.GetEnumerator();
				while (entry.MoveNext())
				{
					if (entry.Value.Equals(cbcSupportFill.Text))
					{
						StringBuilder result = new StringBuilder(100);
						Module1.doInsightCmd(string.Format("varDisplayValue supportType {0}", entry.Key.ToString()), result, result.Capacity);
						return result.ToString();
					}
				}
				return cbcSupportFill.Text;
			}
		}

		public string SupportFillInternal
		{
			get
			{
				IDictionaryEnumerator entry = _supportFillModes.GetEnumerator();
				while (entry.MoveNext())
				{
					if (entry.Value.Equals(cbcSupportFill.Text))
					{
						return entry.Key.ToString();
					}
				}
				return "UNK";
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterOptionsControl));
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.cbcResolution = new System.Windows.Forms.ComboBox();
			this.lcResolution = new System.Windows.Forms.Label();
			this.cbcModelFill = new System.Windows.Forms.ComboBox();
			this.lcModelFill = new System.Windows.Forms.Label();
			this.cbcSupportFill = new System.Windows.Forms.ComboBox();
			this.lcSupportFill = new System.Windows.Forms.Label();
			this.ncCopies = new System.Windows.Forms.NumericUpDown();
			this.lcCopies = new System.Windows.Forms.Label();
			this.cbcScale = new System.Windows.Forms.TextBox();
			this.cbcUnits = new System.Windows.Forms.ComboBox();
			this.lcScale = new System.Windows.Forms.Label();
			this.lcUnits = new System.Windows.Forms.Label();
			this.gbcOptions = new commonnet.ClippedPanel();
			this.tblOptions = new System.Windows.Forms.TableLayoutPanel();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.ncCopies)).BeginInit();
			this.gbcOptions.SuspendLayout();
			this.tblOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// cbcResolution
			// 
			resources.ApplyResources(this.cbcResolution, "cbcResolution");
			this.cbcResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbcResolution.Name = "cbcResolution";
			this.toolTip1.SetToolTip(this.cbcResolution, resources.GetString("cbcResolution.ToolTip"));
			this.cbcResolution.SelectedIndexChanged += new System.EventHandler(this.cbcResolution_SelectedIndexChanged);
			// 
			// lcResolution
			// 
			resources.ApplyResources(this.lcResolution, "lcResolution");
			this.lcResolution.Name = "lcResolution";
			this.toolTip1.SetToolTip(this.lcResolution, resources.GetString("lcResolution.ToolTip"));
			// 
			// cbcModelFill
			// 
			resources.ApplyResources(this.cbcModelFill, "cbcModelFill");
			this.cbcModelFill.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbcModelFill.Name = "cbcModelFill";
			this.toolTip1.SetToolTip(this.cbcModelFill, resources.GetString("cbcModelFill.ToolTip"));
			this.cbcModelFill.SelectedIndexChanged += new System.EventHandler(this.cbcModelFill_SelectedIndexChanged);
			// 
			// lcModelFill
			// 
			resources.ApplyResources(this.lcModelFill, "lcModelFill");
			this.lcModelFill.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.lcModelFill.Name = "lcModelFill";
			this.toolTip1.SetToolTip(this.lcModelFill, resources.GetString("lcModelFill.ToolTip"));
			// 
			// cbcSupportFill
			// 
			resources.ApplyResources(this.cbcSupportFill, "cbcSupportFill");
			this.cbcSupportFill.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbcSupportFill.Name = "cbcSupportFill";
			this.toolTip1.SetToolTip(this.cbcSupportFill, resources.GetString("cbcSupportFill.ToolTip"));
			this.cbcSupportFill.SelectedIndexChanged += new System.EventHandler(this.cbcSupportFill_SelectedIndexChanged);
			// 
			// lcSupportFill
			// 
			resources.ApplyResources(this.lcSupportFill, "lcSupportFill");
			this.lcSupportFill.Name = "lcSupportFill";
			this.toolTip1.SetToolTip(this.lcSupportFill, resources.GetString("lcSupportFill.ToolTip"));
			// 
			// ncCopies
			// 
			resources.ApplyResources(this.ncCopies, "ncCopies");
			this.ncCopies.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
			this.ncCopies.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.ncCopies.Name = "ncCopies";
			this.toolTip1.SetToolTip(this.ncCopies, resources.GetString("ncCopies.ToolTip"));
			this.ncCopies.Value = new decimal(new int[] { 1, 0, 0, 0 });
			this.ncCopies.ValueChanged += new System.EventHandler(this.ncCopies_ValueChanged);
			this.ncCopies.Validating += new System.ComponentModel.CancelEventHandler(this.ncCopies_Validating);
			// 
			// lcCopies
			// 
			resources.ApplyResources(this.lcCopies, "lcCopies");
			this.lcCopies.Name = "lcCopies";
			this.toolTip1.SetToolTip(this.lcCopies, resources.GetString("lcCopies.ToolTip"));
			// 
			// cbcScale
			// 
			resources.ApplyResources(this.cbcScale, "cbcScale");
			this.cbcScale.Name = "cbcScale";
			this.toolTip1.SetToolTip(this.cbcScale, resources.GetString("cbcScale.ToolTip"));
			this.cbcScale.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cbcScale_KeyPress);
			this.cbcScale.Validating += new System.ComponentModel.CancelEventHandler(this.cbcScale_Validating);
			// 
			// cbcUnits
			// 
			resources.ApplyResources(this.cbcUnits, "cbcUnits");
			this.cbcUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbcUnits.Name = "cbcUnits";
			this.toolTip1.SetToolTip(this.cbcUnits, resources.GetString("cbcUnits.ToolTip"));
			this.cbcUnits.SelectedIndexChanged += new System.EventHandler(this.cbcUnits_SelectedIndexChanged);
			// 
			// lcScale
			// 
			resources.ApplyResources(this.lcScale, "lcScale");
			this.lcScale.Name = "lcScale";
			this.toolTip1.SetToolTip(this.lcScale, resources.GetString("lcScale.ToolTip"));
			// 
			// lcUnits
			// 
			resources.ApplyResources(this.lcUnits, "lcUnits");
			this.lcUnits.Name = "lcUnits";
			this.toolTip1.SetToolTip(this.lcUnits, resources.GetString("lcUnits.ToolTip"));
			// 
			// gbcOptions
			// 
			this.gbcOptions.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.gbcOptions.ClipBottomLeft = false;
			this.gbcOptions.ClipBottomRight = false;
			this.gbcOptions.ClipTopLeft = false;
			this.gbcOptions.ClipTopRight = false;
			this.gbcOptions.ColoredBorder = false;
			this.gbcOptions.Controls.Add(this.tblOptions);
			resources.ApplyResources(this.gbcOptions, "gbcOptions");
			this.gbcOptions.Name = "gbcOptions";
			// 
			// tblOptions
			// 
			resources.ApplyResources(this.tblOptions, "tblOptions");
			this.tblOptions.Controls.Add(this.lcResolution, 0, 0);
			this.tblOptions.Controls.Add(this.cbcSupportFill, 1, 2);
			this.tblOptions.Controls.Add(this.cbcUnits, 1, 4);
			this.tblOptions.Controls.Add(this.ncCopies, 1, 3);
			this.tblOptions.Controls.Add(this.cbcScale, 1, 5);
			this.tblOptions.Controls.Add(this.cbcResolution, 1, 0);
			this.tblOptions.Controls.Add(this.lcModelFill, 0, 1);
			this.tblOptions.Controls.Add(this.lcUnits, 0, 4);
			this.tblOptions.Controls.Add(this.cbcModelFill, 1, 1);
			this.tblOptions.Controls.Add(this.lcSupportFill, 0, 2);
			this.tblOptions.Controls.Add(this.lcCopies, 0, 3);
			this.tblOptions.Controls.Add(this.lcScale, 0, 5);
			this.tblOptions.Name = "tblOptions";
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			resources.ApplyResources(this.errorProvider1, "errorProvider1");
			// 
			// PrinterOptionsControl
			// 
			this.Controls.Add(this.gbcOptions);
			this.Name = "PrinterOptionsControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.ncCopies)).EndInit();
			this.gbcOptions.ResumeLayout(false);
			this.gbcOptions.PerformLayout();
			this.tblOptions.ResumeLayout(false);
			this.tblOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Adds values in the table's enumeration order. That order is stable while the table is
		/// unchanged, and the setters rely on it.
		/// </summary>
		private void FillComboList(Hashtable inModePairs, ComboBox outCombo)
		{
			outCombo.Items.Clear();
			IDictionaryEnumerator entry = inModePairs.GetEnumerator();
			while (entry.MoveNext())
			{
				outCombo.Items.Add(entry.Value.ToString());
			}
		}

		private void cbcModelFill_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A blocked GUI or a revert in progress goes to the else branch.
			if (!_restoring && !ButtonPanelControl._buttons.guiBlocked())
			{
				IDictionaryEnumerator entry = _partFillModes.GetEnumerator();
				while (entry.MoveNext())
				{
					if (cbcModelFill.Text.Equals(entry.Value))
					{
						_modelFill = entry.Key.ToString();
						sendModelFill();
						break;
					}
				}
				// Recorded even when no mode matched, so a later revert returns to this index.
				_prevModelFill = cbcModelFill.SelectedIndex;
				// On builds matched by the two product checks, the button panel's print source is
				// set back to a stage named by PrintSource.
				if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D())
				{
					ButtonPanelControl._buttons.Source = PrintSource.Supports;
				}
			}
			else
			{
				// The revert fires this handler again. That call takes this same branch, and it
				// stops once the index already equals the stored one.
				_restoring = true;
				cbcModelFill.SelectedIndex = _prevModelFill;
				_restoring = false;
			}
		}

		private void cbcSupportFill_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_restoring && !ButtonPanelControl._buttons.guiBlocked())
			{
				IDictionaryEnumerator entry = _supportFillModes.GetEnumerator();
				while (entry.MoveNext())
				{
					if (cbcSupportFill.Text.Equals(entry.Value))
					{
						_supportFill = entry.Key.ToString();
						sendSupportFill();
						break;
					}
				}
				_prevSupportFill = cbcSupportFill.SelectedIndex;
				if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D())
				{
					ButtonPanelControl._buttons.Source = PrintSource.Slices;
				}
			}
			else
			{
				_restoring = true;
				cbcSupportFill.SelectedIndex = _prevSupportFill;
				_restoring = false;
			}
		}

		private void cbcResolution_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_restoring && (_unitsChange || !ButtonPanelControl._buttons.guiBlocked()))
			{
				// A rebuild after a units or list change is recorded even when the GUI is blocked,
				// since nothing is sent to the interpreter.
				if (_unitsChange)
				{
					_layerResolution.SetLayerResolution(this, cbcResolution.Text);
					_prevResolution = cbcResolution.SelectedIndex;
					_unitsChange = false;
				}
				else if (ButtonPanelControl._buttons.DeleteLayersWithPrompt(this, _rmStr.GetString("PrinterOptions.ChangeLayerResolutionDelete"), _rmStr.GetString("ConfirmLayerDeletion")) == DialogResult.Yes)
				{
					// Reached only when the user agreed to delete the layers. The new height is
					// sent and confirmed first.
					sendResolution();
					// The support list is read again after the new height is set.
					_supportFillModes.Clear();
					InsightUtil.GetInsightModes("supportType", _supportFillModes, true);
					FillComboList(_supportFillModes, cbcSupportFill);
					InsightUtil.MapInsightModeValue("supportType", cbcSupportFill, _supportFillModes);
					_layerResolution.SetLayerResolution(this, cbcResolution.Text);
					// a pack sliced at another height cannot take the next part
					if (raise_PartsInPackEvent() > 0 && !raise_PackCompatibleEvent())
					{
						raise_ClearPackEvent();
					}
					_prevResolution = cbcResolution.SelectedIndex;
					if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D())
					{
						ButtonPanelControl._buttons.Source = PrintSource.Stl;
					}
				}
				else
				{
					// The user refused to delete the layers, so the old resolution is put back.
					_restoring = true;
					cbcResolution.SelectedIndex = _prevResolution;
					_restoring = false;
				}
			}
			else
			{
				// Blocked or restoring: the combo goes back to the last accepted resolution.
				_restoring = true;
				cbcResolution.SelectedIndex = _prevResolution;
				_restoring = false;
			}
		}

		/// <summary>
		/// The list is rebuilt so the heights are shown in the new display units.
		/// </summary>
		private void DisplayUnitChangeHandler(object subj, object owner)
		{
			_unitsChange = true;
			initializeSliceHeightDisplayValues();
		}

		/// <summary>
		/// Sends the new modeler type, confirms the setup and updates the support types before
		/// reloading every list. Reloading first would show the old type's modes.
		/// </summary>
		private void ModelerTypeChangeHandler(object subj, object owner)
		{
			Module1.doInsightCmd(string.Format("setVar modelerType {0}", _modelerInfo.ModelerType), null, 0);
			Module1.doInsightCmd("confirmModelerSetup dontCheck", null, 0);
			Module1.doInsightCmd("updateSupportTypes", null, 0);
			initializeDisplayValues();
			// the printer selection asked before the type changed: the pack was made for the old type
			if (raise_PartsInPackEvent() > 0)
			{
				raise_ClearPackEvent();
			}
		}

		private void LayerResolutionChangeHandler(object subj, object owner)
		{
		}

		private void cbcUnits_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_restoring && !ButtonPanelControl._buttons.guiBlocked())
			{
				StringBuilder unitsCmd = new StringBuilder();
				StringBuilder defaultUnitsCmd = new StringBuilder();
				StringBuilder result = new StringBuilder(200);
				IDictionaryEnumerator entry = _stlUnitsModes.GetEnumerator();
				while (entry.MoveNext())
				{
					// Sets both the current and the default STL units to the same key. The result
					// buffer is reused for both commands.
					if (cbcUnits.Text.Equals(entry.Value))
					{
						string units = entry.Key.ToString();
						unitsCmd.AppendFormat("set stlUnits {0}", units);
						defaultUnitsCmd.AppendFormat("set defaultStlUnits {0}", units);
						Module1.doInsightCmd(unitsCmd.ToString(), result, result.Capacity);
						Module1.doInsightCmd(defaultUnitsCmd.ToString(), result, result.Capacity);
						break;
					}
				}
				_prevUnits = cbcUnits.SelectedIndex;
				if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D())
				{
					ButtonPanelControl._buttons.Source = PrintSource.Stl;
				}
				// Subscribers are told only after the interpreter has the new units.
				raise_SettingsChangedEvent(this);
			}
			else
			{
				_restoring = true;
				cbcUnits.SelectedIndex = _prevUnits;
				_restoring = false;
			}
		}

		/// <summary>
		/// Enter is consumed and moves focus to the next control. Leaving the text box runs its
		/// validation, so the scale is applied without tabbing.
		/// </summary>
		private void cbcScale_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Return)
			{
				e.Handled = true;
				Select(true, true);
			}
		}

		/// <summary>
		/// Each accepted value goes to the button panel's copy count. A blocked GUI puts back the
		/// last accepted count.
		/// </summary>
		private void ncCopies_ValueChanged(object sender, EventArgs e)
		{
			if (!_restoring && !ButtonPanelControl._buttons.guiBlocked())
			{
				_prevCopies = (int)ncCopies.Value;
				ButtonPanelControl._buttons.SourceCopies = (int)ncCopies.Value;
			}
			else
			{
				_restoring = true;
				ncCopies.Value = _prevCopies;
				_restoring = false;
			}
		}

		/// <summary>
		/// Same rule as ValueChanged, applied again when the box loses focus.
		/// </summary>
		private void ncCopies_Validating(object sender, CancelEventArgs e)
		{
			if (!_restoring && !ButtonPanelControl._buttons.guiBlocked())
			{
				_prevCopies = (int)ncCopies.Value;
				ButtonPanelControl._buttons.SourceCopies = (int)ncCopies.Value;
			}
			else
			{
				_restoring = true;
				ncCopies.Value = _prevCopies;
				_restoring = false;
			}
		}

		private void StlSizeChangeHandler(object subj, object owner)
		{
			// A skipped change is not replayed here; calling StlSizeChange later shows the units
			// as they are by then.
			if (!_deferStlSizeChange)
			{
				StlSizeChange();
			}
		}

		private void StlScaleChangeHandler(object subj, object owner)
		{
			// Stored as the previous scale before it is shown, so the display and _prevScaleValue
			// agree.
			_prevScaleValue = _stlSize.Scale;
			SetScaleText(_stlSize.Scale);
		}

		private void sendModelFill()
		{
			// Sends the key stored by the model fill handler, not the combo text.
			StringBuilder command = new StringBuilder(40);
			StringBuilder result = new StringBuilder(200);
			command.AppendFormat("setVar partInteriorStyle {0}", _modelFill);
			Module1.doInsightCmd(command.ToString(), result, result.Capacity);
		}

		private void sendSupportFill()
		{
			StringBuilder command = new StringBuilder(40);
			StringBuilder result = new StringBuilder(200);
			command.AppendFormat("setVar supportType {0}", _supportFill);
			Module1.doInsightCmd(command.ToString(), result, result.Capacity);
		}

		private void sendResolution()
		{
			StringBuilder command = new StringBuilder(40);
			StringBuilder result = new StringBuilder(200);
			// The displayed length is turned into inches with DisplayLengthToInches before it is
			// sent; this needs the imported DisplayUnits subject.
			string sliceHeight = _displayUnits.DisplayLengthToInches(cbcResolution.Text);
			command.AppendFormat("setVar sliceHeight {0}", sliceHeight);
			Module1.doInsightCmd(command.ToString(), result, result.Capacity);
			// Each slice height change is followed by this confirmation, as in RestoreSettings and
			// ModelerTypeChangeHandler.
			Module1.doInsightCmd("confirmModelerSetup dontCheck", result, result.Capacity);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A new delegate with the same target and method is equal to the one added, so
				// this removes the constructor's subscription.
				ButtonPanelControl.SendOptionsEvent -= new ButtonPanelControl.SendOptionsEventHandler(SendOptions);
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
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
