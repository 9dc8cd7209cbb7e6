/*
 * Drives the pack tab end to end. Each test gets its own temp folder holding one printer folder
 * named by its address, and EngineTests.SetPrinters makes that folder's parent the printers root.
 * The constructor wires the pack control and the button panel through a shared subjects list, as a
 * host form would. Parts come from CMBs that the insight library processes from a block STL. The
 * status file written into the printer folder is exported as XML through the spdq library and
 * loaded into the ModelerStatusData subject. Assertions then read the printer folder's files and
 * queue.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PrinterPacking;
using Xunit;

namespace Tests
{
	// The pack tab (PrinterPacking) with the button panel, a printer folder and the engine stand-in;
	// this class plays the host's part (Form1) with the subjects the other panels export.
	public class PrinterPackingTests : IDisposable
	{
		/// <summary>
		/// Same signature as doSpdqCmd below, so both fit the EngineCmd delegate and Engine can
		/// call either one with a sized reply buffer.
		/// </summary>
		[DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = CallingConvention.Cdecl)]
		private static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string cmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder result, int length);

		/// <summary>
		/// Connection and status export go through this library, while the CMBs are made through
		/// insight.
		/// </summary>
		[DllImport("spdqdll.dll", EntryPoint = "doSpdqCmd", CallingConvention = CallingConvention.Cdecl)]
		private static extern void doSpdqCmd([MarshalAs(UnmanagedType.LPWStr)] string cmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder result, int length);

		/// <summary>
		/// A unique temp root for each test instance, deleted with everything under it in Dispose.
		/// </summary>
		private readonly string _dir;
		/// <summary>
		/// The printer's folder, named by its address; the downloaded files and the status file
		/// both land here.
		/// </summary>
		private readonly string _printer;
		private readonly Form _form;
		private readonly ButtonPanelControl _buttons;
		private readonly PrinterPackingControl _pack;
		/// <summary>
		/// The same status subject the pack control imports, so filling it in ReadStatus is how the
		/// control sees the printer's state.
		/// </summary>
		private readonly ModelerStatusData _status;

		static PrinterPackingTests()
		{
			// PackMethod reads the program's build number from the entry assembly, which RaldezaTests makes.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RaldezaTests).TypeHandle);
		}

		public PrinterPackingTests()
		{
			// The GUID suffix keeps repeated or parallel runs from sharing a folder.
			_dir = Path.Combine(Path.GetTempPath(), "pack010-" + Guid.NewGuid().ToString("N"));
			EngineTests.SetPrinters(Path.Combine(_dir, "printers"));
			_printer = Path.Combine(_dir, "printers", "127.0.0.1");
			Directory.CreateDirectory(_printer);
			Engine(doInsightCmd, "setVar modelerType sst1230");

			_form = new Form();
			// A fixed client size gives the docked pack view the same area on every run.
			_form.ClientSize = new System.Drawing.Size(700, 520);
			_form.Controls.Add(new RaldezaStatusBar());
			_buttons = new ButtonPanelControl();
			_buttons.Dock = DockStyle.Bottom;
			_form.Controls.Add(_buttons);
			_pack = new PrinterPackingControl();
			_pack.Dock = DockStyle.Fill;
			_form.Controls.Add(_pack);

			// Order matters: the pack control exports its subjects into the list first, then both
			// the button panel and the pack control import from the full list.
			ArrayList subjects = new ArrayList();
			ModelerInfo modelerInfo = new ModelerInfo();
			LayerResolution layerResolution = new LayerResolution();
			layerResolution.SetLayerResolution(this, "0.010");
			_status = new ModelerStatusData();
			subjects.Add(new DisplayUnits());
			subjects.Add(new RandDOptions());
			subjects.Add(layerResolution);
			subjects.Add(modelerInfo);
			subjects.Add(_status);
			_pack.ExportSubjects(subjects);
			_buttons.ImportSubjects(subjects);
			_pack.ImportSubjects(subjects);
			// Puts the button panel in its pack context, the one the Download and Clear clicks
			// below run in.
			_buttons.Context = CommandContext.PackOpt;
			_form.Show();
			// Pumps pending messages so handles and layout exist before the modeler info changes
			// below are raised.
			Application.DoEvents();

			// Set only after the form is shown; the address matches the printer folder's name, so
			// downloads go into _printer.
			modelerInfo.SetModelerName(this, "printer01");
			modelerInfo.SetModelerIP(this, "127.0.0.1");
			modelerInfo.SetModelerType(this, "sst1230");
			modelerInfo.SetModelerStatus(this, "Idle");
		}

		public void Dispose()
		{
			// The form and its controls are disposed before the temp folder they worked in is
			// deleted.
			_form.Dispose();
			Directory.Delete(_dir, true);
		}

		private delegate void EngineCmd(string cmd, StringBuilder result, int length);

		private static string Engine(EngineCmd engine, string cmd)
		{
			// Leaves room for a 1024-character reply and passes that capacity as the limit.
			StringBuilder result = new StringBuilder(1024);
			engine(cmd, result, result.Capacity);
			return result.ToString();
		}

		// The printer's status file, an idle Dimension with machine block lines
		private void WriteStatus(string machine)
		{
			// Each line sets one machineStatus section. The machine text fills the mariner
			// section, which lets the maintenance test supply odometer and interval pairs while
			// the other sections stay empty.
			File.WriteAllText(Path.Combine(_printer, "status"),
				"set machineStatus(general) {-modelerType sst1230 -modelerStatus {Idle} -modCount 1};\n" +
				"set machineStatus(cassette) {};\nset machineStatus(previousJob) {};\nset machineStatus(currentJob) {};\n" +
				"set machineStatus(queue) {};\nset machineStatus(mariner) {" + machine + "};\n");
		}

		// The printer's status as the program gets it: status XML in the ModelerStatusData subject
		private DataSet ReadStatus()
		{
			string xml = Path.Combine(_dir, "status.xml");
			// An empty reply means the command succeeded, which every Assert.Equal("") on an
			// engine call relies on.
			Assert.Equal("", Engine(doSpdqCmd, "makeConnection 127.0.0.1"));
			Assert.Equal("", Engine(doSpdqCmd, "raldeza_saveXmlStatus {" + xml + "}"));
			using (FileStream fs = File.OpenRead(xml))
			{
				// The stream is closed once the subject has taken the status; a false return fails
				// the test.
				Assert.True(_status.SetDataSetFromXMLStream(this, fs));
			}
			return _status.DataSet;
		}

		// A CMB made by Process STL from the test block (2 x 1.5 x 0.5 in)
		private string MakeCmb(string name)
		{
			string stl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "PrinterPacking", "block.stl");
			string cmb = Path.Combine(_dir, name + ".cmb");
			Assert.Equal("", Engine(doInsightCmd, "openSTL {" + stl + "}"));
			// processSTL writes the CMB from the STL opened on the line before, so openSTL must
			// come first. Both parts come from the same STL.
			Assert.Equal("", Engine(doInsightCmd, "processSTL {" + cmb + "}"));
			return cmb;
		}

		// Save As without its dialog: the pack merged into path with the pack's comment
		private void SavePack(string path)
		{
			// Reflection reaches the two private steps that Save As would run. The comment is
			// built first and passed as the second argument to SaveAndUpdatePack.
			MethodInfo build = typeof(PrinterPackingControl).GetMethod("buildCmbComment", BindingFlags.NonPublic | BindingFlags.Instance);
			MethodInfo save = typeof(PrinterPackingControl).GetMethod("SaveAndUpdatePack", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True((bool)save.Invoke(_pack, new object[] { path, build.Invoke(_pack, null) }));
		}

		[Fact]
		public void PackOfTwoPartsIsDownloadedIntoThePrintersQueue()
		{
			WriteStatus("");
			Assert.True(_pack.AddToPack(MakeCmb("left"), 1, -1));
			Assert.True(_pack.AddToPack(MakeCmb("right"), 1, -1));
			Assert.Equal(2, _pack.getPackCount());
			_pack.Controls.Find("cmbComment", true)[0].Text = "Cube and bar";

			// the selected part dragged past the grid's left edge stops at the edge
			Control view = _pack.Controls.Find("goView1", true)[0];
			// The fallback start point if nothing is selected; otherwise it is the center of the
			// last node the loop visits.
			System.Drawing.PointF from = new System.Drawing.PointF(5, 5);
			foreach (Northwoods.Go.GoObject node in ((Northwoods.Go.GoView)view).Selection.Backwards)
				from = node.Center;
			// The protected mouse handlers are invoked directly. The press lands on the part and
			// the release is 1000 pixels to its left, far past the grid's left edge.
			MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
			MethodInfo mouseUp = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
			mouseDown.Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)from.X, (int)from.Y, 0) });
			mouseUp.Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)from.X - 1000, (int)from.Y, 0) });
			// Each part's first bounding-box coordinate must stay at or above zero after the drag.
			PackMethods.PackMethod parts = (PackMethods.PackMethod)typeof(PrinterPackingControl).GetField("_pm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_pack);
			Assert.True(parts.BBoxAt(0)[0, 0] >= 0 && parts.BBoxAt(1)[0, 0] >= 0);

			// two downloads in a row: two jobs, each with a file of its own
			((Button)_buttons.Controls.Find("bcDownload", true)[0]).PerformClick();
			((Button)_buttons.Controls.Find("bcDownload", true)[0]).PerformClick();

			// The wildcard also counts suffixed CMB names, so a count of two shows the second
			// download did not replace the first.
			Assert.Equal(2, Directory.GetFiles(_printer, "*.cmb*").Length);
			// QueueItem is the table the status XML makes from the queue section; row 1 is the
			// second job.
			DataTable queue = ReadStatus().Tables["QueueItem"];
			Assert.Equal(2, queue.Rows.Count);
			// one job holding both parts, named after their STL
			Assert.Equal(new string[] { "block.stl", "block.stl" }, queue.Rows[1]["pack"].ToString().Split(','));

			// the saved pack re-added alone and saved again keeps its comment once
			string saved = Path.Combine(_dir, "saved.cmb.gz");
			SavePack(saved);
			((Button)_buttons.Controls.Find("bcClear", true)[0]).PerformClick();
			// The saved file is added back on its own after Clear empties the pack.
			Assert.True(_pack.AddToPack(saved, 1, -1));
			SavePack(Path.Combine(_dir, "resaved.cmb.gz"));
			// CmbInfo reads the comment back with a prefix of five exclamation marks. The text
			// appears once, so the re-save did not add it a second time.
			Assert.Equal("!!!!!Cube and bar", new PackMethods.CmbInfo(Path.Combine(_dir, "resaved.cmb.gz"), false, -1).comment.ToString());
		}

		// CheckPMConditions after a download: the alert shows the due part marked, or does not show.
		[Theory]
		[InlineData("-tipWipeOdometer 520 -tipWipeInterval 500", true)]
		[InlineData("-tipWipeOdometer 120 -tipWipeInterval 500", false)]
		public void MaintenanceAlertShowsTheDueParts(string tipWipe, bool due)
		{
			// The cover, at 20 of 500, is far from due in both cases; only the wipe values vary.
			// 520 of 500 is past the interval, and 120 of 500 is not.
			WriteStatus("-tipCoverOdometer 20 -tipCoverInterval 500 " + tipWipe);
			ReadStatus();

			// coverMarked starts true, so if the alert shows, the assert only passes when the form
			// really leaves the cover unchecked.
			bool shown = false, wipeMarked = false, coverMarked = true;
			// A WinForms Timer ticks on this thread's message loop, so it can find and close the
			// alert while CheckPMConditions is still inside its call.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					// The alert is matched by its type name and must be visible.
					if (f.GetType().Name == "PMAlertForm" && f.Visible)
					{
						timer.Stop();
						shown = true;
						wipeMarked = ((RadioButton)f.Controls.Find("rbTipWipe", true)[0]).Checked;
						coverMarked = ((RadioButton)f.Controls.Find("rbTipCover", true)[0]).Checked;
						// The radio buttons are read before the alert is closed.
						f.Close();
						return;
					}
				}
			};
			timer.Start();
			try
			{
				// The job path is passed as is; no file is created there before the call.
				typeof(PrinterPackingControl).GetMethod("CheckPMConditions", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(_pack, new object[] { Path.Combine(_dir, "job.cmb.gz") });
			}
			finally
			{
				// Disposed in finally, so a throwing invoke does not leave the timer running into
				// the next test.
				timer.Dispose();
			}

			// When nothing is due, only the absence of the alert is checked.
			Assert.Equal(due, shown);
			if (due)
			{
				Assert.True(wipeMarked);
				Assert.False(coverMarked);
			}
		}
	}
}
