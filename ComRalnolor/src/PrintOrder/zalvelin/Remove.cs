using System;
using System.IO;
using System.Collections.Generic;
using Com.Ralnolor.Common;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "rm [-r] path" deletes a file, or a directory with all its contents only with -r.
    /// </summary>
    public class Remove : ICmd {
        private static readonly string CMD_NAME = "rm";
        public int Exec(ExecContext ctx) {
            bool recursive = false;
            IList<string> files = new List<string>();
            // Options may come anywhere after the name. -R counts the same as -r, and any other
            // dash option is ignored.
            ShUtil.Each(ctx.args, 1, delegate(string opt) {
                if(opt.StartsWith("-")) {
                    if("-r".Equals(opt, StringComparison.OrdinalIgnoreCase)) {
                        recursive = true;
                    }
                } else {
                    files.Add(opt);
                }
            });
            if(files.Count < 1) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            string path = ShUtil.PathCalc(pwd, files[0]);
            // Existence is tested first, so a missing path gets the not-found message and never
            // reaches the directory test.
            if(!File.Exists(path) && !Directory.Exists(path)) {
                ctx.error.Write(string.Format("{0}文件不存在", path));
                return ZALVELIN.ERR;
            }
            // Both refusals happen before the try, so they return ERR without deleting anything. A
            // directory is only deleted when -r was given.
            if(Directory.Exists(path) && !recursive) {
                ctx.error.Write(string.Format("[{0}]是目录, 请使用 -r", path));
                return ZALVELIN.ERR;
            }
            try {
                Util.DeleteFileOrDirectory(path, true);
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "rm path 删除文件\n"
                +"\t-r\t删除目录及其中的全部内容";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
