using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alrora.Queue.Entity;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    /// <summary>
    /// Proxy service for accessing Alrora MM Master Service through SDM. The 
    /// method calls in this are directly going to SDK Proxy which will first process
    /// and Apply virtual hosting mechanism to routing the call.
    /// </summary>
    public interface IProxyHost
    {
        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="query">The query.</param>
        /// <returns>
        /// EventQueryResponse Instance.
        /// </returns>
        EventQueryResponse GetEvents(IDeviceUIParams deviceUIParams, EventQueryRequest query);

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="query">The query.</param>
        Task<EventQueryResponse> GetEventsAsync(IDeviceUIParams deviceUIParams, EventQueryRequest query);

        /// <summary>
        /// Gets the event data.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="eventId">The event id.</param>
        /// <returns>A string Instance.</returns>
        string GetEventData(IDeviceUIParams deviceUIParams, int eventId);

        /// <summary>
        /// Gets the event data.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="eventId">The event id.</param>
        Task<string> GetEventDataAsync(IDeviceUIParams deviceUIParams, int eventId);

        /// <summary>
        /// Gets the server channels.
        /// </summary>
        /// <returns>A Channel Instance.</returns>
        List<Channel> GetServerChannels(IDeviceUIParams deviceUIParams);

        /// <summary>
        /// Gets the server channels.
        /// </summary>
        /// <param name="deviceKey">The device key.</param>
        List<Channel> GetServerChannels(Guid deviceKey);

        /// <summary>
        /// Gets the system channel.
        /// </summary>
        /// <returns>A Alrora.Share.Entity.Channel Instance.</returns>
        Channel GetSystemChannel(IDeviceUIParams deviceUIParams);

        /// <summary>
        /// Gets the statistics.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="deviceKeys">The device keys.</param>
        /// <returns>
        /// IList{MessageStatisticHistory} Instance.
        /// </returns>
        IList<MessageStatisticHistory> GetStatistics(IDeviceUIParams deviceUIParams, DateTime startDate, DateTime endDate, IList<Guid> deviceKeys);

        /// <summary>
        /// Gets the attachment.
        /// </summary>
        /// <param name="callingDeviceConfig">The calling device config.</param>
        /// <param name="attachmentHashKey">The attachment hash key.</param>
        /// <param name="loadComplete">The load complete.</param>
        /// <param name="userState">State of the user.</param>
        [Obsolete("Use the async version")]
        void GetAttachment(IDeviceUIParams callingDeviceConfig, Guid attachmentHashKey, OperationCompleted loadComplete, Object userState);

        /// <summary>
        /// Async replacement for the obsolete callback-based GetAttachment; it returns the
        /// attachment itself instead of raising an OperationCompleted callback.
        /// </summary>
        Task<Attachment> GetAttachmentAsync(IDeviceUIParams callingDeviceConfig, Guid attachmentHashKey);

        /// <summary>
        /// Sets the attachment.
        /// </summary>
        /// <param name="callingDeviceConfig">The calling device config.</param>
        /// <param name="attachment">The attachment.</param>
        [Obsolete("Use the async version")]
        void SetAttachment(IDeviceUIParams callingDeviceConfig, Attachment attachment);
        /// <summary>
        /// Async replacement for the obsolete SetAttachment, taking the same calling device config
        /// and attachment.
        /// </summary>
        Task SetAttachmentAsync(IDeviceUIParams callingDeviceConfig, Attachment attachment);

        /// <summary>
        /// Updates the device attachments.
        /// </summary>
        /// <param name="callingDeviceConfig">The calling device config.</param>
        /// <param name="deviceKey">The device key.</param>
        /// <param name="attachmentKeys">The attachment keys.</param>
        [Obsolete("Use the async version")]
        void UpdateDeviceAttachments(IDeviceUIParams callingDeviceConfig, Guid deviceKey, List<Guid> attachmentKeys);
        /// <summary>
        /// Updates the device attachments.
        /// </summary>
        /// <param name="callingDeviceConfig">The calling device config.</param>
        /// <param name="attachmentKeys">The attachment keys.</param>
        Task UpdateDeviceAttachmentsAsync(IDeviceUIParams callingDeviceConfig, List<Guid> attachmentKeys);


        /// <summary>
        /// Gets the device attachments.
        /// </summary>
        /// <param name="callingDeviceConfig">The calling device config.</param>
        /// <param name="deviceKey">The device key.</param>
        /// <returns>
        /// IList{Guid} Instance.
        /// </returns>
        [Obsolete("Use the async version")]
        IList<Guid> GetDeviceAttachments(IDeviceUIParams callingDeviceConfig, Guid deviceKey);
        /// <summary>
        /// Unlike the obsolete overload, this takes no device key, so the device comes from the
        /// calling device config alone.
        /// </summary>
        Task<IList<Guid>> GetDeviceAttachmentsAsync(IDeviceUIParams callingDeviceConfig);

        /// <summary>
        /// Determines whether [is server connected] [the specified device UI params].
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <returns>
        ///   <c>true</c> if [is server connected] [the specified device UI params]; otherwise, <c>false</c>.
        /// </returns>
        bool IsServerConnected(IDeviceUIParams deviceUIParams);

        /// <summary>
        /// Gets the database EDMX.
        /// </summary>
        /// <param name="deviceUIParams">The device config.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="modelName">Name of the model.</param>
        /// <param name="filters">The filters.</param>
        string GetDatabaseEDMX(IDeviceUIParams deviceUIParams, string provider, string connectionString, string modelName, List<ContextItem> filters = null);
        /// <summary>
        /// Async form of GetDatabaseEDMX; a null filters list is the default, same as the
        /// synchronous overload.
        /// </summary>
        Task<string> GetDatabaseEDMXAsync(IDeviceUIParams deviceUIParams, string provider, string connectionString, string modelName, List<ContextItem> filters = null);

        /// <summary>
        /// Gets the database schema.
        /// </summary>
        /// <param name="deviceUIParams">The device config.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="connectionString">The connection string.</param>
        Task<List<ContextItem>> GetDatabaseSchemaAsync(IDeviceUIParams deviceUIParams, string provider, string connectionString);

        /// <summary>
        /// Gets the table columns.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="nameSpace">The name space.</param>
        /// <param name="itemName">Name of the item.</param>
        Task<List<ColumnItem>> GetTableColumnsAsync(IDeviceUIParams deviceUIParams, string provider, string connectionString, string nameSpace, string itemName);

        #region Message Operation Services

        /// <summary>
        /// Queries the messages.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="messageQueryRequest">The message query request.</param>
        /// <returns>A MessageQueryResponse Instance.</returns>
        MessageQueryResponse QueryMessages(IDeviceUIParams deviceUIParams, MessageQueryRequest messageQueryRequest);
        /// <summary>
        /// Async form of QueryMessages with the same device params and request.
        /// </summary>
        Task<MessageQueryResponse> QueryMessagesAsync(IDeviceUIParams deviceUIParams, MessageQueryRequest messageQueryRequest);

        /// <summary>
        /// Gets the message detail.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="messageId">The message id.</param>
        /// <returns>A Alrora.Queue.Entity.Message Instance.</returns>
        Message GetMessageDetail(IDeviceUIParams deviceUIParams, long messageId);
        /// <summary>
        /// Message ids are 64-bit here, while event ids elsewhere in this interface are int.
        /// </summary>
        Task<Message> GetMessageDetailAsync(IDeviceUIParams deviceUIParams, long messageId);

        /// <summary>
        /// Changes the status of the message.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="messageIds">The message ids.</param>
        /// <param name="queueType">Type of the queue.</param>
        void ChangeMessageStatus(IDeviceUIParams deviceUIParams, List<Int64> messageIds, QueueType queueType);
        /// <summary>
        /// Async form of ChangeMessageStatus; every id in the list is moved to the given queue
        /// type.
        /// </summary>
        Task ChangeMessageStatusAsync(IDeviceUIParams deviceUIParams, List<Int64> messageIds, QueueType queueType);

        /// <summary>
        /// Change Message Status in the queue from one status to another one
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="fromStatus">The status to change from.</param>
        /// <param name="StartRange">DateTime to start range </param>
        /// <param name="EndRange">DateTime to end the range</param>
        /// <param name="toStatus">The status to change to.</param>
        void BulkChangeMessageStatus(IDeviceUIParams deviceUIParams, QueueType fromStatus, DateTime? StartRange, DateTime? EndRange, QueueType toStatus);
        /// <summary>
        /// Either range bound may be null, since both StartRange and EndRange are nullable DateTime
        /// values.
        /// </summary>
        Task BulkChangeMessageStatusAsync(IDeviceUIParams deviceUIParams, QueueType fromStatus, DateTime? StartRange, DateTime? EndRange, QueueType toStatus);

        /// <summary>
        /// Purges the message list.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="mesageIds">The message ids.</param>
        void PurgeMessageList(IDeviceUIParams deviceUIParams, List<Int64> mesageIds);
        /// <summary>
        /// Async form of PurgeMessageList for an explicit list of message ids.
        /// </summary>
        Task PurgeMessageListAsync(IDeviceUIParams deviceUIParams, List<Int64> mesageIds);

        /// <summary>
        /// Purges the messages.
        /// </summary>
        /// <param name="deviceUIParams">The device UI params.</param>
        /// <param name="statuses">The statuses.</param>
        /// <param name="olderThanXDays">The older than X days.</param>
        Task PurgeMessagesAsync(IDeviceUIParams deviceUIParams, List<QueueType> statuses, int olderThanXDays);

        /// <summary>
        /// Returns the process history for all messages associated with the passed in list of message ids.
        /// </summary>
        /// <param name="deviceUiParams">The device UI params.</param>
        /// <param name="messageIds">The message ids.</param>
        /// <returns>A IList{ProcessingHistory} Instance.</returns>
        IList<ProcessingHistory> GetProcessingHistories(IDeviceUIParams deviceUiParams, List<Int64> messageIds);
        /// <summary>
        /// Async form of GetProcessingHistories for the given message ids.
        /// </summary>
        Task<IList<ProcessingHistory>> GetProcessingHistoriesAsync(IDeviceUIParams deviceUiParams, List<Int64> messageIds);

        /// <summary>
        /// Copies the messages to queue.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="destinationQueueKey">The destination queue key.</param>
        /// <param name="completedCallBack">The completed call back.</param>
        /// <param name="userState">State of the user.</param>
        [Obsolete("Use the async version")]
        void CopyMessagesToQueue(MessageQueryRequest request, Guid destinationQueueKey, OperationCompleted completedCallBack, Object userState);
        /// <summary>
        /// Async replacement for the obsolete overload taking a callback and user state; completion
        /// is signalled by the returned task.
        /// </summary>
        Task CopyMessagesToQueueAsync(MessageQueryRequest request, Guid destinationQueueKey);

        /// <summary>
        /// Copies the messages to queue.
        /// </summary>
        /// <param name="sourceDeviceKey">The source device key.</param>
        /// <param name="messageIds">The message ids.</param>
        /// <param name="destinationDeviceKey">The destination device key.</param>
        /// <param name="completedCallBack">The completed call back.</param>
        /// <param name="userState">State of the user.</param>
        [Obsolete("Use the async version")]
        void CopyMessagesToQueue(Guid sourceDeviceKey, List<Int64> messageIds, Guid destinationDeviceKey, OperationCompleted completedCallBack, Object userState);
        /// <summary>
        /// Async replacement for the obsolete id-based copy overload; the device keys and ids are
        /// unchanged, only the callback and user state are dropped.
        /// </summary>
        Task CopyMessagesToQueueAsync(Guid sourceDeviceKey, List<Int64> messageIds, Guid destinationDeviceKey);

        #endregion

        #region Plugin Management

        /// <summary>
        /// Saves the device assembly files.
        /// </summary>
        /// <param name="deviceKey">The device key.</param>
        /// <param name="assemblyFiles">The assembly files.</param>
        void SaveDeviceAssemblyFiles(Guid deviceKey, List<AssemblyFile> assemblyFiles);
        /// <summary>
        /// Async form of SaveDeviceAssemblyFiles for the same device key and file list.
        /// </summary>
        Task SaveDeviceAssemblyFilesAsync(Guid deviceKey, List<AssemblyFile> assemblyFiles);
        /// <summary>
        /// Returns the Plugin Files – NOT the Display or Custom Command Files or the EntityFileJSON file
        /// </summary>
        /// <param name="deviceKey">The device key.</param>
        /// <param name="pluginKey">The plugin key.</param>
        /// <param name="includeFileBytes">if set to <c>true</c> the file bytes will be included in the result.</param>
        IList<AssemblyFile> GetPluginAssemblyFiles(Guid deviceKey, Guid pluginKey, bool includeFileBytes);
        /// <summary>
        /// Async form of GetPluginAssemblyFiles; pass includeFileBytes false to fetch file metadata
        /// without the file contents.
        /// </summary>
        Task<IList<AssemblyFile>> GetPluginAssemblyFilesAsync(Guid deviceKey, Guid pluginKey, bool includeFileBytes);
        /// <summary>
        /// The stored assembly files with the given assembly names.
        /// </summary>
        IList<AssemblyFile> GetAssemblyFiles(Guid deviceKey, List<string> assemblyNameStrings, bool includeFileBytes);
        Task<IList<AssemblyFile>> GetAssemblyFilesAsync(Guid deviceKey, List<string> assemblyNameStrings, bool includeFileBytes);
        /// <summary>
        /// The assembly files of the device itself (its custom code references).
        /// </summary>
        IList<AssemblyFile> GetDeviceAssemblyFiles(Guid deviceKey, bool includeFileBytes);
        Task<IList<AssemblyFile>> GetDeviceAssemblyFilesAsync(Guid deviceKey, bool includeFileBytes);
        /// <summary>
        /// The keys of the devices referencing the named assembly.
        /// </summary>
        IList<Guid> GetDevicesReferencedByAssemblyName(Guid deviceKey, string assemblyNameString);
        /// <summary>
        /// Moves the given messages of a queue device to another queue.
        /// </summary>
        Task ChangeMessageQueueNamesAsync(Guid deviceKey, List<long> messageIds, Guid destinationQueueKey);
        /// <summary>
        /// Gets the all plugins.
        /// </summary>
        /// <param name="deviceKey">The device key.</param>
        SafeObservable<Plugin> GetPlugins(Guid deviceKey);

        /// <summary>
        /// Gets the device definitions (the device plugins) of the device's server.
        /// </summary>
        /// <param name="deviceKey">The device key.</param>
        SafeObservable<DeviceDefinition> GetDeviceDefinitions(Guid deviceKey);

        #endregion


        /// <summary>
        /// Shows the historical message count dialog.
        /// </summary>
        /// <param name="deviceKey">The device key.</param>
        void ShowHistoricalMessageCountDialog(Guid deviceKey);

        /// <summary>
        /// Gets the application servers.
        /// </summary>
        /// <param name="deviceKey">The device key.</param>
        SafeObservable<ApplicationServer> GetApplicationServers(Guid deviceKey);

        /// <summary>
        /// The out flag reports whether the returned retention is the default rather than a value
        /// set for this device.
        /// </summary>
        int GetRepositoryMessageRetentionInDays(Guid deviceKey, out bool isDefaultValue);
        /// <summary>
        /// The retention is nullable int, so null is an accepted value distinct from any day count.
        /// </summary>
        void UpdateRepositoryMessageRetentionInDays(Guid deviceKey, int? retentionInDays);
        /// <summary>
        /// Async form of UpdateRepositoryMessageRetentionInDays; it also accepts null.
        /// </summary>
        Task UpdateRepositoryMessageRetentionInDaysAsync(Guid deviceKey, int? retentionInDays);

        /// <summary>
        /// Gets the channels using plugin.
        /// </summary>
        /// <param name="deviceKey">The device key.</param>
        /// <param name="pluginKey">The plugin key.</param>
        IList<Channel> GetChannelsUsingPlugin(Guid deviceKey, Guid pluginKey);
    }
}
