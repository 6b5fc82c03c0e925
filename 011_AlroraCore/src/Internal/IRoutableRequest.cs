using System;

namespace Alrora.Core.Internal
{
    /// <summary>
    /// Provides a contract for routable requests.
    /// </summary>
    public interface IRoutableRequest
    {
        /// <summary>
        /// Gets or sets the machine name.
        /// </summary>
        /// <value>
        /// The machine name that is being used.
        /// </value>
        string MachineName { get; set; }
        
        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        int Port { get; set; }

        /// <summary>
        /// Gets or sets the application server key.
        /// </summary>
        /// <value>
        /// The application server key.
        /// </value>
        Guid ApplicationServerKey { get; set; }

        /// <summary>
        /// Gets or sets the execution group key.
        /// </summary>
        /// <value>
        /// The execution group key.
        /// </value>
        Guid ExecutionGroupKey { get; set; }
        
        /// <summary>
        /// Gets or sets the channel group key.
        /// </summary>
        /// <value>
        /// The channel group key.
        /// </value>
        Guid? ChannelGroupKey { get; set; }
    }
}
