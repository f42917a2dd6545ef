using System;
using System.Configuration;

namespace Com.Ralnolor.PrintOrder
{
    /// <summary>
    /// Server addresses. log_host comes from the setting "log_host" of the program's App.config,
    /// for example http://127.0.0.1:8090; it is empty when the setting is missing.
    /// </summary>
    public static class Constant
    {
        public static readonly String log_host = ConfigurationManager.AppSettings["log_host"] ?? "";

        /// <summary>
        /// Path on log_host that HttpAppender posts each log event to.
        /// </summary>
        public const String push_log = "/log/push";
    }
}
