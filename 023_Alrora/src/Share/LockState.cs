namespace Alrora.Share
{
    /// <summary>
    /// enum LockState, operationss that take place on conexxion channel
    /// </summary>
    public enum LockState
    {
        /// <summary>
        /// Lock or unlock operation applied to a channel.
        /// </summary>
        Lock,
        Unlock,
        /// <summary>
        /// Other names of Lock and Unlock used by the server and the client.
        /// </summary>
        Locked = Lock,
        UnLock = Unlock
    }
}
