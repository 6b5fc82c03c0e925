/*
 * Kinds of channel events, from start and stop to update and deletion.
 */
namespace Alrora.Share
{
    public enum ChannelEventType
    {
        StartChannel,
        StopChannel,
        Restart,
        UpdateChannel,
        DeleteChannel
    }
}
