namespace Alrora.Core
{
    /// <summary>
    /// Provides an interface to retrieve global properties
    /// </summary>
    public interface IGlobalProvider
    {
        /// <summary>
        /// Gets a global map table by a specific maptable name.
        /// </summary>
        /// <param name="globalMaptableTag">A text identifying the global map table in the design time.</param>
        /// <remarks>
        /// Global map tables are defined at design time (i.e., in Channel Admin GUI application) as part of the
        /// <see cref="IGlobalSetting"/> abstraction. 
        /// </remarks>
        /// <returns>
        /// A <see cref="MapTable"/> that is defined by the global property. 
        /// </returns>
        MapTable GetGlobalMapTable(string globalMaptableTag);
    }
}
