/*
 * Tests turn printer status files into status XML through StatusFileReader.SaveXML and read the
 * result back with DataSet.ReadXml to check tables and columns. Other cases check the status code
 * returned for an empty file and for one not in the status format. One test skips the reader and
 * builds the parsed sections in memory, calling PopulateKeys on StatusFileExtracted to check
 * derived values. Each test gets its own temporary folder, deleted on Dispose.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using StatusFileTypes;
using Xunit;

namespace Tests
{
    // StatusFileTypes: a printer status file (set machineStatus(...) {...};) read by
    // StatusFileReader and saved as the status XML that PrinterQueue, PrinterSelect and PrinterServices load into a DataSet.
    public class StatusFileTypesTests : IDisposable
    {
        private readonly string _dir;

        public StatusFileTypesTests()
        {
            // A GUID-named folder per test, so the status.xml files of different tests never
            // collide.
            _dir = Path.Combine(Path.GetTempPath(), "sft-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Fixture files are read from the data/StatusFileTypes folder under the test's base
        /// directory.
        /// </summary>
        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "StatusFileTypes", name);
        }

        /// <summary>
        /// The name, address and units passed here come back in ExtractedStatus as currentModeler
        /// and currentModelerIP; the using block disposes the reader once the status code is in
        /// hand.
        /// </summary>
        private StsFileStatus SaveXml(string statusFile, string xmlFile)
        {
            using (StatusFileReader reader = new StatusFileReader(statusFile))
            {
                return reader.SaveXML(xmlFile, "printer01", "127.0.0.1", "inches");
            }
        }

        private static DataSet ReadStatusXml(string xmlFile)
        {
            // Auto mode reads the schema from the file when it holds one and infers it otherwise;
            // the numeric and date checks go through Convert so they work whether a column comes
            // back typed or as text.
            DataSet ds = new DataSet("Status");
            ds.ReadXml(xmlFile, XmlReadMode.Auto);
            return ds;
        }

        // An idle printer with an empty queue: no queue row, so PopulateQueue's loop, the only caller of
        // the engine's isModelerPClassChar, does not run (without the engine a call turns the result
        // into ParsingError).
        [Fact]
        public void IdleStatusFile_IsSavedAsStatusXml()
        {
            string xml = Path.Combine(_dir, "status.xml");

            Assert.Equal(StsFileStatus.Success, SaveXml(DataFile("idle.status"), xml));

            DataSet ds = ReadStatusXml(xml);
            // ExtractedStatus has a single row of values derived from the status sections.
            DataRow ex = ds.Tables["ExtractedStatus"].Rows[0];
            Assert.Equal("printer01", ex["currentModeler"]);
            Assert.Equal("127.0.0.1", ex["currentModelerIP"]);
            Assert.Equal("Idle", ex["modelerState"]);
            Assert.Equal("1.2.3", ex["controllerVersion"]);
            // Idle gives 0 here; while a job builds it is 1, as the in-memory test shows.
            Assert.Equal("0", ex["queueIndexAdjust"]);
            Assert.Equal("ABS", ex["modelMaterialName"]);
            Assert.Equal("SR10", ex["supportMaterialName"]);
            Assert.Equal(50.5, Convert.ToDouble(ex["modelMatlRemainingSpool"]), 3);
            Assert.Equal(40.25, Convert.ToDouble(ex["supportMatlRemainingSpool"]), 3);
            Assert.Equal("", ex["timeRemaining"]);

            DataRow general = ds.Tables["General"].Rows[0];
            Assert.Equal("17", general["modCount"]);
            Assert.Equal("fox", general["modelerType"]);
            // serverTime is stored as Unix seconds and comes back as local time, so the expected
            // value is built from the UTC epoch and converted.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(1700000000).ToLocalTime(),
                         Convert.ToDateTime(general["serverTime"]));

            // The table named after the modelerType value holds the fields specific to that model.
            Assert.Equal("T1234", ds.Tables["fox"].Rows[0]["productSerialNumber"]);

            DataTable cassette = ds.Tables["Cassette"];
            Assert.Equal(2, cassette.Rows.Count);
            Assert.Equal("ABS", cassette.Rows[0]["name"]);
            Assert.Equal("12345", cassette.Rows[0]["serialNumber"]);
            Assert.Equal(new DateTime(2020, 1, 2), Convert.ToDateTime(cassette.Rows[1]["mfgDate"]));

            Assert.Equal("bracket", ds.Tables["MachineStatusPreviousJob"].Rows[0]["jobName"]);
            // The QueueItem table keeps its columns even with no rows.
            Assert.True(ds.Tables["QueueItem"].Columns.Contains("jobName"));
            Assert.Equal(0, ds.Tables["QueueItem"].Rows.Count);
        }

        [Fact]
        public void EmptyStatusFile_ReportsDisconnected()
        {
            string status = Path.Combine(_dir, "empty.status");
            // A status file with no content gives Disconnected rather than ParsingError.
            File.WriteAllText(status, "");

            Assert.Equal(StsFileStatus.Disconnected, SaveXml(status, Path.Combine(_dir, "status.xml")));
        }

        [Fact]
        public void FileNotInStatusFormat_ReportsParsingError()
        {
            string status = Path.Combine(_dir, "garbage.status");
            // Neither line has the set ... ; form, so parsing fails, and the missing file asserted
            // next shows that nothing is written on failure.
            File.WriteAllText(status, "-modelerType fox\nmachineStatus(general) {-modelerType fox}\n");

            Assert.Equal(StsFileStatus.ParsingError, SaveXml(status, Path.Combine(_dir, "status.xml")));
            Assert.False(File.Exists(Path.Combine(_dir, "status.xml")));
        }

        // "quantum" in the first lines: the file is read as windows-1252, not UTF-8.
        [Fact]
        public void QuantumStatusFile_IsReadAsWindows1252()
        {
            string status = Path.Combine(_dir, "quantum.status");
            // Windows-1252 writes the umlaut as a single byte that is not valid UTF-8, so the
            // owner only reads back intact if the quantum type switches the decoding.
            string text = File.ReadAllText(DataFile("idle.status"))
                .Replace("-modelerType fox", "-modelerType quantum")
                .Replace("-owner bob", "-owner J\u00fcrgen");
            File.WriteAllBytes(status, Encoding.GetEncoding(1252).GetBytes(text));
            string xml = Path.Combine(_dir, "status.xml");

            Assert.Equal(StsFileStatus.Success, SaveXml(status, xml));

            Assert.Equal("J\u00fcrgen", ReadStatusXml(xml).Tables["MachineStatusPreviousJob"].Rows[0]["owner"]);
        }

        // While a job builds, row 0 of the queue display is that job (queueIndexAdjust "1"), and its
        // remaining time and material come from the current job; the spools tally by material name,
        // a loaded spool standing in when none of its half is active.
        [Fact]
        public void BuildingStatus_ExtractsCurrentJobAndActiveMaterials()
        {
            // Worked: elapsedBuildTime 600 of estimatedBuildTime 3600 leaves a timeRemaining of
            // 3000, and startTime passes through as startTimeRaw.
            StatusFileGeneral general = new StatusFileGeneral(
                "-modelerType fox -modelerStatus Building -elapsedBuildTime 600 -startTime 1699999000 -serverTime 1700000000");
            // The model side has no active spool, so the loaded ABS gives the name, and both ABS
            // spools add up to 20 + 10.5 = 30.5; on the support side the active SR10 wins over the
            // loaded SR30, giving 30.
            StatusFileCassette cassette = new StatusFileCassette(
                "{ -name ABS -status loaded -remainingMatl 20 } { -name ABS -status idle -remainingMatl 10.5 }" +
                " { -name SR10 -status active -remainingMatl 30 } { -name SR30 -status loaded -remainingMatl 5 }");
            // Remaining part material is 2.5 - 1.0 = 1.5; support would be 1.0 - 1.5 = -0.5 and is
            // expected as 0.0.
            StatusFileCurrentJob current = new StatusFileCurrentJob(
                "-jobName {bracket} -estimatedBuildTime 3600 -partTotalMatl 2.5 -partConsumed 1.0 -supportTotalMatl 1.0 -supportConsumed 1.5");
            // The two null arguments are sections this case does not need, and the empty queue
            // string gives no queue rows.
            StatusFileExtracted extracted = new StatusFileExtracted(general, cassette, null, current, new StatusFileQueue(""), null);

            Assert.Equal(StsFileStatus.Success, extracted.PopulateKeys("printer01", "127.0.0.1"));

            Assert.Equal("1", extracted.ValueByName("queueIndexAdjust"));
            Assert.Equal("bracket", extracted.ValueByName("partName"));
            Assert.Equal(3000, extracted.IntValueByName("timeRemaining"));
            Assert.Equal(1699999000, extracted.IntValueByName("startTimeRaw"));
            Assert.Equal("ABS", extracted.ValueByName("modelMaterialName"));
            Assert.Equal(30.5, extracted.DoubleValueByName("modelMatlRemainingSpool"), 3);
            Assert.Equal("SR10", extracted.ValueByName("supportMaterialName"));
            Assert.Equal(30.0, extracted.DoubleValueByName("supportMatlRemainingSpool"), 3);
            Assert.Equal(1.5, extracted.DoubleValueByName("modelMatlRemainingPart"), 3);
            Assert.Equal(0.0, extracted.DoubleValueByName("supportMatlRemainingPart"), 3);
        }
    }
}
