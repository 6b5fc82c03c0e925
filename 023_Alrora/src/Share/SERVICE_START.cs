/*
 * Win32 service start types, backed by uint so the all-bits-set value fits.
 */
namespace Alrora.Share
{
    /// <summary>
    /// PInvoke pre-compiled pattern constants
    /// </summary>
    public enum SERVICE_START : uint
    {
        SERVICE_BOOT_START      = 0x00000000,
        SERVICE_SYSTEM_START    = 0x00000001,
        SERVICE_AUTO_START      = 0x00000002,
        SERVICE_DEMAND_START    = 0x00000003,
        SERVICE_DISABLED        = 0x00000004,
        /// <summary>
        /// All bits set means leave the start type unchanged when configuring a service.
        /// </summary>
        SERVICE_NO_CHANGE       = 0xffffffff,
    }
}
