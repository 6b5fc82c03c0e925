/*
 * Declares the WCF contract a remote agent uses to register, unregister, queue messages, push
 * status, update channels and invoke methods. Through its IRemoteAgent callback contract the
 * service can call operations on the connected agent over the same duplex session.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;


namespace Alrora.RemoteAgent.Common
{
    [ServiceContract(CallbackContract = typeof(IRemoteAgent))]
    public interface IRemoteAgentRegistration
    {
        [OperationContract]
        Task<RegisterResponse> RegisterRemoteAgentAsync(RegisterRequest request);

        [OperationContract]
        Task<UnregisterResponse> UnregisterRemoteAgentAsync(UnregisterRequest request);

        [OperationContract]
        Task<QueueMessageResponse> QueueMessageAsync(QueueMessageRequest request);
        
        /// <summary>
        /// Takes a bare ExternalMessage rather than a request wrapper, like
        /// IChannelRunnerRegistration.QueueMessageAsync, and is a separate operation from
        /// QueueMessageAsync above.
        /// </summary>
        [OperationContract]
        Task<QueueMessageResponse> QueueMessageToRemoteAgentAsync(ExternalMessage message);

        [OperationContract]
        Task<PushStatusResponse> PushStatusAsync(PushStatusRequest request);

        [OperationContract]
        Task<UpdateChannelResponse> UpdateChannelAsync(UpdateChannelRequest request);
        
        [OperationContract]
        InvokeMethodResponse InvokeMethod(InvokeMethodRequest request);

        [OperationContract]
        Task<InvokeMethodResponse> InvokeAsyncMethod(InvokeMethodRequest request);
    }
}
