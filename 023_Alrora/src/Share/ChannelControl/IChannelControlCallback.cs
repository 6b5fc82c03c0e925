/*
 * Callback side of the channel control contract: the service asks the client to execute a command
 * and gets a string back, or sends it a notification.
 */
using System;
using System.ServiceModel;

namespace Alrora.Share.ChannelControl
{
    [ServiceContract]
    public interface IChannelControlCallback
    {
        [OperationContract()]
        string Execute(string command, Guid key, string commandData);

        /// <summary>
        /// One-way, so the sender does not wait for the client to handle it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Notify(NotificationType notificationType, Guid key, string commandData);
    }

    public enum NotificationType
    {
        Start,
        Stop,
        Reconfigure
    }
}
