using System.Reflection;
using Alrora.Core;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// An event a device publishes, with the plug-in that declares it; custom code subscribes to it
    /// by topic. OverrideCode, when set, is the subscription snippet offered instead of a generated one.
    /// </summary>
    public class EventPublicationAttributeWrapper
    {
        public EventPublicationAttribute Event { get; set; }

        public string OverrideCode { get; set; }

        public string PluginClassName { get; set; }

        public string AssemblyNameString { get; set; }

        /// <summary>The parameters of the event's add accessor: the first one's type is the handler type.</summary>
        public ParameterInfo[] Parameters { get; set; }
    }
}
