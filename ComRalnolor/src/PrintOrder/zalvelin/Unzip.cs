using System;
using System.IO.Compression;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "unzip zipfile [dir]" unpacks into dir, by default the current directory; a file that is
    /// already there makes it fail.
    /// </summary>
    public class Unzip : ICmd {
        private static readonly string CMD_NAME = "unzip";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            try {
                ZipFile.ExtractToDirectory(ShUtil.PathCalc(pwd, ctx.args[1]), ShUtil.PathCalc(pwd, ctx.args.Length > 2 ? ctx.args[2] : null));
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "unzip zipfile dir 解压到 dir, 默认当前目录";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
