/*
 * Members carry explicit Win32 error numbers, so a native code casts straight in; other codes stay
 * unnamed.
 */
namespace Alrora.Share
{
	public enum HttpReservationError
	{
		NO_ERROR = 0,
		ERROR_FILE_NOT_FOUND = 2,
		ERROR_INVALID_DATA = 13,
		ERROR_HANDLE_EOF = 38,
		ERROR_INVALID_PARAMETER = 87,
		ERROR_INSUFFICIENT_BUFFER = 122,
		ERROR_NO_MORE_ITEMS = 259,
		ERROR_INVALID_DLL = 1154,
		ERROR_NOT_FOUND = 1168
	}
}
