using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PrinterOptions;
using raldeza;
using Xunit;

namespace Tests
{
	// The processing options reach the CMB that Process STL writes; the scale refuses what is not
	// a positive number; units and scale resize the STL; the choices come back after a restart of the main window.
	// This class plays Form1's part: the subjects, the button panel and the options panel on a form.
	public class PrinterOptionsTests : IDisposable
	{
		[DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = CallingConvention.Cdecl)]
		private static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string cmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder result, int length);

		private readonly string _dir;
		private readonly Form _form;
		private readonly ButtonPanelControl _buttons;
		private readonly PrinterOptionsControl _options;
		private readonly ModelerInfo _modelerInfo;
		private readonly StlSize _stlSize;

		public PrinterOptionsTests()
		{
			_dir = Path.Combine(Path.GetTempPath(), "po004-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_dir);
			string stl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "ButtonPanel", "box.stl");

			_form = new Form();
			_form.Controls.Add(new RaldezaStatusBar());
			_buttons = new ButtonPanelControl();
			_form.Controls.Add(_buttons);
			_form.Show();
			// The STL must be open in the engine before Process STL can run.
			Assert.Equal("", Insight("openSTL {" + stl + "}"));
			_buttons.StlPath = stl;
			_buttons.CmbDir = _dir;

			_modelerInfo = new ModelerInfo();
			_stlSize = new StlSize();
			DisplayUnits units = new DisplayUnits();
			units.SetUnits(this, "inches");
			_options = NewOptions(new ArrayList(new object[] { units, _modelerInfo, _stlSize }));
		}

		public void Dispose()
		{
			_form.Dispose();	// first: the panel's lists may still send a choice as they go
			ResetOptions();
			Insight("deleteSlices");
			Directory.Delete(_dir, true);
		}

		private PrinterOptionsControl NewOptions(ArrayList subjects)
		{
			PrinterOptionsControl options = new PrinterOptionsControl();
			_form.Controls.Add(options);
			options.ExportSubjects(subjects);
			options.ImportSubjects(subjects);
			options.initializeDisplayValues();
			return options;
		}

		// The engine's processing options back at their defaults, for the tests that read the volumes of a CMB.
		internal static void ResetOptions()
		{
			// modelerType is set first and updateSupportTypes runs before supportType is set, so
			// smart is chosen from sst1230's list.
			Insight("setVar modelerType sst1230");
			Insight("updateSupportTypes");
			Insight("setVar sliceHeight 0.010");
			Insight("setVar partInteriorStyle solid");
			Insight("setVar supportType smart");
			Insight("set stlUnits inches");
			Insight("set stlScale 1.0");
		}

		private static string Insight(string cmd)
		{
			// The engine writes at most Capacity characters into result.
			StringBuilder result = new StringBuilder(512);
			doInsightCmd(cmd, result, result.Capacity);
			return result.ToString();
		}

		private static T Field<T>(PrinterOptionsControl options, string name)
		{
			return (T)typeof(PrinterOptionsControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(options);
		}

		private static object FormField(Form1 form, string name)
		{
			return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static string ReadString(BinaryReader reader)
		{
			// A length-prefixed ASCII string: an int32 count followed by that many bytes.
			return Encoding.ASCII.GetString(reader.ReadBytes(reader.ReadInt32()));
		}

		[Fact]
		public void OptionsReachTheCmbHeader()
		{
			_modelerInfo.SetModelerType(this, "fox");
			ComboBox resolution = Field<ComboBox>(_options, "cbcResolution");
			ComboBox support = Field<ComboBox>(_options, "cbcSupportFill");
			Assert.Equal(new object[] { "0.0070", "0.0100", "0.0130", "0.0200" }, new ArrayList(resolution.Items).ToArray());
			Assert.Equal(3, support.Items.Count);	// fox (T class): basic, sparse, surround

			resolution.SelectedItem = "0.0200";
			_options.PartInterior = "sparseLow";
			_options.SupportFill = "sparse";
			Insight("setVar sliceHeight 0.007");	// reset behind the panel's back: SendOptions must send the choice again
			((Button)_buttons.Controls.Find("bcProcessStl", true)[0]).PerformClick();

			using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(_dir, "box.cmb"))))
			{
				// After 8 skipped bytes the header holds float slice height, part volume and
				// support volume.
				reader.ReadBytes(8);
				// The 0.0200 chosen in the combo reaches the header even though the engine was set
				// to 0.007 behind the panel.
				Assert.Equal(0.02f, reader.ReadSingle());
				Assert.Equal(0.35f, reader.ReadSingle(), 4);	// 1 in³ box, sparse low density
				Assert.Equal(2f * 1f * 4 * 0.02f * 0.45f, reader.ReadSingle(), 4);	// sparse support under the 2 x 1 in footprint
				ReadString(reader);
				ReadString(reader);
				// This skips 18 floats and two int32 values.
				reader.ReadBytes(18 * 4 + 4 + 4);
				ReadString(reader);
				reader.ReadInt32();
				ReadString(reader);
				ReadString(reader);
				Assert.Equal("fox", ReadString(reader));
			}
		}

		[Fact]
		public void ScaleRefusesWhatIsNotAPositiveNumber()
		{
			TextBox scale = Field<TextBox>(_options, "cbcScale");
			ErrorProvider error = Field<ErrorProvider>(_options, "errorProvider1");
			// Text, empty and negative input are all refused: the error is set, the box goes back
			// to 1.0, and the engine scale is unchanged.
			foreach (string text in new string[] { "abc", "", "-2" })
			{
				scale.Text = text;
				_options.ValidateScale();
				Assert.NotEqual("", error.GetError(scale));
				Assert.Equal("1.0", scale.Text);
				Assert.Equal("1.0", Insight("set stlScale"));
			}

			// The text is formatted in the current culture as a user would type it, e.g. "2,5"
			// where the comma is the decimal sign.
			scale.Text = (2.5).ToString(CultureInfo.CurrentCulture);
			_options.ValidateScale();
			Assert.Equal("", error.GetError(scale));
			Assert.Equal(2.5f, _stlSize.Scale);
		}

		[Fact]
		public void UnitsAndScaleResizeTheStl()
		{
			_stlSize.SetScale(this, 2f, true);
			// Scale 2 doubles the 2 x 1 x 0.5 box to 4 x 2 x 1.
			Assert.Equal("4.0 2.0 1.0", Insight("set stlSize"));

			ComboBox units = Field<ComboBox>(_options, "cbcUnits");
			units.SelectedItem = Field<Hashtable>(_options, "_stlUnitsModes")["mm"];
			Assert.Equal("mm", Insight("set stlUnits"));
			// In mm the same numbers are millimetres, so 4 / 25.4 ≈ 0.1575 in.
			Assert.Equal(4f / 25.4f, float.Parse(Insight("set stlSize").Split(' ')[0], CultureInfo.InvariantCulture), 4);
		}

		[Fact]
		public void ChoicesComeBackAfterARestart()
		{
			// RaldezaTests keeps the settings file out of the user's folder and seeds the printer list
			RuntimeHelpers.RunClassConstructor(typeof(RaldezaTests).TypeHandle);
			Form1 form = new Form1("");
			form.Show();
			Application.DoEvents();
			((DisplayUnits)FormField(form, "_displayUnits")).SetUnits(form, "inches");	// another test may have left mm
			PrinterOptionsControl options = (PrinterOptionsControl)FormField(form, "_printerOptions");
			Field<ComboBox>(options, "cbcResolution").SelectedItem = "0.0130";
			options.PartInterior = "sparseHigh";
			options.SupportFill = "surround";
			options.Copies = 3;
			// Closing the form stores the choices, and the next Form1 reads them back.
			form.Close();

			// The engine values are overwritten so the checks below can only pass if the restart
			// sent the saved choices.
			Insight("setVar sliceHeight 0.010");
			Insight("setVar partInteriorStyle solid");
			Insight("setVar supportType basic");
			Form1 again = new Form1("");
			try
			{
				options = (PrinterOptionsControl)FormField(again, "_printerOptions");
				Assert.Equal("0.0130", Field<ComboBox>(options, "cbcResolution").Text);
				Assert.Equal("sparseHigh", options.PartInteriorInternal);
				Assert.Equal("surround", options.SupportFillInternal);
				Assert.Equal(3m, Field<NumericUpDown>(options, "ncCopies").Value);
				// "0.0130" in the combo becomes 0.013 in the engine.
				Assert.Equal(0.013, double.Parse(Insight("set sliceHeight"), CultureInfo.InvariantCulture), 6);
				Assert.Equal("sparseHigh", Insight("set partInteriorStyle"));
				Assert.Equal("surround", Insight("set supportType"));

				// a height chosen while a part is processing goes back to the restored one
				ButtonPanelControl._buttons.BlockGui(true);
				Field<ComboBox>(options, "cbcResolution").SelectedItem = "0.0100";
				ButtonPanelControl._buttons.BlockGui(false);
				Assert.Equal("0.0130", Field<ComboBox>(options, "cbcResolution").Text);
			}
			finally
			{
				again.Close();
				again.Dispose();
				// the tests that start the main window after this one begin with the default options
				File.Delete(Path.Combine(RaldezaUtil.GetUserAppDataPath(false), "CatalystEX.settings"));
			}
		}
	}
}
