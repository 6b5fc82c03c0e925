namespace Alrora.Share
{
    /// <summary>
    /// Fixed names shared by the server, its worker processes and the installer.
    /// </summary>
    public static class Constants
    {
        public const string DefaultCertificateFriendlyName = "Alrora";
        public const string ProcessManagerPipePath = "net.pipe://localhost/AlroraV14/ProcessManager.svc";
        public const string ChannelManagerMutexName = "AlroraGroup-";
    }
}
