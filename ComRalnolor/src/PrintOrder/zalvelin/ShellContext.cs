/*
 * Holds a shell's state: the name-to-command table and environment map it is given, and a
 * variables map it creates itself. ZALVELIN keeps the current folder, the charset and the last
 * status code in the variables map. AddVar inserts or replaces a value, the getters return null
 * for an empty or unknown name, and RemoveVar removes by name.
 */
using System.Collections.Generic;


namespace Com.Ralnolor.PrintOrder.zalvelin {
    public class ShellContext {
        private readonly Dictionary<string, string> env;
        private readonly Dictionary<string, ICmd> cmds;
        private readonly Dictionary<string, object> vars = new Dictionary<string, object>(); 
        public ShellContext(Dictionary<string, ICmd> cmds, Dictionary<string, string> env) {
            this.cmds = cmds;
            this.env = env;
        }

        /// <summary>
        /// An empty or null name is ignored without error.
        /// </summary>
        public void AddVar(string name, object value) {
            if(string.IsNullOrEmpty(name)) return;
            if(vars.ContainsKey(name)) {
                vars[name] = value;
            } else {
                vars.Add(name, value);
            }
        }
        public string GetEnv(string name) {
            if(string.IsNullOrEmpty(name)) return null;
            if(!env.ContainsKey(name)) return null;
            return env[name];
        }
        public object GetVar(string name) {
            if(string.IsNullOrEmpty(name)) return null;
            if(!vars.ContainsKey(name)) return null;
            return vars[name];
        }
        public void RemoveVar(string name, object value) {
            if(string.IsNullOrEmpty(name)) return;
            if(vars.ContainsKey(name)) {
                vars.Remove(name);
            }         
        }
        /// <summary>
        /// Both properties return the live dictionaries, so changes made by callers affect the
        /// shell itself.
        /// </summary>
        public Dictionary<string, ICmd> Cmds { get { return cmds; } }
        public Dictionary<string, object> Vars { get { return vars; } }
    }
}
