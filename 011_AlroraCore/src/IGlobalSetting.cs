using System;
using System.ComponentModel;

namespace Alrora.Core
{
    /// <summary>
    /// Defines a contract for global setting properties.
    /// </summary>
    public interface IGlobalSetting
    {
        /// <summary>
        /// Gets or sets the operator-definable name of the global property.
        /// </summary>
        /// <value>
        /// The name of the global setting.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Gets the fully qualified name of the global property.
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Gets or sets the operator-definable description of the global property
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ObjectTypeCode"/> code of the embedded property stored in the <see cref="IGlobalSetting"/>.
        /// </summary>
        int GlobalSettingTypeCode { get; set; }

        /// <summary>
        /// Gets or sets the unique key of the <see cref="ChannelGroup"/> within which the property is applicable
        /// </summary>
        Guid ChannelGroupKey { get; set; }

        /// <summary>
        /// Gets a reference to the <see cref="VariableDefinition"/> object stored in the <see cref="IGlobalSetting"/>.
        /// </summary>
        /// <value>
        /// A <see cref="VariableDefinition"/> object that contains the encapsulated global setting.
        /// </value>
        object GlobalSettingObject { get; }

        /// <summary>
        /// Gets or sets a value indicating the scope of the global property.
        /// </summary>
        /// <value>
        /// A <see cref="GlobalSettingScope"/> value that identifies where the <see cref="IGlobalSetting"/> property is applicable.
        /// </value>
        GlobalSettingScope Scope { get; set; }

        /// <summary>
        /// Gets a value indicating whether there is a serialied byte[] value associated with the configurable object.
        /// </summary>
        /// <value>
        /// <c>true</c> if the object has an encapsulated property value; otherwise, <c>false</c>.
        /// </value>
        bool HasBytes { get; }
    }
}
