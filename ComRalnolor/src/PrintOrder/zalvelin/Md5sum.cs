using System;
using System.IO;
using Com.Ralnolor.Common;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "md5sum file" prints the MD5 of the file's bytes in upper-case hex.
    /// </summary>
    public class Md5sum : ICmd {
        private static readonly string CMD_NAME = "md5sum";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            try {
                // The whole file is read into memory before hashing. A missing or unreadable file
                // throws and ends as ERR. For example, "hello" gives
                // 5D41402ABC4B2A76B9719D911017C592.
                ctx.output.Write(Util.md5(File.ReadAllBytes(ShUtil.PathCalc(pwd, ctx.args[1]))));
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "md5sum file 计算文件的 md5";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
