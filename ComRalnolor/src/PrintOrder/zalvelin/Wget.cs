using System;
using System.IO;
using Com.Ralnolor.Common;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "wget url [file]" downloads url into file, by default the last segment of the url's path,
    /// in the current directory.
    /// </summary>
    public class Wget : ICmd {
        private static readonly string CMD_NAME = "wget";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            string url = ctx.args[1];
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            try {
                // new Uri throws on a malformed or relative URL even when a file name is given,
                // and the catch reports it. The default name leaves out any query string.
                string file = ShUtil.PathCalc(pwd, ctx.args.Length > 2 ? ctx.args[2] : Path.GetFileName(new Uri(url).AbsolutePath));
                // The file is only written after the whole body has arrived, so a download that
                // throws leaves no file behind.
                byte[] bytes = url.httpGetByteArray(null);
                File.WriteAllBytes(file, bytes);
                ctx.output.Write(string.Format("{0} --> {1} ({2} bytes)", url, file, bytes.Length));
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "wget url file 下载 url 保存到 file, 默认使用 url 的文件名";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
