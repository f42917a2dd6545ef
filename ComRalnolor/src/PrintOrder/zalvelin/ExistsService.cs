using System;
using Com.Ralnolor.Common;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "exists-service name" prints True or False.
    /// </summary>
    public class ExistsService : ICmd {
        private static readonly string CMD_NAME = "exists-service";
        public int Exec(ExecContext ctx) {
            // Only args[1] is used as the service name; any further arguments are ignored.
            if(ctx.args.Length < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            try {
                // The bool is written as is, so the output is the word True or False.
                ctx.output.Write(ServiceUtils.ExistsService(ctx.args[1]));
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "exists-service name 服务是否存在";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
