/*
 * Combinable service type bits; for example, WIN32_OWN_PROCESS | INTERACTIVE_PROCESS gives 0x110,
 * while NO_CHANGE sets every bit.
 */
using System;

namespace Alrora.Share
{
    /// <summary>
    /// Tyoe of service status SERVICE_TYPES
    /// </summary>
    [Flags()]
    public enum SERVICE_TYPE : uint
    {
        SERVICE_KERNEL_DRIVER       = 0x00000001,
        SERVICE_FILE_SYSTEM_DRIVER  = 0x00000002,
        SERVICE_WIN32_OWN_PROCESS   = 0x00000010,
        SERVICE_WIN32_SHARE_PROCESS = 0x00000020,
        SERVICE_INTERACTIVE_PROCESS = 0x00000100,
        SERVICE_NO_CHANGE           = 0xffffffff,
    }
}
