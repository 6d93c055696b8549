/*
 * Covers the LaunchGPTool step's argument editor and its run verb. Editor tests queue Gui.OnForm
 * handlers that read the toolbox, tool, parameter grid, licence list and attach box before
 * pressing OK. They then compare what was shown with the switches the edit verb prints. Run tests
 * compare the printed feedback and return lines, and the log attached to the job.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ESRI.ArcGIS.Catalog;
using JTXDesktopSteps.EditorForms;
using Xunit;

namespace JTXDesktopSteps.Tests
{
    public class LaunchGPToolTests
    {
        readonly string m_db = Host.Sample();

        /// <summary>
        /// Flattens the parameter grid into name=value strings from its first two columns, so a
        /// whole grid can be compared in order.
        /// </summary>
        static string[] Grid(Form form)
        {
            return Gui.Find<DataGridView>(form, "gridParameters").Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToArray();
        }

        [Fact]
        public void EditShowsTheConfiguredToolAndOkSavesASystemToolboxByName()
        {
            string toolbox = null, tool = null;
            string[] grid = null, licences = null;
            bool attach = false;
            Gui.OnForm<LaunchGPToolArgEditor>(form =>
            {
                toolbox = Gui.Find<TextBox>(form, "txtToolbox").Text;
                tool = Gui.Find<TextBox>(form, "txtTool").Text;
                grid = Grid(form);
                licences = Gui.Find<CheckedListBox>(form, "chkLicenses").CheckedItems.Cast<object>().Select(o => o.ToString()).ToArray();
                attach = Gui.Find<CheckBox>(form, "chkAttachLog").Checked;
                Gui.Click(form, "cmdOK");
            });
            // /toolbox names a system toolbox, which resolves to a .tbx file under the install
            // folder. The tool's default parameters are shown with the single /param override
            // merged in.
            string[] lines = Host.Run(m_db, "edit", "LaunchGPTool", "/toolbox:Analysis", "/tool:Buffer", "/param:buffer_distance:25 Meters", "/license:26", "/attach");

            Assert.Equal(Path.GetFullPath(Path.Combine(JTXHost.Program.StubsFolder, "install", "ArcToolbox", "Toolboxes", "Analysis.tbx")), Path.GetFullPath(toolbox));
            Assert.Equal("Buffer", tool);
            Assert.Equal(new[] { "in_features=parcels", "out_feature_class=parcels_buffer", "buffer_distance=25 Meters" }, grid);
            Assert.Equal(new[] { "Spatial Analyst" }, licences);
            Assert.True(attach);
            // OK writes the switches in a fixed order (/toolbox, /tool, /attach, /license, /param)
            // rather than the order in which they were given.
            Assert.Equal(new[] { "/toolbox:Analysis", "/tool:Buffer", "/attach", "/license:26", "/param:buffer_distance:25 Meters" }, lines);

            // A saved toolbox that can no longer be opened: the error shows, and OK keeps what was saved.
            string moved = Path.Combine(Path.GetDirectoryName(m_db), "Moved.tbx");
            // Both handlers are queued before the run: the message box one for the load error, and
            // a form one that only presses OK.
            Func<string> message = Gui.OnMessageBox();
            Gui.OnForm<LaunchGPToolArgEditor>(form => Gui.Click(form, "cmdOK"));
            // Because the tool cannot be loaded from Moved.tbx, the edit keeps /toolboxpath and
            // the other switches exactly as given.
            Assert.Equal(new[] { "/toolboxpath:" + moved, "/tool:Buffer", "/param:buffer_distance:25 Meters" },
                Host.Run(m_db, "edit", "LaunchGPTool", "/toolboxpath:" + moved, "/tool:Buffer", "/param:buffer_distance:25 Meters"));
            Assert.Equal("Could not retrieve Geoprocessing Tool from toolbox configured", message());
        }

        [Fact]
        public void BrowsePicksAnotherToolAndFillsInItsParameters()
        {
            string custom = Path.Combine(Path.GetDirectoryName(m_db), "Custom.tbx");
            // The browse handler is queued first because cmdBrowseToolbox opens that dialog from
            // inside the editor handler. It loads Custom.tbx and picks its first tool.
            Gui.OnForm<GxBrowseForm>(browse =>
            {
                Gui.Find<TextBox>(browse, "txtPath").Text = custom;
                Gui.Click(browse, "cmdLoad");
                Gui.Find<ListBox>(browse, "lstTools").SelectedIndex = 0;
                Gui.Click(browse, "cmdOK");
            });
            string[] grid = null;
            Gui.OnForm<LaunchGPToolArgEditor>(form =>
            {
                Gui.Click(form, "cmdBrowseToolbox");
                grid = Grid(form);
                Gui.Click(form, "cmdOK");
            });
            string[] lines = Host.Run(m_db, "edit", "LaunchGPTool", "/toolbox:Analysis", "/tool:Buffer");

            Assert.Equal(new[] { "job=", "format=PDF" }, grid);
            // The browsed tool's parameters replace Buffer's in the grid, and OK writes
            // /toolboxpath for the browsed file instead of /toolbox.
            Assert.Equal(new[] { "/toolboxpath:" + custom, "/tool:Export Report" }, lines);
        }

        [Fact]
        public void RunAppliesTheOverrideAndAttachesTheLog()
        {
            string custom = Path.Combine(Path.GetDirectoryName(m_db), "Custom.tbx");
            Assert.Equal(new[] { "GP tool Export Report ran with job=, format=DOCX", "return: 1" },
                Host.Run(m_db, "run", "LaunchGPTool", "2", "/toolboxpath:" + custom, "/tool:Export Report", "/param:format:DOCX"));

            // The override named Clip Features lands on clip_features, and /attach stores the run
            // log on job 2 under the name tool_job.log.
            Host.Run(m_db, "run", "LaunchGPTool", "2", "/toolbox:Analysis", "/tool:Clip", "/param:Clip Features:lots", "/attach");
            XElement attachment = Host.Job(m_db, 2).Element("attachment");
            Assert.Equal("Clip_2.log", (string)attachment.Attribute("name"));
            Assert.Contains("ran with in_features=roads, clip_features=lots, out_feature_class=roads_clip", attachment.Value);
        }

        [Fact]
        public void LicencesAndUnknownToolsStopTheRunWithTheirMessage()
        {
            // A licence that cannot be checked out gives two feedback errors and return 0. A
            // non-numeric or unknown code, and an unknown tool, each stop with their own first
            // error.
            Assert.Equal(new[] { "feedback error: Unable to check out Spatial Analyst license", "feedback error: Unable to check out enough licenses to run this step", "return: 0" },
                Host.Run(m_db, "run", "LaunchGPTool", "1", "/toolbox:Analysis", "/tool:Clip", "/license:26"));
            Assert.Equal("feedback error: Invalid License Code", Host.Run(m_db, "run", "LaunchGPTool", "1", "/toolbox:Analysis", "/tool:Clip", "/license:abc")[0]);
            Assert.Equal("feedback error: Unknown Extension", Host.Run(m_db, "run", "LaunchGPTool", "1", "/toolbox:Analysis", "/tool:Clip", "/license:999")[0]);
            Assert.Equal("feedback error: Could not retrieve Geoprocessing Tool from toolbox configured", Host.Run(m_db, "run", "LaunchGPTool", "1", "/toolbox:Analysis", "/tool:Nope")[0]);
        }
    }
}
