using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "exec program [args...]" runs a program in the current directory and waits for it. Its
    /// output and error output are read in the shell's CHARSET.
    /// </summary>
    public class ExecCmd : ICmd {
        private static readonly string CMD_NAME = "exec";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            // A bare name such as "ls" is looked up on PATH; a path is taken from the current
            // directory.
            string program = ctx.args[1].IndexOfAny(new char[]{'/', '\\'}) > -1 ? ShUtil.PathCalc(pwd, ctx.args[1]) : ctx.args[1];
            ProcessStartInfo info = new ProcessStartInfo(program, string.Join(" ", ctx.args, 2, ctx.args.Length - 2));
            info.WorkingDirectory = pwd;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.StandardOutputEncoding = ctx.encoding;
            info.StandardErrorEncoding = ctx.encoding;
            try {
                using(Process p = Process.Start(info)) {
                    // The error output is read on another thread, so that neither pipe can fill
                    // up and block the program.
                    Task<string> err = p.StandardError.ReadToEndAsync();
                    ctx.output.Write(p.StandardOutput.ReadToEnd());
                    p.WaitForExit();
                    ctx.error.Write(err.Result);
                    return p.ExitCode == 0 ? ZALVELIN.OK : ZALVELIN.ERR;
                }
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "exec program args 在当前目录执行程序并等待结束, 退出码不为 0 时失败";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
