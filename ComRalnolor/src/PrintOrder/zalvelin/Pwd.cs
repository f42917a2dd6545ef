namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "pwd" prints the shell's current directory, the PWD variable.
    /// </summary>
    public class Pwd : ICmd {
        private static readonly string CMD_NAME = "pwd";
        public int Exec(ExecContext ctx) {
            ctx.output.Write(ctx.shellContext.GetVar(ZALVELIN.PWD).ToString());
            return ZALVELIN.OK;
        }
        public string Help(ExecContext ctx) {
            return "pwd 打印当前目录";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
