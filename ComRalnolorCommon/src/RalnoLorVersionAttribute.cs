namespace Com.Ralnolor.Common
{
    /// <summary>
    /// Allowed only once per assembly, and only on the assembly.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly, Inherited = false)]
    public sealed class RalnoLorVersionAttribute : System.Attribute
    {
        private string version;

        public RalnoLorVersionAttribute(string version)
        {
            this.version = version;
        }

        public string Version
        {
            get
            {
                return version;
            }
        }
    }
}
