namespace Alrora.Share
{
    /// <summary>
    /// Installs and removes repository packages; SearchFilter narrows which packages are listed.
    /// </summary>
    public interface INugetOperations
    {
        void InstallPackage(RepoPackage rp);
        void UninstallPackage(RepoPackage rp);

        /// <summary>
        /// Gets or sets the search filter.
        /// </summary>
        /// <value>
        /// The search filter.
        /// </value>
        string SearchFilter { get; set; }
    }
}
