namespace VSLangProj
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// A project reference, as References.Add returns it.
    /// </summary>
    [ComImport, Guid("35D6FB50-35B6-4C81-B91C-3930B0D95386"), TypeIdentifier]
    public interface Reference
    {
    }
}
