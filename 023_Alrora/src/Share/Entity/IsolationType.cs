namespace Alrora.Share.Entity
{
    /// <summary>
    /// Process isolation: the default process, or a forced 32-bit or 64-bit one.
    /// </summary>
    public enum IsolationType
    {
        DefaultProcess,
        x86,
        x64,
        /// <summary>
        /// Runs in the server process itself, as older versions did.
        /// </summary>
        Legacy
    }

}
