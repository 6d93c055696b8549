using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JTXDesktopSteps.Tests
{
    /// <summary>Runs the host program in this process, on a copy of the sample database.</summary>
    static class Host
    {
        /// <summary>A fresh copy of stubs/sample; returns its database file.</summary>
        public static string Sample()
        {
            string from = Path.Combine(JTXHost.Program.StubsFolder, "sample");
            string to = Path.Combine(Path.GetTempPath(), "jtxtest-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return Path.Combine(to, "database.xml");
        }

        /// <summary>The host's output lines for one command.</summary>
        public static string[] Run(string db, params string[] args)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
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

        /// <summary>The window of the map application whose title matches, once it is shown; null after 30 s.</summary>
        public static string WaitForWindow(string title)
        {
            for (int i = 0; i < 300; i++)
            {
                string window = Xdotool("search --name \"" + title + "\"").Split('\n')[0];
                if (window.Length > 0)
                    return window;
                Thread.Sleep(100);
            }
            return null;
        }

        /// <summary>Closes the map application's window, as a user would, once it has opened; if it never does, ends the applications so the step returns.</summary>
        public static void CloseWhenShown(string title = "^Map - ")
        {
            new Thread(() =>
            {
                string window = WaitForWindow(title);
                Thread.Sleep(500);
                if (window == null)
                    KillAll();
                else
                    Xdotool("key --window " + window + " Escape");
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
