using System;
using System.IO;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "mkdir dir" creates the directory together with any missing parents.
    /// </summary>
    public class MakeDirectory : ICmd {
        private static readonly string CMD_NAME = "mkdir";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            try {
                // Every missing parent is created, and an existing directory is not an error, so
                // running mkdir again still returns OK.
                Directory.CreateDirectory(ShUtil.PathCalc(pwd, ctx.args[1]));
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "mkdir dir 创建目录, 包括不存在的上级目录";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
