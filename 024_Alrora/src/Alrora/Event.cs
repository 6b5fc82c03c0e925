namespace Alrora
{
    /// <summary>
    /// Event ids of the server's process and local-database log entries.
    /// </summary>
    internal static class Event
    {
        public const int ProcessIsBusyStartingOrBeingStarted = 5902;
        public const int ProcessHasDiedMoreThanFiveTimesInFewerthanTwoMinutes = 5903;
        public const int FailedToStartWithAnException = 5904;
        public const int FailedToGracefullyShutdownProcess = 5905;
        public const int FailedToKillProcess = 5906;
        public const int FailedToRecoverProcess = 5907;
        public const int ProcessDiedUnexpectedly = 5908;
        public const int FailedToReleaseExclusiveStartLock = 5909;
    }
}
