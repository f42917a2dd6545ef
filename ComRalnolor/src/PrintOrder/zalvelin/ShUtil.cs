/*
 * Helpers for the shell: loops over arrays, collections and dictionaries that do nothing on null
 * input, a tokenizer that cuts a command line at the characters > < | &, and path arithmetic
 * against a working folder. Paths may use / or \, and a leading slash, a leading backslash or a
 * drive letter makes a path absolute. ZALVELIN runs Split and then splits each token on spaces.
 * Commands such as cp call PathCalc with the PWD variable.
 */
using System;
using System.Collections.Generic;

namespace Com.Ralnolor.PrintOrder.zalvelin {
    public static class ShUtil {
        public static void Each<T>(T[] args, Action<T> todo) {
            Each(args, 0, todo);
        }

        /// <summary>
        /// A start of 1 skips the command name; a start at or past the end does nothing.
        /// </summary>
        public static void Each<T>(T[] args, int start, Action<T> todo) {
            if(args == null || args.Length <= 0) return;
            for(int i = start; i < args.Length; i++) {
                todo(args[i]);
            }
        }

        public static void Each<T>(ICollection<T> args, Action<T> todo) {
            if(args == null || args.Count <= 0) return;
            IEnumerator<T> enumerator = args.GetEnumerator();
            while(enumerator.MoveNext()) {
                todo(enumerator.Current);
            }
        }

        public static void EachDict<K, V>(IDictionary<K, V> dict, Action<K, V> todo) {
            if(dict == null) return;
            IEnumerator<KeyValuePair<K, V>> enumerator = dict.GetEnumerator();
            while(enumerator.MoveNext()) {
                KeyValuePair<K, V> kv = enumerator.Current;
                todo(kv.Key, kv.Value);
            }
        }

        public static Token[] Split(string cmdLine) {
            return Split(cmdLine, new char[]{SPACE});
        }

        /// <summary>
        /// Scans the line once. A special character followed by itself ("&gt;&gt;", "&lt;&lt;",
        /// "||", "&amp;&amp;") stays inside the current token. A lone special ends the current
        /// token and becomes a token of its own. For example, "echo a &gt; f" gives "echo a ",
        /// "&gt;" and " f", while "a&gt;&gt;b" stays as one token. Spaces are not split here.
        /// </summary>
        public static Token[] Split(string cmdLine, char[] splitChar) {
            List<Token> opts = new List<Token>();
            char[] chs = cmdLine.ToCharArray();
            if(chs == null) return null;
            char[] t = new char[chs.Length];
            int ci = 0;
            for( int i = 0; i < chs.Length; i++ ) {
                char c = chs[i];
                if( Array.IndexOf(specChar, c) > -1 ) {
                    // At the end of the line the next character counts as a space, so a trailing
                    // special stands alone.
                    char nc = i + 1 < chs.Length ? chs[i + 1] : SPACE;
                    if(spec.ContainsKey(c) && spec[c].Equals(nc)) {
                        t[ci] = c;
                        ci++;
                        t[ci] = nc;
                        ci++;
                        i++;
                    } else {
                        string str = new string(t, 0, ci);
                        if(str.Length > 0) {
                            opts.Add(new Token{Text=str});
                        }
                        ci = 0;
                        // A fresh buffer sized to the whole line, so any token fits.
                        t = new char[chs.Length];
                        opts.Add(new Token{Text=c.ToString()});
                    }
                } else {
                    t[ci] = c;
                    ci++;
                }
            }
            string remaining = new string(t, 0, ci);
            if(remaining.Length > 0) {
                opts.Add(new Token{Text=remaining});
            }
            return opts.ToArray();
        }

        /// <summary>
        /// Joins path onto pwd. An empty path gives pwd, and an absolute path is returned as is.
        /// Each leading "./" is dropped and each leading "../" climbs one level. For example,
        /// PathCalc("/a/b", "../c") gives "/a" + "/" + "c" = "/a/c".
        /// </summary>
        public static string PathCalc(string pwd, string path) {
            if(string.IsNullOrEmpty(path)) {
                return pwd;
            } else if(IsAbsPath(path)) {
                return path;
            } else if(path.StartsWith("./")) {
                return PathCalc(pwd, path.Substring(2));
            } else {
                while(path.StartsWith("../")) {
                    pwd = GetParentPath(pwd);
                    path = path.Substring(3);
                }
                // A separator is added only when pwd does not already end in one, so "C:\" joined
                // with "x" gives "C:\x".
                if(!IsAbsPath(path) && !string.IsNullOrEmpty(pwd)) {
                    char ch = pwd[pwd.Length - 1];
                    if(ch != '\\' && ch != '/') {
                        return pwd + "/" + path;
                    }
                }
                return pwd + ""+ path;
            }
        }

        /// <summary>
        /// Drops one trailing separator, then cuts at the last '/', or at the last '\' only if
        /// there is no '/'. "/a/b/" gives "/a", "/a" gives "/", "C:\a" gives "C:", and a path with
        /// no separator comes back unchanged.
        /// </summary>
        public static string GetParentPath(string path) {
            if(string.IsNullOrEmpty(path)) {
                return path;
            } else {
                char ch = path[path.Length - 1];
                if(ch == '/' || ch == '\\') {
                    path = path.Substring(0, path.Length - 1);
                }
                int i = path.LastIndexOf('/');
                if(i == -1) {
                    i = path.LastIndexOf('\\');
                }
                if(i > -1) {
                    string parent = path.Substring(0, i);
                    return parent==null||parent.Length == 0 ? "/" : parent;
                } else {
                    return path;
                }
            }
        }

        /// <summary>
        /// A path is absolute when it starts with / or \, or when ':' is its second character; this
        /// includes "C:x".
        /// </summary>
        public static bool IsAbsPath(string path) {
            if(string.IsNullOrEmpty(path)) return false;
            if(path[0] == '\\' || path[0] == '/' || (path.Length>1 && path[1] == ':')) return true;
            return false;
        }

        /**
         * 空格
         */
        public static readonly char SPACE = ' ';
        /**
         * 特殊的字符
         */
        public static readonly char[] specChar = new char[]{'>', '<', '|', '&'};
        /**
         * 特殊的字符 正则表达式
         */
        public static readonly string specRegex = "(?<![|&<>]){0}";
        /**
         * 特殊的组合拼接
         */
        public static readonly Dictionary<char, char> spec = new Dictionary<char, char>{{'>', '>'}, {'<', '<'}, {'|', '|'}, {'&', '&'}};
    }
}
