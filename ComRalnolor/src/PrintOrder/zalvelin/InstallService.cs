using System;
using Com.Ralnolor.Common;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "install-service path name [desc]" creates an auto-start service running the program at
    /// path. The description is the rest of the line, without surrounding quotes.
    /// </summary>
    public class InstallService : ICmd {
        private static readonly string CMD_NAME = "install-service";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 3) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            string path = ShUtil.PathCalc(pwd, ctx.args[1]);
            string desc = string.Join(" ", ctx.args, 3, ctx.args.Length - 3).Trim('"');
            try {
                if(!ServiceUtils.InstallService(path, ctx.args[2], desc)) {
                    ctx.error.Write(string.Format("服务[{0}]安装失败", ctx.args[2]));
                    return ZALVELIN.ERR;
                }
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "install-service path name desc 安装服务, desc 为服务描述";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
