/*
 * Same service type bits as SERVICE_TYPE, but int-backed and without a no-change value.
 */
using System;

namespace Alrora.Share
{
    /// <summary>
    /// enum ServiceTypes PInvoke pre-compiled pattern constant
    /// </summary>
    [Flags()]
    public enum SERVICE_TYPES
    {
        SERVICE_KERNEL_DRIVER       = 0x00000001,
        SERVICE_FILE_SYSTEM_DRIVER  = 0x00000002,
        SERVICE_WIN32_OWN_PROCESS   = 0x00000010,
        SERVICE_WIN32_SHARE_PROCESS = 0x00000020,
        SERVICE_INTERACTIVE_PROCESS = 0x00000100,
    }
}
