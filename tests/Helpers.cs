using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JTXDesktopSteps.Tests
{
    /// <summary>Runs the host program in this process, on a copy of the sample database.</summary>
    static class Host
    {
        /// <summary>A fresh copy of a folder of stubs/ in the temp folder; returns the copy.</summary>
        public static string CopyOfStubs(string folder)
        {
            string from = Path.Combine(JTXHost.Program.StubsFolder, folder);
            string to = Path.Combine(Path.GetTempPath(), "jtxtest-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return to;
        }

        /// <summary>A fresh copy of stubs/sample; returns its database file.</summary>
        public static string Sample()
        {
            return Path.Combine(CopyOfStubs("sample"), "database.xml");
        }

        /// <summary>A job's element in the database file as it was saved.</summary>
        public static XElement Job(string db, int id)
        {
            return XDocument.Load(db).Root.Elements("job").Single(e => (int)e.Attribute("id") == id);
        }

        static StringWriter s_output = new StringWriter();
        static TextWriter s_synchronized = TextWriter.Synchronized(s_output);

        static int s_runs;

        /// <summary>Whether a command after the first given number of them has printed the text yet.</summary>
        public static bool HasPrinted(string text, int after)
        {
            lock (s_synchronized)
                return s_runs > after && s_output.ToString().Contains(text);
        }

        public static int Runs { get { return s_runs; } }

        /// <summary>The host's output lines for one command.</summary>
        public static string[] Run(string db, params string[] args)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            lock (s_synchronized)
            {
                s_output = output;
                s_synchronized = TextWriter.Synchronized(output);
                s_runs++;
            }
            Console.SetOut(s_synchronized);
            try
            {
                JTXHost.Program.Main(new[] { "--db", db }.Concat(args).ToArray());
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>Acts on a window once it is open, as a user would, from the window's own message loop.</summary>
    static class Gui
    {
        public static void OnForm<T>(Action<T> act) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        /// <summary>Closes the next message box; gives its text once it was shown.</summary>
        public static Func<string> OnMessageBox()
        {
            string text = null;
            OnForm<Form>(form =>
            {
                text = (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                form.Close();
            });
            return () => text;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Click(Form form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }
    }

    /// <summary>The map application stand-in's windows, run by the steps under test.</summary>
    static class MapApplication
    {
        static string Xdotool(string arguments)
        {
            var process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.Trim();
        }

        static string[] Windows(string title)
        {
            return Xdotool("search --onlyvisible --name \"" + title + "\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Whether a map application window whose title matches is shown within 30 s.</summary>
        public static bool WaitForWindow(string title)
        {
            for (int i = 0; i < 300 && Windows(title).Length == 0; i++)
                Thread.Sleep(100);
            return Windows(title).Length > 0;
        }

        /// <summary>
        /// Once the step has launched the map (its progress dialog closed), closes the map
        /// application's windows whose title matches, as a user would, until none is left; if none
        /// opens within 30 s, ends the applications so that the step returns.
        /// </summary>
        public static void CloseWhenShown(string title = "^Map - ")
        {
            int runs = Host.Runs;
            new Thread(() =>
            {
                bool closed = false;
                for (int i = 0; i < 300 && !Host.HasPrinted("progress closed", runs); i++)
                    Thread.Sleep(100);
                for (int i = 0; i < 300; i++)
                {
                    string[] windows = Windows(title);
                    if (windows.Length == 0 && closed)
                        return;
                    foreach (string window in windows)
                    {
                        Thread.Sleep(300);
                        Xdotool("key --window " + window + " Escape");
                        closed = true;
                    }
                    Thread.Sleep(100);
                }
                KillAll();
            }) { IsBackground = true }.Start();
        }

        /// <summary>Ends every running map application, without saving.</summary>
        public static void KillAll()
        {
            string folder = Path.Combine(Path.GetTempPath(), "approt");
            foreach (string file in Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0])
            {
                try
                {
                    Process.GetProcessById(int.Parse(Path.GetFileName(file))).Kill();
                }
                catch (ArgumentException)
                {
                }
                File.Delete(file);
            }
        }
    }
}
