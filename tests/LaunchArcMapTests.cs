/*
 * Runs the LaunchArcMap step against a sample database and checks which map source is opened, what
 * is written to the job copy and the job record, and how errors are reported. It also checks that
 * export and import carry the step's records into another database. MapApplication steers the
 * launched application: CloseWhenShown lets a waiting run return, and WaitForWindow confirms a
 * window appeared. KillAll runs from Dispose after every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace JTXDesktopSteps.Tests
{
    public class LaunchArcMapTests : IDisposable
    {
        readonly string m_db = Host.Sample();

        public void Dispose()
        {
            MapApplication.KillAll();
        }

        string StoredMap(int job)
        {
            return (string)Host.Job(m_db, job).Element("mxd");
        }

        string JobMap(int job)
        {
            // Reads the working copy named Job_<id>.mxd in the jobs folder beside the database,
            // whereas StoredMap reads the copy kept in the job record.
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(m_db), "jobs", "Job_" + job + ".mxd"));
        }

        [Fact]
        public void RunOpensTheStoredMapPreparedAndStoresItBackWhenClosed()
        {
            // Queued before the run so the launched application closes and the run, which waits
            // without /nowait, can return and store the map.
            MapApplication.CloseWhenShown();
            string[] lines = Host.Run(m_db, "run", "LaunchArcMap", "1", "/aoifactor:1.5", "/guid:{0F0F0F0F-1111-2222-3333-444444444444}");

            Assert.Equal("return: 1", lines.Last());
            string stored = StoredMap(1);
            Assert.StartsWith("MAPDOCUMENT\ntitle=Job 1\n", stored);
            // The prepared line carries the job id and the /aoifactor value, and the /guid value
            // becomes the document's command line.
            Assert.Contains("prepared=JobID=1;MXDIsNew=False;AOIFactor=1.5;", stored);
            Assert.Contains("command={0F0F0F0F-1111-2222-3333-444444444444}", stored);
        }

        [Fact]
        public void EachSourceIsTakenInGetMXDSourcesOrder()
        {
            string folder = Path.GetDirectoryName(m_db);
            string empty = Directory.CreateDirectory(Path.Combine(folder, "empty")).FullName;
            // Each row pairs a source with the title its job copy must carry. The cases are a
            // shared folder, an empty shared folder that yields the template, a named stored map
            // and a map file path. With no source switch, job 3 gets the template while job 2 gets
            // its own Job_2 map.
            var cases = new[]
            {
                new { Job = "1", Arg = "/mxdfolder:" + Path.Combine(folder, "shared"), Title = "title=Shared job 1" },
                new { Job = "1", Arg = "/mxdfolder:" + empty, Title = "title=Template" },
                new { Job = "1", Arg = "/mxd:Parcels", Title = "title=Parcels" },
                new { Job = "1", Arg = "/mxd:" + Path.Combine(folder, "Roads.mxd"), Title = "title=Roads file" },
                new { Job = "3", Arg = "/nofireevents", Title = "title=Template" },
                new { Job = "2", Arg = "/nofireevents", Title = "title=Job_2" },
            };
            foreach (var c in cases)
            {
                Assert.Equal("return: 1", Host.Run(m_db, "run", "LaunchArcMap", c.Job, c.Arg, "/nowait").Last());
                // The title is the document's second line, hence Split('\n')[1].
                Assert.Equal(c.Title, JobMap(int.Parse(c.Job)).Split('\n')[1]);
                MapApplication.KillAll();
            }
        }

        [Fact]
        public void UseExistingOpensTheMapInTheRunningApplicationAndNoSaveKeepsTheStoredMap()
        {
            // Job 3 is launched without waiting so that an application is already running for
            // /useexisting.
            Assert.Equal("return: 1", Host.Run(m_db, "run", "LaunchArcMap", "3", "/nowait").Last());
            Assert.True(MapApplication.WaitForWindow("Job_3.mxd"));
            string before = StoredMap(1);

            MapApplication.CloseWhenShown("Job_1.mxd");
            Assert.Equal("return: 1", Host.Run(m_db, "run", "LaunchArcMap", "1", "/useexisting", "/nosavemxd").Last());

            // The running application opened the map, was prepared from OpenDocument and saved it on closing
            Assert.Contains("prepared=JobID=1;", JobMap(1));
            // /nosavemxd leaves the job record's map untouched even though the working copy was
            // prepared and saved.
            Assert.Equal(before, StoredMap(1));
        }

        [Fact]
        public void AMapThatCannotBeRepointedIsReplacedByABlankDocument()
        {
            XDocument database = XDocument.Load(m_db);
            // The repoint=fail line makes this stored map unrepointable, which forces the
            // blank-document path.
            database.Root.Add(new XElement("map", new XAttribute("name", "Broken"), "MAPDOCUMENT\ntitle=Broken\nrepoint=fail\n"));
            database.Save(m_db);
            Assert.Equal("return: 1", Host.Run(m_db, "run", "LaunchArcMap", "3", "/nowait").Last());
            Assert.True(MapApplication.WaitForWindow("Job_3.mxd"));

            // Only the blank document's window closes, so the run returns only once it was shown
            MapApplication.CloseWhenShown("Map - Untitled");
            Assert.Equal("return: 1", Host.Run(m_db, "run", "LaunchArcMap", "1", "/useexisting", "/mxd:Broken").Last());
        }

        [Fact]
        public void ErrorsEndWithTheirMessageAndTheErrorReturn()
        {
            string folder = Path.GetDirectoryName(m_db);
            // Each case pairs a bad source switch with the exact message box text.
            // Gui.OnMessageBox is queued before the run, and the function it returns yields the
            // text afterwards.
            var cases = new[]
            {
                new[] { "/mxdfolder:" + Path.Combine(folder, "nowhere"), "Unable to locate shared folder to store AOI path " + Path.Combine(folder, "nowhere") },
                new[] { "/mxd:Nowhere", "Unable to locate alternate repoint MXD Nowhere" },
            };
            foreach (string[] c in cases)
            {
                Func<string> message = Gui.OnMessageBox();
                Assert.Equal("return: -1", Host.Run(m_db, "run", "LaunchArcMap", "1", c[0]).Last());
                Assert.Equal(c[1], message());
            }

            // Removing the jobs folder gives the third error, whose text names both that folder
            // and the database path.
            Directory.Delete(Path.Combine(folder, "jobs"), true);
            Func<string> missing = Gui.OnMessageBox();
            Assert.Equal("return: -1", Host.Run(m_db, "run", "LaunchArcMap", "1").Last());
            Assert.Equal("Jobs Folder " + Path.Combine(folder, "jobs") + " at dataworkspace " + m_db + " cannot be found", missing());
        }

        [Fact]
        public void ExportThenImportBringsTheRecordsAndTheMapIntoAnotherDatabase()
        {
            string file = Path.Combine(Path.GetDirectoryName(m_db), "export.xml");
            // Two /taworkflow switches and one /mxd select what is exported. The target starts
            // with only a jobsPath attribute, so any workflow or map found there came from the
            // import.
            Host.Run(m_db, "export", "LaunchArcMap", file, "/taworkflow:Edit Parcels", "/taworkflow:Review Edits", "/mxd:Parcels");

            string other = Path.Combine(Path.GetDirectoryName(m_db), "other.xml");
            File.WriteAllText(other, "<database jobsPath=\"jobs\" />");
            Host.Run(other, "import", "LaunchArcMap", file);

            XElement imported = XDocument.Load(other).Root;
            Assert.Equal(new[] { "Edit Parcels", "Review Edits" }, imported.Elements("taWorkflow").Select(e => (string)e.Attribute("alias")));
            Assert.Equal("Parcels", (string)imported.Element("map").Attribute("name"));
        }
    }
}
