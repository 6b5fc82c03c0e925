namespace Alrora.Share.Entity
{
    /// <summary>
    /// Process isolation: the default process, or a forced 32-bit or 64-bit one.
    /// </summary>
    public enum IsolationType
    {
        DefaultProcess,
        x86,
        x64
    }

}
