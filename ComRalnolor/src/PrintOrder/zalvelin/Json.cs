using System;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "json file path" prints the value at path, for example FileList[0].Name, of a UTF-8 JSON
    /// file. A string is printed without quotes.
    /// </summary>
    public class Json : ICmd {
        private static readonly string CMD_NAME = "json";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 3) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            // Relative file names resolve against the shell's PWD variable, not the process
            // working directory.
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            try {
                JToken root = JToken.Parse(File.ReadAllText(ShUtil.PathCalc(pwd, ctx.args[1]), Encoding.UTF8));
                // SelectToken returns null instead of throwing when the path matches nothing, so
                // the check below is the only not-found report.
                JToken token = root.SelectToken(ctx.args[2]);
                if(token == null) {
                    ctx.error.Write(string.Format("[{0}]不存在", ctx.args[2]));
                    return ZALVELIN.ERR;
                }
                // A string JValue prints as its bare text without quotes, while objects and arrays
                // print as indented JSON.
                ctx.output.Write(token.ToString());
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "json file path 打印 json 文件中 path 对应的值";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
