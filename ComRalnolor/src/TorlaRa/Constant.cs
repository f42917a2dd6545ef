namespace Com.Ralnolor.TorlaRa
{
    /// <summary>
    /// Keys of the config dictionary UpgradeService reads; the first three are the fields of
    /// PreConfig.
    /// </summary>
    public static class Constant
    {
        public const string TARGET_UPGRADE_URL_KEY = "targetUpgradeUrl";

        public const string TARGET_FILE_NAME_KEY = "targetFileName";

        public const string TARGET_SERVICE_NAME_KEY = "targetServiceName";

        public const string ASSEMBLY_VERSION = "assemblyVersion";
    }
}
