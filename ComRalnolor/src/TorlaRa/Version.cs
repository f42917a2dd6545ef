/*
 * Shape of the JSON manifest that Upgrade deserializes: a version, optional scripts, and the files
 * to fetch.
 */
using System.Collections.Generic;

namespace Com.Ralnolor.TorlaRa
{
    public class Version
    {
        public string CurrentVersion { get; set; }

        public string ReleaseDate { get; set; }

        public string[] BeforeScript { get; set; }

        public string[] AfterScript { get; set; }

        public List<Item> FileList { get; set; }
    }


    public class Item
    {
        public string Name { get; set; }

        public long Length { get; set; }

        public string Checkcode { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// When set, it overrides Name as the installed file name.
        /// </summary>
        public string DestFile { get; set; }
    }
}
