namespace Alrora.Share
{
    /// <summary>
    /// Order of sorting ascending descending to display records
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Sort direction, with Ascending as the default value zero.
        /// </summary>
        Ascending,
        Descending,
    }
}
