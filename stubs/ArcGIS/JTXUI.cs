// Stand-in for the host's workflow user interface (ESRI.ArcGIS.JTXUI): the application instances,
// the configuration cache, and two plain windows: frmDefineAOI (enter polygons as coordinate
// lists, one polygon a line) and frmShowSubpanel (shows a job's name and extended properties).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI
{
    /// <summary>The workflow desktop application; the host program creates it.</summary>
    public class JTXApplication : IJTXApplication
    {
        static JTXApplication s_instance;

        JTXApplication(IJTXDatabase database) { Database = database; }

        public IJTXDatabase Database { get; private set; }

        public static void Create(IJTXDatabase database) { s_instance = new JTXApplication(database); }

        public static IJTXApplication GetInstance() { return s_instance; }
    }

    /// <summary>The workflow application as seen from inside the map application.</summary>
    public class JTXArcMapApplication : IJTXApplication
    {
        JTXArcMapApplication(IJTXDatabase database) { Database = database; }

        public IJTXDatabase Database { get; private set; }

        public static IJTXApplication GetInstance(IJTXDatabase database) { return new JTXArcMapApplication(database); }
    }

    public static class ConfigurationCache
    {
        static IJTXDatabase s_database;

        public static bool IsInitialized { get { return s_database != null; } }

        public static void InitializeCache(IJTXDatabase database) { s_database = database; }

        /// <summary>The user the database knows this session by; null before the cache is initialised.</summary>
        public static string GetCurrentSystemUser()
        {
            var database = s_database as JTXDatabase;
            return database == null ? null : database.CurrentUser;
        }
    }
}

namespace ESRI.ArcGIS.JTXUI.Forms
{
    public static class CtrlAOIDefine
    {
        public enum AOIDefineMode { ADM_Interactive, ADM_Existing }
    }

    /// <summary>A base window with a body control and OK and Cancel buttons.</summary>
    public class StandInDialog : Form
    {
        protected StandInDialog(string title, Control body)
        {
            Text = title;
            ClientSize = new Size(420, 260);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(240, 225), Size = new Size(80, 26), Name = "cmdOK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(330, 225), Size = new Size(80, 26), Name = "cmdCancel" };
            body.Location = new Point(10, 10);
            body.Size = new Size(400, 205);
            Controls.AddRange(new Control[] { body, ok, cancel });
            CancelButton = cancel;
        }
    }

    public class frmDefineAOI : StandInDialog
    {
        readonly TextBox m_text;

        public frmDefineAOI(IJTXApplication application, IJTXJob job)
            : this(new TextBox { Multiline = true, Name = "txtPolygons", Text = "" }, job)
        {
        }

        frmDefineAOI(TextBox text, IJTXJob job)
            : base("Define AOI for " + (job == null ? "" : job.Name) + " (one polygon a line: x y, x y, ...)", text)
        {
            m_text = text;
        }

        public CtrlAOIDefine.AOIDefineMode DefineMode { get; set; }

        /// <summary>The polygons entered, one a non-empty line.</summary>
        public List<IPolygon> AOIList
        {
            get
            {
                return m_text.Lines.Where(l => l.Trim().Length > 0).Select(PolygonClass.Parse).ToList();
            }
        }
    }

    public class frmShowSubpanel : StandInDialog
    {
        public enum jtxJobPanelType { jtxJobPanelExtendedProperties, jtxJobPanelProperties }

        readonly ListBox m_list;

        public frmShowSubpanel(jtxJobPanelType type) : this(new ListBox { Name = "lstJob" }, type) { }

        frmShowSubpanel(ListBox list, jtxJobPanelType type) : base("Job", list)
        {
            m_list = list;
        }

        public void Attach(IJTXApplication application) { }

        public DialogResult ShowDialog(IJTXJob job)
        {
            if (job != null)
            {
                Text = "Job " + job.Name;
                m_list.Items.Add("Name: " + job.Name);
                foreach (KeyValuePair<string, string> property in job.ExtendedProperties)
                    m_list.Items.Add(property.Key + ": " + property.Value);
            }
            return ShowDialog();
        }
    }
}
