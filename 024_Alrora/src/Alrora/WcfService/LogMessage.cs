namespace Alrora.WcfService
{
    /// <summary>
    /// Log message texts of the routing service.
    /// </summary>
    internal static class LogMessage
    {
        internal const string TheServer_HasEncounteredAnError_The_ErrorMessageWas_ = "The server has encountered an error. The error message was: {0}";
        internal const string Error_registering_group_ = "Error registering group: {0}";
    }

    /// <summary>
    /// Names of the loggers the WCF services log under.
    /// </summary>
    internal enum LogDesignation
    {
        All,
        Error
    }
}
