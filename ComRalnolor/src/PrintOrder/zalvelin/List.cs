using System;
using System.IO;
using System.Linq;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "ls [dir]" prints the names of the directories, then of the files, of dir (default the
    /// current directory), one a line, each group sorted.
    /// </summary>
    public class List : ICmd {
        private static readonly string CMD_NAME = "ls";
        public int Exec(ExecContext ctx) {
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            string dir = ShUtil.PathCalc(pwd, ctx.args.Length > 1 ? ctx.args[1] : null);
            if(!Directory.Exists(dir)) {
                ctx.error.Write(string.Format("目录[{0}]不存在", dir));
                return ZALVELIN.ERR;
            }
            string[] dirs = Array.ConvertAll(Directory.GetDirectories(dir), Path.GetFileName);
            string[] files = Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName);
            Array.Sort(dirs, StringComparer.Ordinal);
            Array.Sort(files, StringComparer.Ordinal);
            ctx.output.Write(string.Join("\n", dirs.Concat(files).ToArray()));
            return ZALVELIN.OK;
        }
        public string Help(ExecContext ctx) {
            return "ls dir 列出目录下的子目录和文件, 默认当前目录";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
