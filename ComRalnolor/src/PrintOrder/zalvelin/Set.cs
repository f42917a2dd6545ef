using System.Collections.Generic;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "set name=value" sets a shell variable; the value is the rest of the line, spaces kept.
    /// Bare "set" lists every variable as name=value, one a line.
    /// </summary>
    public class Set : ICmd {
        private static readonly string CMD_NAME = "set";
        public int Exec(ExecContext ctx) {
            string arg = ctx.cmdLine.Trim().Substring(CMD_NAME.Length).Trim();
            if(arg.Length == 0) {
                List<string> lines = new List<string>();
                ShUtil.EachDict(ctx.shellContext.Vars, delegate(string name, object value) {
                    lines.Add(string.Format("{0}={1}", name, value));
                });
                ctx.output.Write(string.Join("\n", lines.ToArray()));
                return ZALVELIN.OK;
            }
            int i = arg.IndexOf('=');
            if(i <= 0) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            ctx.shellContext.AddVar(arg.Substring(0, i).Trim(), arg.Substring(i + 1).Trim());
            return ZALVELIN.OK;
        }
        public string Help(ExecContext ctx) {
            return "set name=value 设置变量, 例如 set CHARSET=gbk\n"
                +"\tset\t打印全部变量";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
