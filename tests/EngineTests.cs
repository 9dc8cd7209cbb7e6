using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using commonnet;
using StatusFileTypes;
using Xunit;

namespace Tests
{
	// The engines (stubs/engine stand-in for insight.dll, spdqdll.dll, admindll.dll) as the code drives them:
	// printer status and queue, commands and replies, sending a job to a printer folder.
	public class EngineTests : IDisposable
	{
		private readonly string _dir;

		/// <summary>
		/// GetStatusText throwing NullReferenceException is taken to mean that no status bar exists
		/// yet, so one is made.
		/// </summary>
		static EngineTests()
		{
			// As the program starts: CatalystEX, with its one status bar (made here unless another test made it).
			RaldezaUtil.SetCatalystEXFlag(true);
			try
			{
				string msg = null;
				StatusMsgType type = StatusMsgType.Info;
				RaldezaStatusBar.GetStatusText(ref msg, ref type);
			}
			catch (NullReferenceException)
			{
				new RaldezaStatusBar();
			}
		}

		public EngineTests()
		{
			// Each test gets a new instance and so its own folder, which Dispose removes.
			_dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_dir);
			// The printer stand-in: a folder per printer address under RALDEZA_PRINTERS.
			SetPrinters(_dir);
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		// Points the printer stand-in at a folder of printers. The engines' Tcl thread sets RALDEZA_PRINTERS itself,
		// so that no poll of a printer status thread reads the environment while it changes.
		internal static void SetPrinters(string dir)
		{
			StringBuilder result = new StringBuilder(256);
			// The Tcl braces keep the path literal, so backslashes and spaces are not substituted.
			Spdqcmdnet.doSpdqCmd("set ::env(RALDEZA_PRINTERS) {" + dir + "}", result, result.Capacity);
		}

		// A Titan (not P class, so tips and materials are checked) building one job with one more queued
		// for another model tip.
		private const string BuildingStatus =
			"set machineStatus(general) {\n" +
			"    -modelerType fox\n" +
			"    -modelerStatus {Building}\n" +
			"    -modCount 4\n" +
			"    -partTip T16\n" +
			"    -supportTip T12\n" +
			"    -serverTime 1700003600\n" +
			"    -startTime 1700000000\n" +
			"    -elapsedBuildTime 3600\n" +
			"};\n" +
			"set machineStatus(cassette) {\n" +
			"    { -name ABS -status active -remainingMatl 50.5 -initialMatl 92.3 }\n" +
			"    { -name SR10 -status active -remainingMatl 40.25 -initialMatl 92.3 }\n" +
			"};\n" +
			"set machineStatus(previousJob) {\n" +
			"    -jobName {bracket} -owner bob\n" +
			"};\n" +
			"set machineStatus(currentJob) {\n" +
			"    -jobName {gear} -jobid 16 -owner alice -estimatedBuildTime 7200 -partTip T16 -supportTip T12 -partMatlName ABS -supportMatlName SR10 -partTotalMatl 10.5 -supportTotalMatl 4.25 -partConsumed 5.5 -supportConsumed 2.25 -pack {gear.stl}\n" +
			"};\n" +
			"set machineStatus(queue) {\n" +
			"    { -jobName part1 -jobid 17 -owner alice -submitTime 1699999000 -estimatedBuildTime 3600 -partTip T20 -supportTip T12 -partMatlName ABS -supportMatlName SR10 -partTotalMatl 2.5 -supportTotalMatl 1.0 -pack {a.stl,b.stl} }\n" +
			"};\n" +
			"set machineStatus(fox) {\n" +
			"    -envelopeCurrentTemp 95 -productSerialNumber T1234\n" +
			"};\n";

		[Fact]
		public void StatusWithActiveAndQueuedJob_SavesQueueWarningsRemainingAndCompletion()
		{
			string status = Path.Combine(_dir, "status");
			string xml = Path.Combine(_dir, "status.xml");
			File.WriteAllText(status, BuildingStatus);

			Assert.Equal(StsFileStatus.Success, new StatusFileReader(status).SaveXML(xml, "printer01", "127.0.0.1", "inches"));

			DataSet ds = new DataSet();
			ds.ReadXml(xml);
			DataTable queue = ds.Tables["QueueItem"];
			Assert.Equal(2, queue.Rows.Count);
			Assert.Equal("01:Active", queue.Rows[0]["warning"].ToString());
			// The queued job asks for model tip T20 while T16 is loaded.
			Assert.Equal("03:Cannot start job: Model tip mismatch.", queue.Rows[1]["warning"].ToString());

			// The building job still needs 5 + 2, the queued one 2.5 + 1 of 50.5 + 40.25.
			Assert.Equal(45.5, Convert.ToDouble(queue.Rows[0]["remainingPart"], CultureInfo.InvariantCulture), 3);
			Assert.Equal(38.25, Convert.ToDouble(queue.Rows[0]["remainingSupport"], CultureInfo.InvariantCulture), 3);
			Assert.Equal(43.0, Convert.ToDouble(queue.Rows[1]["remainingPart"], CultureInfo.InvariantCulture), 3);
			Assert.Equal(37.25, Convert.ToDouble(queue.Rows[1]["remainingSupport"], CultureInfo.InvariantCulture), 3);

			// The building job ends when its remaining hour is up, the queued one an hour (its estimate) later.
			DateTime active = Convert.ToDateTime(queue.Rows[0]["completetime"], CultureInfo.InvariantCulture);
			DateTime queued = Convert.ToDateTime(queue.Rows[1]["completetime"], CultureInfo.InvariantCulture);
			// Only the difference is checked, so the result does not depend on the clock or the
			// time zone of the written times.
			Assert.Equal(TimeSpan.FromHours(1), queued - active);
		}

		[Fact]
		public void SpdqCommand_ReplyIsCutAtLength_UnknownCommandRepliesTclError()
		{
			StringBuilder full = new StringBuilder(200);
			Spdqcmdnet.doSpdqCmd("set ::tempFileDir", full, full.Capacity);
			Assert.True(Directory.Exists(full.ToString()));

			// With length 8 the reply is cut to 7 characters, leaving room for the terminator.
			StringBuilder cut = new StringBuilder(8);
			Spdqcmdnet.doSpdqCmd("set ::tempFileDir", cut, 8);
			Assert.Equal(full.ToString().Substring(0, 7), cut.ToString());

			// A Tcl error comes back as the reply text, not as a failure.
			Spdqcmdnet.doSpdqCmd("noSuchCommand 1", full, full.Capacity);
			Assert.Equal("invalid command name \"noSuchCommand\"", full.ToString());
		}

		[Fact]
		public void SendCmb_ArrivesInPrinterFolderAndQueue_NoPrinterIsUnableToConnect()
		{
			string printer = Path.Combine(_dir, "127.0.0.1");
			Directory.CreateDirectory(printer);
			File.WriteAllText(Path.Combine(printer, "status"), BuildingStatus);
			string job = Path.Combine(_dir, "bracket.cmb");
			File.WriteAllBytes(job, new byte[] { 51, 32, 51, 32 });

			Assert.Equal(CmbSendStatus.Success, cmbUtil.sendCmb("127.0.0.1", job, "carol", "bracket pack", false));
			Assert.Equal(CmbSendStatus.UnableToConnect, cmbUtil.sendCmb("127.0.0.2", job, "carol", "bracket pack", false));

			// The job takes the next id after 16 and 17, and its file is named "<id>-<cmb name>".
			Assert.True(File.Exists(Path.Combine(printer, "18-bracket.cmb")));
			string xml = Path.Combine(_dir, "status.xml");
			Assert.Equal(StsFileStatus.Success, new StatusFileReader(Path.Combine(printer, "status")).SaveXML(xml, "printer01", "127.0.0.1", "inches"));
			DataSet ds = new DataSet();
			ds.ReadXml(xml);
			// Row 2 comes after the building job and the one already queued. modCount goes from 4
			// to 5.
			DataRow queued = ds.Tables["QueueItem"].Rows[2];
			Assert.Equal("bracket pack", queued["jobName"]);
			Assert.Equal("carol", queued["owner"]);
			Assert.Equal("18", queued["jobid"].ToString());
			Assert.Equal("5", ds.Tables["General"].Rows[0]["modCount"].ToString());
		}
	}
}
