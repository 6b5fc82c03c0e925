/*
 * Declares the hub's request/response WCF contract; it has no callback contract, so callers only
 * send requests and get replies. Its operations cover message queueing, operational status, hub
 * lookup and saving, remote agent provisioning, authorization, update and detail, alerts, software
 * versions, channels with their history, and routes. All operations except
 * GetFirstQueueDeviceKeyAsync and NoOpAsync take one request object and return one response
 * object. Task-returning methods are task-based async operations whose operation names drop the
 * Async suffix.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.RemoteAgent.Common.ServiceInterface;


namespace Alrora.RemoteAgent.Common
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

        [OperationContract]
        Task<FindPendingRemoteAgentResponse> FindPendingRemoteAgentAsync(FindPendingRemoteAgentRequest request);

        [OperationContract]
        Task<AuthorizeRemoteAgentResponse> AuthorizeRemoteAgentAsync(AuthorizeRemoteAgentRequest request);

        [OperationContract]
        Task<UpdateRemoteAgentResponse> UpdateRemoteAgentAsync(UpdateRemoteAgentRequest request);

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
        Task<UpdateChannelResponse> UpdateChannelAsync(UpdateChannelRequest request);

        [OperationContract]
        Task<GetChannelHistoryResponse> GetChannelHistoryAsync(GetChannelHistoryRequest request);

        [OperationContract]
        Task<GetRoutesResponse> GetRoutesAsync(GetRoutesRequest request);

        [OperationContract]
        Task<SaveRouteResponse> SaveRouteAsync(SaveRouteRequest request);

        [OperationContract]
        Task<GetAlroraChannelsResponse> GetAlroraChannelsAsync(GetAlroraChannelsRequest request);

        /// <summary>
        /// Passes the channel key and returns the device key as bare Guids, so adding inputs or
        /// outputs means changing this signature.
        /// </summary>
        [OperationContract]
        Task<Guid> GetFirstQueueDeviceKeyAsync(Guid channelKey);

        [OperationContract]
        Task<DeleteRouteResponse> DeleteRouteAsync(DeleteRouteRequest request);

        /// <summary>
        /// Synchronous: a proxy call blocks the calling thread until the reply arrives.
        /// </summary>
        [OperationContract]
        InvokeMethodResponse InvokeMethod(InvokeMethodRequest request);

        /// <summary>
        /// Because the name does not end in Async, WCF treats this as its own operation beside
        /// InvokeMethod rather than as an async form of it.
        /// </summary>
        [OperationContract]
        Task<InvokeMethodResponse> InvokeAsyncMethod(InvokeMethodRequest request);

        /// <summary>
        /// Unlike IChannelRunner.NoOpAsync this is not one-way, so the caller waits for the hub's
        /// reply.
        /// </summary>
        [OperationContract]
        Task NoOpAsync();
    }
}
