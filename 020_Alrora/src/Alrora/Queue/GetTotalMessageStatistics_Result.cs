namespace Alrora.Queue
{
    /// <summary>
    /// The row the GetTotalMessageStatistics procedure returns: the totals of the devices'
    /// statistics (null when there are none).
    /// </summary>
    public class GetTotalMessageStatistics_Result
    {
        public long? Queued { get; set; }
        public long? Processed { get; set; }
        public long? Errors { get; set; }
        public long? Filtered { get; set; }
        public long? QueuedDeleted { get; set; }
        public long? ProcessedDeleted { get; set; }
        public long? ErrorsDeleted { get; set; }
        public long? FilteredDeleted { get; set; }
    }
}
