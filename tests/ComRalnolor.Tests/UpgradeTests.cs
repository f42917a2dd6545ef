using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Com.Ralnolor.Common;
using Com.Ralnolor.PrintOrder.zalvelin;
using Com.Ralnolor.Stubs;
using Com.Ralnolor.TorlaRa;
using log4net.Core;
using Newtonsoft.Json;
using Xunit;
using Constant = Com.Ralnolor.TorlaRa.Constant;
using Version = Com.Ralnolor.TorlaRa.Version;

namespace Com.Ralnolor.Tests
{
    /// <summary>
    /// UpgradeService's tick against the server stand-in, in the program's own folder, with the
    /// target service on the Service Control Manager stand-in.
    /// </summary>
    public class UpgradeTests : IDisposable
    {
        /// <summary>
        /// Everything a test can leave in the program's own folder, which every test shares;
        /// Dispose deletes each one so no test sees another's files.
        /// </summary>
        private static readonly string[] Made = { "target.exe", "up1.txt", "up2dest.txt", "_BAK", "_TEMP", "before_up", "after_up" };
        private readonly string home = Util.getCurrentPath();
        private readonly string served = Shell.TempDir();
        /// <summary>
        /// A fresh service name per test instance, so installs from different tests never collide
        /// on the Service Control Manager.
        /// </summary>
        private readonly string service = "up" + Guid.NewGuid().ToString("N");
        private readonly ZALVELIN sh = new ZALVELIN();
        private readonly HttpListener server;
        private readonly string url;

        public UpgradeTests()
        {
            server = Shell.Serve(served, TextWriter.Null, out url);
            // The tests treat 1.0.0 as the installed version: a tick offering 1.0.0 changes
            // nothing, while 1.0.1 upgrades.
            File.WriteAllText(Path.Combine(home, "target.exe"), "stamp $1.0.0$");
            // Local "old" against served "new 1" makes both the swap and the backup in _BAK
            // visible.
            File.WriteAllText(Path.Combine(home, "up1.txt"), "old");
            File.WriteAllText(Path.Combine(served, "up1.txt"), "new 1");
            File.WriteAllText(Path.Combine(served, "up2.txt"), "new 2");
            Shell.Run(sh, "install-service /opt/up/up.exe " + service);
        }

        public void Dispose()
        {
            server.Close();
            Shell.Run(sh, "uninstall-service " + service);
            foreach (string name in Made)
            {
                Util.DeleteFileOrDirectory(Path.Combine(home, name), true);
            }
        }

        private string Read(string name)
        {
            return File.ReadAllText(Path.Combine(home, name));
        }

        private bool Exists(string name)
        {
            return File.Exists(Path.Combine(home, name)) || Directory.Exists(Path.Combine(home, name));
        }

        /// <summary>
        /// Runs one timer tick synchronously. Only up1's checkcode varies; up2 always carries the
        /// right one.
        /// </summary>
        private void Tick(string currentVersion, string checkcode, string destFile = "up2dest.txt")
        {
            Version version = new Version
            {
                CurrentVersion = currentVersion,
                BeforeScript = new[] { "mkdir before_up" },
                AfterScript = new[] { "mkdir after_up" },
                FileList = new List<Item>
                {
                    new Item { Name = "up1.txt", Url = url + "up1.txt", Checkcode = checkcode },
                    new Item { Name = "up2.txt", Url = url + "up2.txt", Checkcode = Util.md5(Encoding.UTF8.GetBytes("new 2")), DestFile = destFile }
                }
            };
            // Must be on the server before the tick, which fetches it first.
            File.WriteAllText(Path.Combine(served, "version.json"), JsonConvert.SerializeObject(version));
            new UpgradeService(new Dictionary<string, string>
            {
                { Constant.TARGET_UPGRADE_URL_KEY, url + "version.json" },
                { Constant.TARGET_FILE_NAME_KEY, "target.exe" },
                { Constant.TARGET_SERVICE_NAME_KEY, service }
            }).TimerCallback(null);
        }

        [Fact]
        public void NewVersionSwapsTheFilesKeepsTheOldOnesRunsTheScriptsAndStartsTheService()
        {
            Tick("1.0.1", Util.md5(Encoding.UTF8.GetBytes("new 1")).ToLower());
            Assert.Equal("new 1", Read("up1.txt"));
            Assert.Equal("old", Read("_BAK/up1.txt"));
            Assert.Equal("new 2", Read("up2dest.txt"));
            Assert.True(Exists("before_up") && Exists("after_up"));
            Assert.False(Exists("_TEMP"));
            // The stand-in refuses to start a running service.
            Assert.Equal("err: 服务[" + service + "]启动失败", Shell.Run(sh, "start-service " + service));
        }

        [Fact]
        public void SameVersionOrWrongCheckcodeChangesNothing()
        {
            Tick("1.0.0", Util.md5(Encoding.UTF8.GetBytes("new 1")));
            Assert.Equal("old", Read("up1.txt"));
            Assert.False(Exists("before_up"));
            // A checkcode that matches no content stops the upgrade before any file is placed or
            // the after-script runs, and leaves no _TEMP behind.
            Tick("1.0.1", "00000000000000000000000000000000");
            Assert.Equal("old", Read("up1.txt"));
            Assert.False(Exists("up2dest.txt") || Exists("_TEMP") || Exists("after_up"));
        }

        [Fact]
        public void AFileThatCannotBeReplacedPutsBackTheOldOnesAndEndsTheUpgrade()
        {
            // The destination's folder does not exist, so up2 fails after up1 was already swapped;
            // up1 must come back from the backup, and the before-script has already run.
            Tick("1.0.1", Util.md5(Encoding.UTF8.GetBytes("new 1")), "missing/up2dest.txt");
            Assert.Equal("old", Read("up1.txt"));
            Assert.True(Exists("before_up"));
            Assert.False(Exists("_BAK/up1.txt") || Exists("_TEMP") || Exists("after_up"));
        }

        [Fact]
        public void HttpAppenderPostsTheFormattedEventWithClientIdAndSequence()
        {
            StringWriter posted = new StringWriter();
            // The port of log_host in the tests' App.config.
            HttpListener logServer = UpgradeServer.Start(18090, served, posted);
            try
            {
                HttpAppender appender = new HttpAppender();
                appender.SetClientId("client-7");
                appender.DoAppend(new LoggingEvent(GetType(), null, "upgrade", Level.Info, "hello log", null));
                appender.DoAppend(new LoggingEvent(GetType(), null, "upgrade", Level.Debug, "below threshold", null));
                string text = "";
                // Posting happens off the calling thread, so poll for up to 50 × 100 ms = 5 s.
                for (int i = 0; i < 50 && !text.Contains("hello log"); i++)
                {
                    Thread.Sleep(100);
                    lock (posted)
                    {
                        text = posted.ToString();
                    }
                }
                // The thread is the caller's, not the sender's.
                string thread = Regex.Escape(Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString());
                // Anchored at both ends, so the Debug event must not have been posted at all.
                Assert.Matches(@"^\[client-7\] \[2\] \[\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\] \[" + thread + @"\] \[INFO\] \[upgrade\(.*\)\] hello log\r?\n$", text);
            }
            finally
            {
                logServer.Close();
            }
        }
    }
}
