/*
 * Service status states, backed by uint for native service calls; stopped through paused take the
 * values 1 to 7.
 */
namespace Alrora.Share
{
    /// <summary>
    /// Pinvoke pre-compiled pattern constants
    /// </summary>
    public enum SERVICE_STATE : uint
    {
        SERVICE_UNKNOWN = 0x00000000,
        SERVICE_STOPPED = 0x00000001,
        SERVICE_START_PENDING = 0x00000002,
        SERVICE_STOP_PENDING = 0x00000003,
        SERVICE_RUNNING = 0x00000004,
        SERVICE_CONTINUE_PENDING = 0x00000005,
        SERVICE_PAUSE_PENDING = 0x00000006,
        SERVICE_PAUSED = 0x00000007,
    }
}
