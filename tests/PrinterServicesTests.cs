/*
 * Tests the printer services control hosted on a shown form against a temporary printer folder.
 * The constructor writes an idle status file, points EngineTests.SetPrinters at the folder,
 * connects through Spdqcmdnet and moves the current directory into the folder before building the
 * form, so the control's file reads and writes land there. Tests press the control's buttons by
 * name; OnNextDialog arms a polling timer beforehand to handle the modal dialog a click opens.
 * Dispose undoes the setup in reverse: timer, form, current directory, then the folder.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PrinterServices;
using Xunit;

namespace Tests
{
	// The services tab of the current printer, a folder of the printer stand-in, as Form1 joins it.
	public class PrinterServicesTests : IDisposable
	{
		private readonly string _dir;
		private readonly string _printer;
		private readonly string _cwd;
		private readonly Form _form;
		private readonly PrinterServicesControl _services;
		private Control _history;
		private Timer _timer;

		public PrinterServicesTests()
		{
			// The GUID suffix gives each test instance its own folder, so runs never see each
			// other's files.
			_dir = Path.Combine(Path.GetTempPath(), "ps014-" + Guid.NewGuid().ToString("N"));
			// The subfolder is named after the address that makeConnection uses below.
			_printer = Path.Combine(_dir, "127.0.0.1");
			Directory.CreateDirectory(_printer);
			// A minimal status with only the general section filled in, reporting an idle modeler.
			File.WriteAllText(Path.Combine(_printer, "status"),
				"set machineStatus(general) {-modelerType sst1230 -modelerStatus {Idle} -modCount 1};\n" +
				"set machineStatus(cassette) {};\nset machineStatus(previousJob) {};\nset machineStatus(currentJob) {};\n" +
				"set machineStatus(queue) {};\nset machineStatus(mariner) {};\n");
			EngineTests.SetPrinters(_dir);
			StringBuilder result = new StringBuilder(256);
			// An empty reply counts as a made connection; the assertion stops the test before any
			// UI is built if it fails.
			Spdqcmdnet.doSpdqCmd("makeConnection 127.0.0.1", result, result.Capacity);
			Assert.Equal("", result.ToString());
			// Saved so Dispose can restore it; the history export writes printer01.txt into the
			// current directory, which is why the test reads it from _dir.
			_cwd = Environment.CurrentDirectory;
			Environment.CurrentDirectory = _dir;

			_form = new Form();
			_form.Controls.Add(new RaldezaStatusBar());
			_form.Controls.Add(new ButtonPanelControl());
			_services = new PrinterServicesControl();
			// Keeps the control the tab passes when the history expands, and null when it
			// collapses; the job history test finds its grid there.
			_services.ResizePrinterHistoryEvent += delegate(bool expand, string title, Control control) { _history = expand ? control : null; };
			_form.Controls.Add(_services);
			// The modeler name printer01 is also the name of the exported history file.
			ModelerInfo info = new ModelerInfo();
			info.SetModelerName(this, "printer01");
			info.SetModelerStatus(this, "Idle");
			ArrayList subjects = new ArrayList();
			subjects.Add(info);
			subjects.Add(new DisplayUnits());
			subjects.Add(new ModelerStatusData());
			_services.ExportSubjects(subjects);
			_services.ImportSubjects(subjects);
			_form.Show();
		}

		public void Dispose()
		{
			if (_timer != null)
				_timer.Dispose();
			_form.Dispose();
			Environment.CurrentDirectory = _cwd;
			Directory.Delete(_dir, true);
		}

		private void Click(string button)
		{
			((Button)_services.Controls.Find(button, true)[0]).PerformClick();
		}

		// Runs what the modal dialog the next click opens needs, then takes its accept button.
		private void OnNextDialog(Action<Form> use)
		{
			// PerformClick on a button that opens a modal dialog does not return until the dialog
			// closes, so the timer must be running before the click; the dialog's modal loop keeps
			// delivering its ticks.
			Timer timer = _timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					// Stopping first keeps a later tick from handling the same dialog again while
					// use runs or the dialog closes.
					if (open.Modal && open.AcceptButton != null)
					{
						timer.Stop();
						use(open);
						// Accepting closes the dialog, which lets the pending click return.
						open.AcceptButton.PerformClick();
						return;
					}
				}
			};
			timer.Start();
		}

		[Fact]
		public void JobHistory_ListsThePrinterJobLogAndExportsIt()
		{
			// Job 1 has every step and ends completed; job 2 has no build start or done step and
			// ends aborted.
			File.WriteAllText(Path.Combine(_printer, "joblog"),
				"$jobStartCmd {1700000000} -id 1 -name {bracket} -owner {alice} -timeEst 3600 -partTip T16 -supportTip T12 -partMatlName ABS -supportMatlName SR10 -partMatlAmt 2.5 -supportMatlAmt 1.0 -pack {bracket.stl}\n" +
				"$jobBuildStartCmd {1700000060} -id 1 -name {bracket}\n" +
				"$jobBuildDoneCmd {1700003660} -id 1 -name {bracket} -buildTime 3600 -status {completed} -partMatlAmt 2.4 -supportMatlAmt 0.9\n" +
				"$jobDoneCmd {1700003700} -id 1 -name {bracket}\n" +
				"$jobStartCmd {1700004000} -id 2 -name {gear} -owner {bob} -timeEst 1800 -partTip T16 -supportTip T12 -partMatlName ABS -supportMatlName SR10 -partMatlAmt 1.5 -supportMatlAmt 0.5 -pack {gear.stl}\n" +
				"$jobBuildDoneCmd {1700005000} -id 2 -name {gear} -buildTime 1000 -status {aborted} -partMatlAmt 0.4 -supportMatlAmt 0.1\n");
			Click("bc3DPrinterLog");

			Assert.NotNull(_history);
			// The grid's rows come back in log order, so row 0 is bracket.
			DataView log = (DataView)((DataGrid)_history.Controls.Find("dgJobLog", true)[0]).DataSource;
			Assert.Equal(2, log.Count);
			Assert.Equal("bracket", log[0]["jobName"]);
			Assert.Equal("Completed", log[0]["completionStatus"]);
			Assert.Equal("Aborted", log[1]["completionStatus"]);

			// Nothing needs filling in, so the dialog is accepted as it opens.
			OnNextDialog(delegate(Form dialog) { });
			Click("bcExportHistory");
			string text = File.ReadAllText(Path.Combine(_dir, "printer01.txt"));
			Assert.StartsWith("Job\tOwner\tStarted\tFinished\tBuild Duration (H:MM)\tEstimated Build Time (H:MM)\tStatus\tModel Tip\tModel Material\t", text);
			Assert.Contains("bracket", text);
			Assert.Contains("gear", text);
			// Job 2 worked: buildTime 1000 s is 16 min 40 s, shown as 0:16, and timeEst 1800 s is
			// 0:30.
			Assert.Contains("\t0:16\t0:30\tAborted\t", text);
		}

		[Fact]
		public void Clock_ShowsThePrinterTimeAndSetsItFromThePC()
		{
			// the printer's clock runs an hour ahead of this machine's
			File.WriteAllText(Path.Combine(_printer, "timeOffset"), "3600\n");
			string shown = null;
			// The label is read before the accept button sets the printer clock from this machine.
			OnNextDialog(delegate(Form dialog) { shown = dialog.Controls.Find("lblCurrentTime", true)[0].Text; });
			Click("bc3DPrintTime");

			// An offset of 3600 s puts the shown time about 60 minutes ahead; the range allows for
			// the time the test takes.
			Assert.InRange((DateTime.Parse(shown) - DateTime.Now).TotalMinutes, 59, 61);
			// After accepting, the stored offset should be near zero, within five seconds either
			// way.
			int offset = int.Parse(File.ReadAllText(Path.Combine(_printer, "timeOffset")).Trim(), CultureInfo.InvariantCulture);
			Assert.InRange(offset, -5, 5);
		}
	}
}
