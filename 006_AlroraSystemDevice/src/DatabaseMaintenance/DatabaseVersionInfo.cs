namespace Alrora.SystemDevice.DatabaseMaintenance
{
    public class DatabaseVersionInfo
    {
        public string Version { get; set; }

        public string RecoveryModel { get; set; }

        public string DatabaseName { get; set; }
    }
}
