using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Com.Ralnolor.PrintOrder.zalvelin;
using Com.Ralnolor.Stubs;
using Common.Logging;
using Common.Logging.Simple;
using Xunit;

// The tests share the shell's log, the service state file and the program's own folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Com.Ralnolor.Tests
{
    internal static class Shell
    {
        private static readonly CapturingLoggerFactoryAdapter Log = (CapturingLoggerFactoryAdapter)LogManager.Adapter;

        static Shell()
        {
            Environment.SetEnvironmentVariable("SCM_STUB_FILE", Path.Combine(TempDir(), "services.txt"));
        }

        /// <summary>
        /// Runs the lines on sh and returns what the shell logged for them, one "out: ..." or
        /// "err: ..." a line.
        /// </summary>
        public static string Run(ZALVELIN sh, params string[] lines)
        {
            Log.Clear();
            sh.Exec(lines);
            return string.Join("\n", Log.LoggerEvents.Where(e => e.Source.Name == "zalvelin").Select(e => e.RenderedMessage));
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The server stand-in on a free port, serving folder; url ends with "/".
        /// </summary>
        public static HttpListener Serve(string folder, TextWriter output, out string url)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = string.Format("http://127.0.0.1:{0}/", port);
            return UpgradeServer.Start(port, folder, output);
        }
    }
}
