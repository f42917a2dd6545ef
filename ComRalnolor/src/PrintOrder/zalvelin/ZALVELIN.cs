/*
 * The shell itself. The constructor registers the built-in commands by name, sets PWD to the
 * process's current path and sets CHARSET to utf-8. Exec takes each non-blank line and splits it
 * into tokens and arguments. It looks up the command by the first argument and runs it with fresh
 * in-memory output and error streams. It then logs what those streams caught and stores the exit
 * code under "$?". Main is an interactive loop that prints a PWD prompt before each line and stops
 * at "exit". ExecCmd runs lines on a new shell.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Com.Ralnolor.PrintOrder.zalvelin {
	public class ZALVELIN {
        private static readonly global::Common.Logging.ILog LOG = global::Common.Logging.LogManager.GetLogger("zalvelin");
        /**
         * 正常
         **/
        public const int OK = 0;
        /**
         * 错误
         **/
        public const int ERR = 1;
        /**
         * 版本
         **/
        public const string VERSION = "1.0.0";
        /// <summary>
        /// Name of the variable in which each run stores its command's exit code.
        /// </summary>
        public const string STATUS_CODE = "$?";
        
        /** 变量的前缀 */
        public const string VAR_EL_PREFIX = "${";
        /** 变量的后缀 */
        public const string VAR_EL_SUFFIX = "}";
        /**
         * 命令的前缀
         */
        public const string CMD_EL_PREFIX = "$(";
        /**
         * 命令的后缀
         */
        public const string CMD_EL_SUFFIX = ")";
        
        /// <summary>
        /// Variable names. The constructor sets both. PrintPrefix, Exec and commands such as cp
        /// call ToString on their values, so removing either variable makes those calls throw.
        /// </summary>
        public const string PWD = "PWD";
        public const string CHARSET = "CHARSET";
		public static void Main(string[] args) {
			ZALVELIN sh = new ZALVELIN();
            PrintPrefix(sh, Console.Out);
            string line = null;
            // ReadLine returns null at end of input, which also ends the loop. "exit" matches
            // ignoring case and surrounding spaces.
            while( (line = Console.ReadLine()) != null ) {
                if("exit".Equals(line.Trim(), StringComparison.OrdinalIgnoreCase)) {
                    break;
                }
                // Output and errors go to the log, not the console, so the console shows only the
                // prompt.
                sh.Exec(new string[]{line});
                PrintPrefix(sh, Console.Out);
            }
		}
        /// <summary>
        /// Passed to every command as ExecContext.config; the same instance is used for every run
        /// of this shell.
        /// </summary>
        private readonly Dictionary<string, string> shellConfig = new Dictionary<string, string>();
		private readonly ShellContext shellctx;
        public ZALVELIN() {
            Dictionary<string, ICmd> cmds = new Dictionary<string, ICmd>();
            Dictionary<string, string> env = new Dictionary<string, string>();

            AddCmd(cmds, new Pwd());
            AddCmd(cmds, new ChangeDirectory());
            AddCmd(cmds, new MakeDirectory());
            AddCmd(cmds, new List());
			AddCmd(cmds, new ExecCmd());
			AddCmd(cmds, new Echo());
			AddCmd(cmds, new Set());
			AddCmd(cmds, new HelpCmd());
            AddCmd(cmds, new Version());
            /* 服务相关 */
            AddCmd(cmds, new ExistsService());
            AddCmd(cmds, new InstallService());
            AddCmd(cmds, new UninstallService());
            AddCmd(cmds, new StopService());
            AddCmd(cmds, new StartService());
            /* 文件相关 */
            AddCmd(cmds, new Remove());
            AddCmd(cmds, new Copy());
            AddCmd(cmds, new Move());
            /* 网络请求 */
            AddCmd(cmds, new Wget());
            /* json */
            AddCmd(cmds, new Json());
            /* 算法 */
            AddCmd(cmds, new Md5sum());
            AddCmd(cmds, new Base64());
            /* 时间 */
            AddCmd(cmds, new Date());
            AddCmd(cmds, new Sleep());
            /* 压缩和解压 */
            AddCmd(cmds, new Zip());
            AddCmd(cmds, new Unzip());
            
            shellctx = new ShellContext(cmds, env);

            shellctx.AddVar(PWD, Com.Ralnolor.Common.Util.getCurrentPath());
            shellctx.AddVar(CHARSET, "utf-8");
        }
        public static void PrintPrefix(ZALVELIN sh, TextWriter stdOut) {
            string pwd = sh.shellctx.GetVar(PWD).ToString();
            string prefix = string.Format("{0}:~$ ", pwd);
            stdOut.Write(prefix);
        }
        

        /// <summary>
        /// Registers cmd under each name it reports. A name already taken keeps its first command,
        /// so registration order settles clashes.
        /// </summary>
        private static void AddCmd(Dictionary<string, ICmd> cmds, ICmd cmd) {
            ShUtil.Each(cmd.GetName(), delegate(string name){
                if(!cmds.ContainsKey(name)) {
                    cmds.Add(name, cmd);
                }
            });
        }

        /// <summary>
        /// A new shell is made for every call, so variables set during one call are gone in the
        /// next.
        /// </summary>
        public static int ExecCmd(string[] args) {
            ZALVELIN sh = new ZALVELIN();
            return sh.Exec(args);
        }

        /// <summary>
        /// UTF-8 is built without a byte order mark, so the StreamWriter writes none into the
        /// captured output. Any other name goes to Encoding.GetEncoding, which throws for a name it
        /// does not know.
        /// </summary>
        private static Encoding GetEncoding(string name) {
            if(!"utf-8".Equals(name, StringComparison.OrdinalIgnoreCase)) {
                return Encoding.GetEncoding(name);
            }
            return new UTF8Encoding(false);
        }

        /**
         * 执行命令
         * 全部成功时返回 OK, 否则返回最后一个失败的命令的结果
         */
        public int Exec(String[] args) {
            if(args == null || args.Length == 0) {
                // 没有命令
                return OK;
            }
            // code keeps the last non-OK result, so per-line codes 0, 1, 0 give 1.
            int code = OK;
            for (int i = 0; i < args.Length; i++) {
                string arg = args[i];
                if (string.IsNullOrWhiteSpace(arg)) {
                    continue;
                }
                string cmdLine = arg.Trim();
                // The encoding is read for each line, so a change to CHARSET takes effect from the
                // next line.
                Encoding encoding = GetEncoding(shellctx.GetVar(CHARSET).ToString());
                using (MemoryStream stdOut = new MemoryStream()) {
                    using (MemoryStream stdErr = new MemoryStream()) {
                        int lineCode = Exec(cmdLine, encoding, stdOut, stdErr);
                        if (lineCode != OK) {
                            code = lineCode;
                        }
                        // The streams are decoded only for logging. MemoryStream.ToArray still
                        // works after the writers have closed the streams.
                        string _stdOut = encoding.GetString(stdOut.ToArray());
                        string _stdErr = encoding.GetString(stdErr.ToArray());
                        if (!string.IsNullOrEmpty(_stdOut)) {
                            LOG.InfoFormat("out: {0}", _stdOut);
                        }
                        if (!string.IsNullOrEmpty(_stdErr)) {
                            LOG.InfoFormat("err: {0}", _stdErr);
                        }
                    }
                }
            }
            return code;
        }

        private int Exec(string line, Encoding encoding, MemoryStream stdOut, MemoryStream stdErr) {
            Token[] tokens = ShUtil.Split(line);
            if(tokens == null || tokens.Length == 0) {
                byte[] bytes = encoding.GetBytes("没有命令");
                stdOut.Write(bytes, 0, bytes.Length);
                return ERR;
            }
            IList<string> args = ParseToken(tokens);
            string name = args[0];
            // For an unknown name such as "foo", the message goes to stdOut and ERR is returned
            // without setting "$?".
            if(!shellctx.Cmds.ContainsKey(name)) {
                string info = string.Format("{0}不存在", name);
                byte[] bytes = encoding.GetBytes(info);
                stdOut.Write(bytes, 0, bytes.Length);
                return ERR;
            }
            // Disposing the writers closes the MemoryStreams. The caller reads them afterwards
            // with ToArray.
            using(StreamWriter writerStdOut = new StreamWriter(stdOut, encoding)) {
                using(StreamWriter writerStdErr = new StreamWriter(stdErr, encoding)) {
                    ExecContext ctx = new ExecContext {
                        cmdLine = line,
                        args = args.ToArray(),
                        config = shellConfig,
                        stdErr = stdErr,
                        stdOut = stdOut,
                        output = writerStdOut,
                        error = writerStdErr,
                        shellContext = shellctx,
                        log = LOG,
                        encoding = encoding
                    };
                    // Specials such as ">" and the words after them reach the command as ordinary
                    // arguments.
                    int code = shellctx.Cmds[name].Exec(ctx);
                    // Flushed here so the bytes are in the MemoryStreams even if the command did
                    // not flush.
                    writerStdOut.Flush();
                    writerStdErr.Flush();
                    // If the command throws, this line is skipped and the exception leaves both
                    // Exec overloads, because neither catches it.
                    shellctx.AddVar(STATUS_CODE, code);
                    return code;
                }
            }
        }

        /// <summary>
        /// The command's arguments: each token's text split on spaces, so "help -a" gives "help",
        /// "-a". A special such as "|" stays one argument.
        /// </summary>
        public string[] ParseToken(Token[] tokens) {
            // RemoveEmptyEntries drops the spaces left at token edges, so the tokens "echo a " and
            // " f" give "echo", "a" and "f".
            List<string> args = new List<string>();
            ShUtil.Each(tokens, delegate(Token t) {
                args.AddRange(t.Text.Split(new char[]{ShUtil.SPACE}, StringSplitOptions.RemoveEmptyEntries));
            });
            return args.ToArray();
        }
    }
}
