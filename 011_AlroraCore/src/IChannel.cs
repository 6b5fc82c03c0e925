using System.Collections.Generic;

namespace Alrora.Core
{
    /// <summary>
    /// Represents a channel that processes messages.
    /// </summary>
    public interface IChannel
    {
        /// <summary>
        /// Gets the name that identifies this channel.
        /// </summary>
        string ChannelName { get; }
        
        /// <summary>
        /// Gets a value indicating whether this channel is a client or a server.
        /// </summary>
        bool IsClientChannel { get; }
     
        /// <summary>
        /// Gets a reference to the logger assigned to this channel.
        /// </summary>
        ILog Logger { get; }

        /// <summary>
        /// Gets the number of messages in various stages of processing that are associated with
        /// this channel that have not yet been disposed.
        /// </summary>
        int InProcessMessageCount { get; }

        /// <summary>
        /// Gets the status of the channel.
        /// </summary>
        ChannelState Status { get; }

        /// <summary>
        /// Creates a new message instance that is associated with this channel.
        /// 
        /// This method is used by connectors to represent messages being generated from this
        /// connector.
        /// </summary>
        /// <param name="message">
        /// The instance of the message affiliated with this instance, or null if a message
        /// has not yet been created.
        /// </param>
        /// <returns>
        /// An associated message instance.
        /// </returns>
        IMessageContext CreateMessageContext(object message = null);

        /// <summary>
        /// Gets a list of all devices associated with this channel and that are of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">Device type</typeparam>
        /// <returns>
        /// A list of devices of the given type, or an empty list if there are no matching devices.
        /// </returns>
        List<T> GetDevices<T>() where T : IDevice;

        /// <summary>
        /// Gets an interface to the message factories that have been previously registered.
        /// </summary>
        IMessageFactoryProvider MessageFactory { get; }
    }
}
