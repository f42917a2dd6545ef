using System.Collections.Generic;
using System.Configuration;
using System.Threading;

namespace Com.Ralnolor.TorlaRa
{
    /// <summary>
    /// Start of the upgrade service. Its config is the appSettings of TorlaRa.exe.config, keyed by
    /// the Constant values; it runs until the process is stopped.
    /// </summary>
    public class Program
    {
        private static UpgradeService service;

        public static void Main(string[] args)
        {
            IDictionary<string, string> config = new Dictionary<string, string>();
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                config[key] = ConfigurationManager.AppSettings[key];
            }
            service = new UpgradeService(config);
            service.Start();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
