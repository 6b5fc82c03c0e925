using System;

namespace Alrora.Core
{
    /// <summary>
    /// Provides an interface to interact with settings of System Message Viewer plugins
    /// </summary>
    public interface IMessageViewerConfigurationProvider
    {
        /// <summary>
        /// Gets or sets a value indicating whether the ViewerType is in Phi Mode or not
        /// </summary>
        bool IsInPhiMode { get; set; }

        /// <summary>
        /// Gets a string representation of the configuration of given viewer type
        /// </summary>
        /// <param name="viewerType">The viewer type to get the configuration from</param>
        /// <returns>A string representation of the configuration of the viewer type</returns>
        string GetConfiguration(Type viewerType);

        /// <summary>
        /// Sets the configuration of the given viewer type
        /// </summary>
        /// <param name="viewerType">The vewer for which to set the configuration</param>
        /// <param name="configuration">The configuration to persist</param>
        void SetConfiguration(Type viewerType, string configuration);
    }
}
