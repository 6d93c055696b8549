// Stand-in for the map application (InstallDir\bin\ArcMap.exe "MAP"): a window that shows the map
// document it opened and ends when it is closed (or on Escape). It registers in the running
// applications table of AppROTClass (a file in the temp folder, so that it needs no library beside
// it) and answers the framework stand-in's calls on a loopback socket: the document, the command
// bars, the templates and the workflow extension, which prints what it is given and what it
// prepares, writes that into the map, and saves the map when the window closes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace ArcMapStandIn
{
    class MapWindow : Form
    {
        const string ExtensionName = "Web Based Job Tracking Analyst";

        readonly TextBox m_view = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, Name = "txtMap" };
        readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        List<string> m_lines = new List<string>();
        string m_path;
        bool m_dirty;
        volatile bool m_loaded;

        public MapWindow(string path)
        {
            ClientSize = new Size(480, 320);
            Controls.Add(m_view);
            Open(path);
            Shown += (s, e) => m_loaded = true;
            // Escape closes the window too, for a display without a window manager
            KeyPreview = true;
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                    Close();
            };
            FormClosing += (s, e) =>
            {
                if (m_dirty && m_path != null)
                    File.WriteAllLines(m_path, m_lines);
            };
        }

        void Open(string path)
        {
            m_path = path;
            m_lines = path != null && File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            m_dirty = false;
            Show(path == null ? "Untitled" : path);
        }

        void Show(string title)
        {
            Text = "Map - " + title;
            m_view.Text = string.Join(Environment.NewLine, m_lines);
        }

        static void Print(string line)
        {
            Console.WriteLine("map application: " + line);
        }

        /// <summary>Answers one call; runs on the window's thread.</summary>
        public string Answer(string[] call)
        {
            switch (call[0])
            {
                case "PROCESS":
                    return "OK";
                case "FIND":
                    return m_loaded ? "OK" : "ERR\tnot loaded yet";
                case "EXECUTE":
                    Print("command " + call[1] + " executed");
                    m_lines.Add("command=" + call[1]);
                    m_dirty = true;
                    Show(m_path);
                    return "OK";
                case "TEMPLATES":
                    string templates = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..", "Templates");
                    return "OK\t" + string.Join("|", Directory.GetFiles(templates, "*.mxt"));
                case "NEW":
                    Open(null);
                    m_lines = File.ReadAllLines(call[1]).ToList();
                    Show("Untitled");
                    return "OK";
                case "OPEN":
                    Open(call[1]);
                    Print("opened " + call[1]);
                    return "OK";
                case "CLEAN":
                    m_dirty = false;
                    return "OK";
                case "EXTENSION":
                    return "OK\t" + (call[1] == ExtensionName ? "1" : "0");
                case "SETVALUE":
                    m_values[call[1]] = call.Length > 2 ? call[2] : "";
                    Print("extension given " + call[1] + " = " + m_values[call[1]]);
                    return "OK";
                case "PREPARE":
                    return Prepare();
            }
            return "ERR\tunknown call " + call[0];
        }

        /// <summary>A map with a line "repoint=fail" cannot be repointed unless the step says norepoint.</summary>
        string Prepare()
        {
            string value;
            if (m_lines.Contains("repoint=fail") && !(m_values.TryGetValue("NoRepoint", out value) && value == "True"))
            {
                Print("could not repoint " + m_path);
                return "ERR\trepoint\tThe map's data could not be repointed";
            }
            string options = string.Join(";", m_values.Select(v => v.Key + "=" + v.Value));
            m_lines.RemoveAll(l => l.StartsWith("prepared="));
            m_lines.Add("prepared=" + options);
            m_dirty = true;
            Show(m_path);
            Print("extension prepared " + m_path + " with " + options);
            return "OK";
        }
    }

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var window = new MapWindow(args.Length > 0 ? args[0] : null);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The running applications table of ESRI.ArcGIS.Framework.AppROTClass
            string rotFolder = Path.Combine(Path.GetTempPath(), "approt");
            Directory.CreateDirectory(rotFolder);
            string rotFile = Path.Combine(rotFolder, Process.GetCurrentProcess().Id.ToString());

            var thread = new Thread(() =>
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        string line = new StreamReader(stream).ReadLine() ?? "";
                        string answer;
                        try
                        {
                            answer = (string)window.Invoke(new Func<string[], string>(window.Answer), new object[] { line.Split('\t') });
                        }
                        catch (Exception ex)
                        {
                            answer = "ERR\t" + ex.Message;
                        }
                        var writer = new StreamWriter(stream);
                        writer.WriteLine(answer);
                        writer.Flush();
                    }
                }
            }) { IsBackground = true };

            window.HandleCreated += (s, e) =>
            {
                thread.Start();
                File.WriteAllText(rotFile, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            };
            Application.Run(window);
            File.Delete(rotFile);
        }
    }
}
