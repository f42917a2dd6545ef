using System;
using Com.Ralnolor.Common;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "start-service name" starts the service; an unknown or already running service fails.
    /// </summary>
    public class StartService : ICmd {
        private static readonly string CMD_NAME = "start-service";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            try {
                // A false result, as for an unknown or already running service, gives the
                // start-failure message. Exceptions report their own message instead.
                if(!ServiceUtils.StartService(ctx.args[1])) {
                    ctx.error.Write(string.Format("服务[{0}]启动失败", ctx.args[1]));
                    return ZALVELIN.ERR;
                }
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "start-service name 启动服务";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
