/*
 * Choices for a status update: all, network only or string only.
 */
namespace Alrora.Share
{
    public enum StatusUpdateType
    {
        All,
        NetworkOnly,
        StringOnly
    }
}
