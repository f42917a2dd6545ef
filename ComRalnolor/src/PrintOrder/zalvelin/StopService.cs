using System;
using Com.Ralnolor.Common;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "stop-service name" sends the stop control; like ServiceUtils.StopService it reports no
    /// failure.
    /// </summary>
    public class StopService : ICmd {
        private static readonly string CMD_NAME = "stop-service";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            try {
                // StopService reports no failure, so this returns OK unless it throws, even for a
                // service that was already stopped.
                ServiceUtils.StopService(ctx.args[1]);
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "stop-service name 停止服务";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
