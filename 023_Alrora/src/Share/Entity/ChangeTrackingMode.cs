namespace Alrora.Share.Entity
{
    /// <summary>
    /// Possible Type Status of change tracking mechanism
    /// </summary>
    public enum ChangeTrackingMode
    {
        /// <summary>
        /// Change tracking runs never, once per session, or once per save.
        /// </summary>
        None,
        OncePerSession,
        OncePerSave
    }
}
