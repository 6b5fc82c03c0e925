using System.Collections.Generic;

namespace Alrora.Core
{
    /// <summary>
    /// Provides an interface to interact with collapsed regions.
    /// </summary>
    public interface ICollapsedRegion
    {
        /// <summary>
        /// Gets the collapsed regions within the implementing type.
        /// </summary>
        List<CollapsedRegion> CollapsedRegions { get; }
    }
}
