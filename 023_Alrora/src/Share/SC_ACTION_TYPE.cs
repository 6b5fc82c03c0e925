namespace Alrora.Share
{
    /// <summary>
    /// PInvoke pre-compiled pattern constants
    /// </summary>
    public enum SC_ACTION_TYPE
    {
        /// <summary>
        /// Values match the native service failure action codes, so they must not be renumbered.
        /// </summary>
        None=                  0,
        RestartService =       1,
        RebootComputer =       2,
        Run_Command    =       3
    }
}
