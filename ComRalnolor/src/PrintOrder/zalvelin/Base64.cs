using System;
using System.Collections.Generic;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    /// <summary>
    /// "base64 text" encodes the UTF-8 bytes of text, "base64 -d text" decodes it.
    /// </summary>
    public class Base64 : ICmd {
        private static readonly string CMD_NAME = "base64";
        public int Exec(ExecContext ctx) {
            bool decode = false;
            List<string> texts = new List<string>();
            ShUtil.Each(ctx.args, 1, delegate(string opt) {
                if("-d".Equals(opt, StringComparison.OrdinalIgnoreCase)) {
                    decode = true;
                } else {
                    texts.Add(opt);
                }
            });
            string text = string.Join(" ", texts.ToArray());
            try {
                ctx.output.Write(decode ? Com.Ralnolor.Common.Base64.Base64Decode(text) : Com.Ralnolor.Common.Base64.Base64Encode(text));
                return ZALVELIN.OK;
            } catch(Exception e) {
                ctx.error.Write(e.Message);
                return ZALVELIN.ERR;
            }
        }
        public string Help(ExecContext ctx) {
            return "base64 text 对 text 进行 base64 编码\n"
                +"\t-d\t解码";
        }
        public string[] GetName() {
            return new string[]{CMD_NAME};
        }
    }
}
