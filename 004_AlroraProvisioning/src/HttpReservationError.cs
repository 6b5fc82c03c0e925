namespace Alrora.Provisioning
{
    /// <summary>
    /// See http://msdn.microsoft.com/en-us/library/windows/desktop/ms681382(v=vs.85).aspx for complete list of error codes
    /// </summary>
    public enum HttpReservationError
    {
        /// <summary>
        /// The API return values are cast straight to this enum, so a code not listed here keeps
        /// its numeric value without any name. Zero means the call succeeded, and
        /// ERROR_INSUFFICIENT_BUFFER triggers the second, resized query.
        /// </summary>
        NO_ERROR = 0x0,

        /// <summary>
        /// The system cannot find the file specified.
        /// </summary>
        ERROR_FILE_NOT_FOUND = 0x2,

        /// <summary>
        /// Data invalid.
        /// </summary>
        ERROR_INVALID_DATA = 0xD,

        /// <summary>
        /// Reached the end of the file.
        /// </summary>
        ERROR_HANDLE_EOF = 0x26,

        /// <summary>
        /// The parameter is incorrect.
        /// </summary>
        ERROR_INVALID_PARAMETER = 0x57,

        /// <summary>
        /// The data area passed to a system call is too small.
        /// </summary>
        ERROR_INSUFFICIENT_BUFFER = 0x7A,

        /// <summary>
        /// No more data is available.
        /// </summary>
        ERROR_NO_MORE_ITEMS = 0x103,

        /// <summary>
        /// One of the library files needed is damaged.
        /// </summary>
        ERROR_INVALID_DLL = 0x482,

        /// <summary>
        /// Element is not found.
        /// </summary>
        ERROR_NOT_FOUND = 0x490,

    }
}
