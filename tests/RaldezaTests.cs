using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Label = System.Windows.Forms.Label;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using raldeza;
using Xunit;

namespace Tests
{
	// The program's main window (raldeza): STL report, options, settings.
	public class RaldezaTests
	{
		static RaldezaTests()
		{
			// Keep the settings file of these tests out of the user's own data folder.
			string config = Path.Combine(Path.GetTempPath(), "RaldezaTests." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(config);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
			RaldezaUtil.SetCatalystEXFlag(true);

			// xunit runs the tests in an AppDomain without an entry assembly, whose version
			// RaldezaUtil.GetUserAppDataPath reads: running an empty exe in this domain makes one.
			if (Assembly.GetEntryAssembly() == null)
			{
				AssemblyName name = new AssemblyName("RaldezaTestsEntry");
				name.Version = new Version(1, 0);
				// Saved into the config folder, where ExecuteAssembly loads it from below.
				AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, config);
				TypeBuilder tb = ab.DefineDynamicModule(name.Name, name.Name + ".exe").DefineType("Entry");
				MethodBuilder main = tb.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
				// Main only returns: running it is what matters, not what it does.
				main.GetILGenerator().Emit(OpCodes.Ret);
				tb.CreateType();
				ab.SetEntryPoint(main);
				ab.Save(name.Name + ".exe");
				// Version 1.0 set above is the version GetUserAppDataPath then reads.
				AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(config, name.Name + ".exe"));
			}
			SeedPrinters();
		}

		// The printer list of the tests that start the main window: the one printer that PrinterSelect seeds when there is
		// none, this machine (the data folder is the machine's own and may hold another run's printers).
		internal static void SeedPrinters()
		{
			string modelers = Path.Combine(RaldezaUtil.StrataDatadir, "modelers");
			Directory.CreateDirectory(modelers);
			// Overwrites whatever modeler.setup an earlier run left.
			File.WriteAllText(Path.Combine(modelers, "modeler.setup"), "{printer01} sst1230 127.0.0.1 {} {} {}\n");
		}

		static string DataDir
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(RaldezaTests).Assembly.Location), "data", "raldeza"); }
		}

		static object Field(object o, string name)
		{
			// Walks the base types, since GetField does not return private fields a base class
			// declares; a missing field throws MissingFieldException.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (f != null)
					return f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		// Runs act on the UI thread, from a timer, once found() gives a form; a modal loop keeps timers going.
		static void WhenShown(Func<Form> found, Action<Form> act)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form form = found();
				// Keeps ticking until found() gives a visible form; if none ever comes, act never
				// runs.
				if (form == null || !form.Visible)
					return;
				// Stopped and disposed before act, so a modal act does not let this timer fire
				// again.
				timer.Stop();
				timer.Dispose();
				act(form);
			};
			timer.Start();
		}

		static Form OpenForm(string typeName)
		{
			foreach (Form f in Application.OpenForms)
				if (f.GetType().Name == typeName)
					return f;
			return null;
		}

		[Theory]
		[InlineData("tetra_ascii.stl", "4", "4", "6", "0")]
		[InlineData("pyramid_open_binary.stl", "4", "5", "8", "4")]
		public void StlReportCountsTheStlOpenedFromTheCommandLine(string file, string facets, string vertices, string edges, string freeEdges)
		{
			Form1 form = new Form1(Path.Combine(DataDir, file));
			form.Show();
			Application.DoEvents();
			StlReportForm report = new StlReportForm();
			// The report reads the STL that Form1 opened, not file.
			report.populateStlReport();
			try
			{
				Assert.EndsWith(file, ((Label)Field(report, "initialStlNameValue")).Text);
				Assert.Equal(facets, ((Label)Field(report, "label12")).Text);
				Assert.Equal(vertices, ((Label)Field(report, "uniqueVerticesValue")).Text);
				Assert.Equal(edges, ((Label)Field(report, "uniqueEdgesValue")).Text);
				Assert.Equal(freeEdges, ((Label)Field(report, "freeEdgesValue")).Text);
			}
			finally
			{
				report.Dispose();
				form.Close();
			}
		}

		// Clicks OK in the Options dialog with "CMB" and the folder; gives the message box title, or null,
		// and None as result when the dialog stayed open.
		static string ClickOptionsOk(string folder, out DialogResult result)
		{
			userOptions dlg = new userOptions();
			dlg.setCmbSaveLocation("CMB");
			dlg.setCmbSaveDir(folder);
			string title = null;
			bool closed = false, stayedOpen = false;
			dlg.FormClosed += delegate { closed = true; };
			WhenShown(() => dlg, f =>
			{
				// Set up before the click, because PerformClick blocks while the message box is
				// up; this timer then closes it.
				WhenShown(() => OpenForm("MessageBoxForm"), box => { title = box.Text; box.Close(); });
				((Button)Field(dlg, "bcOK")).PerformClick();
				// A refused OK leaves the dialog open with DialogResult None; closing it here lets
				// ShowDialog return.
				stayedOpen = !closed && dlg.DialogResult == DialogResult.None;
				if (stayedOpen)
					dlg.Close();
			});
			DialogResult clicked = dlg.ShowDialog();
			dlg.Dispose();
			// Closing the dialog here makes ShowDialog return Cancel, so None is reported in its
			// place.
			result = stayedOpen ? DialogResult.None : clicked;
			return title;
		}

		[Fact]
		public void OptionsRefuseAnEmptyOrMissingCmbFolder()
		{
			System.Resources.ResourceManager rmStr = RaldezaUtil.GetStringResources();
			DialogResult result;

			Assert.Equal(rmStr.GetString("UserOptions.NoDirectory"), ClickOptionsOk("", out result));
			Assert.Equal(DialogResult.None, result);

			// A fresh GUID name in the temp folder does not exist.
			string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Assert.Equal(rmStr.GetString("UserOptions.InvalidCMBDirectoryTitle"), ClickOptionsOk(missing, out result));
			Assert.Equal(DialogResult.None, result);

			// The temp folder exists, so no message box comes and the dialog closes with OK.
			Assert.Null(ClickOptionsOk(Path.GetTempPath(), out result));
			Assert.Equal(DialogResult.OK, result);
		}

		// At the default window the controls of the 3D Printer, Options and Processing History tabs lie inside
		// their pages and each button shows its whole caption.
		[Fact]
		public void TheTabsControlsFitTheirPagesAtTheDefaultWindow()
		{
			// Without the settings file the window opens at its default size.
			File.Delete(Path.Combine(RaldezaUtil.GetUserAppDataPath(false), "CatalystEX.settings"));
			Form1 form = new Form1("");
			form.Show();
			Application.DoEvents();
			try
			{
				TabControl tabs = (TabControl)Field(form, "tabControl1");
				// The last tab page is the 3D Printer tab.
				foreach (TabPage page in new TabPage[] { tabs.TabPages[tabs.TabPages.Count - 1], (TabPage)Field(form, "tpOptions"), (TabPage)Field(form, "tpProcessHistory") })
				{
					tabs.SelectedTab = page;
					Application.DoEvents();
					AssertInside(page, page);
				}
			}
			finally
			{
				form.Close();
			}
		}

		static void AssertInside(TabPage page, Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (!c.Visible)
					continue;
				// Goes through screen coordinates, so a nested control is compared against the
				// page itself.
				Rectangle r = page.RectangleToClient(c.RectangleToScreen(c.ClientRectangle));
				Assert.True(page.ClientRectangle.Contains(r), c.Name + " " + r + " is outside " + page.ClientRectangle);
				if (c is Button)
					Assert.True(TextRenderer.MeasureText(c.Text, c.Font).Width < c.Width, c.Name + " cuts its caption " + c.Text);
				AssertInside(page, c);
			}
		}

		[Fact]
		public void SettingsComeBackAfterARestart()
		{
			string cmbDir = Path.GetTempPath();
			Form1 form = new Form1("");
			form.Show();
			Application.DoEvents();
			// Set after Show, so the size saved on close is this one.
			form.Size = new Size(900, 780);
			// Set up before the click, because the menu shows the Options dialog modally.
			WhenShown(() => OpenForm("userOptions"), f =>
			{
				userOptions dlg = (userOptions)f;
				dlg.setDialogUnits("mm");
				dlg.setCmbSaveLocation("CMB");
				dlg.setCmbSaveDir(cmbDir);
				((Button)Field(dlg, "bcOK")).PerformClick();
			});
			((ToolStripMenuItem)Field(form, "miOptions")).PerformClick();
			// Closing is what writes the settings that the next Form1 reads.
			form.Close();

			Form1 again = new Form1("");
			try
			{
				// Size and units are checked without Show: they come back when the form is built.
				Assert.Equal(new Size(900, 780), again.Size);
				Assert.Equal("mm", ((DisplayUnits)Field(again, "_displayUnits")).Units);
				Assert.Equal(cmbDir, ButtonPanelControl._buttons.CmbDir);
			}
			finally
			{
				again.Close();
				again.Dispose();
			}
		}
	}
}
