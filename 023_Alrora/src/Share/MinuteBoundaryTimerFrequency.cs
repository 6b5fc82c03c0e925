namespace  Alrora.Share
{
    /// <summary>
    /// enum for every minute boundary frequency
    /// </summary>
    public enum MinuteBoundaryTimerFrequency
    {
        /// <summary>
        /// Each name ends with its interval in minutes, for example EveryFiveMinutes_5 is a
        /// five-minute interval.
        /// </summary>
        EveryMinute_1,
        EveryTwoMinutes_2,
        EveryFiveMinutes_5,
        EveryTenMinutes_10,
        EveryFifteenMinutes_15,
        EveryTwentyMinutes_20,
        EveryThirtyMinutes_30,
        EveryHour_60
    }
}
