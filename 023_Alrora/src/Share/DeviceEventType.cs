/*
 * Kinds of device events: start, stop and delete.
 */
namespace Alrora.Share
{
    public enum DeviceEventType
    {
        Start,
        Stop,
        Delete,
    }
}
