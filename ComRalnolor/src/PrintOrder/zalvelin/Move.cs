using System;
using System.IO;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "mv src target" moves a file or a directory. When target is an existing directory, src goes
    /// into it under its own name.
    /// </summary>
    public class Move : ICmd {
        private static readonly string CMD_NAME = "mv";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 3) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            string src = ShUtil.PathCalc(pwd, ctx.args[1]);
            string target = ShUtil.PathCalc(pwd, ctx.args[2]);
            try {
                // The target is checked before the source, so moving into an existing directory
                // works for both files and directories.
                if(Directory.Exists(target)) {
                    // Trailing separators are stripped first because GetFileName of "/x/d/" is
                    // empty. For example, mv /x/d/ /y moves to /y/d.
                    target = ShUtil.PathCalc(target, Path.GetFileName(src.TrimEnd('/', '\\')));
                }
                if(File.Exists(src)) {
                    // File.Move does not overwrite, so an existing target file ends as ERR.
                    File.Move(src, target);
                } else if(Directory.Exists(src)) {
                    Directory.Move(src, target);
                } else {
                    ctx.error.Write(string.Format("{0}文件不存在", src));
                    return ZALVELIN.ERR;
                }
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "mv src target 移动文件或目录, target 是已有目录时移动到其中";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
