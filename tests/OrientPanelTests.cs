using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using OrientPanel;
using PackMethods;
using raldeza;
using Xunit;

namespace Tests
{
	// The orient panel (OrientPanel) on Form1: orientation, layers, go to Z, section.
	public class OrientPanelTests : IDisposable
	{
		private readonly string _dir;
		private Form1 _form;

		/// <summary>
		/// This runs once before any test in the class, so even the first Form1 starts with the
		/// isolated settings.
		/// </summary>
		static OrientPanelTests()
		{
			// the same isolated settings folder and entry assembly as the main window's tests
			RuntimeHelpers.RunClassConstructor(typeof(RaldezaTests).TypeHandle);
		}

		public OrientPanelTests()
		{
			_dir = Path.Combine(Path.GetTempPath(), "orient-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			// _form is null if Start was never reached.
			if (_form != null)
				_form.Close();
			Directory.Delete(_dir, true);
		}

		// Starts the program on a copy of tests/data/OrientPanel/<file> (a box 4 x 2 x 1 inches, or 25 inches wide).
		private OrientPanelControl Start(string file)
		{
			string stl = Path.Combine(_dir, file);
			File.Copy(Path.Combine(DataDir, file), stl);
			_form = new Form1(stl);
			_form.Show();
			Application.DoEvents();
			((DisplayUnits)Member(_form, "_displayUnits")).SetUnits(_form, "inches");
			return (OrientPanelControl)Member(_form, "_orientPanel");
		}

		private static string DataDir
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(OrientPanelTests).Assembly.Location), "data", "OrientPanel"); }
		}

		private static object Member(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private static void Click(object o, string name)
		{
			object control = Member(o, name);	// a Button or a RadioButton
			// Reflection lets one helper call PerformClick on both Button and RadioButton.
			// DoEvents then lets the messages the click raised run before the test reads state.
			control.GetType().GetMethod("PerformClick", Type.EmptyTypes).Invoke(control, null);
			Application.DoEvents();
		}

		private float[] StlSize()
		{
			// The array is cloned so the returned value is a snapshot that a later orientation
			// cannot change.
			return (float[])((StlSize)Member(_form, "_stlSize")).Size.Clone();
		}

		private static string StatusText()
		{
			string msg = null;
			StatusMsgType type = StatusMsgType.Info;
			RaldezaStatusBar.GetStatusText(ref msg, ref type);
			return msg;
		}

		// Answers the next modal dialog of the type named (from a timer, as the modal loop runs).
		private static Timer WhenDialog(string typeName, Action<Form> answer)
		{
			Timer timer = new Timer();
			// A WinForms Timer ticks on the UI thread, which keeps pumping inside ShowDialog. The
			// answer therefore runs while the click that opened the dialog is still blocked.
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.GetType().Name == typeName && f.Visible)
					{
						// The timer is stopped before answering, so it answers exactly one dialog.
						timer.Stop();
						timer.Dispose();
						answer(f);
						return;
					}
				}
			};
			timer.Start();
			return timer;
		}

		// Process STL; the CMB it wrote
		private static string ProcessStl()
		{
			Click(ButtonPanelControl._buttons, "bcProcessStl");
			string processed = StatusText();
			// The status text ends in ": <path>", and everything after the first ": " is taken as
			// the CMB path.
			return processed.Substring(processed.IndexOf(": ") + 2);
		}

		// The layer heights of a CMB: the trailer gives the layer index and count, each layer block 0x05 + f32 z
		// (+ "pause" where the build pauses).
		private static List<string> CmbLayerHeights(string cmb)
		{
			byte[] data = File.ReadAllBytes(cmb);
			// In the trailer, the layer table offset is the int32 at Length - 12 and the layer
			// count is the int32 at Length - 8. The last 4 bytes are not read.
			int index = BitConverter.ToInt32(data, data.Length - 12);
			int count = BitConverter.ToInt32(data, data.Length - 8);
			List<string> heights = new List<string>();
			for (int i = 0; i < count; i++)
			{
				// The table holds one int32 file offset per layer.
				int block = BitConverter.ToInt32(data, index + 4 * i);
				Assert.Equal(5, data[block]);
				// The height is formatted F3 invariant so it compares as text with LayerZ, e.g.
				// 0.01f gives "0.010". A 'p' right after the float marks a pause.
				heights.Add(BitConverter.ToSingle(data, block + 1).ToString("F3", CultureInfo.InvariantCulture) + (data[block + 5] == 'p' ? " pause" : ""));
			}
			return heights;
		}

		private static string LayerZ()
		{
			string prefix = RaldezaUtil.GetStringResources().GetString("CurrentLayerZEquals") + " ";
			string text = StatusText();
			Assert.StartsWith(prefix, text);
			// The height is reformatted the same way as CmbLayerHeights so the two strings can be
			// compared.
			return decimal.Parse(text.Substring(prefix.Length)).ToString("F3", CultureInfo.InvariantCulture);
		}

		[Fact]
		public void OrientByFacetChangesTheStlSize_UndoAndRestoreTurnItBack()
		{
			OrientPanelControl panel = Start("box.stl");
			Assert.Equal(new float[] { 4, 2, 1 }, StlSize());

			// the largest facet (the 4 x 2 bottom) to the front, then back down
			Click(panel, "rbcOrientFront");
			Assert.Equal(new float[] { 4, 1, 2 }, StlSize());
			Click(panel, "rbcOrientBottom");
			Assert.Equal(new float[] { 4, 2, 1 }, StlSize());

			Click(panel, "bcUndoStlOrient");
			Assert.Equal(new float[] { 4, 1, 2 }, StlSize());
			Click(panel, "bcRestoreStlOrient");
			Assert.Equal(new float[] { 4, 2, 1 }, StlSize());
		}

		[Fact]
		public void LayerSteppingAfterProcessingShowsTheCmbLayerHeights_GoToZClampsToThePart_APauseReachesTheCmb()
		{
			OrientPanelControl panel = Start("box.stl");
			string cmb = ProcessStl();
			List<string> heights = CmbLayerHeights(cmb);
			Assert.Equal(100, heights.Count);

			Click(panel, "bcBottomLayer");
			Assert.Equal(heights[0], LayerZ());
			Click(panel, "bcStepUp");
			Click(panel, "bcStepUp");
			Assert.Equal(heights[2], LayerZ());
			Click(panel, "bcStepDown");
			Assert.Equal(heights[1], LayerZ());
			// The pause goes in at the current layer, heights[1]. It is checked at the end through
			// the reprocessed CMB.
			Click(panel, "btnInsertPause");
			Click(panel, "bcTopLayer");
			Assert.Equal(heights[99], LayerZ());
			// Stepping up from the top layer stays on the top layer.
			Click(panel, "bcStepUp");
			Assert.Equal(heights[99], LayerZ());

			// Go to Z: a height in the part shows its layer, one above the part the top layer
			foreach (string z in new string[] { "0.5", "7" })
			{
				WhenDialog("GoToLayerForm", dlg =>
				{
					((TextBox)Member(dlg, "tbLayerZ")).Text = z;
					dlg.DialogResult = DialogResult.OK;
				});
				Click(panel, "bcGoToZ");
				// 0.5 is inside the 1-inch box and shows as "0.500". 7 is above it and clamps to
				// the top layer.
				Assert.Equal(z == "7" ? heights[99] : "0.500", LayerZ());
			}

			// processed again, the CMB pauses at the second layer; Clear pauses takes the pause out
			List<string> paused = CmbLayerHeights(ProcessStl());
			// The paused CMB is read before Clear pauses, and the next one is compared with the
			// plain heights.
			Click(panel, "btnClearPause");
			Assert.Equal(heights, CmbLayerHeights(ProcessStl()));
			heights[1] += " pause";
			// The paused CMB must differ from the plain one only by " pause" on the second layer.
			Assert.Equal(heights, paused);
		}

		[Fact]
		public void SectionPart_APartOverTwoEnvelopesIsRefused_EachSectionIsProcessedApart_TheRightUnderTheEngineJobName()
		{
			OrientPanelControl panel = Start("huge.stl");
			CheckBox section = (CheckBox)Member(panel, "chkSectionPart");
			// (a timer that another test left may answer the message box first)
			Timer answer = WhenDialog("MessageBoxForm", box => box.Close());
			section.Checked = true;
			// The timer is disposed at once so that if it went unused it cannot close a later
			// dialog.
			answer.Dispose();
			// Checking the box for a part over two envelopes wide shows a message and unchecks it.
			Assert.False(section.Checked);
			Assert.False(panel.IsSectionLineValid());

			// File > Open STL: a part wider than the envelope (10 in) and within two; then a file that is no STL keeps it
			MethodInfo openStl = typeof(Form1).GetMethod("OpenStl", BindingFlags.NonPublic | BindingFlags.Instance);
			File.Copy(Path.Combine(DataDir, "wide.stl"), Path.Combine(_dir, "wide.stl"));
			openStl.Invoke(_form, new object[] { Path.Combine(_dir, "wide.stl") });
			File.WriteAllText(Path.Combine(_dir, "bad.stl"), "no STL");
			answer = WhenDialog("MessageBoxForm", box => box.Close());
			openStl.Invoke(_form, new object[] { Path.Combine(_dir, "bad.stl") });
			answer.Dispose();
			// The failed open of bad.stl must leave wide.stl loaded, so sectioning stays enabled.
			Assert.True(section.Enabled);
			section.Checked = true;
			Assert.True(panel.IsSectionLineValid());

			// the left section (the line is in the middle of the 15 x 2 x 1 inch part), then the right one
			string leftCmb = ProcessStl();
			CmbInfo left = new CmbInfo(leftCmb, false, -1);
			Click(panel, "btnProcessRight");
			string right = Path.Combine(Path.GetDirectoryName(leftCmb), "wide_right.cmb");
			// The 15-inch part splits at 7.5, giving a left section from 0 to 7.5 and a right one
			// from 7.5 to 15.
			Assert.Equal(new double[,] { { 0, 0, 0 }, { 7.5, 2, 1 } }, left.boundingBox);
			Assert.Equal(new double[,] { { 7.5, 0, 0 }, { 15, 2, 1 } }, new CmbInfo(right, false, -1).boundingBox);
			// Half of the 15 x 2 x 1 = 30 in³ part is 15.
			Assert.Equal(15, left.partVolume, 4);
		}
	}
}
