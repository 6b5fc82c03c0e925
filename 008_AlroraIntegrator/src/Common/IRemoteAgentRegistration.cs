/*
 * Defines the duplex WCF contract that remote agents call to register, unregister, push status,
 * queue messages, and fetch channel and agent definitions. CallbackContract binds each session to
 * an IRemoteAgent that the caller must implement. The service can then call back into that agent
 * over the same channel, so the binding must support duplex.
 */
using Alrora.Core;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Alrora.Integrator.Common
{
	[ServiceContract(CallbackContract = typeof(IRemoteAgent))]
	public interface IRemoteAgentRegistration
	{
		[OperationContract]
		Task<RegisterResponse> RegisterRemoteAgentAsync(RegisterRequest request);

		[OperationContract]
		Task<UnregisterResponse> UnregisterRemoteAgentAsync(UnregisterRequest request);

		[OperationContract]
		Task<QueueMessageResponse> QueueMessageToDataCenterAsync(QueueMessageRequest request);

		/// <summary>
		/// Unlike the other operations, it takes an ExternalMessage directly instead of a request
		/// object.
		/// </summary>
		[OperationContract]
		Task<QueueMessageResponse> QueueMessageToRemoteAgentAsync(ExternalMessage message);

		[OperationContract]
		Task<PushStatusResponse> PushStatusAsync(PushStatusRequest request);

		[OperationContract]
		Task<SaveChannelResponse> SaveChannelToRemoteAsync(SaveChannelRequest request);

		[OperationContract]
		Task<ServiceInterface.GetChannelFromDataCenterResponse> GetChannelFromDataCenterAsync(GetChannelFromDataCenterRequest request);

		[OperationContract]
		Task<GetRemoteAgentDefinitionResponse> GetRemoteAgentDefinitionAsync(GetRemoteAgentDefinitionRequest request);

		[OperationContract]
		InvokeMethodOnRemoteResponse InvokeMethod(InvokeMethodOnRemoteRequest onRemoteRequest);

		[OperationContract]
		Task<InvokeMethodOnRemoteResponse> InvokeAsyncMethod(InvokeMethodOnRemoteRequest onRemoteRequest);
	}
}
