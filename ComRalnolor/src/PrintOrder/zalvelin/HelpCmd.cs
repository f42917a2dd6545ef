/*
 * Runs help. With -a it writes the help text of every registered command, each followed by a blank
 * line. With a name it writes that command's help, or an error if no command has that name. With
 * no argument it writes its own help. Under -a, the command table is walked by name, so a command
 * registered under several names appears once per name.
 */
using System;
using System.Collections.Generic;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    public class HelpCmd : ICmd {
        private static readonly string CMD_NAME = "help";
        public int Exec(ExecContext ctx) {
            bool is_all = false;
            List<string> _option = new List<string>();
            ShUtil.Each(ctx.args, 1, delegate(string opt) {
                if(opt.StartsWith("-")) {
                    if("-a".Equals(opt, StringComparison.OrdinalIgnoreCase)) {
                        is_all = true;
                    }
                } else {
                    _option.Add(opt);
                }
            });
            if(is_all) {
                // zalvelin cmd -a
                ShUtil.EachDict(ctx.shellContext.Cmds, delegate(string name, ICmd cmd) {
                    string help = cmd.Help(ctx);
                    ctx.output.Write(help);
                    ctx.output.Write("\n\n");
                });
            } else if(ctx.args.Length >= 2) {
                // zalvelin cmd arg
                string arg = ctx.args[1].Trim();
                if(ctx.shellContext.Cmds.ContainsKey(arg)) {
                    string help = ctx.shellContext.Cmds[arg].Help(ctx);
                    ctx.output.Write(help);
                } else {
                    ctx.error.Write(string.Format("{0}不存在", arg));
                    return ZALVELIN.ERR;
                }
            } else {
                // zalvelin cmd
                if(ctx.shellContext.Cmds.ContainsKey(CMD_NAME)) {
                    ctx.output.Write(ctx.shellContext.Cmds[CMD_NAME].Help(ctx));
                }
            }
            return ZALVELIN.OK;
        }
        public string Help(ExecContext ctx) {
            return "help cmdname 打印指定命令的帮助信息\n"
                +"\t-a 打印全部命令";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
