using System.Collections.Generic;

namespace Alrora.Core
{
    /// <summary>
    /// Defines a container for a key/value pair - i.e. a dictionary.
    /// </summary>
    public interface IKeyValuePairs
    {
        /// <summary>
        /// Gets a collection of key/value pairs.
        /// </summary>
        Dictionary<string, string> KeyValuePairs { get; }
    }
}
