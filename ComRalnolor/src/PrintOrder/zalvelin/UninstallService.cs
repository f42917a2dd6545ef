using System;
using Com.Ralnolor.Common;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "uninstall-service name" deletes the service.
    /// </summary>
    public class UninstallService : ICmd {
        private static readonly string CMD_NAME = "uninstall-service";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            try {
                // False, as for a name that has already been removed, gives the uninstall-failure
                // message. The tests rely on a second uninstall failing this way.
                if(!ServiceUtils.UninstallService(ctx.args[1])) {
                    ctx.error.Write(string.Format("服务[{0}]卸载失败", ctx.args[1]));
                    return ZALVELIN.ERR;
                }
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "uninstall-service name 卸载服务";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
