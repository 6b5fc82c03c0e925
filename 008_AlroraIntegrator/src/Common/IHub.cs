/*
 * Defines the WCF service contract for a hub. It covers queuing messages, reading operational
 * status, and managing hubs, remote agents, alerts, software versions, channels and routes, plus
 * restarting processes and invoking methods remotely. Most operations take one request object and
 * return a matching response inside a Task, and WCF names these operations without the Async
 * suffix. GetFirstQueueDeviceKeyAsync, NoOpAsync and the synchronous InvokeMethod break that
 * request and response shape.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;

namespace Alrora.Integrator.Common
{
	[ServiceContract]
	public interface IHub
	{
		[OperationContract]
		Task<QueueMessageResponse> QueueMessageAsync(QueueMessageRequest request);

		[OperationContract]
		Task<GetOperationalStatusResponse> GetOperationalStatusAsync(GetOperationalStatusRequest request);

		[OperationContract]
		Task<FindHubsResponse> FindHubsAsync(FindHubsRequest request);

		[OperationContract]
		Task<SaveHubResponse> SaveHubAsync(SaveHubRequest request);

		[OperationContract]
		Task<ProvisionRemoteAgentResponse> ProvisionRemoteAgentAsync(ProvisionRemoteAgentRequest request);

		/// <summary>
		/// ServiceInterface here resolves to the nested Alrora.Integrator.Common.ServiceInterface
		/// namespace, so both types are looked up there first.
		/// </summary>
		[OperationContract]
		Task<ServiceInterface.UpdateRemoteAgentAuthorizationResponse> UpdateRemoteAgentAuthorizationAsync(
			ServiceInterface.UpdateRemoteAgentAuthorizationRequest authorizationRequest);

		[OperationContract]
		Task<UpdateRemoteAgentInstallationResponse> UpdateRemoteAgentAsync(
			UpdateRemoteAgentInstallationRequest installationRequest);

		[OperationContract]
		Task<GetRemoteAgentDetailResponse> GetRemoteAgentDetailAsync(GetRemoteAgentDetailRequest request);

		[OperationContract]
		Task<FindAlertsResponse> FindAlertsAsync(FindAlertsRequest request);

		[OperationContract]
		Task<DeleteAlertsResponse> DeleteAlertsAsync(DeleteAlertsRequest request);

		[OperationContract]
		Task<GetSoftwareVersionsResponse> GetSoftwareVersionsAsync(GetSoftwareVersionsRequest request);

		[OperationContract]
		Task<AddSoftwareVersionResponse> AddSoftwareVersionAsync(AddSoftwareVersionRequest request);

		[OperationContract]
		Task<DeleteSoftwareVersionResponse> DeleteSoftwareVersionAsync(DeleteSoftwareVersionRequest request);

		[OperationContract]
		Task<GetChannelResponse> GetChannelsAsync(GetChannelsRequest request);

		[OperationContract]
		Task<SaveChannelResponse> SaveChannelToRemoteAsync(SaveChannelRequest request);

		[OperationContract]
		Task<GetChannelHistoryResponse> GetChannelHistoryAsync(GetChannelHistoryRequest request);

		[OperationContract]
		Task<GetRoutesResponse> GetRoutesAsync(GetRoutesRequest request);

		[OperationContract]
		Task<SaveRouteResponse> SaveRouteAsync(SaveRouteRequest request);

		[OperationContract]
		Task<GetAlroraChannelsResponse> GetAlroraChannelsAsync(GetAlroraChannelsRequest request);

		/// <summary>
		/// Takes a bare channel Guid and returns a bare Guid instead of request and response
		/// objects.
		/// </summary>
		[OperationContract]
		Task<Guid> GetFirstQueueDeviceKeyAsync(Guid channelKey);

		[OperationContract]
		Task<DeleteRouteResponse> DeleteRouteAsync(DeleteRouteRequest request);

		[OperationContract]
		Task<RestartProcessResponse> RestartProcessAsync(RestartProcessRequest request);

		[OperationContract]
		InvokeMethodOnRemoteResponse InvokeMethod(InvokeMethodOnRemoteRequest onRemoteRequest);

		/// <summary>
		/// This name does not end in Async, so WCF exposes it as its own operation, separate from
		/// the synchronous InvokeMethod.
		/// </summary>
		[OperationContract]
		Task<InvokeMethodOnRemoteResponse> InvokeAsyncMethod(InvokeMethodOnRemoteRequest onRemoteRequest);

		/// <summary>
		/// Takes no arguments and returns no value, so a caller can only see whether the call
		/// completes or faults.
		/// </summary>
		[OperationContract]
		Task NoOpAsync();
	}
}
