extern alias ComRalnolorCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Com.Ralnolor.Common;
using Com.Ralnolor.PrintOrder.zalvelin;
using Common.Logging;
using Common.Logging.Simple;
using Xunit;
using Base64 = Com.Ralnolor.Common.Base64;

namespace Com.Ralnolor.Tests
{
    /// <summary>
    /// The rules the shell and the upgrade rest on: tokenizing, paths, Util, Base64 and
    /// ComRalnolorCommon's ServiceUtils.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// These assertions only compare the text of each token.
        /// </summary>
        private static string[] Texts(Token[] tokens)
        {
            return tokens.Select(t => t.Text).ToArray();
        }

        [Fact]
        public void SplitCutsOnlyAtSingleSpecialsAndParseTokenOnSpaces()
        {
            // Split cuts around a lone special character and keeps the spaces beside it. Doubled
            // specials such as >> and && stay inside the text.
            Assert.Equal(new[] { "a ", "|", " b" }, Texts(ShUtil.Split("a | b")));
            Assert.Equal(new[] { "a >> b && c" }, Texts(ShUtil.Split("a >> b && c")));
            // A trailing special still becomes a token of its own.
            Assert.Equal(new[] { "a", ">" }, Texts(ShUtil.Split("a>")));
            ZALVELIN sh = new ZALVELIN();
            // ParseToken then splits on spaces, dropping runs of spaces and a trailing space, and
            // it separates > from the words around it.
            Assert.Equal(new[] { "help", "-a" }, sh.ParseToken(ShUtil.Split("help   -a ")));
            Assert.Equal(new[] { "echo", "a", ">", "f" }, sh.ParseToken(ShUtil.Split("echo a>f")));
        }

        [Fact]
        public void PathCalcResolvesAgainstPwd()
        {
            // .. and . resolve against pwd, with or without a trailing slash.
            Assert.Equal("/a/c", ShUtil.PathCalc("/a/b", "../c"));
            Assert.Equal("/c", ShUtil.PathCalc("/a/b/", "../../c"));
            Assert.Equal("/a/b/c", ShUtil.PathCalc("/a/b/", "./c"));
            // An absolute path, either Unix or drive-letter, replaces pwd entirely.
            Assert.Equal("/x", ShUtil.PathCalc("/a/b", "/x"));
            Assert.Equal("C:\\x", ShUtil.PathCalc("/a/b", "C:\\x"));
            // A null path gives pwd itself.
            Assert.Equal("/a/b", ShUtil.PathCalc("/a/b", null));
            // The parent of a top-level directory is the root.
            Assert.Equal("/", ShUtil.GetParentPath("/a/"));
        }

        [Fact]
        public void FormatPriceGivesTwoDecimalsCutNotRounded()
        {
            Assert.Equal("12.00", Util.formatPrice("12"));
            Assert.Equal("12.00", Util.formatPrice("12."));
            Assert.Equal("12.30", Util.formatPrice("12.3"));
            Assert.Equal("12.34", Util.formatPrice("12.34"));
            // Digits after the second decimal are cut, not rounded, so 12.349 gives 12.34 rather
            // than 12.35.
            Assert.Equal("12.34", Util.formatPrice("12.349"));
            // Blank input gives an empty string rather than an error.
            Assert.Equal("", Util.formatPrice(" "));
        }

        [Fact]
        public void SplitKeepsEachPieceWithinItsBudget()
        {
            // A budget of 1 holds two ASCII characters or one Chinese character, as these two
            // cases show.
            Assert.Equal(new[] { "ab", "cd", "e" }, Util.split("abcde", 1));
            Assert.Equal(new[] { "中", "文", "a" }, Util.split("中文a", 1));
        }

        [Fact]
        public void BlankAndEmptyChecks()
        {
            Assert.True(Util.isBlank(null));
            Assert.True(" \t".isBlank());
            Assert.False(Util.isBlank(" a "));
            Assert.True(Util.isNotBlank("a"));
            // A null collection counts as empty, just as a null string counts as blank.
            Assert.True(Util.isEmpty((ICollection)null));
            Assert.False(Util.isEmpty(new List<int> { 1 }));
            Assert.False(Util.isNotEmpty(new string[0]));
        }

        [Fact]
        public void Md5AndAssemblyVersion()
        {
            Assert.Equal("5D41402ABC4B2A76B9719D911017C592", Util.md5(Encoding.ASCII.GetBytes("hello")));
            Assert.Equal("1.0.0", Util.GetAssemblyVersion(typeof(ZALVELIN).Assembly.Location));
            string file = Path.Combine(Shell.TempDir(), "v.exe");
            File.WriteAllText(file, "$1.10.0$");
            // A file that is not an assembly gives an empty string rather than an exception.
            Assert.Equal("", Util.GetAssemblyVersion(file));
        }

        [Fact]
        public void Base64DecodeGivesBackWhatEncodeTook()
        {
            // Lengths 0 to 7 cover every remainder mod 3, so no padding, "=" and "==" are all
            // checked against the framework's encoder.
            for (int n = 0; n < 8; n++)
            {
                byte[] bytes = Enumerable.Range(0, n).Select(i => (byte)(255 - i * 37)).ToArray();
                byte[] encoded = Base64.Base64Encode(bytes);
                Assert.Equal(System.Convert.ToBase64String(bytes), Encoding.ASCII.GetString(encoded));
                Assert.Equal(bytes, Base64.Base64Decode(encoded));
            }
            Assert.Equal("你好 a", Base64.Base64Decode(Base64.Base64Encode("你好 a")));
        }

        [Fact]
        public void InstallServiceLogsInstallUtilsOutputAndFailsOnItsExitCode()
        {
            // Mono's installutil.exe, under the name the code runs, found through PATH.
            string bin = Shell.TempDir();
            // installutil.exe is looked for beside the core library assembly.
            string installUtil = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "installutil.exe");
            // WaitForExit makes sure the link exists before PATH is searched. ln -s needs a Unix
            // host.
            Process.Start("ln", "-s " + installUtil + " " + Path.Combine(bin, "InstallUtil.exe")).WaitForExit();
            // Prepending puts this copy ahead of any other on PATH. The change lasts for the rest
            // of the test process, and ':' is the Unix separator.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            // The logging adapter must be configured as a CapturingLoggerFactoryAdapter, or this
            // cast throws. Clearing it leaves only this call's events.
            CapturingLoggerFactoryAdapter log = (CapturingLoggerFactoryAdapter)LogManager.Adapter;
            log.Clear();

            // The extern alias picks ServiceUtils from the ComRalnolorCommon reference. Installing
            // the shell assembly makes installutil exit with 1, so InstallService returns false.
            Assert.False(ComRalnolorCommon::Com.Ralnolor.Common.ServiceUtils.InstallService(typeof(ZALVELIN).Assembly.Location));
            string[] lines = log.LoggerEvents.Where(e => e.Source.Name == "Com.Ralnolor.Common.ServiceUtils")
                .Select(e => e.RenderedMessage).ToArray();
            // The end of each output stream is logged as a null line, on its own thread.
            Assert.Contains(lines, line => line != null && line.Contains("installutil"));
            // The exit-code line has to come after all output from both streams.
            Assert.Equal("exitCode: 1 == 0", lines.Last());
        }
    }
}
