/*
 * Enumerates two versions of MLLP, the HL7 message framing protocol.
 */
namespace Alrora.Device.InboundHL7Device
{
    public enum MllpVersion
    {
        MllpV1,
        MllpV2,
    }
}
