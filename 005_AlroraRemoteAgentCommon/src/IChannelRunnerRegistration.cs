/*
 * Declares the WCF contract a channel runner calls to register, unregister, queue an
 * ExternalMessage and push status. The service calls back into the runner through IChannelRunner.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;


namespace Alrora.RemoteAgent.Common
{
    /// <summary>
    /// A callback contract needs a duplex-capable binding, since replies and callbacks share one
    /// session channel.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IChannelRunner))]
    public interface IChannelRunnerRegistration
    {
        [OperationContract]
        Task<RegisterChannelRunnerResponse> RegisterAsync(RegisterChannelRunnerRequest request);

        [OperationContract]
        Task<UnregisterChannelRunnerResponse> UnregisterAsync(UnregisterChannelRunnerRequest request);

        [OperationContract]
        Task<QueueMessageResponse> QueueMessageAsync(ExternalMessage message);

        [OperationContract]
        Task<PushStatusResponse> PushStatusAsync(PushStatusRequest request);
    }
}
