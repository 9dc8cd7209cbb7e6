/*
 * Tests the printer status panel with two printer folders, each seeded from an idle status file,
 * and a modeler.setup that lists only printer01 of type fox at the first address. One test opens
 * the printer list window, answers its modal Add Printer dialog from a timer, and then removes the
 * added printer, checking the setup file after each step. The other prints the box STL twice and
 * checks that both jobs and their files land only in the first printer's folder. Dispose stops the
 * panel's status work before the form goes, deletes the temp folder and reseeds the printers
 * through RaldezaTests.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PrinterSelect;
using Xunit;

namespace Tests
{
	// The printer status panel as Form1 hosts it. Printers are folders under RALDEZA_PRINTERS
	// (the engine stand-in); the panel's modeler.setup lies in the data folder RaldezaUtil names.
	public class PrinterSelectTests : IDisposable
	{
		private readonly string _dir;
		private readonly string _printers;
		private readonly Form _form;
		private readonly ButtonPanelControl _buttons;
		private readonly PrinterSelectControl _panel;
		private string _setupPath;

		public PrinterSelectTests()
		{
			RaldezaUtil.SetCatalystEXFlag(true);
			_dir = Path.Combine(Path.GetTempPath(), "ps013-" + Guid.NewGuid().ToString("N"));
			_printers = Path.Combine(_dir, "printers");
			EngineTests.SetPrinters(_printers);
			// Two printers, so the print test can show the job did not reach the second one.
			AddPrinterFolder("127.0.0.1");
			AddPrinterFolder("127.0.0.2");
			// The setup file is written at its path under RaldezaUtil.StrataDatadir, replacing
			// whatever was there.
			_setupPath = Path.Combine(Path.Combine(RaldezaUtil.StrataDatadir, "modelers"), "modeler.setup");
			// One line per printer: braced name, type, address, then three empty fields.
			File.WriteAllText(_setupPath, "{printer01} fox 127.0.0.1 {} {} {}\n");

			_form = new Form();
			_form.Controls.Add(new RaldezaStatusBar());
			_buttons = new ButtonPanelControl();
			_form.Controls.Add(_buttons);
			_panel = new PrinterSelectControl();
			_form.Controls.Add(_panel);
			ArrayList subjects = new ArrayList();
			subjects.Add(new DisplayUnits());
			_panel.ExportSubjects(subjects);
			_buttons.ImportSubjects(subjects);
			_panel.ImportSubjects(subjects);
			_form.Show();
			// The lists are filled only after the subjects are joined and the form is shown.
			_panel.initializeLists();
		}

		public void Dispose()
		{
			// Status work stops before the form and its controls are disposed.
			_panel.StopStatus();
			_form.Dispose();
			Directory.Delete(_dir, true);
			// Restores the printer list that the other test classes expect.
			RaldezaTests.SeedPrinters();
		}

		private void AddPrinterFolder(string ip)
		{
			Directory.CreateDirectory(Path.Combine(_printers, ip));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "StatusFileTypes", "idle.status"), Path.Combine(Path.Combine(_printers, ip), "status"));
		}

		// Runs action while a modal window titled title is up and answers it through answer.
		private static void WhileModal(string title, Action<Form> answer, Action action)
		{
			// A WinForms Timer ticks on the message loop the modal dialog runs inside action, so
			// answer is called while action is still blocked. The timer stops before answering, so
			// it does not fire again.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.Text == title && form.Visible)
					{
						timer.Stop();
						answer(form);
						return;
					}
				}
			};
			timer.Start();
			action();
			timer.Stop();
			timer.Dispose();
		}

		private static Control Find(Control parent, string name)
		{
			return parent.Controls.Find(name, true)[0];
		}

		private static void ClickButton(Form form, string text)
		{
			foreach (Control control in form.Controls)
			{
				// Mnemonic ampersands are stripped, so &OK matches OK. Only the form's direct
				// children are searched, and nothing happens if no button matches.
				if (control is Button && control.Text.Replace("&", "") == text)
				{
					((Button)control).PerformClick();
					return;
				}
			}
		}

		[Fact]
		public void PrinterListAddsByIPAndRemovesFromModelerSetup()
		{
			_panel.LaunchManage3DPrinterWindow(false);
			// The list window is found among the open forms; if there are several, the last
			// PrinterListForm wins.
			Form list = null;
			foreach (Form form in Application.OpenForms)
			{
				if (form is PrinterListForm)
					list = form;
			}

			// Add: the type is read from the printer at the address
			WhileModal("Add Printer", delegate(Form dlg)
			{
				// The dialog's text boxes are taken in Controls order; the first gets the name and
				// the second the address.
				TextBox[] boxes = new TextBox[3];
				int i = 0;
				foreach (Control control in dlg.Controls)
				{
					if (control is TextBox)
						boxes[i++] = (TextBox)control;
				}
				boxes[0].Text = "printer02";
				boxes[1].Text = "127.0.0.2";
				ClickButton(dlg, "OK");
			}, delegate { ((Button)Find(list, "btnAdd")).PerformClick(); });
			Assert.Contains("{printer02} fox 127.0.0.2 ", File.ReadAllText(_setupPath));

			// Remove
			ListView lv = (ListView)Find(list, "lvPrinters");
			// The item is found by its key, printer02.
			lv.Items.Find("printer02", false)[0].Selected = true;
			((Button)Find(list, "btnDelete")).PerformClick();
			Assert.DoesNotContain("printer02", File.ReadAllText(_setupPath));
			// Removing printer02 leaves the printer01 line in place.
			Assert.Contains("{printer01} fox 127.0.0.1", File.ReadAllText(_setupPath));
			list.Close();
		}

		[Fact]
		public void PrintQueuesJobOnCurrentPrinter()
		{
			string stl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "ButtonPanel", "box.stl");
			System.Text.StringBuilder result = new System.Text.StringBuilder(512);
			// The STL is opened in the engine before Print; the reply is not checked.
			Module1Insight.doInsightCmd("openSTL {" + stl + "}", result, result.Capacity);
			_buttons.StlPath = stl;
			_buttons.CmbDir = _dir;

			((Button)Find(_buttons, "bcPrint")).PerformClick();
			((Button)Find(_buttons, "bcPrint")).PerformClick();

			// printed twice: two jobs, each with a file of its own
			string folder = Path.Combine(_printers, "127.0.0.1");
			// Each job file is named with its job id before the model name, so the two prints do
			// not share a file.
			Assert.True(File.Exists(Path.Combine(folder, "1-box.cmb")));
			Assert.True(File.Exists(Path.Combine(folder, "2-box.cmb")));
			Assert.Contains("-jobName box.stl -jobid 2", File.ReadAllText(Path.Combine(folder, "status")));
			// The second printer's status never mentions the job, so both prints went only to the
			// printer listed in modeler.setup.
			Assert.DoesNotContain("box.stl", File.ReadAllText(Path.Combine(Path.Combine(_printers, "127.0.0.2"), "status")));
		}
	}

	/// <summary>
	/// A DllImport of insight.dll's doInsightCmd with the same marshalling as the other test
	/// classes, used here to open the STL before printing.
	/// </summary>
	internal static class Module1Insight
	{
		[System.Runtime.InteropServices.DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern void doInsightCmd([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string cmd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] System.Text.StringBuilder result, int length);
	}
}
