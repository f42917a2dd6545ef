/*
 * Carries everything for one command run. args[0] is the command name, and cmdLine is the trimmed
 * line. output and error write, in the shell's encoding, into the in-memory stdOut and stdErr
 * streams. shellContext holds the variables and the command table.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    public class ExecContext {
        public string[] args;
        public string cmdLine;
        public global::Common.Logging.ILog log;
        public ShellContext shellContext;
        public Dictionary<string, string> config;
        public Stream stdOut;
        public Stream stdErr;
        public Encoding encoding;
        public TextWriter output;
        public TextWriter error;
    }
}
