/*
 * Adds the version command to the shell, reporting the shell's version string.
 */
using System;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// Prints ZALVELIN.VERSION with no trailing newline.
    /// </summary>
    public class Version : ICmd {
        private static readonly string CMD_NAME = "version";

        public int Exec(ExecContext ctx) {
            ctx.output.Write(ZALVELIN.VERSION);
            // Always succeeds, so "$?" becomes 0 after it runs.
            return ZALVELIN.OK;
        }
        public string Help(ExecContext ctx) {
            return "version 打印shell的版本";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
