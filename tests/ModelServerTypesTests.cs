/*
 * Checks reading and writing of the printer list file, and the defaults of the notification
 * settings, each test in its own temporary folder. The round-trip test writes two lines and reads
 * them into a collection. It then adds a modeler, saves over the same file, reads it again and
 * compares the entries index by index. The parsing test feeds blank, short, address-less and
 * quoted lines to see which of them become entries.
 */
using System;
using System.IO;
using ModelServerTypes;
using Xunit;

namespace Tests
{
    // ModelServerTypes: the printer list modeler.setup (ModelerSetupCollection) and the
    // remote notification settings.
    public class ModelServerTypesTests : IDisposable
    {
        private readonly string _dir;

        public ModelServerTypesTests()
        {
            // A unique folder for each test instance keeps the modeler.setup files of different
            // tests apart.
            _dir = Path.Combine(Path.GetTempPath(), "mst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Compares the six fields that a setup line carries, from the name through to the
        /// materials.
        /// </summary>
        private static void AssertSameModeler(Modeler expected, Modeler actual)
        {
            Assert.Equal(expected.Name, actual.Name);
            Assert.Equal(expected.InternalModel, actual.InternalModel);
            Assert.Equal(expected.IPAddress, actual.IPAddress);
            Assert.Equal(expected.Location, actual.Location);
            Assert.Equal(expected.UDN, actual.UDN);
            Assert.Equal(expected.Materials, actual.Materials);
        }

        [Fact]
        public void ModelerSetup_IsReadExtendedWrittenAndReadBackTheSame()
        {
            string setup = Path.Combine(_dir, "modeler.setup");
            // Braced fields let a value hold spaces, as in Lab printer and Room 2, while {} stands
            // for an empty field.
            File.WriteAllLines(setup, new[]
            {
                "{modeler01} vt2l 127.0.0.1 {} {} {}",
                "{Lab printer} sst1230 127.0.0.1 {Room 2} {uuid:P1234} {ABS-M30 SR30}",
            });

            ModelerSetupCollection coll = new ModelerSetupCollection(setup);
            Assert.Equal(2, coll.ModelerList.Count);
            Modeler lab = coll.ModelerList["Lab printer"];
            Assert.Equal("sst1230", lab.InternalModel);
            Assert.Equal("Room 2", lab.Location);
            Assert.Equal("uuid:P1234", lab.UDN);
            Assert.Equal("ABS-M30 SR30", lab.Materials);

            Modeler added = new Modeler();
            added.Name = "printer02";
            added.InternalModel = "fox";
            added.IPAddress = "127.0.0.1";
            added.Location = "Hall";
            added.UDN = "";
            added.Materials = "ABS";
            coll.ModelerList.Add(added);
            // Saves to the same file it was read from, overwriting it.
            coll.SaveModelerList(setup);

            ModelerSetupCollection reread = new ModelerSetupCollection(setup);
            Assert.Equal(3, reread.ModelerList.Count);
            // Loops over the in-memory list, which now has three entries, the same count that was
            // checked for the reread list.
            for (int i = 0; i < coll.ModelerList.Count; i++)
            {
                AssertSameModeler(coll.ModelerList.GetByIndex(i), reread.ModelerList.GetByIndex(i));
            }
            // The added modeler keeps its place after the two entries that were read: index 2.
            Assert.Equal(2, reread.ModelerList.IndexOfName("printer02"));
        }

        // Lines under 5 characters are skipped, an entry without an address is left out,
        // a quoted name is one token, and a line of three tokens has empty location and UDN.
        [Fact]
        public void ModelerSetup_SkipsShortLinesAndEntriesWithoutAddress()
        {
            string setup = Path.Combine(_dir, "modeler.setup");
            File.WriteAllLines(setup, new[]
            {
                "",
                "{x}",
                "{noaddress} vt2l {} {} {} {}",
                "\"Quoted name\" fox 127.0.0.1",
            });

            ModelerSetupCollection coll = new ModelerSetupCollection(setup);

            // Of the four lines, only the quoted one becomes an entry.
            Assert.Equal(1, coll.ModelerList.Count);
            Assert.False(coll.ModelerList.ContainsName("noaddress"));
            Modeler quoted = coll.ModelerList["Quoted name"];
            Assert.Equal("fox", quoted.InternalModel);
            Assert.Equal("127.0.0.1", quoted.IPAddress);
            Assert.Equal("", quoted.Location);
            Assert.Equal("", quoted.UDN);
        }

        [Fact]
        public void NotifySettings_LoadWithDefaultSubjectPrefix()
        {
            // Built with the same arguments as the server tests use, so these defaults are the
            // ones those tests see.
            NotifySettings settings = new NotifySettings("ModelServer", false, true, null);

            Assert.Equal("3D Printer Status: ", settings.SubjectPrefix);
            Assert.Equal(1, settings.ModelerList.Count);
            // The default list holds a single asterisk entry.
            Assert.Equal("*", settings.ModelerList[0]);
        }
    }
}
