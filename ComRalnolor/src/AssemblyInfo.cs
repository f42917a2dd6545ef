using Com.Ralnolor.Common;

// The version stamp that Util.GetAssemblyVersion finds in the file, and UpgradeService compares.
[assembly: RalnoLorVersion("$1.0.0$")]
