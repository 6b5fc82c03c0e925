/*
 * Declares the operations a remote agent answers: software update, system status, message
 * queueing, channel updates and method invocation. IRemoteAgentRegistration names this interface
 * as its callback contract, so the service can call these operations on a registered agent.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.RemoteAgent.Common.ServiceInterface;


namespace Alrora.RemoteAgent.Common
{
    public interface IRemoteAgent
    {
        [OperationContract]
        Task<UpdateSoftwareResponse> UpdateSoftwareAsync(UpdateSoftwareRequest request);

        [OperationContract]
        Task<GetSystemStatusResponse> GetSystemStatusAsync(GetSystemStatusRequest request);

        [OperationContract]
        Task<QueueMessageResponse> QueueMessageAsync(QueueMessageRequest request);

        [OperationContract]
        Task<UpdateChannelResponse> UpdateChannelAsync(UpdateChannelRequest request);

        [OperationContract]
        InvokeMethodResponse InvokeMethod(InvokeMethodRequest request);

        /// <summary>
        /// Its name lacks the Async suffix, so it is exposed as an operation separate from
        /// InvokeMethod.
        /// </summary>
        [OperationContract]
        Task<InvokeMethodResponse> InvokeAsyncMethod(InvokeMethodRequest request);

    }
}
