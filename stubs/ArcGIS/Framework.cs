// Stand-in for the host's desktop framework (ESRI.ArcGIS.Framework): the running map application,
// its document, command bars and extension, reached from the step's process through the running
// applications table (one file a process in the temp folder) and a line per call over a loopback
// socket to the map application stand-in (stubs/ArcMap). The progress dialog prints its lines.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.Framework
{
    public interface IApplication
    {
        IDocument Document { get; }
        ITemplates Templates { get; }
        void NewDocument(bool selectTemplate, string templatePath);
        void OpenDocument(string path);
        IExtension FindExtensionByName(string name);
    }

    public interface IExtension
    {
        string Name { get; }
    }

    public interface IMultiThreadedApplication
    {
        int GetProcessID();
    }

    public interface IDocument
    {
        IApplication Parent { get; }
        ICommandBars CommandBars { get; }
    }

    public interface IDocumentDirty2
    {
        void SetClean();
    }

    public delegate void IDocumentEvents_OpenDocumentEventHandler();

    public interface IDocumentEvents_Event
    {
        event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
    }

    public interface ICommandBars
    {
        ICommandItem Find(object identifier, bool noRecurse, bool noCreate);
    }

    public interface ICommandItem
    {
        void Execute();
    }

    public interface ITemplates
    {
        int Count { get; }
        string this[int index] { get; }
    }

    public interface IAppROT
    {
        int Count { get; }
        AppRef this[int index] { get; }
    }

    /// <summary>The running map applications, each registered by a file named after its process id that holds its port.</summary>
    public class AppROTClass : IAppROT
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "approt");
        readonly List<AppRef> m_apps = new List<AppRef>();

        public AppROTClass()
        {
            if (!Directory.Exists(Folder))
                return;
            foreach (string file in Directory.GetFiles(Folder))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(file), out pid))
                    continue;
                try
                {
                    if (!Process.GetProcessById(pid).HasExited)
                        m_apps.Add(new AppRef(pid, int.Parse(File.ReadAllText(file).Trim())));
                }
                catch (ArgumentException)
                {
                    File.Delete(file);
                }
            }
        }

        public int Count { get { return m_apps.Count; } }
        public AppRef this[int index] { get { return m_apps[index]; } }
    }

    /// <summary>A running map application, called over its socket.</summary>
    public class AppRef : IApplication, IMultiThreadedApplication
    {
        readonly int m_pid;
        readonly int m_port;
        readonly Document m_document;

        public AppRef(int pid, int port)
        {
            m_pid = pid;
            m_port = port;
            m_document = new Document(this);
        }

        /// <summary>Sends one call; an error answer becomes a COMException, or a RepointDataException.</summary>
        internal string Call(params string[] parts)
        {
            using (var client = new TcpClient("127.0.0.1", m_port))
            using (var stream = client.GetStream())
            {
                var writer = new StreamWriter(stream) { AutoFlush = true };
                writer.WriteLine(string.Join("\t", parts.Select(p => p.Replace('\t', ' ').Replace('\n', ' '))));
                string answer = new StreamReader(stream).ReadLine() ?? "ERR\tno answer";
                string[] fields = answer.Split(new[] { '\t' }, 3);
                if (fields[0] == "OK")
                    return fields.Length > 1 ? fields[1] : "";
                if (fields.Length > 2 && fields[1] == "repoint")
                    throw new RepointDataException(fields[2]);
                throw new COMException(fields[fields.Length - 1]);
            }
        }

        public int GetProcessID() { return m_pid; }
        public IDocument Document { get { return m_document; } }

        public ITemplates Templates
        {
            get { return new Templates(Call("TEMPLATES").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)); }
        }

        public void NewDocument(bool selectTemplate, string templatePath)
        {
            // selectTemplate is ignored in this stub and the given path is always sent; in ArcMap,
            // true shows the new-document dialog so the user picks the template.
            Call("NEW", templatePath);
        }

        /// <summary>Opens the map in the application; OpenDocument is raised once it is open.</summary>
        public void OpenDocument(string path)
        {
            Call("OPEN", path);
            // Only documents opened through this method raise OpenDocument in this stub, unlike
            // ArcMap, where the event fires for any document opened.
            m_document.RaiseOpenDocument();
        }

        public IExtension FindExtensionByName(string name)
        {
            return Call("EXTENSION", name) == "1" ? new Extension(this, name) : null;
        }
    }

    class Templates : ITemplates
    {
        readonly string[] m_paths;
        public Templates(string[] paths) { m_paths = paths; }
        public int Count { get { return m_paths.Length; } }
        public string this[int index] { get { return m_paths[index]; } }
    }

    class Document : IDocument, IDocumentDirty2, IDocumentEvents_Event, ICommandBars
    {
        readonly AppRef m_app;
        public Document(AppRef app) { m_app = app; }

        public event IDocumentEvents_OpenDocumentEventHandler OpenDocument;

        internal void RaiseOpenDocument()
        {
            if (OpenDocument != null)
                OpenDocument();
        }

        public IApplication Parent { get { return m_app; } }

        /// <summary>Reading the command bars asks the application for them, so it fails while the application is not up.</summary>
        public ICommandBars CommandBars
        {
            get
            {
                m_app.Call("PROCESS");
                return this;
            }
        }

        /// <summary>Fails until the application has loaded the toolbar or command; then gives it.</summary>
        public ICommandItem Find(object identifier, bool noRecurse, bool noCreate)
        {
            // noRecurse and noCreate are ignored here; in ArcObjects they limit the search to
            // top-level items and prevent an item from being created when none is found.
            string id = (string)((UID)identifier).Value;
            m_app.Call("FIND", id);
            return new CommandItem(m_app, id);
        }

        public void SetClean()
        {
            m_app.Call("CLEAN");
        }
    }

    class CommandItem : ICommandItem
    {
        readonly AppRef m_app;
        readonly string m_id;
        public CommandItem(AppRef app, string id) { m_app = app; m_id = id; }
        public void Execute() { m_app.Call("EXECUTE", m_id); }
    }

    class Extension : IExtension, IJTXExtension4
    {
        readonly AppRef m_app;
        public Extension(AppRef app, string name) { m_app = app; Name = name; }
        public string Name { get; private set; }

        public void SetValue(string key, object value)
        {
            m_app.Call("SETVALUE", key, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        public void PrepareMXD()
        {
            m_app.Call("PREPARE");
        }
    }

    public enum esriProgressAnimationTypes
    {
        esriProgressSpinning,
        esriProgressGlobe,
        esriDownloadFile
    }

    public interface IProgressDialog2
    {
        esriProgressAnimationTypes Animation { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        void HideDialog();
    }

    public interface IProgressDialogFactory
    {
        IStepProgressor Create(object trackCancel, int hWnd);
    }

    public class ProgressDialogFactoryClass : IProgressDialogFactory
    {
        /// <summary>
        /// trackCancel and hWnd are ignored in this stub, unlike ArcObjects, where they tie the
        /// dialog to a cancel tracker and a parent window.
        /// </summary>
        public IStepProgressor Create(object trackCancel, int hWnd)
        {
            return new ProgressDialog();
        }
    }

    /// <summary>Prints a line for each step, with its position in the range.</summary>
    class ProgressDialog : IProgressDialog2, IStepProgressor
    {
        public esriProgressAnimationTypes Animation { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int MinRange { get; set; }
        public int MaxRange { get; set; }
        public int StepValue { get; set; }
        public int Position { get; set; }

        string m_message;
        public string Message
        {
            get { return m_message; }
            set
            {
                m_message = value;
                Console.WriteLine("progress [" + Position + "/" + MaxRange + "] " + Title + ": " + value.Replace(Environment.NewLine, " ").Replace("\n", " "));
            }
        }

        public void Step() { Position += StepValue; }
        public void HideDialog() { Console.WriteLine("progress closed: " + Title); }
    }
}
