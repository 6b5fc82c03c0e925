/*
 * Date range choices for statistics: System or Today.
 */
namespace Alrora.Share
{
    public enum StatsDateRanges
    {
        System,
        Today
    }
}
