using System;
using System.ServiceModel;
using Alrora.Core;
using System.Threading.Tasks;

namespace Alrora.Share
{
    /// <summary>
    /// class Conexxion MM interface for Remote Agent
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IChannelService))]
    public interface IRemoteAlrora
    {
        /// <summary>
        /// Registers the Remote alrora
        /// </summary>
        [OperationContract]
        RemoteAlroraRegisterResponse Register(RemoteAlroraRegisterRequest request);
        /// <summary>
        /// Unregisters the Remote alrora
        /// </summary>
        [OperationContract]
        RemoteAlroraUnregisterResponse Unregister(RemoteAlroraUnregisterRequest request);

        /// <summary>
        /// Updates the statistics.
        /// </summary>
        /// <param name="instanceKey">The instance key.</param>
        /// <param name="opStatusBytes">The op status bytes.</param>
        [OperationContract]
        Task UpdateStatisticsAsync(Guid instanceKey, Byte[] opStatusBytes);
        /// <summary>
        /// Adds the backup.
        /// </summary>
        /// <param name="instanceKey">The instance key.</param>
        /// <param name="backupBytes">The backup bytes.</param>
        [OperationContract]
        Task AddBackupAsync(Guid instanceKey, Byte[] backupBytes);

        /// <summary>
        /// Routes the message.
        /// </summary>
        /// <param name="message">The message.</param>
        [OperationContract]
        Task RouteMessageAsync(ExternalMessage message); 
    }
}
