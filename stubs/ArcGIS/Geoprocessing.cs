// Stand-in for the host's geoprocessing and catalog API (ESRI.ArcGIS.Geoprocessing, Catalog,
// CatalogUI). A toolbox is a small text file: a "[Tool]" line a tool, then one line a parameter,
// "name|Display Name=default". Running a tool prints the tool and the values it ran with. The
// catalog browse dialog is a plain window: type a toolbox file's path, load it and pick a tool.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGPValue
    {
        string GetAsText();
        void SetAsText(string text);
    }

    public interface IGPParameter
    {
        string Name { get; }
        string DisplayName { get; }
        IGPValue Value { get; }
    }

    public interface IGPParameterEdit
    {
        IGPValue Value { get; set; }
    }

    public interface IGPMessages
    {
        int Count { get; }
        string GetMessage(int index);
        void AddMessage(string message);
    }

    public interface IGPToolbox
    {
        string PathName { get; }
        IGPTool OpenTool(string name);
    }

    public interface IGPTool
    {
        string Name { get; }
        IGPToolbox Toolbox { get; }
        IArray ParameterInfo { get; }
        void Execute(IArray paramValues, object trackCancel, object environmentManager, IGPMessages messages);
    }

    public interface IGPUtilities
    {
        IGPToolbox OpenToolboxFromString(string path);
    }

    public class GPUtilitiesClass : IGPUtilities
    {
        public IGPToolbox OpenToolboxFromString(string path)
        {
            return new GPToolbox(path);
        }
    }

    public class GPMessagesClass : IGPMessages
    {
        readonly List<string> m_messages = new List<string>();
        public int Count { get { return m_messages.Count; } }
        public string GetMessage(int index) { return m_messages[index]; }
        public void AddMessage(string message) { m_messages.Add(message); }
    }

    class GPValue : IGPValue
    {
        string m_text;
        public GPValue(string text) { m_text = text; }
        public string GetAsText() { return m_text; }
        public void SetAsText(string text) { m_text = text; }
    }

    class GPParameter : IGPParameter, IGPParameterEdit
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public IGPValue Value { get; set; }
    }

    class GPToolbox : IGPToolbox
    {
        readonly string[] m_lines;

        /// <summary>Reads the toolbox file; a missing file fails here.</summary>
        public GPToolbox(string path)
        {
            PathName = path;
            m_lines = File.ReadAllLines(path);
        }

        public string PathName { get; private set; }

        public IEnumerable<string> ToolNames
        {
            get { return m_lines.Where(l => l.StartsWith("[")).Select(l => l.Trim('[', ']', ' ')); }
        }

        public IGPTool OpenTool(string name)
        {
            int start = Array.FindIndex(m_lines, l => l.Trim() == "[" + name + "]");
            if (start < 0)
                throw new ArgumentException("No tool " + name + " in " + PathName);
            var parameters = new ArrayClass();
            foreach (string line in m_lines.Skip(start + 1).TakeWhile(l => !l.StartsWith("[")).Where(l => l.Contains("=")))
            {
                string[] nameValue = line.Split(new[] { '=' }, 2);
                string[] names = nameValue[0].Split('|');
                parameters.Add(new GPParameter { Name = names[0].Trim(), DisplayName = names[names.Length - 1].Trim(), Value = new GPValue(nameValue[1].Trim()) });
            }
            return new GPTool(name, this, parameters);
        }
    }

    class GPTool : IGPTool
    {
        public GPTool(string name, IGPToolbox toolbox, IArray parameters)
        {
            Name = name;
            Toolbox = toolbox;
            ParameterInfo = parameters;
        }

        public string Name { get; private set; }
        public IGPToolbox Toolbox { get; private set; }
        public IArray ParameterInfo { get; private set; }

        /// <summary>Prints the tool and the values it runs with, and reports them as messages.</summary>
        public void Execute(IArray paramValues, object trackCancel, object environmentManager, IGPMessages messages)
        {
            // trackCancel and environmentManager are ignored and no value is validated, so every
            // run ends with Succeeded; in ArcGIS geoprocessing, invalid parameter values make the
            // tool fail with error messages.
            var values = new List<string>();
            for (int i = 0; i < paramValues.Count; i++)
            {
                var parameter = (IGPParameter)paramValues.get_Element(i);
                values.Add(parameter.Name + "=" + parameter.Value.GetAsText());
            }
            string line = "GP tool " + Name + " ran with " + string.Join(", ", values);
            Console.WriteLine(line);
            messages.AddMessage("Executing: " + Name);
            messages.AddMessage(line);
            messages.AddMessage("Succeeded");
        }
    }
}

namespace ESRI.ArcGIS.Catalog
{
    public interface IGxObject
    {
        string Name { get; }
    }

    public interface IGxGPTool : IGxObject
    {
        IGPTool Tool { get; }
    }

    public interface IEnumGxObject
    {
        void Reset();
        IGxObject Next();
    }

    public interface IGxObjectFilter { }

    class GxGPTool : IGxGPTool
    {
        public GxGPTool(IGPTool tool) { Tool = tool; }
        public IGPTool Tool { get; private set; }
        public string Name { get { return Tool.Name; } }
    }

    class EnumGxObject : IEnumGxObject
    {
        readonly IGxObject[] m_items;
        int m_next;
        public EnumGxObject(params IGxObject[] items) { m_items = items; }
        public void Reset() { m_next = 0; }
        public IGxObject Next() { return m_next < m_items.Length ? m_items[m_next++] : null; }
    }

    /// <summary>The browse window: a toolbox path, a Load button and the toolbox's tools.</summary>
    public class GxBrowseForm : Form
    {
        readonly TextBox m_path = new TextBox { Name = "txtPath", Location = new Point(10, 10), Size = new Size(300, 22) };
        readonly ListBox m_tools = new ListBox { Name = "lstTools", Location = new Point(10, 40), Size = new Size(400, 170) };
        GPToolbox m_toolbox;

        public GxBrowseForm()
        {
            Text = "Browse for a tool";
            ClientSize = new Size(420, 260);
            var load = new Button { Text = "Load", Name = "cmdLoad", Location = new Point(320, 8), Size = new Size(90, 26) };
            load.Click += (s, e) =>
            {
                m_tools.Items.Clear();
                try
                {
                    m_toolbox = new GPToolbox(m_path.Text);
                    m_tools.Items.AddRange(m_toolbox.ToolNames.ToArray<object>());
                }
                catch (Exception ex)
                {
                    m_tools.Items.Add(ex.Message);
                }
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "cmdOK", Location = new Point(240, 225), Size = new Size(80, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Name = "cmdCancel", Location = new Point(330, 225), Size = new Size(80, 26) };
            Controls.AddRange(new Control[] { m_path, load, m_tools, ok, cancel });
            CancelButton = cancel;
        }

        public IGPTool SelectedTool
        {
            get { return m_toolbox == null || m_tools.SelectedItem == null ? null : m_toolbox.OpenTool((string)m_tools.SelectedItem); }
        }
    }
}

namespace ESRI.ArcGIS.CatalogUI
{
    using ESRI.ArcGIS.Catalog;

    public interface IGxDialog
    {
        IGxObjectFilter ObjectFilter { set; }
        bool AllowMultiSelect { set; }
        bool DoModalOpen(int parentWindow, out IEnumGxObject selection);
    }

    public class GxFilterToolsClass : IGxObjectFilter { }

    public class GxDialogClass : IGxDialog
    {
        /// <summary>
        /// Both setters drop their value in this stub, unlike ArcGIS, where the filter limits what
        /// the dialog lists and AllowMultiSelect permits several picks.
        /// </summary>
        public IGxObjectFilter ObjectFilter { set { } }
        public bool AllowMultiSelect { set { } }

        public bool DoModalOpen(int parentWindow, out IEnumGxObject selection)
        {
            // parentWindow is ignored here, and the form opens without an owner window.
            selection = null;
            using (var form = new GxBrowseForm())
            {
                if (form.ShowDialog() != DialogResult.OK || form.SelectedTool == null)
                    return false;
                selection = new EnumGxObject(new GxGPTool(form.SelectedTool));
                return true;
            }
        }
    }
}
