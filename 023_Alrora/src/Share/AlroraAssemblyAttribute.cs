using System;

namespace Alrora.Share
{
    /// <summary>
    /// Marks an assembly as one of the product's own, so plug-in scanning and export leave it out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AlroraAssemblyAttribute : Attribute
    {
    }
}
