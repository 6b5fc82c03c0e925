/*
 * Win32 service error-control levels, from ignoring a start failure to critical handling.
 */
namespace Alrora.Share
{
    /// <summary>
    /// Service State defenitions
    /// </summary>
    public enum SERVICE_ERROR
    {
        SERVICE_ERROR_IGNORE = 0x00,
        SERVICE_ERROR_NORMAL = 0x01,
        SERVICE_ERROR_SEVERE = 0x02,
        SERVICE_ERROR_CRITICAL = 0x03,
    }
}
