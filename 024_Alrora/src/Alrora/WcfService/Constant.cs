namespace Alrora.WcfService
{
    /// <summary>
    /// Endpoint and limits of the health check service.
    /// </summary>
    internal static class Constant
    {
        public const string HEALTH_CHECK_END_POINT = "net.tcp://localhost:8088/AlroraV14/HealthCheck.svc";

        /// <summary>Send and receive timeout, in seconds.</summary>
        public const int SERVICE_IO_TIMEOUT_RECEIVE_SEND = 60;

        public const long SERVICE_IO_MAX_MESSAGE_SIZE = int.MaxValue;
    }
}
