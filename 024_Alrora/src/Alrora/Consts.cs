namespace Alrora
{
    /// <summary>
    /// Addresses and names shared by the server's log shipping.
    /// </summary>
    internal static class Consts
    {
        /// <summary>The server's logger service, which the remote log target sends to.</summary>
        public const string CloudAlrora = WcfService.ServiceHost.ProcessLoggerNetPipeEndPointAddress;
    }

    internal static class ConfigurationConsts
    {
        public static class RemoteLogService
        {
            /// <summary>Log event property that carries the timer value.</summary>
            public const string TimerProperty = "Timer";
        }
    }
}
