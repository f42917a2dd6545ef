using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Com.Ralnolor.PrintOrder.zalvelin;
using Xunit;

namespace Com.Ralnolor.Tests
{
    /// <summary>
    /// The shell's commands, typed as lines at ZALVELIN.Exec in a fresh temporary directory.
    /// </summary>
    public class ShellTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own shell and its own
        /// temporary directory.
        /// </summary>
        private readonly ZALVELIN sh = new ZALVELIN();
        private readonly string dir = Shell.TempDir();

        public ShellTests()
        {
            // cd sets the shell's PWD, and the commands in each test resolve relative paths
            // against it, not against the process directory.
            Shell.Run(sh, "cd " + dir);
        }

        private string PathOf(string name)
        {
            return Path.Combine(dir, name);
        }

        [Fact]
        public void FileCommandsWorkInTheCurrentDirectory()
        {
            File.WriteAllText(PathOf("f.txt"), "x");
            // An empty result means all four commands succeeded silently. mkdir a/b creates both
            // levels in one step.
            Assert.Equal("", Shell.Run(sh, "mkdir a/b", "cd a", "cp ../f.txt b", "mv ../f.txt g.txt"));
            Assert.Equal("out: " + dir + "/a", Shell.Run(sh, "pwd"));
            // ls prints one name per line.
            Assert.Equal("out: b\ng.txt", Shell.Run(sh, "ls"));
            Assert.Equal("out: f.txt", Shell.Run(sh, "ls b"));
            // rm refuses a directory without -r and reports the full resolved path.
            Assert.Equal("err: [" + dir + "/a/b]是目录, 请使用 -r", Shell.Run(sh, "rm b"));
            Assert.Equal("out: g.txt", Shell.Run(sh, "rm -r b", "ls"));
            // Moving into the existing ".." keeps the file's name, so g.txt lands in dir.
            Assert.Equal("", Shell.Run(sh, "mv g.txt .."));
            Assert.True(File.Exists(PathOf("g.txt")));
            // A failed cd leaves PWD unchanged, which the next assertion depends on.
            Assert.Equal("err: 目录[" + dir + "/a/nosuch]不存在", Shell.Run(sh, "cd nosuch"));
            Assert.Equal("out: " + dir, Shell.Run(sh, "cd ..", "pwd"));
        }

        [Fact]
        public void SetKeepsVariablesCharsetAndTheLastStatus()
        {
            // The value after = is kept whole, spaces included, and "exec false" leaves $? at 1.
            string vars = Shell.Run(sh, "set A=1 2", "exec false", "set");
            Assert.Contains("A=1 2", vars);
            Assert.Contains("$?=1", vars);
            // printf writes the GBK bytes of 你好; exec reads them in the shell's CHARSET.
            Assert.Equal("out: 你好", Shell.Run(sh, "set CHARSET=gbk", @"exec printf '\xc4\xe3\xba\xc3'"));
            // A successful exec resets $? to 0.
            Assert.Contains("$?=0", Shell.Run(sh, "set"));
            // set with an argument that has no = is a format error.
            Assert.Equal("err: 命令格式错误", Shell.Run(sh, "set A"));
        }

        [Fact]
        public void ExecRunsInTheCurrentDirectoryAndFailsOnItsExitCode()
        {
            File.WriteAllText(PathOf("s.sh"), "pwd; echo oops 1>&2; exit 3");
            // The script's pwd shows exec starts in the shell's directory. Stdout and stderr come
            // back separately.
            Assert.Equal("out: " + dir + "\n\nerr: oops\n", Shell.Run(sh, "exec sh s.sh"));
            // The script exits with 3, yet $? is 1.
            Assert.Contains("$?=1", Shell.Run(sh, "set"));
            // A program that cannot be started is reported on err instead of being thrown.
            Assert.StartsWith("err: ", Shell.Run(sh, "exec no-such-program"));
        }

        [Fact]
        public void WgetSavesTheDownload()
        {
            string served = Shell.TempDir();
            File.WriteAllBytes(Path.Combine(served, "x.bin"), new byte[] { 1, 2, 3 });
            string url;
            // url is built so that a file name can be appended to it directly, as the
            // concatenations below do.
            HttpListener server = Shell.Serve(served, TextWriter.Null, out url);
            try
            {
                // The output gives the URL, the resolved target path and the byte count.
                Assert.Equal("out: " + url + "x.bin --> " + dir + "/y.bin (3 bytes)", Shell.Run(sh, "wget " + url + "x.bin y.bin"));
                // Without a file name, the last path segment of the URL, x.bin, is saved in dir.
                Shell.Run(sh, "wget " + url + "x.bin");
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(PathOf("x.bin")));
                // A missing resource ends as an error.
                Assert.StartsWith("err: ", Shell.Run(sh, "wget " + url + "missing.bin"));
            }
            finally
            {
                // Closing in finally stops the listener even when an assertion fails.
                server.Close();
            }
        }

        [Fact]
        public void JsonMd5sumAndBase64PrintTheirValues()
        {
            File.WriteAllText(PathOf("v.json"), "{\"FileList\":[{\"Name\":\"a.txt\"}]}");
            File.WriteAllText(PathOf("h.txt"), "hello");
            // A string value prints without JSON quotes.
            Assert.Equal("out: a.txt", Shell.Run(sh, "json v.json FileList[0].Name"));
            // An index past the end of the array is reported as not found, not as an exception.
            Assert.Equal("err: [FileList[1].Name]不存在", Shell.Run(sh, "json v.json FileList[1].Name"));
            Assert.Equal("out: 5D41402ABC4B2A76B9719D911017C592", Shell.Run(sh, "md5sum h.txt"));
            Assert.StartsWith("err: ", Shell.Run(sh, "md5sum none.txt"));
            Assert.Equal("out: YUdWc2JHOD0=", Shell.Run(sh, "base64 aGVsbG8="));
            Assert.Equal("out: hello world", Shell.Run(sh, "base64 -d aGVsbG8gd29ybGQ="));
        }

        [Fact]
        public void DateFormatsNowAndSleepWaits()
        {
            // An argument is used as the format, so "yyyy" prints only the year.
            Assert.Equal("out: " + DateTime.Now.Year, Shell.Run(sh, "date yyyy"));
            Assert.Matches(@"^out: \d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", Shell.Run(sh, "date"));
            Stopwatch watch = Stopwatch.StartNew();
            Assert.Equal("", Shell.Run(sh, "sleep 0.3"));
            // Only a lower bound is checked, because sleeping may take longer than asked.
            Assert.True(watch.ElapsedMilliseconds >= 300);
            // A value that is not a number is a format error.
            Assert.Equal("err: 命令格式错误", Shell.Run(sh, "sleep soon"));
        }

        [Fact]
        public void ZipPacksAFileOrADirectoryAndUnzipUnpacksIt()
        {
            Directory.CreateDirectory(PathOf("d/e"));
            File.WriteAllText(PathOf("d/e/f.txt"), "x");
            // unzip with a directory unpacks into it, and without one it unpacks into the current
            // directory.
            Assert.Equal("", Shell.Run(sh, "zip d.zip d", "zip f.zip d/e/f.txt", "unzip d.zip u", "unzip f.zip"));
            // d.zip holds e/f.txt, not d/e/f.txt, because only the directory's contents are
            // zipped.
            Assert.Equal("x", File.ReadAllText(PathOf("u/e/f.txt")));
            Assert.Equal("x", File.ReadAllText(PathOf("f.txt")));
            // Unpacking over the f.txt that already exists fails.
            Assert.StartsWith("err: ", Shell.Run(sh, "unzip f.zip"));
            // A missing source is reported with its resolved path.
            Assert.Equal("err: " + dir + "/none文件不存在", Shell.Run(sh, "zip n.zip none"));
        }

        [Fact]
        public void HelpVersionAndEcho()
        {
            Assert.Equal("out: 1.0.0", Shell.Run(sh, "version"));
            string all = Shell.Run(sh, "help -a");
            // This count changes whenever the help -a listing gains or loses an entry.
            Assert.Equal(25, Regex.Matches(all, "\n\n").Count);
            Assert.Contains("unzip zipfile dir", all);
            // help with a name prints exactly that command's Help text.
            Assert.Equal("out: rm path 删除文件\n\t-r\t删除目录及其中的全部内容", Shell.Run(sh, "help rm"));
            Assert.Equal("err: nosuch不存在", Shell.Run(sh, "help nosuch"));
            // echo prints its text as typed, with > and the repeated spaces kept, so no
            // redirection happens.
            Assert.Equal("out: a  b > f.txt", Shell.Run(sh, "echo a  b > f.txt"));
            // An unknown command reports on out, unlike help nosuch, which reports on err.
            Assert.Equal("out: nosuch不存在", Shell.Run(sh, "nosuch -a"));
        }

        [Fact]
        public void ExecGivesErrWhenALineFails()
        {
            // OK only when every line succeeds.
            Assert.Equal(ZALVELIN.OK, sh.Exec(new[] { "pwd", "version" }));
            // A failing line makes the whole run ERR even when a later line succeeds.
            Assert.Equal(ZALVELIN.ERR, sh.Exec(new[] { "cd nosuch", "pwd" }));
            Assert.Equal(ZALVELIN.ERR, ZALVELIN.ExecCmd(new[] { "nosuch" }));
        }

        [Fact]
        public void ServiceCommandsKeepServicesOnTheServiceControlManager()
        {
            // A unique name keeps this test from clashing with services left over from other runs.
            string name = "demo" + Guid.NewGuid().ToString("N");
            // The arguments are the executable, the name and a description; the quoted description
            // stays one argument.
            Assert.Equal("", Shell.Run(sh, "install-service /opt/demo/demo.exe " + name + " \"a demo\""));
            Assert.Equal("out: True", Shell.Run(sh, "exists-service " + name));
            // Starting a running service fails, so the second start shows that stop stopped it.
            Assert.Equal("", Shell.Run(sh, "start-service " + name, "stop-service " + name, "start-service " + name));
            Assert.Equal("err: 服务[" + name + "]启动失败", Shell.Run(sh, "start-service " + name));
            // Installing a name that already exists fails.
            Assert.Equal("err: 服务[" + name + "]安装失败", Shell.Run(sh, "install-service /opt/x.exe " + name));
            // Uninstalling removes the name, so the existence check reports False and a second
            // uninstall fails.
            Assert.Equal("", Shell.Run(sh, "uninstall-service " + name));
            Assert.Equal("out: False", Shell.Run(sh, "exists-service " + name));
            Assert.Equal("err: 服务[" + name + "]卸载失败", Shell.Run(sh, "uninstall-service " + name));
        }
    }
}
