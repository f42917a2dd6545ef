using System;
using System.Globalization;
using System.Threading;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "sleep seconds" waits that many seconds, fractions allowed.
    /// </summary>
    public class Sleep : ICmd {
        private static readonly string CMD_NAME = "sleep";
        public int Exec(ExecContext ctx) {
            double seconds;
            // The invariant culture makes "0.3" parse the same under every locale. Negative
            // seconds are refused as a format error before Thread.Sleep sees them.
            if(ctx.args.Length < 2 || !double.TryParse(ctx.args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            // Blocks the thread running the command for the whole span.
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            return ZALVELIN.OK;
        }
        public string Help(ExecContext ctx) {
            return "sleep seconds 暂停指定的秒数";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
