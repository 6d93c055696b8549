/*
 * Tests replication against a separate server process that each test starts on a free local port
 * over its own copy of the server data, and that Dispose kills. Replicate runs the host's
 * replicate verb and drops lines starting with log:. The later tests call CallJTXServer directly
 * for an empty URL, a stopped server, and a listener that accepts but never answers, where the
 * timeout comes from the registry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using Microsoft.Win32;
using Xunit;

namespace JTXDesktopSteps.Tests
{
    public class ReplicationTests : IDisposable
    {
        readonly string m_db = Host.Sample();
        readonly string m_data = Host.CopyOfStubs("server-data");
        readonly string m_url;
        readonly Process m_server;

        /// <summary>
        /// Records each feedback message so tests can count how many failures were reported.
        /// </summary>
        class Feedback : IJTXCustomStepFeedback
        {
            public readonly List<string> Messages = new List<string>();
            public void AddMessage(jtxCustomStepMessageType type, string message) { Messages.Add(message); }
        }

        static int FreePort()
        {
            // Binding to port 0 lets the system choose an unused port, and stopping the listener
            // frees it for the server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts the replacement server on a copy of its sample data folder (m_data).</summary>
        public ReplicationTests()
        {
            int port = FreePort();
            m_url = "http://127.0.0.1:" + port + "/";
            string exe = Path.Combine(JTXHost.Program.StubsFolder, "Server", "bin", "JTXServer.exe");
            m_server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + m_data + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server writes its first output line, before any test uses m_url.
            m_server.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            // Some tests kill the server themselves, and Kill on a process that has already exited
            // throws.
            if (!m_server.HasExited)
                m_server.Kill();
        }

        string[] Replicate(params string[] args)
        {
            return Host.Run(m_db, new[] { "replicate" }.Concat(args).ToArray()).Where(l => !l.StartsWith("log: ")).ToArray();
        }

        [Fact]
        public void ImportReplacesOrMergesAndExportSinceGivesOnlyNewerDocuments()
        {
            Assert.Contains("  <jobType id=\"1\" name=\"Parcel Edit\" />", Replicate("export", m_url));
            // One minute back, so the imports below count as newer. One minute ahead matches
            // nothing and exports an empty JXL element.
            string before = DateTime.Now.AddMinutes(-1).ToString("s");

            string other = Path.Combine(m_data, "other.xml");
            File.WriteAllText(other, "<JXL><jobType id=\"2\" name=\"Review\" /></JXL>");
            // Without --merge the import replaces the server's contents, which is why job type 1
            // disappears; with --merge the status is added beside job type 2.
            Replicate("import", m_url, other);
            string[] replaced = Replicate("export", m_url);
            Assert.Contains("  <jobType id=\"2\" name=\"Review\" />", replaced);
            Assert.DoesNotContain("  <jobType id=\"1\" name=\"Parcel Edit\" />", replaced);

            File.WriteAllText(other, "<JXL><status id=\"5\" name=\"Closed\" /></JXL>");
            Replicate("import", m_url, other, "--merge");
            string[] merged = Replicate("export", m_url);
            Assert.Contains("  <jobType id=\"2\" name=\"Review\" />", merged);
            Assert.Contains("  <status id=\"5\" name=\"Closed\" />", merged);

            Assert.Equal(merged, Replicate("export-since", m_url, before));
            Assert.Equal(new[] { "<JXL />" }, Replicate("export-since", m_url, DateTime.Now.AddMinutes(1).ToString("s")));
        }

        [Fact]
        public void NodesDeleteInfoAndCleanup()
        {
            // Each node line holds the id, name, URL, the parent and connected flags, and the last
            // sync time in round-trip format. A node that never synced shows DateTime.MinValue.
            Assert.Equal(new[]
            {
                "1 Head office http://127.0.0.1:8081/ parent=True connected=True lastsync=" + new DateTime(2026, 11, 30, 8, 0, 0, DateTimeKind.Utc).ToString("o"),
                "2 Field office http://127.0.0.1:8082/ parent=False connected=False lastsync=" + DateTime.MinValue.ToString("o")
            }, Replicate("nodes", m_url));

            Assert.Equal(new[] { "1" }, Replicate("delete-info", m_url));
            Assert.All(Replicate("nodes", m_url), line => Assert.EndsWith("lastsync=" + DateTime.MinValue.ToString("o"), line));

            // cleanup prints how many output files it removed: 1 for the existing replica file,
            // then 0 when asked again.
            Assert.Equal(new[] { "1" }, Replicate("cleanup", m_url, "replica_1.jxl"));
            Assert.False(File.Exists(Path.Combine(m_data, "output", "replica_1.jxl")));
            Assert.Equal(new[] { "0" }, Replicate("cleanup", m_url, "replica_1.jxl"));
        }

        [Fact]
        public void AnEmptyUrlCallsNoServer()
        {
            // An empty URL makes each call return its empty value: an empty string,
            // DateTime.MinValue, null or 0.
            var caller = new CallJTXServer();
            Assert.Equal("", caller.ExportDatabase("", null));
            Assert.Equal("", caller.ExportDatabaseSince("", DateTime.Now, null));
            Assert.Equal(DateTime.MinValue, caller.ImportDatabase("", false, "<JXL />", null));
            Assert.Null(caller.GetReplicationNodes("", null));
            Assert.Equal(0, caller.DeleteReplicationInfo(""));
            Assert.Equal(0, caller.CleanupReplicationOutput("", "x"));
        }

        [Fact]
        public void AStoppedServerIsReportedAndThrowsOrGivesMinusOne()
        {
            m_server.Kill();
            m_server.WaitForExit();
            var caller = new CallJTXServer();
            var feedback = new Feedback();

            // Export and import throw and post one feedback message each, giving 2 in total. The
            // calls that take no feedback return -1 instead.
            Assert.ThrowsAny<Exception>(() => caller.ExportDatabase(m_url, feedback));
            Assert.ThrowsAny<Exception>(() => caller.ImportDatabase(m_url, false, "<JXL />", feedback));
            Assert.Equal(2, feedback.Messages.Count);
            Assert.Equal(-1, caller.DeleteReplicationInfo(m_url));
            Assert.Equal(-1, caller.CleanupReplicationOutput(m_url, "replica_1.jxl"));
        }

        [Fact]
        public void TheTimeoutComesFromTheRegistry()
        {
            // A server that takes the call and never answers
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
            // The timeout is written under the machine key before the caller is created, and the
            // finally block removes it.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.LOCALMACHINE_JTX_KEY))
                key.SetValue(Constants.REPLICATION_TIMEOUT_KEY, 500);
            try
            {
                var caller = new CallJTXServer();
                var feedback = new Feedback();
                Stopwatch watch = Stopwatch.StartNew();
                Assert.ThrowsAny<Exception>(() => caller.ExportDatabase(url, feedback));
                // Failing well inside ten seconds, with a single message, shows the registry value
                // replaced the default wait.
                Assert.True(watch.ElapsedMilliseconds < 10000);
                Assert.Single(feedback.Messages);
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.LOCALMACHINE_JTX_KEY))
                    key.DeleteValue(Constants.REPLICATION_TIMEOUT_KEY);
                silent.Stop();
            }
        }
    }
}
