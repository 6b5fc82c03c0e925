namespace Alrora.Share
{
    /// <summary>
    /// enum for what types of RepoPackages we can have
    /// </summary>
    public enum RepoPackageTypes
    {
        /// <summary>
        /// Package kinds; Unknown and NotSet are distinct values, so an unset type is not the same
        /// as an unrecognised one.
        /// </summary>
        Channel,
        Device,
        MessageViewer,
        CodeSnippet,
        Unknown,
        NotSet,
        Local
    }
}
