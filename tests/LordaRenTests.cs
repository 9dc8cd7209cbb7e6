/*
 * Drives the main window through reflection to check two things: the part history it records when
 * STL files are processed, and the image capture of its model view. Each test gets its own
 * temporary folder holding copies of two sample STL files, and the folder is deleted on dispose.
 * The Field and Call helpers reach private fields and instance methods by name. ProcessTwoParts
 * processes the box and then the tetrahedron, so the history checks can read the last two entries
 * in that order. The restart test depends on a new window, built with an empty path, reading back
 * the history the first window left.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using commonnet;
using LordaRen;
using raldeza;
using Xunit;

namespace Tests
{
	// LordaRen: the part summary record that Process STL makes and the processing history, on Form1;
	// the part summary saves the model view as an image.
	public class LordaRenTests : IDisposable
	{
		private readonly string _dir;

		public LordaRenTests()
		{
			// RaldezaTests keeps the settings file out of the user's folder and gives the domain an entry assembly
			RuntimeHelpers.RunClassConstructor(typeof(RaldezaTests).TypeHandle);
			// A new GUID-named folder for each test instance keeps repeated runs from sharing STL
			// or output files.
			_dir = Path.Combine(Path.GetTempPath(), "lr003-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_dir);
			string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
			File.Copy(Path.Combine(data, "ButtonPanel", "box.stl"), Path.Combine(_dir, "box.stl"));
			File.Copy(Path.Combine(data, "raldeza", "tetra_ascii.stl"), Path.Combine(_dir, "tetra_ascii.stl"));
		}

		public void Dispose()
		{
			// The recursive delete also removes anything the tests wrote beside the copies, such
			// as the history files and the image.
			Directory.Delete(_dir, true);
		}

		static object Field(object o, string name)
		{
			// If no field has this name, GetField returns null and GetValue throws, so a renamed
			// field fails the test loudly.
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		static object Call(object o, string name, params object[] args)
		{
			// Any exception thrown inside the invoked method arrives wrapped in a
			// TargetInvocationException.
			return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		// Starts the program on box.stl and processes it, then tetra_ascii.stl
		private Form1 ProcessTwoParts()
		{
			Form1 form = new Form1(Path.Combine(_dir, "box.stl"));
			form.Show();
			// Runs the queued window messages so the form has finished loading before its private
			// controls are used.
			Application.DoEvents();
			((DisplayUnits)Field(form, "_displayUnits")).SetUnits(form, "inches");	// another test may have left mm
			// Find with searchAllChildren true also searches nested controls; index 0 throws if no
			// button has this name.
			Button process = (Button)((Control)Field(form, "_buttonPanel")).Controls.Find("bcProcessStl", true)[0];
			process.PerformClick();
			Call(form, "OpenStl", Path.Combine(_dir, "tetra_ascii.stl"));
			Assert.True(((Control)Field(Field(form, "_orientPanel"), "gbcMouseAction")).Visible);	// the new part is in orient state
			// This second click processes the tetrahedron, so the history ends with box and then
			// tetra_ascii.
			process.PerformClick();
			return form;
		}

		[Fact]
		public void HistorySavesBothProcessedPartsAsTextAndXml()
		{
			Form1 form = ProcessTwoParts();
			try
			{
				ProcessHistoryControl history = (ProcessHistoryControl)Field(form, "_processHistory");
				string txt = Path.Combine(_dir, "history.txt");
				string xml = Path.Combine(_dir, "history.xml");
				Call(history, "SaveTextFile", txt);
				Call(history, "SaveXmlFile", xml);

				string[] lines = File.ReadAllLines(txt);
				Assert.StartsWith("STL\tSize (inches)\t", lines[0]);
				// The text rows are tab-separated and print sizes with three decimals, while the
				// XML check below expects two, so each format is checked on its own.
				Assert.StartsWith("box\t(2.000, 1.000, 0.500)\t1.0\t", lines[lines.Length - 2]);
				Assert.Contains("\tsst1230\t0.010\tSolid\tSMART\t", lines[lines.Length - 2]);
				Assert.StartsWith("tetra_ascii\t(1.000, 1.000, 1.000)\t", lines[lines.Length - 1]);

				DataSet saved = new DataSet();
				saved.ReadXml(xml);
				DataRowCollection rows = saved.Tables["ProcessStl"].Rows;
				// The text file has one header line more than the XML table has rows, so both hold
				// the same entries.
				Assert.Equal(lines.Length - 1, rows.Count);
				Assert.Equal("box", rows[rows.Count - 2]["STL"]);
				Assert.Equal("(2.00, 1.00, 0.50)", rows[rows.Count - 2]["StlSize"]);
				Assert.Equal("tetra_ascii", rows[rows.Count - 1]["STL"]);
				Assert.Equal("sst1230", rows[rows.Count - 1]["Printer"]);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void PartSummarySavesTheModelViewAsAJpeg()
		{
			Form1 form = new Form1(Path.Combine(_dir, "box.stl"));
			form.Show();
			Application.DoEvents();
			try
			{
				// a window over the view that has just closed (the save dialog) is not in the picture
				Control preview = (Control)Field(form, "_printerPreview");
				Form dialog = new Form();
				dialog.FormBorderStyle = FormBorderStyle.None;
				dialog.StartPosition = FormStartPosition.Manual;
				// Places the borderless red form exactly over the preview's client area, in screen
				// coordinates.
				dialog.Bounds = preview.RectangleToScreen(preview.ClientRectangle);
				dialog.BackColor = Color.Red;
				dialog.Show();
				Application.DoEvents();
				// The red window closes just before the capture, so any red still on screen at the
				// capture point would fail the green check below.
				dialog.Close();
				string jpg = Path.Combine(_dir, "box.jpg");
				((PartSummaryControl.ScreenSaveHandler)Field(Field(form, "_partSummary"), "_screenSave"))(jpg);
				using (Bitmap image = new Bitmap(jpg))
				{
					Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
					Assert.Equal(preview.ClientSize, image.Size);
					// Samples the centre pixel. Pure red has a green channel of 0, so a value
					// above 128 means the view was captured without the closed window.
					Assert.True(image.GetPixel(image.Width / 2, image.Height / 2).G > 128, "the closed window is in the picture");
				}
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void PartSummaryInfoIsBackAfterARestart()
		{
			Form1 form = ProcessTwoParts();
			PartSummaryInfo made = (PartSummaryInfo)Field(form, "_partInfo");
			// The second window is built with an empty path and never shown, yet its history list
			// must already hold both parts.
			form.Close();

			Form1 again = new Form1("");
			try
			{
				ArrayList history = (ArrayList)Field(again, "_partHistory");
				PartSummaryInfo read = (PartSummaryInfo)history[history.Count - 1];
				Assert.Equal(Path.Combine(_dir, "tetra_ascii.stl"), read.StlPath);
				Assert.Equal(made.CmbPath, read.CmbPath);
				Assert.Equal("sst1230", read.ModelerType);
				Assert.Equal("Solid", read.PartInterior);
				Assert.Equal("SMART", read.SupportFill);
				Assert.Equal(new float[] { 1f, 1f, 1f }, read.StlSize);
				Assert.Equal(1f, read.StlScale);
				// Compared to five decimal places. The other values are checked against what the
				// first window held, so their exact numbers need not be known here.
				Assert.Equal(1.0 / 6, read.ModelMatlVolume, 5);
				Assert.Equal(made.LayerRes, read.LayerRes, 5);
				Assert.Equal(made.EstimatedBuildTime, read.EstimatedBuildTime);
				Assert.True(made.EstimatedBuildTime > TimeSpan.Zero);
				Assert.Equal(made.CompleteDate, read.CompleteDate);
				Assert.Equal("box", Path.GetFileNameWithoutExtension(((PartSummaryInfo)history[history.Count - 2]).StlPath));
			}
			finally
			{
				again.Close();
				again.Dispose();
			}
		}
	}
}
