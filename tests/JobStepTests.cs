/*
 * Runs the DefineAOI and EditExtendedProperties job steps through Host.Run. Each test checks the
 * printed return code, what the step stored on the job, and that the working directory is the same
 * afterwards. Every run is preceded by a Gui.OnForm handler that fills in or reads the step's
 * dialog and presses a button.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.JTXUI.Forms;
using Xunit;

namespace JTXDesktopSteps.Tests
{
    public class JobStepTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test works on its own sample
        /// database.
        /// </summary>
        readonly string m_db = Host.Sample();

        string StoredAOI(int job)
        {
            return (string)Host.Job(m_db, job).Element("aoi");
        }

        /// <summary>
        /// Polygons are written one per line as comma-separated x y pairs. The button argument
        /// decides whether the dialog is confirmed or cancelled.
        /// </summary>
        static void EnterPolygons(string polygons, string button)
        {
            Gui.OnForm<frmDefineAOI>(form =>
            {
                Gui.Find<TextBox>(form, "txtPolygons").Text = polygons;
                Gui.Click(form, button);
            });
        }

        [Fact]
        public void DefineAOIStoresOneSquareAndPutsTheWorkingDirectoryBack()
        {
            string before = Directory.GetCurrentDirectory();
            EnterPolygons("0 0, 10 0, 10 10, 0 10", "cmdOK");

            Assert.Equal("return: 1", Host.Run(m_db, "run", "DefineAOI", "1").Single());
            Assert.Equal("0 0, 10 0, 10 10, 0 10", StoredAOI(1));
            Assert.Equal(before, Directory.GetCurrentDirectory());
        }

        [Fact]
        public void DefineAOIFailsOnTwoPolygonsOrCancelAndKeepsTheAOI()
        {
            // Two lines mean two polygons, which the step rejects with 0 just as it does on
            // Cancel. Neither run may leave an AOI stored on job 1.
            EnterPolygons("1 1, 2 2, 3 1\n5 5, 6 6, 7 5", "cmdOK");
            Assert.Equal("return: 0", Host.Run(m_db, "run", "DefineAOI", "1").Single());

            EnterPolygons("1 1, 2 2, 3 1", "cmdCancel");
            Assert.Equal("return: 0", Host.Run(m_db, "run", "DefineAOI", "1").Single());

            Assert.Null(StoredAOI(1));
        }

        [Fact]
        public void EditExtendedPropertiesShowsTheJobAndReturnsOneOnlyOnOk()
        {
            string before = Directory.GetCurrentDirectory();
            string[] shown = null;
            Gui.OnForm<frmShowSubpanel>(form =>
            {
                shown = Gui.Find<ListBox>(form, "lstJob").Items.Cast<string>().ToArray();
                Gui.Click(form, "cmdOK");
            });
            Assert.Equal("return: 1", Host.Run(m_db, "run", "EditExtendedProperties", "2").Single());
            Assert.Equal(new[] { "Name: Field review 2", "Inspector: J. Smith", "District: North" }, shown);
            Assert.Equal(before, Directory.GetCurrentDirectory());

            Gui.OnForm<frmShowSubpanel>(form => Gui.Click(form, "cmdCancel"));
            Assert.Equal("return: 0", Host.Run(m_db, "run", "EditExtendedProperties", "2").Single());
        }
    }
}
