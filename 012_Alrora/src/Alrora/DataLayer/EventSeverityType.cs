namespace Alrora.DataLayer
{
    /// <summary>
    /// A row of the EventSeverityType code table.
    /// </summary>
    public class EventSeverityType
    {
        public int EventSeverityId { get; set; }
        public string Description { get; set; }
    }
}
