/*
 * Category tree node holding sub-categories and Plugin entries. Each set is created on first
 * access and sorted case-insensitively under the invariant culture, by Name or by PluginClassName.
 */
using System.Collections.Generic;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    public class DeviceDefinitionCategory
    {
        private SortedSet<DeviceDefinitionCategory> m_SubCategories;
        private SortedSet<Plugin> m_DeviceDefinitions;

        public string Name { get; set; }

        public SortedSet<DeviceDefinitionCategory> SubCategories
        {
            // The comparer also decides equality, so adding a category whose name differs from an
            // existing one only in case returns false and leaves the set unchanged.
            get { return m_SubCategories ?? (m_SubCategories = new SortedSet<DeviceDefinitionCategory>(new CategoryComparer())); }
        }

        public SortedSet<Plugin> DeviceDefinitions
        {
            get { return m_DeviceDefinitions ?? (m_DeviceDefinitions = new SortedSet<Plugin>(new DeviceDefinitionComparer())); }
        }

        private class CategoryComparer : IComparer<DeviceDefinitionCategory>
        {

            public int Compare(DeviceDefinitionCategory x, DeviceDefinitionCategory y)
            {
                return string.Compare(x.Name, y.Name, System.StringComparison.InvariantCultureIgnoreCase);
            }
        }

        private class DeviceDefinitionComparer : IComparer<Plugin>
        {

            public int Compare(Plugin x, Plugin y)
            {
                // Two plugins with the same class name, ignoring case, count as one entry in
                // DeviceDefinitions.
                return string.Compare(x.PluginClassName, y.PluginClassName, System.StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
