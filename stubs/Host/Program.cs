// Stand-in for the host application: it does the host's part and no more. It writes the registry
// values that the steps read (install folders in stubs/install), loads the database file, creates
// the step class named on its command line from the JTXDesktopSteps assembly, calls it as the host
// does, prints what comes back, and saves the database after a run or an import.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI;
using Microsoft.Win32;

namespace JTXHost
{
    /// <summary>
    /// Main takes an optional --db file (otherwise the sample database), writes the install
    /// registry values, then loads the database and makes it active before Run dispatches the
    /// command. Only the run and import commands save the database back. A missing command, an
    /// unknown command or an unknown replicate operation prints the usage and returns 2.
    /// </summary>
    public static class Program
    {
        const string Usage = @"usage: JTXHost [--db FILE] COMMAND
  register | unregister
  describe STEP
  validate STEP ARGS...
  edit STEP ARGS...
  run STEP JOBID ARGS...
  export STEP FILE ARGS...
  import STEP FILE
  ask ""QUESTION"" ""RESPONSES""
  replicate export URL | export-since URL DATE | import URL FILE [--merge] | nodes URL | delete-info URL | cleanup URL FILE";

        static readonly Assembly Steps = typeof(JTXDesktopSteps.LaunchArcMap).Assembly;

        /// <summary>The stubs/ folder, found above the folder the host was built into.</summary>
        public static string StubsFolder
        {
            get
            {
                string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
                while (!Directory.Exists(Path.Combine(folder, "stubs", "sample")))
                    folder = Path.GetDirectoryName(folder);
                return Path.Combine(folder, "stubs");
            }
        }

        /// <summary>The install folders that the steps look up: the map application's (with a trailing separator) and the workflow system's, whose Bin folder OnCreate moves into.</summary>
        public static void WriteRegistry()
        {
            string install = Path.Combine(StubsFolder, "install");
            Directory.CreateDirectory(Path.Combine(install, "Bin"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.SOFTWARE_ARCGIS_KEY))
                key.SetValue(Constants.ARCGIS_INSTALLDIR_KEY, install + Path.DirectorySeparatorChar);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.LOCALMACHINE_JTX_KEY))
                key.SetValue(Constants.INSTALLDIR_KEY, install);
        }

        [STAThread]
        public static int Main(string[] args)
        {
            string db = Path.Combine(StubsFolder, "sample", "database.xml");
            if (args.Length > 1 && args[0] == "--db")
            {
                db = args[1];
                args = args.Skip(2).ToArray();
            }
            if (args.Length == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            WriteRegistry();
            JTXDatabase database = JTXDatabase.Load(db);
            JTXDatabase.Active = database;
            JTXApplication.Create(database);
            return Run(database, args[0], args.Skip(1).ToArray());
        }

        static object[] Arguments(string[] args, int from)
        {
            return args.Skip(from).Cast<object>().ToArray();
        }

        static IJTXCustomStep CreateStep(string name, JTXDatabase database)
        {
            Type type = Steps.GetType("JTXDesktopSteps." + name, true);
            var step = (IJTXCustomStep)Activator.CreateInstance(type);
            step.OnCreate(database);
            return step;
        }

        public static int Run(JTXDatabase database, string command, string[] args)
        {
            switch (command)
            {
                case "register":
                case "unregister":
                    return Register(command == "register");
                case "describe":
                    Console.Write(CreateStep(args[0], database).ArgumentDescriptions);
                    return 0;
                case "validate":
                {
                    object[] argv = Arguments(args, 1);
                    Console.WriteLine(CreateStep(args[0], database).ValidateArguments(ref argv));
                    return 0;
                }
                case "edit":
                    foreach (object arg in CreateStep(args[0], database).InvokeEditor(0, Arguments(args, 1)))
                        Console.WriteLine(arg);
                    return 0;
                case "run":
                {
                    IJTXCustomStep step = CreateStep(args[0], database);
                    object[] argv = Arguments(args, 2);
                    if (!step.ValidateArguments(ref argv))
                    {
                        Console.WriteLine("invalid arguments");
                        return 1;
                    }
                    IJTXCustomStepFeedback feedback = new JTXCustomStepFeedback();
                    int result = step.Execute(int.Parse(args[1]), 1, ref argv, ref feedback);
                    Console.WriteLine("return: " + result);
                    database.Save();
                    return 0;
                }
                case "export":
                {
                    var step = (IJTXXMLCustomStepObject)CreateStep(args[0], database);
                    var writer = new JTXXMLStreamWriter();
                    object[] argv = Arguments(args, 2);
                    step.Serialize(writer, ref argv);
                    writer.Root.Save(args[1]);
                    Console.WriteLine("exported " + string.Join(", ", writer.Root.Elements().Select(e => e.Name.LocalName)) + " to " + args[1]);
                    return 0;
                }
                case "import":
                {
                    var step = (IJTXXMLCustomStepObject)CreateStep(args[0], database);
                    object[] argv = new object[0];
                    step.Deserialize(new JTXXMLStreamReader(XElement.Load(args[1]), database), true, ref argv);
                    database.Save();
                    Console.WriteLine("imported " + args[1]);
                    return 0;
                }
                case "ask":
                {
                    int response;
                    string note;
                    var form = (IJTXQuestionStepDropDownForm)new JTXDesktopSteps.AskQuestionDDForm();
                    string text = form.ShowQuestion(args[0], args[1], out response, out note);
                    Console.WriteLine("response: " + response);
                    Console.WriteLine("text: " + text);
                    Console.WriteLine("note: " + note);
                    return 0;
                }
                case "replicate":
                    return Replicate(args);
            }
            Console.Error.WriteLine(Usage);
            return 2;
        }

        /// <summary>Calls each class's COM (un)registration function, as the framework does, and prints the steps that it registered or removed.</summary>
        static int Register(bool register)
        {
            Type attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            foreach (Type type in Steps.GetTypes())
            {
                MethodInfo method = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.IsDefined(attribute, false));
                if (method == null)
                    continue;
                string regKey = @"HKEY_CLASSES_ROOT\CLSID\{" + type.GUID.ToString().ToUpper() + "}";
                bool before = IsRegistered(regKey);
                // Unlike .NET's own COM registration, which writes each class's CLSID entries
                // before it calls the class's registration function with this key, this stub only
                // calls the function. The before and after check therefore sees only what that
                // function writes itself.
                method.Invoke(null, new object[] { regKey });
                bool after = IsRegistered(regKey);
                if (after != before)
                    Console.WriteLine((after ? "registered " : "removed ") + type.FullName + " {" + type.GUID.ToString().ToUpper() + "}");
            }
            return 0;
        }

        static bool IsRegistered(string regKey)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(JTXUtilities.CategoryKey(regKey)))
                return key != null;
        }

        class PrintingLog : IJTXLogUtilities
        {
            public void LogMessage(int level, int id, string message)
            {
                Console.WriteLine("log: " + message);
            }
        }

        static int Replicate(string[] args)
        {
            var caller = new JTXDesktopSteps.CallJTXServer();
            caller.InitializeLogging(new PrintingLog());
            IJTXCustomStepFeedback feedback = new JTXCustomStepFeedback();
            string url = args[1];
            switch (args[0])
            {
                case "export":
                    Console.WriteLine(caller.ExportDatabase(url, feedback));
                    return 0;
                case "export-since":
                    Console.WriteLine(caller.ExportDatabaseSince(url, DateTime.Parse(args[2]), feedback));
                    return 0;
                case "import":
                    Console.WriteLine(caller.ImportDatabase(url, args.Contains("--merge"), File.ReadAllText(args[2]), feedback).ToString("o"));
                    return 0;
                case "nodes":
                    IJTXReplicationNodeSet nodes = caller.GetReplicationNodes(url, feedback);
                    if (nodes == null)
                    {
                        Console.WriteLine("null");
                        return 0;
                    }
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        IJTXReplicationNode node = nodes.get_Item(i);
                        Console.WriteLine(node.ID + " " + node.Name + " " + node.ServerURL + " parent=" + node.IsParent + " connected=" + node.IsConnected + " lastsync=" + node.LastSync.ToString("o"));
                    }
                    return 0;
                case "delete-info":
                    Console.WriteLine(caller.DeleteReplicationInfo(url));
                    return 0;
                case "cleanup":
                    Console.WriteLine(caller.CleanupReplicationOutput(url, args[2]));
                    return 0;
            }
            Console.Error.WriteLine(Usage);
            return 2;
        }
    }
}
