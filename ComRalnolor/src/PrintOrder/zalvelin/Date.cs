using System;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "date [format]" prints the local time, as "yyyy-MM-dd HH:mm:ss" by default.
    /// </summary>
    public class Date : ICmd {
        private static readonly string CMD_NAME = "date";
        private static readonly string DEFAULT_FORMAT = "yyyy-MM-dd HH:mm:ss";
        public int Exec(ExecContext ctx) {
            // All words after the command name are joined with single spaces into one format, so
            // "date yyyy MM" formats with "yyyy MM".
            string format = ctx.args.Length > 1 ? string.Join(" ", ctx.args, 1, ctx.args.Length - 1) : DEFAULT_FORMAT;
            try {
                // A format string that DateTime rejects throws here, and the catch turns it into
                // ERR with the exception's message.
                ctx.output.Write(DateTime.Now.ToString(format));
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "date format 打印当前时间, 默认格式 " + DEFAULT_FORMAT;
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
