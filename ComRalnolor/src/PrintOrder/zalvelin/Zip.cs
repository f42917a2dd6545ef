using System;
using System.IO;
using System.IO.Compression;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "zip zipfile src" packs a file, or the contents of a directory, into a new zip file.
    /// </summary>
    public class Zip : ICmd {
        private static readonly string CMD_NAME = "zip";
        public int Exec(ExecContext ctx) {
            if(ctx.args.Length < 3) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            string zip = ShUtil.PathCalc(pwd, ctx.args[1]);
            string src = ShUtil.PathCalc(pwd, ctx.args[2]);
            try {
                if(Directory.Exists(src)) {
                    // Only the directory's contents are stored, so "zip d.zip d" holds e/f.txt. An
                    // existing zip file makes this throw.
                    ZipFile.CreateFromDirectory(src, zip);
                } else if(File.Exists(src)) {
                    // Create mode opens the file as new, so an existing zip file is never
                    // overwritten and the command ends as ERR.
                    using(ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create)) {
                        // The entry holds only the file name, so zipping d/e/f.txt unpacks as
                        // f.txt.
                        archive.CreateEntryFromFile(src, Path.GetFileName(src));
                    }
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
            return "zip zipfile src 把文件或目录 src 压缩到 zipfile";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
