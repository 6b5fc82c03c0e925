using System.ServiceModel;
using Alrora.Core;
using System.Threading.Tasks;

namespace Alrora.Share
{
    /// <summary>
    /// class Process Manager interface that defines contract between
    /// SDM and MM service. 
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IChannelManager))]
    public interface IProcessManager
    {
        /// <summary>
        /// Registers a new Service and reports status and channels that are 
        /// being hosted.
        /// </summary>
        [OperationContract]
        ProcessRegisterResponse RegisterProcess(ProcessRegisterRequest request);

        /// <summary>
        /// UnRegisters a new Service and reports status and channels that are 
        /// being hosted.
        /// </summary>
        [OperationContract]
        ProcessRegisterResponse UnregisterProcess(ProcessRegisterRequest request);

        /// <summary>
        /// Queues a message that is being queued through the API of agent outside the SDM. 
        /// </summary>
        [OperationContract]
        Task QueueMessageToRemoteAgentAsync(ExternalMessage message);
    }
}
