/*
 * Runs echo. It writes the raw line after the command name, trimmed, without splitting it into
 * arguments, so inner spacing is kept: "echo  a   b" outputs "a   b".
 */
using System;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /*
     * 打印内容
     */
    public class Echo : ICmd {
        private static readonly string CMD_NAME = "echo";
        public int Exec(ExecContext ctx) {
            string arg = ctx.cmdLine.Trim().Substring(CMD_NAME.Length).Trim();
            ctx.output.Write(arg);
            return ZALVELIN.OK;
        }
        public string Help(ExecContext ctx) {
            return "echo 打印内容";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
