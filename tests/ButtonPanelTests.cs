/*
 * Each test builds a form holding a status bar and a ButtonPanelControl, loads a box STL into the
 * engine through the native command entry point, and points the panel at that STL and a new
 * temporary folder. The first test clicks Process STL and reads the written CMB back field by
 * field. The second test installs a native progress callback that clicks Cancel. Dispose puts back
 * a do-nothing callback before disposing the form, so a later progress report reaches a handler
 * that does not touch the disposed buttons.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using Xunit;

namespace Tests
{
	// Process STL writes the CMB and reports it in the status bar; Cancel stops it.
	// The engine stand-in (stubs/engine) does the slicing; this class plays the host's part.
	public class ButtonPanelTests : IDisposable
	{
		[DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = CallingConvention.Cdecl)]
		private static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string cmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder result, int length);

		private delegate void ProgressHandler(int percentage, IntPtr msg);

		[DllImport("insight.dll", EntryPoint = "SetInsightProgressCallback", CallingConvention = CallingConvention.Cdecl)]
		private static extern void SetInsightProgressCallback([MarshalAs(UnmanagedType.FunctionPtr)] ProgressHandler fptr);

		/// <summary>
		/// Held in a static field, this delegate stays reachable for the whole process, so the
		/// function pointer the engine keeps after Dispose remains valid.
		/// </summary>
		private static ProgressHandler _noProgress = delegate(int percentage, IntPtr msg) { };

		private readonly string _dir;
		private readonly Form _form;
		private readonly ButtonPanelControl _panel;
		private readonly string _stl;

		public ButtonPanelTests()
		{
			PrinterOptionsTests.ResetOptions();
			// xUnit creates a new instance for each test, so every test gets its own CMB folder,
			// and Dispose deletes it.
			_dir = Path.Combine(Path.GetTempPath(), "bp016-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_dir);
			_stl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "ButtonPanel", "box.stl");

			_form = new Form();
			_form.Controls.Add(new RaldezaStatusBar());
			_panel = new ButtonPanelControl();
			_form.Controls.Add(_panel);
			_form.Show();

			// An empty reply means the engine accepted the STL; the braces keep a path that
			// contains spaces as a single Tcl word.
			Assert.Equal("", Insight("openSTL {" + _stl + "}"));
			_panel.StlPath = _stl;
			_panel.CmbDir = _dir;
		}

		public void Dispose()
		{
			SetInsightProgressCallback(_noProgress);
			_form.Dispose();
			Directory.Delete(_dir, true);
		}

		private static string Insight(string cmd)
		{
			StringBuilder result = new StringBuilder(512);
			// The engine writes at most Capacity characters, so a longer reply comes back cut.
			doInsightCmd(cmd, result, result.Capacity);
			return result.ToString();
		}

		private Button FindButton(string name)
		{
			// This throws IndexOutOfRangeException when no control of that name exists anywhere
			// under the panel.
			return (Button)_panel.Controls.Find(name, true)[0];
		}

		private static string StatusText()
		{
			string msg = null;
			StatusMsgType type = StatusMsgType.Info;
			RaldezaStatusBar.GetStatusText(ref msg, ref type);
			return msg;
		}

		[Fact]
		public void ProcessStlWritesCmbInCmbDir()
		{
			bool slices = false;
			_panel.SlicesExistEvent += delegate(object sender, bool slicesExist) { slices = slicesExist; };
			// The reply is parsed in the invariant culture so that its decimal point reads the
			// same under any locale; the value predicts two header fields below.
			double sliceHeight = Convert.ToDouble(Insight("set ::sliceHeight"), System.Globalization.CultureInfo.InvariantCulture);

			FindButton("bcProcessStl").PerformClick();

			string cmb = Path.Combine(_dir, "box.cmb");
			// The status text is used as the failure message, so a failed processing run shows the
			// panel's own report.
			Assert.True(File.Exists(cmb), StatusText());
			using (BinaryReader reader = new BinaryReader(File.OpenRead(cmb)))
			{
				Assert.Equal("3 3 ", Encoding.ASCII.GetString(reader.ReadBytes(4)));
				reader.ReadBytes(4);
				Assert.Equal((float)sliceHeight, reader.ReadSingle());
				// The 2 × 1 × 0.5 box has a volume of 1.0, compared to four decimal places.
				Assert.Equal(1.0f, reader.ReadSingle(), 4);       // part volume, in³
				reader.ReadSingle();
				// Each material name is an Int32 byte count followed by that many bytes.
				reader.ReadBytes(reader.ReadInt32());             // part material
				reader.ReadBytes(reader.ReadInt32());             // support material
				float[] box = new float[6];
				for (int i = 0; i < 6; i++)
				{
					box[i] = reader.ReadSingle();
				}
				// The expected values are 0, 0, 0 and then 2, 1, 0.5, the box's corners.
				Assert.Equal(new float[] { 0f, 0f, 0f, 2f, 1f, 0.5f }, box);
				reader.ReadBytes(12 * 4);
				// The slice count is the ceiling of 0.5 / sliceHeight; subtracting 1e-6 keeps a
				// quotient that rounding leaves just above a whole number, such as 50.0000001, at
				// 50 instead of 51.
				Assert.Equal((int)Math.Ceiling(0.5 / sliceHeight - 1e-6), reader.ReadInt32());
			}
			Assert.True(slices);
			Assert.Equal("true", Insight("slicesExist"));
			Assert.Contains("box.cmb", StatusText());
		}

		[Fact]
		public void CancelStopsProcessing()
		{
			// The engine calls this on its progress reports, so Cancel is clicked while processing
			// is still running.
			ProgressHandler clickCancel = delegate(int percentage, IntPtr msg)
			{
				FindButton("bcCancel").PerformClick();
			};
			SetInsightProgressCallback(clickCancel);

			FindButton("bcProcessStl").PerformClick();
			// Without KeepAlive the GC could collect the delegate while native code still held its
			// pointer; Dispose then swaps in _noProgress.
			GC.KeepAlive(clickCancel);

			Assert.True(_panel.printCanceled());
			Assert.False(File.Exists(Path.Combine(_dir, "box.cmb")));
			Assert.Equal("false", Insight("slicesExist"));
			Assert.Equal("Processing canceled", StatusText());
		}
	}
}
