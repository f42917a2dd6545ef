/*
 * Plain data holders: PreConfig carries the target file, service and upgrade URL as public fields,
 * and NameValue pairs a name with a value.
 */
using System;

namespace Com.Ralnolor.TorlaRa
{
    public class PreConfig
    {
        public string targetFileName;

        public string targetServiceName;

        public string targetUpgradeUrl;
    }

    public class NameValue
    {
        public string name;

        public string value;

        public NameValue() { }

        public NameValue(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public String Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        /// <summary>
        /// Formats as name=value; for example ("port", "80") gives "port=80", and a null part
        /// prints as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}={1}", name, value);
        }
    }
}
