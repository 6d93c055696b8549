using System;
using System.IO;
using System.Linq;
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
            var timer = new Timer { Interval = 100 };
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

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Click(Form form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }
    }
}
