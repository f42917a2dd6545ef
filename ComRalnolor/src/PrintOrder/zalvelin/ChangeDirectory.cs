using System.IO;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "cd dir" makes an existing directory the shell's current directory; bare "cd" stays.
    /// </summary>
    public class ChangeDirectory : ICmd {
        private static readonly string CMD_NAME = "cd";
        public int Exec(ExecContext ctx) {
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            string dir = ShUtil.PathCalc(pwd, ctx.args.Length > 1 ? ctx.args[1] : null);
            if(!Directory.Exists(dir)) {
                ctx.error.Write(string.Format("目录[{0}]不存在", dir));
                return ZALVELIN.ERR;
            }
            // GetFullPath folds "." and ".." away, so "cd .." leaves a plain path in PWD.
            ctx.shellContext.AddVar(ZALVELIN.PWD, Path.GetFullPath(dir));
            return ZALVELIN.OK;
        }
        public string Help(ExecContext ctx) {
            return "cd dir 切换当前目录到 dir";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
