/*
 * Runs the cp command. The options -r, -w and -v, in any case, turn on recursion, overwriting and
 * per-entry output. The first two non-option arguments are the source and target, resolved against
 * the PWD variable. A source containing ? or * is matched in its parent folder, and every match is
 * copied into an existing target folder. A single file is copied into the target folder under its
 * own name. A folder is placed inside the target if the target exists; otherwise the target is
 * created and receives the folder's contents. Errors, including file-system exceptions, are
 * written to the error writer and return ERR.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    public class Copy : ICmd {
        private static readonly string CMD_NAME = "cp";
        /// <summary>
        /// The source is left-aligned in 36 columns and the target in 40. No newline is written
        /// after an entry.
        /// </summary>
        private static readonly string format = "{0,-36} --> {1,-40}";
        public int Exec(ExecContext ctx) {
            bool recursive = false;
            bool overwrite = false;
            bool is_show = false;
            IList<string> files = new List<string>();
            // The loop starts at index 1 to skip the command name. Options may appear anywhere,
            // unknown options are ignored, and paths after the second are ignored.
            ShUtil.Each(ctx.args, 1, delegate(string opt) {
                if(opt.StartsWith("-")) {
                    if("-r".Equals(opt, StringComparison.OrdinalIgnoreCase)) {
                        recursive = true;
                    }
                    if("-w".Equals(opt, StringComparison.OrdinalIgnoreCase)) {
                        overwrite = true;
                    }
                    if("-v".Equals(opt, StringComparison.OrdinalIgnoreCase)) {
                        is_show = true;
                    }
                } else {
                    files.Add(opt);
                }
            });
            // With fewer than two paths, for example "cp a.txt", the command fails before anything
            // touches the disk.
            if(files.Count < 2) {
                ctx.error.Write("命令格式错误");
                return ZALVELIN.ERR;
            }
            // Both paths are resolved against the shell's current directory variable, which the
            // ZALVELIN constructor always sets.
            string pwd = ctx.shellContext.GetVar(ZALVELIN.PWD).ToString();
            string srcDir = ShUtil.PathCalc(pwd, files[0]);
            string targetDir = ShUtil.PathCalc(pwd, files[1]);
            try {
                if(files[0].IndexOf("?") > -1 || files[0].IndexOf("*") > -1) {
                    if(File.Exists(targetDir)) {
                        ctx.error.Write(string.Format("[{0}]目标是文件", targetDir));
                        return ZALVELIN.ERR;
                    }
                    if(!Directory.Exists(targetDir)) {
                        ctx.error.Write(string.Format("目录[{0}]不存在", targetDir));
                        return ZALVELIN.ERR;
                    }
                    string parentDir = ShUtil.GetParentPath(srcDir);
                    string name = Path.GetFileName(srcDir);
                    // Both files and folders matching the pattern are collected. GetFiles and
                    // GetDirectories apply ? and * themselves.
                    string[] matchedFiles = Directory.GetFiles(parentDir, name, SearchOption.TopDirectoryOnly);
                    string[] matchedDirs = Directory.GetDirectories(parentDir, name, SearchOption.TopDirectoryOnly);
                    List<string> sources = new List<string>();
                    sources.AddRange(matchedFiles);
                    sources.AddRange(matchedDirs);
                    CopyFile(sources.ToArray(), targetDir, overwrite, recursive, is_show, ctx.output);
                } else if(File.Exists(srcDir)) {
                    // The target is treated as a folder, so "cp a.txt out" writes out/a.txt.
                    CopyFile(new string[]{srcDir}, targetDir, overwrite, recursive, is_show, ctx.output);
                } else if(Directory.Exists(srcDir)) {
                    // A folder cannot be copied onto an existing file.
                    if(File.Exists(targetDir)) {
                        ctx.error.Write(string.Format("[{0}]目标已经存在", targetDir));
                        return ZALVELIN.ERR;
                    }
                    // 目标目录 （来自于命令行）如果目标已经存在则将 源目录 copy到 目标目录
                    // 目标目录 （来自于命令行）如果目标不存在 则重新依据目标创建
                    // 即：
                    // cp d1 d2
                    // d1 -> d2; 如果d2不存在则新建一个
                    if(!Directory.Exists(targetDir)) {
                        // CopyDir copies subfolder contents only with -r. Without -r, the
                        // subfolders are created empty.
                        Directory.CreateDirectory(targetDir);
                        CopyDir(srcDir, targetDir, overwrite, recursive, is_show, ctx.output);
                    } else {
                        // The target exists, so CopyFile creates the source folder inside it, as
                        // target/d1, and copies into that.
                        CopyFile(new string[]{srcDir}, targetDir, overwrite, recursive, is_show, ctx.output);
                    }
                } else {
                    ctx.error.Write(string.Format("{0}文件不存在", srcDir));
                    return ZALVELIN.ERR;
                }
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        /// <summary>
        /// Copies the files of srcDir into targetDir, which must already exist, then creates each
        /// direct subfolder there. Subfolder contents are copied only when recursive is set, by
        /// calling this method on each subfolder.
        /// </summary>
        private void CopyDir(string srcDir, string targetDir, bool overwrite, bool recursive, bool is_show, TextWriter stdout) {
            string[] files = Directory.GetFiles(srcDir);
            string[] dirs = Directory.GetDirectories(srcDir);
            ShUtil.Each(files, delegate(string srcFile) {
                string fileName = Path.GetFileName(srcFile);
                string destFile = ShUtil.PathCalc(targetDir, fileName);
                File.Copy(srcFile, destFile, overwrite);
                if(is_show) {
                    stdout.Write(string.Format(format, srcFile, destFile));
                }
            });
            ShUtil.Each(dirs, delegate(string dir) {
                string dirName = Path.GetFileName(dir);
                string destDir = ShUtil.PathCalc(targetDir, dirName);
                Directory.CreateDirectory(destDir);
                if(is_show) {
                    stdout.Write(string.Format(format, dir, destDir));
                }
                if(recursive) {
                    CopyDir(dir, destDir, overwrite, recursive, is_show, stdout);
                }
            });
        }
        /// <summary>
        /// Copies a mixed list of paths into targetDir. Existing files are copied first. Each
        /// folder is then created as a same-named subfolder and, with recursive, filled by calling
        /// this method on that folder's files and subfolders. Paths that exist as neither are
        /// dropped silently.
        /// </summary>
        private void CopyFile(string[] srcFiles, string targetDir, bool overwrite, bool recursive, bool is_show, TextWriter stdout) {
            IList<string> files = new List<string>();
            IList<string> dirs = new List<string>();
            ShUtil.Each(srcFiles, delegate(string srcFile) {
                if(File.Exists(srcFile)) {
                    files.Add(srcFile);
                }
                if(Directory.Exists(srcFile)) {
                    dirs.Add(srcFile);
                }
            });
            ShUtil.Each(files, delegate(string srcFile) {
                string fileName = Path.GetFileName(srcFile);
                string targetFile = ShUtil.PathCalc(targetDir, fileName);
                File.Copy(srcFile, targetFile, overwrite);
                if(is_show) {
                    stdout.Write(string.Format(format, srcFile, targetFile));
                }
            });
            ShUtil.Each(dirs, delegate(string srcDir) {
                string dirName = Path.GetFileName(srcDir);
                string targetSubDir = ShUtil.PathCalc(targetDir, dirName);
                Directory.CreateDirectory(targetSubDir);
                if(is_show) {
                    stdout.Write(string.Format(format, srcDir, targetSubDir));
                }
                if(recursive) {
                    // Both files and subfolders are fed back through CopyFile, so the recursion
                    // depth follows the depth of the source tree.
                    string[] _files = Directory.GetFiles(srcDir);
                    string[] _dirs = Directory.GetDirectories(srcDir);
                    List<string> sources = new List<string>();
                    sources.AddRange(_files);
                    sources.AddRange(_dirs);
                    CopyFile(sources.ToArray(), targetSubDir, overwrite, recursive, is_show, stdout);
                }
            });
        }
        public string Help(ExecContext ctx) {
            return "cp dest target 拷贝文件 从 dest 到 target\n"
                +"\t-r\t递归复制文件\n"
                +"\t-w\t默认不覆盖，启用该选项会覆盖文件\n"
                +"\t-v\t显示复制的详细信息";
        }
        /// <summary>
        /// ZALVELIN registers the command under each name returned here.
        /// </summary>
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
