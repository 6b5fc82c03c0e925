/*
 * Declares three logging levels; None has value zero, so it is the enum's default.
 */
namespace Alrora.Device.InboundHL7Device
{
    public enum LoggingLevels
    {
        None,
        Debug,
        Full
    }
}
