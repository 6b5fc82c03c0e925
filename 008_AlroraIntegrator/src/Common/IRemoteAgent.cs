/*
 * Lists the calls the service side can make back into a connected remote agent. It is the callback
 * contract named by IRemoteAgentRegistration, so it needs no ServiceContract attribute of its own.
 */
using System.ServiceModel;
using Alrora.Core;
using System.Threading.Tasks;

namespace Alrora.Integrator.Common
{
	public interface IRemoteAgent
	{
		[OperationContract]
		Task<UpdateSoftwareResponse> UpdateSoftwareAsync(UpdateSoftwareRequest request);

		[OperationContract]
		Task<GetSystemInformationResponse> GetSystemInformationAsync(GetSystemInformationRequest request);

		[OperationContract]
		Task<QueueMessageResponse> QueueMessageAsync(QueueMessageRequest request);

		[OperationContract]
		Task<SaveChannelResponse> SaveChannelToRemoteAsync(SaveChannelRequest request);

		[OperationContract]
		Task<RestartProcessResponse> RestartProcessAsync(RestartProcessRequest request);

		[OperationContract]
		InvokeMethodOnRemoteResponse InvokeMethod(InvokeMethodOnRemoteRequest onRemoteRequest);

		[OperationContract]
		Task<InvokeMethodOnRemoteResponse> InvokeAsyncMethod(InvokeMethodOnRemoteRequest onRemoteRequest);

		/// <summary>
		/// Of the three contracts, only this callback declares an endpoint update operation.
		/// </summary>
		[OperationContract]
		Task<UpdateRemoteAgentEndpointResponse> UpdateRemoteAgentEndpointAsync(UpdateRemoteAgentEndpointRequest request);
	}
}
