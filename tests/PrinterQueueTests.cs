/*
 * Tests the queue tab against a printer folder whose status file each test writes by hand. The
 * spdq library connects to that printer and exports its status as XML, which goes into the
 * ModelerStatusData subject the queue control imported; that is how the grid gets its rows. One
 * test checks the rows, their formatting, and that an emptied queue still leaves the queue's
 * columns. The other selects a row, clicks the down button, and reads the new job order from the
 * status file.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PrinterQueue;
using Xunit;

namespace Tests
{
	// The queue tab shows the current printer's queue from its status and moves its jobs.
	// The printer is a folder of the printer stand-in; the status reaches the panel as Form1 joins it,
	// through the ModelerStatusData subject.
	public class PrinterQueueTests : IDisposable
	{
		private readonly string _dir;
		private readonly string _status;
		private readonly Form _form;
		private readonly PrinterQueueControl _queue;
		private readonly ModelerStatusData _statusData;

		public PrinterQueueTests()
		{
			_dir = Path.Combine(Path.GetTempPath(), "pq012-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(_dir, "127.0.0.1"));
			_status = Path.Combine(_dir, "127.0.0.1", "status");
			EngineTests.SetPrinters(_dir);
			Assert.Equal("", Spdq("makeConnection 127.0.0.1"));

			_form = new Form();
			_form.Controls.Add(new RaldezaStatusBar());
			_form.Controls.Add(new ButtonPanelControl());
			_queue = new PrinterQueueControl();
			_form.Controls.Add(_queue);
			_statusData = new ModelerStatusData();
			ArrayList subjects = new ArrayList();
			subjects.Add(new ModelerInfo());
			subjects.Add(new DisplayUnits());
			subjects.Add(_statusData);
			_queue.ExportSubjects(subjects);
			_queue.ImportSubjects(subjects);
			_form.Show();
		}

		public void Dispose()
		{
			_form.Dispose();
			Directory.Delete(_dir, true);
		}

		private static string Spdq(string cmd)
		{
			StringBuilder result = new StringBuilder(512);
			// Goes through the library's Spdqcmdnet wrapper; the buffer capacity of 512 is passed
			// as the limit.
			Spdqcmdnet.doSpdqCmd(cmd, result, result.Capacity);
			return result.ToString();
		}

		// An idle printer whose queue holds the given jobs, each { -jobName .. -jobid .. -owner .. }.
		private void WriteStatus(string queue)
		{
			// Each call rewrites the whole status; the queue text fills the queue section, one
			// braced list per job.
			File.WriteAllText(_status,
				"set machineStatus(general) {-modelerType sst1230 -modelerStatus {Idle} -modCount 5 -serverTime 1700000000};\n" +
				"set machineStatus(cassette) {{ -name ABS -status active -remainingMatl 50.5 }};\n" +
				"set machineStatus(previousJob) {};\nset machineStatus(currentJob) {};\n" +
				"set machineStatus(queue) {" + queue + "};\nset machineStatus(mariner) {};\n");
		}

		// The printer's status as the status poll hands it to the panel.
		private void PollStatus()
		{
			string xml = Path.Combine(_dir, "status.xml");
			Assert.Equal("", Spdq("raldeza_saveXmlStatus {" + xml + "}"));
			using (FileStream fs = File.OpenRead(xml))
				Assert.True(_statusData.SetDataSetFromXMLStream(this, fs));
		}

		private DataView Grid()
		{
			// Called again after each poll to pick up the grid's current view.
			return (DataView)((DataGrid)_queue.Controls.Find("gcBuildQueue", true)[0]).DataSource;
		}

		private string Job(int jobid, string owner)
		{
			// Doubled braces are literal braces. {0} sets both the name suffix and the id, so 2
			// gives job2 with jobid 2; the grid shows this estimated build time as 1:00.
			return string.Format(" {{ -jobName job{0} -jobid {0} -owner {1} -submitTime 1699999000 -estimatedBuildTime 3600 -partMatlName ABS -partTotalMatl 2.5 }}", jobid, owner);
		}

		[Fact]
		public void StatusWithAndWithoutQueueRows_GridListsTheJobsOrNone()
		{
			string me = Environment.UserName;
			// The middle job has another owner and is checked at index 1.
			WriteStatus(Job(1, me) + Job(2, "bob") + Job(3, me));
			PollStatus();
			DataView grid = Grid();
			Assert.Equal(3, grid.Count);
			Assert.Equal("job2", grid[1]["jobName"]);
			Assert.Equal("bob", grid[1]["owner"]);
			Assert.Equal("1:00", grid[1]["estimatedBuildTime"]);
			Assert.False(grid.AllowEdit);

			// the queue empties: the grid is empty, with the queue's columns
			WriteStatus("");
			// A second general line with modCount 6 follows the one WriteStatus wrote, so this
			// status carries a newer count than the first poll's 5.
			File.AppendAllText(_status, "set machineStatus(general) {-modelerType sst1230 -modelerStatus {Idle} -modCount 6};\n");
			PollStatus();
			grid = Grid();
			Assert.Empty(grid);
			Assert.True(grid.Table.Columns.Contains("jobName"));
		}

		[Fact]
		public void MoveDown_ReordersThePrinterFoldersQueue()
		{
			string me = Environment.UserName;
			WriteStatus(Job(1, me) + Job(2, me) + Job(3, me));
			PollStatus();
			((ConfigDataGrid)_queue.Controls.Find("gcBuildQueue", true)[0]).Select(0);
			((Button)_queue.Controls.Find("bcQDown", true)[0]).PerformClick();

			// The move is written into the printer's status file, so the order is read from its
			// text: job 2, then job 1, then job 3.
			string status = File.ReadAllText(_status);
			Assert.True(status.IndexOf("-jobid 2") < status.IndexOf("-jobid 1"));
			Assert.True(status.IndexOf("-jobid 1") < status.IndexOf("-jobid 3"));
			// Row 0 already shows job 2 without another poll; jobid compares as a string.
			Assert.Equal("2", Grid()[0]["jobid"]);
		}
	}
}
