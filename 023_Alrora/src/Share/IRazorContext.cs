namespace Alrora.Share
{
    /// <summary>
    /// Read-only view of a Razor rendering: the output, the shared ViewBag, the view path and the
    /// generated source.
    /// </summary>
    public interface IRazorContext
    {
        /// <summary>
        /// Gets output from the view engine rendering operation.
        /// </summary>
        string Result { get; }

        /// <summary>
        /// Gets access to the shared <see cref="T:System.Web.WebPages.WebPageBase.ViewBag"/> of all loaded pages in the current request.
        /// </summary>
        object ViewBag { get; }

        /// <summary>
        /// Gets the relative path to the view file.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Gets access to the generated code of the view.
        /// </summary>
        string GeneratedSourceCode { get; }
    }
}
