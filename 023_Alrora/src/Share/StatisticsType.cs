/*
 * Kinds of message statistics: totals, summary, or per-day counts.
 */
namespace Alrora.Share
{
    public enum StatisticsType
    {
        Message_Totals,
        Message_Summary,
        Messages_PerDay

    }
}
