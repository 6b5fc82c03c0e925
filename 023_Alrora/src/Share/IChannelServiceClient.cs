/*
 * Declares the Task-based client side of a duplex WCF contract for a channel service. Each method
 * is paired with the SOAP action and reply action that identify it on the wire, so a proxy built
 * from this interface sends messages whose actions are those of IChannelService under the default
 * tempuri.org namespace. The interface also inherits IChannelService, whose members the same proxy
 * exposes, and IExtensibleDataObject, so an implementer must provide the ExtensionData store that
 * DataContractSerializer uses to carry unknown members through a round trip. No operation is
 * marked one-way, so every returned Task completes only when the reply arrives, or faults with the
 * service's error.
 */
namespace Alrora.Share
{
    /// <summary>
    /// CallbackContract makes the contract duplex, so a proxy needs an IClientCallback instance,
    /// for example through an InstanceContext and DuplexChannelFactory, and a binding that supports
    /// duplex. A binding without duplex support cannot carry this contract.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(CallbackContract=typeof(IClientCallback))]
    public interface IChannelServiceClient : IChannelService, System.Runtime.Serialization.IExtensibleDataObject
    {

        /// <summary>
        /// Each Action has the form tempuri.org/IChannelService/&lt;operation&gt;, and the
        /// ReplyAction adds "Response" to it. The service dispatches on the Action string, so
        /// changing one string still compiles but leaves that call unmatched on the service.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SaveChannel", ReplyAction="http://tempuri.org/IChannelService/SaveChannelResponse")]
        System.Threading.Tasks.Task<Alrora.Share.SaveChannelResponse> SaveChannelAsync(Alrora.Share.SaveChannelRequest request);

        /// <summary>
        /// Reads all channels through one request and response wrapper, which lets fields be added
        /// to either message without changing this signature.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetChannels", ReplyAction="http://tempuri.org/IChannelService/GetChannelsResponse")]
        System.Threading.Tasks.Task<Alrora.Share.GetChannelsResponse> GetChannelsAsync(Alrora.Share.GetChannelsRequest request);

        /// <summary>
        /// Reads a single channel through its own request and response pair, distinct from the list
        /// call above.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetChannel", ReplyAction="http://tempuri.org/IChannelService/GetChannelResponse")]
        System.Threading.Tasks.Task<Alrora.Share.GetChannelResponse> GetChannelAsync(Alrora.Share.GetChannelRequest request);

        /// <summary>
        /// Even though it returns a plain Task, this is request-reply because it has a ReplyAction
        /// and is not marked one-way. Awaiting it waits for the service's reply, not just for the
        /// send.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/RestartApplicationServer", ReplyAction="http://tempuri.org/IChannelService/RestartApplicationServerResponse")]
        System.Threading.Tasks.Task RestartApplicationServerAsync(Alrora.Share.RestartAppServerRequest request);

        /// <summary>
        /// Deletion and the start/stop call below both take request wrappers, so the channel keys
        /// they act on travel inside the request type, not as separate parameters.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/DeleteChannels", ReplyAction="http://tempuri.org/IChannelService/DeleteChannelsResponse")]
        System.Threading.Tasks.Task<Alrora.Share.ChannelDeleteResponse> DeleteChannelsAsync(Alrora.Share.ChannelDeleteRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/StartStopChannels", ReplyAction="http://tempuri.org/IChannelService/StartStopChannelsResponse")]
        System.Threading.Tasks.Task<Alrora.Share.ChannelStartStopResponse> StartStopChannelsAsync(Alrora.Share.ChannelStartStopRequest request);

        /// <summary>
        /// The lock update reports its outcome in a ChannelLockResponse, not through the Task
        /// alone.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateChannelLock", ReplyAction="http://tempuri.org/IChannelService/UpdateChannelLockResponse")]
        System.Threading.Tasks.Task<Alrora.Share.ChannelLockResponse> UpdateChannelLockAsync(Alrora.Share.ChannelLockRequest request);

        /// <summary>
        /// Takes no arguments, so the result depends only on the service side and the calling
        /// connection.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetServiceUser", ReplyAction="http://tempuri.org/IChannelService/GetServiceUserResponse")]
        System.Threading.Tasks.Task<string> GetServiceUserAsync();

        /// <summary>
        /// The result type lives in Alrora.License, so that type must be serializable and known to
        /// both ends for the reply to deserialize.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetLicenseInfo", ReplyAction="http://tempuri.org/IChannelService/GetLicenseInfoResponse")]
        System.Threading.Tasks.Task<Alrora.License.LicenseInfo> GetLicenseInfoAsync();

        /// <summary>
        /// Returns only Guid keys for the given device, not attachment content.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetDeviceAttachments", ReplyAction="http://tempuri.org/IChannelService/GetDeviceAttachmentsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<System.Guid>> GetDeviceAttachmentsAsync(System.Guid deviceKey);

        /// <summary>
        /// The assemblies travel inside the request message, so the binding's message size limits
        /// cap how much can be imported in one call. The reply lists the Plugin entities as the
        /// service reports them.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/ImportPlugins", ReplyAction="http://tempuri.org/IChannelService/ImportPluginsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<Alrora.Share.Entity.Plugin>> ImportPluginsAsync(System.Collections.Generic.IList<Alrora.Share.Entity.AssemblyFile> assemblies);

        /// <summary>
        /// Parameter names such as pluginKey and includeFileBytes become element names in the
        /// request body. Renaming one changes the wire format even though callers still compile.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetPluginAssemblyFiles", ReplyAction="http://tempuri.org/IChannelService/GetPluginAssemblyFilesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<Alrora.Share.Entity.AssemblyFile>> GetPluginAssemblyFilesAsync(System.Guid pluginKey, bool includeFileBytes);

        /// <summary>
        /// Writes the assembly files for one device. The read counterpart below takes the same
        /// deviceKey plus an includeFileBytes flag.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SaveDeviceAssemblyFiles", ReplyAction="http://tempuri.org/IChannelService/SaveDeviceAssemblyFilesResponse")]
        System.Threading.Tasks.Task SaveDeviceAssemblyFilesAsync(System.Guid deviceKey, System.Collections.Generic.IList<Alrora.Share.Entity.AssemblyFile> assemblyFiles);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetDeviceAssemblyFiles", ReplyAction="http://tempuri.org/IChannelService/GetDeviceAssemblyFilesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<Alrora.Share.Entity.AssemblyFile>> GetDeviceAssemblyFilesAsync(System.Guid deviceKey, bool includeFileBytes);

        /// <summary>
        /// An empty status list and a null list serialize differently (an empty array versus a nil
        /// element), so the service can tell them apart. The olderThanXDays value is sent as given.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/PurgeMessages", ReplyAction="http://tempuri.org/IChannelService/PurgeMessagesResponse")]
        System.Threading.Tasks.Task PurgeMessagesAsync(System.Guid deviceKey, System.Collections.Generic.IList<Alrora.Core.QueueType> status, int olderThanXDays);

        /// <summary>
        /// The message ids are sent together with deviceKey, so the same id paired with another
        /// device key names a different target.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/PurgeMessageList", ReplyAction="http://tempuri.org/IChannelService/PurgeMessageListResponse")]
        System.Threading.Tasks.Task PurgeMessageListAsync(System.Guid deviceKey, System.Collections.Generic.IList<long> messageIds);

        /// <summary>
        /// The result is a bare Task: success is shown by the Task completing, and a failed
        /// connection test surfaces as an exception when the Task is awaited.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/TestDatabaseConnection", ReplyAction="http://tempuri.org/IChannelService/TestDatabaseConnectionResponse")]
        System.Threading.Tasks.Task TestDatabaseConnectionAsync(Alrora.Core.DatabaseConnectionParameters connectionParams);

        /// <summary>
        /// Same shape as the plain connection test above, but a separate action, so the service
        /// handles the two independently.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/TestDatabaseConnectionWithAdminRole", ReplyAction="http://tempuri.org/IChannelService/TestDatabaseConnectionWithAdminRoleResponse")]
        System.Threading.Tasks.Task TestDatabaseConnectionWithAdminRoleAsync(Alrora.Core.DatabaseConnectionParameters connectionParams);

        /// <summary>
        /// The sql text and connection parameters are sent as given. The rows come back as a
        /// DataSet serialized into the reply.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/ExecuteQuerySQL", ReplyAction="http://tempuri.org/IChannelService/ExecuteQuerySQLResponse")]
        System.Threading.Tasks.Task<System.Data.DataSet> ExecuteQuerySQLAsync(string sql, Alrora.Core.DatabaseConnectionParameters connectionParams);

        /// <summary>
        /// Returns an int from the service for statements that produce no result set.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/ExecuteNonQuerySQL", ReplyAction="http://tempuri.org/IChannelService/ExecuteNonQuerySQLResponse")]
        System.Threading.Tasks.Task<int> ExecuteNonQuerySQLAsync(string sql, Alrora.Core.DatabaseConnectionParameters connectionParams);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetDiagnosticInformation", ReplyAction="http://tempuri.org/IChannelService/GetDiagnosticInformationResponse")]
        System.Threading.Tasks.Task<string> GetDiagnosticInformationAsync();

        /// <summary>
        /// A configuration is looked up by both a Guid key and a nameSpace string. The save call
        /// below takes the whole Configuration entity.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetConfiguration", ReplyAction="http://tempuri.org/IChannelService/GetConfigurationResponse")]
        System.Threading.Tasks.Task<Alrora.Share.Entity.Configuration> GetConfigurationAsync(System.Guid configurationKey, string nameSpace);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SaveConfiguration", ReplyAction="http://tempuri.org/IChannelService/SaveConfigurationResponse")]
        System.Threading.Tasks.Task SaveConfigurationAsync(Alrora.Share.Entity.Configuration configuration);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SendEmail", ReplyAction="http://tempuri.org/IChannelService/SendEmailResponse")]
        System.Threading.Tasks.Task SendEmailAsync(Alrora.Share.EmailNotificationConfiguration emailConfig);

        /// <summary>
        /// Takes the same EventQueryRequest type as QueryEventsAsync, so a filter built to list
        /// events can be passed here unchanged.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/ClearEvents", ReplyAction="http://tempuri.org/IChannelService/ClearEventsResponse")]
        System.Threading.Tasks.Task ClearEventsAsync(Alrora.Share.EventQueryRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetLoginInfo", ReplyAction="http://tempuri.org/IChannelService/GetLoginInfoResponse")]
        System.Threading.Tasks.Task<Alrora.Share.LoginInfo> GetLoginInfoAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/RunDatabaseOperation", ReplyAction="http://tempuri.org/IChannelService/RunDatabaseOperationResponse")]
        System.Threading.Tasks.Task<Alrora.Share.DatabaseOperationResponse> RunDatabaseOperationAsync(Alrora.Share.DatabaseOperationRequest request);

        /// <summary>
        /// Sends a list of EventHistory entries from the client to the service in one message.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/LogClientEvents", ReplyAction="http://tempuri.org/IChannelService/LogClientEventsResponse")]
        System.Threading.Tasks.Task LogClientEventsAsync(System.Collections.Generic.IList<Alrora.Share.Entity.EventHistory> events);

        /// <summary>
        /// The filters parameter is an IList of ContextItem, and GetDatabaseSchemaAsync returns a
        /// List of ContextItem, so a schema result can be passed back here directly. This
        /// operation's connection string parameter is named encryptedConnectionString, while the
        /// schema and column calls take one named connectionString.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetDatabaseEDMX", ReplyAction="http://tempuri.org/IChannelService/GetDatabaseEDMXResponse")]
        System.Threading.Tasks.Task<string> GetDatabaseEDMXAsync(string provider, string encryptedConnectionString, string modelName, System.Collections.Generic.IList<Alrora.Core.ContextItem> filters);

        /// <summary>
        /// Places one Message on the queue identified by queueDeviceKey.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/QueueMessage", ReplyAction="http://tempuri.org/IChannelService/QueueMessageResponse")]
        System.Threading.Tasks.Task QueueMessageAsync(System.Guid queueDeviceKey, Alrora.Queue.Entity.Message message);

        /// <summary>
        /// The whole file travels as one byte array in a single request, so large files are bounded
        /// by the binding's message size and buffer limits.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SendFile", ReplyAction="http://tempuri.org/IChannelService/SendFileResponse")]
        System.Threading.Tasks.Task SendFileAsync(System.Guid deviceKey, string fileName, byte[] fileBytes, bool overwriteExisting);

        /// <summary>
        /// Takes the same MessageQueryRequest type as QueryMessagesAsync, so a query used to list
        /// messages can select the ones to copy.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/CopyQueueMessagesByQuery", ReplyAction="http://tempuri.org/IChannelService/CopyQueueMessagesByQueryResponse")]
        System.Threading.Tasks.Task CopyQueueMessagesByQueryAsync(System.Guid destinationQueueKey, Alrora.Share.MessageQueryRequest queryParameters);

        /// <summary>
        /// Both keys are Guids, with the source first and the destination last. Swapping them still
        /// compiles and copies in the other direction.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/CopyQueueMessagesByMessageId", ReplyAction="http://tempuri.org/IChannelService/CopyQueueMessagesByMessageIdResponse")]
        System.Threading.Tasks.Task CopyQueueMessagesByMessageIdAsync(System.Guid sourceDeviceKey, System.Collections.Generic.IList<long> messageIds, System.Guid destinationDeviceKey);

        /// <summary>
        /// The three optional filters are Nullable. A null is serialized as a nil element, so the
        /// service receives null, not Guid.Empty or zero.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetChangeTrackingHistory", ReplyAction="http://tempuri.org/IChannelService/GetChangeTrackingHistoryResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<Alrora.Share.Entity.ChangeTracking>> GetChangeTrackingHistoryAsync(int count, System.Nullable<System.Guid> groupKey, System.Nullable<System.Guid> channelKey, System.Nullable<int> pageId);

        /// <summary>
        /// The prev and next flags travel with the request. The reply is a Tuple of two
        /// ChangeTracking values, read through Item1 and Item2.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetPrevAndNextChangeTrackingHistory", ReplyAction="http://tempuri.org/IChannelService/GetPrevAndNextChangeTrackingHistoryResponse")]
        System.Threading.Tasks.Task<System.Tuple<Alrora.Share.Entity.ChangeTracking, Alrora.Share.Entity.ChangeTracking>> GetPrevAndNextChangeTrackingHistoryAsync(int changeTrackerId, System.Guid channelKey, bool prev, bool next);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetChangeTracking", ReplyAction="http://tempuri.org/IChannelService/GetChangeTrackingResponse")]
        System.Threading.Tasks.Task<Alrora.Share.Entity.ChangeTracking> GetChangeTrackingAsync(int changeTrackingHistoryId);

        /// <summary>
        /// DataContractSerializer writes DateTime with its Kind: UTC with a Z suffix, Local with an
        /// offset, Unspecified with neither. The service therefore sees fromDate as a UTC, local or
        /// unspecified time depending on how the caller created it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/PurgeChangeTrackingHistory", ReplyAction="http://tempuri.org/IChannelService/PurgeChangeTrackingHistoryResponse")]
        System.Threading.Tasks.Task PurgeChangeTrackingHistoryAsync(System.Nullable<System.Guid> groupKey, System.Nullable<System.Guid> channelKey, System.DateTime fromDate);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetEncryptionPublicKey", ReplyAction="http://tempuri.org/IChannelService/GetEncryptionPublicKeyResponse")]
        System.Threading.Tasks.Task<string> GetEncryptionPublicKeyAsync();

        /// <summary>
        /// Takes a StartStopDeviceRequest even though the action is named UpdateDevice.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateDevice", ReplyAction="http://tempuri.org/IChannelService/UpdateDeviceResponse")]
        System.Threading.Tasks.Task UpdateDeviceAsync(Alrora.Share.StartStopDeviceRequest request);

        /// <summary>
        /// Takes a list of device keys to report on. The summary call below takes a single Nullable
        /// key instead, and both return MessageStatisticHistory lists.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetStatistics", ReplyAction="http://tempuri.org/IChannelService/GetStatisticsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<Alrora.Queue.Entity.MessageStatisticHistory>> GetStatisticsAsync(System.Guid deviceKey, System.DateTime startDate, System.DateTime endDate, System.Collections.Generic.IList<System.Guid> statisticsForDeviceKeys);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetStatisticsSummary", ReplyAction="http://tempuri.org/IChannelService/GetStatisticsSummaryResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<Alrora.Queue.Entity.MessageStatisticHistory>> GetStatisticsSummaryAsync(System.Guid deviceKey, System.DateTime startDate, System.DateTime endDate, System.Nullable<System.Guid> statisticsForDeviceKey);

        /// <summary>
        /// Returns a DataTable. Serializing a DataTable needs its TableName set, so the table built
        /// by the service must be named. Every filter after statisticsType is Nullable.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetStatistic", ReplyAction="http://tempuri.org/IChannelService/GetStatisticResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetStatisticAsync(System.Guid repositoryKey, Alrora.Share.StatisticsType statisticsType, System.Nullable<System.Guid> deviceKey, System.Nullable<System.DateTime> minDateTime, System.Nullable<System.DateTime> maxDateTime);

        /// <summary>
        /// Returns raw bytes for the given version number. This contract gives the bytes no
        /// structure.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetOperationalStatus", ReplyAction="http://tempuri.org/IChannelService/GetOperationalStatusResponse")]
        System.Threading.Tasks.Task<byte[]> GetOperationalStatusAsync(long version);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/QueryMessages", ReplyAction="http://tempuri.org/IChannelService/QueryMessagesResponse")]
        System.Threading.Tasks.Task<Alrora.Share.MessageQueryResponse> QueryMessagesAsync(Alrora.Share.MessageQueryRequest query);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/QueryEvents", ReplyAction="http://tempuri.org/IChannelService/QueryEventsResponse")]
        System.Threading.Tasks.Task<Alrora.Share.EventQueryResponse> QueryEventsAsync(Alrora.Share.EventQueryRequest query);

        /// <summary>
        /// Event payload text is fetched separately by its integer id rather than being part of
        /// QueryEventsAsync's response.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetEventData", ReplyAction="http://tempuri.org/IChannelService/GetEventDataResponse")]
        System.Threading.Tasks.Task<string> GetEventDataAsync(int eventHistoryId);

        /// <summary>
        /// The lower-case m is part of both the method name and the Action string. The Action must
        /// match the service exactly, so its casing stays as written.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetmessageDetail", ReplyAction="http://tempuri.org/IChannelService/GetmessageDetailResponse")]
        System.Threading.Tasks.Task<Alrora.Queue.Entity.Message> GetmessageDetailAsync(System.Guid deviceKey, long messageId);

        /// <summary>
        /// Changes the status of listed message ids and returns an int from the service.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/ChangeMessageStatus", ReplyAction="http://tempuri.org/IChannelService/ChangeMessageStatusResponse")]
        System.Threading.Tasks.Task<int> ChangeMessageStatusAsync(System.Guid deviceKey, System.Collections.Generic.IList<long> messages, Alrora.Core.QueueType status);

        /// <summary>
        /// status and toStatus are both QueueType, with the date range between them. Passing them
        /// in the wrong order still compiles, so keep the filter status first and the target status
        /// last.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/BulkChangeMessageStatus", ReplyAction="http://tempuri.org/IChannelService/BulkChangeMessageStatusResponse")]
        System.Threading.Tasks.Task BulkChangeMessageStatusAsync(System.Guid deviceKey, Alrora.Core.QueueType status, System.Nullable<System.DateTime> startDate, System.Nullable<System.DateTime> endDate, Alrora.Core.QueueType toStatus);

        /// <summary>
        /// The plugin name string is sent as given. A null string is serialized as a nil element.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetPlugins", ReplyAction="http://tempuri.org/IChannelService/GetPluginsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<Alrora.Share.Entity.Plugin>> GetPluginsAsync(string pluginNameOrNullForAll);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetApplicationServers", ReplyAction="http://tempuri.org/IChannelService/GetApplicationServersResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Alrora.Share.Entity.ApplicationServer>> GetApplicationServersAsync();

        /// <summary>
        /// Visibility is keyed by deviceDefinitionKey, not by the pluginKey used in
        /// GetPluginAssemblyFilesAsync and DeletePluginAsync.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/ChangePluginVisibility", ReplyAction="http://tempuri.org/IChannelService/ChangePluginVisibilityResponse")]
        System.Threading.Tasks.Task ChangePluginVisibilityAsync(System.Guid deviceDefinitionKey, bool visible);

        /// <summary>
        /// Looks up assemblies by their name strings. The includeFileBytes flag is forwarded with
        /// the list.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetAssemblyFiles", ReplyAction="http://tempuri.org/IChannelService/GetAssemblyFilesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<Alrora.Share.Entity.AssemblyFile>> GetAssemblyFilesAsync(System.Collections.Generic.IList<string> assemblyNameStrings, bool includeFileBytes);

        /// <summary>
        /// Takes one assembly name string and returns the keys of the devices the service matches
        /// to it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetDevicesReferencedByAssemblyName", ReplyAction="http://tempuri.org/IChannelService/GetDevicesReferencedByAssemblyNameResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<System.Guid>> GetDevicesReferencedByAssemblyNameAsync(string assemblyNameString);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetReferencedAssemblyFiles", ReplyAction="http://tempuri.org/IChannelService/GetReferencedAssemblyFilesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.IList<Alrora.Share.Entity.AssemblyFile>> GetReferencedAssemblyFilesAsync();

        /// <summary>
        /// The fetch, the existence check and the save below all work on Attachment entities. The
        /// first two are keyed by attachmentHashKey.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetAttachment", ReplyAction="http://tempuri.org/IChannelService/GetAttachmentResponse")]
        System.Threading.Tasks.Task<Alrora.Share.Entity.Attachment> GetAttachmentAsync(System.Guid attachmentHashKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/HasAttachment", ReplyAction="http://tempuri.org/IChannelService/HasAttachmentResponse")]
        System.Threading.Tasks.Task<bool> HasAttachmentAsync(System.Guid attachmentHashKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SaveAttachment", ReplyAction="http://tempuri.org/IChannelService/SaveAttachmentResponse")]
        System.Threading.Tasks.Task SaveAttachmentAsync(Alrora.Share.Entity.Attachment attachment);

        /// <summary>
        /// Sends the attachment key list for one device in a single call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateDeviceAttachments", ReplyAction="http://tempuri.org/IChannelService/UpdateDeviceAttachmentsResponse")]
        System.Threading.Tasks.Task UpdateDeviceAttachmentsAsync(System.Guid deviceKey, System.Collections.Generic.IList<System.Guid> attachmentKeys);

        /// <summary>
        /// The sequences are sent as a Dictionary from channel key to int, so each channel key can
        /// appear only once per call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SetChannelSequences", ReplyAction="http://tempuri.org/IChannelService/SetChannelSequencesResponse")]
        System.Threading.Tasks.Task SetChannelSequencesAsync(System.Collections.Generic.Dictionary<System.Guid, int> sequences);

        /// <summary>
        /// Returns a concrete List rather than IList, like the other group and server queries.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetGroups", ReplyAction="http://tempuri.org/IChannelService/GetGroupsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Alrora.Share.Entity.ChannelGroup>> GetGroupsAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetGroup", ReplyAction="http://tempuri.org/IChannelService/GetGroupResponse")]
        System.Threading.Tasks.Task<Alrora.Share.Entity.ChannelGroup> GetGroupAsync(System.Guid groupKey);

        /// <summary>
        /// Takes one groupKey and returns a list of ChannelGroup entities.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetGroupTabs", ReplyAction="http://tempuri.org/IChannelService/GetGroupTabsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Alrora.Share.Entity.ChannelGroup>> GetGroupTabsAsync(System.Guid groupKey);

        /// <summary>
        /// Request and response types are written without the namespace here; they resolve in
        /// Alrora.Share, the enclosing namespace.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/AddChannelsToChannelGroup", ReplyAction="http://tempuri.org/IChannelService/AddChannelsToChannelGroupResponse")]
        System.Threading.Tasks.Task<MoveChannelsResponse> AddChannelsToChannelGroupAsync(MoveChannelsRequest request);
        
        /// <summary>
        /// Group creation, deletion and update below pass either the whole ChannelGroup entity or
        /// only its key.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/AddChannelGroup", ReplyAction="http://tempuri.org/IChannelService/AddChannelGroupResponse")]
        System.Threading.Tasks.Task AddChannelGroupAsync(Alrora.Share.Entity.ChannelGroup channelGroup);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/DeleteChannelGroup", ReplyAction="http://tempuri.org/IChannelService/DeleteChannelGroupResponse")]
        System.Threading.Tasks.Task DeleteChannelGroupAsync(System.Guid channelGroupKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateChannelGroup", ReplyAction="http://tempuri.org/IChannelService/UpdateChannelGroupResponse")]
        System.Threading.Tasks.Task UpdateChannelGroupAsync(Alrora.Share.Entity.ChannelGroup channelGroup);

        /// <summary>
        /// Returns the configured NuGet repositories as NugetRepository entities.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetNugetRepositories", ReplyAction="http://tempuri.org/IChannelService/GetNugetRepositoriesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Alrora.Share.Entity.NugetRepository>> GetNugetRepositoriesAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/AddNugetRepo", ReplyAction="http://tempuri.org/IChannelService/AddNugetRepoResponse")]
        System.Threading.Tasks.Task AddNugetRepoAsync(Alrora.Share.Entity.NugetRepository nugetRepository);

        /// <summary>
        /// The parameter name NugetRepoKey, with its capital N, becomes the element name in the
        /// request. It must match the service's parameter name, so keep it as written.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/DeleteNugetRepo", ReplyAction="http://tempuri.org/IChannelService/DeleteNugetRepoResponse")]
        System.Threading.Tasks.Task DeleteNugetRepoAsync(System.Guid NugetRepoKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateNugetRepo", ReplyAction="http://tempuri.org/IChannelService/UpdateNugetRepoResponse")]
        System.Threading.Tasks.Task UpdateNugetRepoAsync(Alrora.Share.Entity.NugetRepository nugetRepository);

        /// <summary>
        /// A Nullable channel key. A null is sent as nil instead of a Guid value.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/ClearLastError", ReplyAction="http://tempuri.org/IChannelService/ClearLastErrorResponse")]
        System.Threading.Tasks.Task ClearLastErrorAsync(System.Nullable<System.Guid> channelKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetNote", ReplyAction="http://tempuri.org/IChannelService/GetNoteResponse")]
        System.Threading.Tasks.Task<Alrora.Share.Entity.Note> GetNoteAsync(System.Guid noteKey);

        /// <summary>
        /// Returns Repository entities, the same type passed to UpdateRepositoryAsync and
        /// CreateOrAttachDatabaseAsync.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetDatabases", ReplyAction="http://tempuri.org/IChannelService/GetDatabasesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Alrora.Share.Entity.Repository>> GetDatabasesAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SaveNote", ReplyAction="http://tempuri.org/IChannelService/SaveNoteResponse")]
        System.Threading.Tasks.Task SaveNoteAsync(Alrora.Share.Entity.Note note);

        /// <summary>
        /// Registration goes through its own request and response wrappers.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/Register", ReplyAction="http://tempuri.org/IChannelService/RegisterResponse")]
        System.Threading.Tasks.Task<Alrora.Share.ClientRegisterResponse> RegisterAsync(Alrora.Share.ClientRegisterRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateApplicationServer", ReplyAction="http://tempuri.org/IChannelService/UpdateApplicationServerResponse")]
        System.Threading.Tasks.Task UpdateApplicationServerAsync(Alrora.Share.Entity.ApplicationServer node);

        /// <summary>
        /// These repository operations have Actions distinct from AddNugetRepo, DeleteNugetRepo and
        /// UpdateNugetRepo above. Each pair is a separate operation on the wire, even though the
        /// entity type is the same.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/AddNugetRepository", ReplyAction="http://tempuri.org/IChannelService/AddNugetRepositoryResponse")]
        System.Threading.Tasks.Task AddNugetRepositoryAsync(Alrora.Share.Entity.NugetRepository nugetRepository);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/DeleteNugetRepository", ReplyAction="http://tempuri.org/IChannelService/DeleteNugetRepositoryResponse")]
        System.Threading.Tasks.Task DeleteNugetRepositoryAsync(System.Guid nugetRepoKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateNugetRepository", ReplyAction="http://tempuri.org/IChannelService/UpdateNugetRepositoryResponse")]
        System.Threading.Tasks.Task UpdateNugetRepositoryAsync(Alrora.Share.Entity.NugetRepository nugetRepository);

        /// <summary>
        /// The repository retention takes a plain int. The per-device retention call further down
        /// takes a Nullable int, so only the device call can send null.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateRepositoryDefaultMessageRetentionInDays", ReplyAction="http://tempuri.org/IChannelService/UpdateRepositoryDefaultMessageRetentionInDaysResponse")]
        System.Threading.Tasks.Task UpdateRepositoryDefaultMessageRetentionInDaysAsync(System.Guid repositoryKey, int numberOfDays);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateRepository", ReplyAction="http://tempuri.org/IChannelService/UpdateRepositoryResponse")]
        System.Threading.Tasks.Task UpdateRepositoryAsync(Alrora.Share.Entity.Repository repository);

        /// <summary>
        /// Unlike UpdateApplicationServerAsync, this returns an ApplicationServer entity in the
        /// reply.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/AddApplicationServer", ReplyAction="http://tempuri.org/IChannelService/AddApplicationServerResponse")]
        System.Threading.Tasks.Task<Alrora.Share.Entity.ApplicationServer> AddApplicationServerAsync(Alrora.Share.Entity.ApplicationServer node);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/DeleteApplicationServer", ReplyAction="http://tempuri.org/IChannelService/DeleteApplicationServerResponse")]
        System.Threading.Tasks.Task DeleteApplicationServerAsync(System.Guid applicationServerKey);

        /// <summary>
        /// Both arguments are Guids, with the current server first and the new one second. Swapping
        /// them still compiles.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SetActiveApplicationServer", ReplyAction="http://tempuri.org/IChannelService/SetActiveApplicationServerResponse")]
        System.Threading.Tasks.Task SetActiveApplicationServerAsync(System.Guid currentActiveAppServerKey, System.Guid newActiveAppServerKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetEnterpriseOperationalStatus", ReplyAction="http://tempuri.org/IChannelService/GetEnterpriseOperationalStatusResponse")]
        System.Threading.Tasks.Task<Alrora.Share.Statistics.EnterpriseOperationalStatus> GetEnterpriseOperationalStatusAsync();

        /// <summary>
        /// Takes a concrete List of message ids for one device, not the IList used by the purge and
        /// copy calls.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetProcessingHistories", ReplyAction="http://tempuri.org/IChannelService/GetProcessingHistoriesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Alrora.Queue.Entity.ProcessingHistory>> GetProcessingHistoriesAsync(System.Guid deviceKey, System.Collections.Generic.List<long> messageIds);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateDeviceMessageRetentionInDays", ReplyAction="http://tempuri.org/IChannelService/UpdateDeviceMessageRetentionInDaysResponse")]
        System.Threading.Tasks.Task UpdateDeviceMessageRetentionInDaysAsync(System.Guid deviceKey, System.Nullable<int> numberOfDays);

        /// <summary>
        /// Device method calls travel in InvokeMethodRequest and InvokeMethodResponse wrappers.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/InvokeDeviceMethod", ReplyAction="http://tempuri.org/IChannelService/InvokeDeviceMethodResponse")]
        System.Threading.Tasks.Task<Alrora.Share.InvokeMethodResponse> InvokeDeviceMethodAsync(Alrora.Share.InvokeMethodRequest request);

        /// <summary>
        /// Sends the Repository entity together with an elevatedCn string, both as given.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/CreateOrAttachDatabase", ReplyAction="http://tempuri.org/IChannelService/CreateOrAttachDatabaseResponse")]
        System.Threading.Tasks.Task CreateOrAttachDatabaseAsync(Alrora.Share.Entity.Repository repository, string elevatedCn);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UpdateChangeTracking", ReplyAction="http://tempuri.org/IChannelService/UpdateChangeTrackingResponse")]
        System.Threading.Tasks.Task UpdateChangeTrackingAsync(Alrora.Share.Entity.ChangeTracking changeTracking);

        /// <summary>
        /// Takes only the execution group's key and returns a bare Task.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/RestartExecutionGroup", ReplyAction="http://tempuri.org/IChannelService/RestartExecutionGroupResponse")]
        System.Threading.Tasks.Task RestartExecutionGroupAsync(System.Guid executionGroupKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetInstallConfiguration", ReplyAction="http://tempuri.org/IChannelService/GetInstallConfigurationResponse")]
        System.Threading.Tasks.Task<string> GetInstallConfigurationAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/DeletePlugin", ReplyAction="http://tempuri.org/IChannelService/DeletePluginResponse")]
        System.Threading.Tasks.Task DeletePluginAsync(System.Guid pluginKey);

        /// <summary>
        /// Returns ContextItem entries that can be passed as the filters list of
        /// GetDatabaseEDMXAsync.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetDatabaseSchema", ReplyAction="http://tempuri.org/IChannelService/GetDatabaseSchemaResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Alrora.Core.ContextItem>> GetDatabaseSchemaAsync(string provider, string connectionString);

        /// <summary>
        /// Takes the same provider and connectionString pair as the schema call, plus a nameSpace
        /// and itemName, and returns ColumnItem entries.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetTableColumns", ReplyAction="http://tempuri.org/IChannelService/GetTableColumnsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Alrora.Core.ColumnItem>> GetTableColumnsAsync(string provider, string connectionString, string nameSpace, string itemName);
    }
}
