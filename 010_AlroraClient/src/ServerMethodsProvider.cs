/*
 * Routes requests about one device to the server that hosts it and returns the server's answer.
 * Each public method first resolves a device view model from an IDeviceUIParams or a Guid through
 * the main window view model, and that lookup throws if the device is unknown or its server is not
 * connected. The call then reaches the server proxy through the device's channel and forwards the
 * arguments. Synchronous methods cast the proxy to IChannelService and block, while the Async
 * methods await the proxy's task-returning counterparts. Two obsolete async void methods report
 * through an OperationCompleted callback queued on the dispatcher, and a few members only read
 * collections the server view model already holds or open a window.
 */
namespace Alrora.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.ServiceModel;
    using System.Windows;
    using System.Windows.Threading;

    using Core;
    using Device;
    using Share;
    using Share.Entity;
    using Queue.Entity;


    /// <summary>
    /// Holds no state beyond the two references passed to the constructor, so every call looks up
    /// the device again and checks the connection again.
    /// </summary>
    public class ServerMethodsProvider : IProxyHost
    {
        #region fields

        /// <summary>
        /// Main window view model that owns the device lookup; every FindDeviceVm and GetDeviceVm
        /// overload ends in a call to it.
        /// </summary>
        private readonly MainWindowVm m_Vm;
        /// <summary>
        /// UI dispatcher that queues the obsolete callbacks back to its thread and is given to the
        /// SafeObservable built in GetDeviceDefinitions.
        /// </summary>
        private readonly Dispatcher m_Dispatcher;
        #endregion

        #region ctor
        /// <summary>
        /// Neither argument is checked for null here; a null view model only shows up on the first
        /// lookup, as a NullReferenceException.
        /// </summary>
        public ServerMethodsProvider(MainWindowVm vm, Dispatcher dispatcher)
        {
            this.m_Vm = vm;
            this.m_Dispatcher = dispatcher;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Private lookup by UI parameters that makes no connection check; GetDeviceVm and
        /// IsServerConnected treat a null result as not found.
        /// </summary>
        private DeviceVm FindDeviceVm(IDeviceUIParams deviceUI)
        {
            return this.m_Vm.FindDeviceVm(deviceUI);
        }

        /// <summary>
        /// Public lookup by key with no connection check, unlike GetDeviceVm(Guid), so callers get
        /// null for an unknown key instead of an exception.
        /// </summary>
        public DeviceVm FindDeviceVm(Guid deviceKey)
        {
            return this.m_Vm.FindDeviceVm(deviceKey);
        }

        /// <summary>
        /// Resolves a device and requires its server to be connected, so every server call below
        /// either reaches a proxy on a live connection or fails before any remote work starts.
        /// </summary>
        private DeviceVm GetDeviceVm(IDeviceUIParams deviceUiParams)
        {
            // If the caller already passed a DeviceVm, that instance is used directly and the
            // search is skipped; otherwise the main window view model searches by the parameters.
            var deviceVm = (deviceUiParams as DeviceVm) ?? FindDeviceVm(deviceUiParams);
            if (deviceVm == null)
            {
                // Both failures throw System.Exception, so callers must catch Exception, and only
                // the message text tells a missing device from a lost connection.
                throw new Exception(string.Format("Device with key {0} not found.", deviceUiParams.DeviceKey));
            }
            else if (!deviceVm.Channel.Server.ConnectionManager.IsConnected)
            {
                // The connection state is read from the server reached through the device's
                // channel, and the message names that server's host.
                throw new Exception(string.Format("There is no available connection to {0}", deviceVm.Channel.Server.ServerEntity.Host));
            }
            return deviceVm;
        }

        /// <summary>
        /// Same two checks as the IDeviceUIParams overload, but the device is always found by
        /// searching on the key; the key-based methods and both copy paths use it.
        /// </summary>
        internal DeviceVm GetDeviceVm(Guid deviceKey)
        {
            // A null result here means no device with this key is known to the main window view
            // model.
            DeviceVm deviceVm = FindDeviceVm(deviceKey);
            if (deviceVm == null)
            {
                throw new Exception(string.Format("Device with key {0} not found.", deviceKey));
            }
            else if (!deviceVm.Channel.Server.ConnectionManager.IsConnected)
            {
                throw new Exception(string.Format("There is no available connection to {0}", deviceVm.Channel.Server.ServerEntity.Host));
            }
            return deviceVm;
        }

        #endregion

        /// <summary>
        /// Call Server to query events and bring back results syncronously
        /// </summary>
        /// <param name="deviceUIParams">DeviceUIParams Used to determine the server to execute with</param>
        /// <param name="query">Query Request</param>
        /// <returns>Events Response</returns>
        public EventQueryResponse GetEvents(IDeviceUIParams deviceUIParams, EventQueryRequest query)
        {
            // Synchronous path: the proxy is cast to IChannelService and the calling thread blocks
            // until the server replies, so calling it on the UI thread freezes the window for the
            // whole round trip.
            return ((IChannelService)GetDeviceVm(deviceUIParams).Channel.Server.Proxy).QueryEvents(query);
        }

        /// <summary>
        /// Asynchronously query the events from the server.
        /// </summary>
        /// <param name="deviceUIParams">DeviceUIParams Used to determine the server to execute with</param>
        /// <param name="query">Query Request</param>
        /// <returns>Events Response</returns>
        public async Task<EventQueryResponse> GetEventsAsync(IDeviceUIParams deviceUIParams, EventQueryRequest query)
        {
            // Because the method is async, an exception from GetDeviceVm is stored in the returned
            // task rather than thrown at the call site; it appears when the task is awaited, and
            // this holds for every Async method here.
            return await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.QueryEventsAsync(query);
        }

        /// <summary>
        /// Call Server to get events data and bring back results syncronously
        /// </summary>
        /// <param name="deviceUIParams">DeviceUIParams Used to determine the server to execute with</param>
        /// <param name="eventHistoryId">EventHistory Primary key field of EventHistory Item.</param>
        public string GetEventData(IDeviceUIParams deviceUIParams, Int32 eventHistoryId)
        {
            // Only the history id goes to the server; the device parameters only choose which
            // server's proxy answers.
            return ((IChannelService)GetDeviceVm(deviceUIParams).Channel.Server.Proxy).GetEventData(eventHistoryId);
        }

        /// <summary>
        /// Asynchronously query the event data from the server.
        /// </summary>
        /// <param name="deviceUIParams">DeviceUIParams Used to determine the server to execute with</param>
        /// <param name="eventHistoryId">EventHistory Primary key field of EventHistory Item.</param>
        /// <returns>Event data</returns>
        public async Task<string> GetEventDataAsync(IDeviceUIParams deviceUIParams, Int32 eventHistoryId)
        {
            return await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.GetEventDataAsync(eventHistoryId);
        }

        /// <summary>
        /// Both public overloads validate the device before calling the shared worker, so a
        /// disconnected server throws even in the import case, where the result would be an empty
        /// list.
        /// </summary>
        public List<Channel> GetServerChannels(IDeviceUIParams deviceUIParams)
        {
            var deviceVm = GetDeviceVm(deviceUIParams);
            return GetServerChannels(deviceVm);
        }

        /// <summary>
        /// Key-based variant; the lookup uses GetDeviceVm(Guid), so an unknown key throws instead
        /// of returning an empty list.
        /// </summary>
        public List<Channel> GetServerChannels(Guid deviceKey)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            return GetServerChannels(deviceVm);
        }

        private List<Channel> GetServerChannels(DeviceVm deviceVm)
        {
            // Import channels report no sibling channels, and callers get an empty list, never
            // null.
            if (deviceVm.Channel.IsImportChannel)
            {
                return new List<Channel>();
            }
            else
            {
                // Walks from the channel through its tab and group to the server, drops summary
                // channels and returns entity objects; a server with three channels, one of them a
                // summary channel, yields two entities.
                return
                    deviceVm.Channel.Tab.Group.Server.Channels
                    .Where(c => !c.ChannelEntity.IsSummaryChannel)
                    .Select(c => c.ChannelEntity)
                    .ToList();

            }
        }

        /// <summary>
        /// Returns the entity of the server's system channel, whichever channel the device itself
        /// sits on.
        /// </summary>
        public Channel GetSystemChannel(IDeviceUIParams deviceUIParams)
        {
            return GetDeviceVm(deviceUIParams).Channel.Server.SystemChannel.ChannelEntity;
        }

        public Channel GetChannel(IDeviceUIParams deviceUIParams, Guid? channelKey = null)
        {
            var deviceVm = GetDeviceVm(deviceUIParams);
            // With a key, every channel on the device's server is searched; the null-conditional
            // gives null when no channel matches, instead of throwing.
            if (channelKey != null)
            {
                return deviceVm.Channel.Server.Channels.FirstOrDefault(c => c.ChannelEntity.ChannelKey == channelKey.Value)?.ChannelEntity;
            }
            else
            {
                // Without a key, the entity of the device's own channel is returned.
                return deviceVm.Channel.ChannelEntity;
            }
        }

        /// <summary>
        /// Call server to get the statistical record over a range of dates, broken down by hour with optional filter on source and destinations
        /// </summary>
        /// <param name="deviceKeys">OPTIONAL: sources and destinations which to filter the results (includes either source or destination entries)</param>
        public IList<MessageStatisticHistory> GetStatistics(IDeviceUIParams deviceUIParams, DateTime startDate, DateTime endDate, IList<Guid> deviceKeys)
        {
            DeviceVm deviceVm = GetDeviceVm(deviceUIParams);

            // The device key sent is read from the resolved view model's entity, not from the
            // parameters; the dates and the optional key list go to the server unchanged.
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetStatistics(deviceVm.DeviceEntity.DeviceKey, startDate, endDate, deviceKeys);
        }

        /// <summary>
        /// Call server to get the statistical record over a range of dates, broken down by hour with optional filter on source and destinations
        /// </summary>
        /// <param name="deviceKeys">OPTIONAL: sources and destinations which to filter the results (includes either source or destination entries)</param>
        public async Task<IList<MessageStatisticHistory>> GetStatisticsAsync(IDeviceUIParams deviceUIParams, DateTime startDate, DateTime endDate, IList<Guid> deviceKeys)
        {
            DeviceVm deviceVm = GetDeviceVm(deviceUIParams);

            // Same arguments as the synchronous version, awaited through the proxy's task-based
            // method.
            return await deviceVm.Channel.Server.Proxy.GetStatisticsAsync(deviceVm.DeviceEntity.DeviceKey, startDate, endDate, deviceKeys);
        }

        /// <summary>
        /// Call Server to get attachment asyncronously and bring back results through the callback
        /// </summary>
        /// <param name="deviceUIParams">DeviceUIParams Used to determine the server to execute with</param>
        /// <param name="loadComplete">Completion Callback.</param>
        [Obsolete("Use the async version")]
        public async void GetAttachment(IDeviceUIParams deviceUIParams, Guid attachmentHashKey, OperationCompleted loadComplete, object userState)
        {
            // Error and result start null and are filled from the outcome, because an async void
            // method has no task to carry an exception back to its caller.
            Exception error = null;
            Attachment result = null;
            try
            {
                var deviceVm = GetDeviceVm(deviceUIParams);
                result = await deviceVm.Channel.Server.Proxy.GetAttachmentAsync(attachmentHashKey);
            }
            catch (Exception ex)
            {
                error = ex;
            }

            // BeginInvoke queues the callback on the dispatcher's thread and returns without
            // waiting; the callback gets either the attachment in Result or the captured exception
            // in Error.
            m_Dispatcher.BeginInvoke(new Action(() => loadComplete.Invoke(new OperationCompletedEventArgs() { UserState = userState, Error = error, Result = result })));
        }

        /// <summary>
        /// Task-based replacement for the callback version: failures flow through the returned
        /// task, and no dispatcher marshalling happens here.
        /// </summary>
        public async Task<Attachment> GetAttachmentAsync(IDeviceUIParams deviceUIParams, Guid attachmentHashKey)
        {
            var deviceVm = GetDeviceVm(deviceUIParams);
            return await deviceVm.Channel.Server.Proxy.GetAttachmentAsync(attachmentHashKey);
        }

        /// <summary>
        /// Call Server to set attachment syncronously
        /// </summary>
        /// <param name="deviceUIParams">DeviceUIParams Used to determine the server to execute with</param>
        /// <param name="attachment">Attachment with hash and content string</param>
        public void SetAttachment(IDeviceUIParams deviceUIParams, Attachment attachment)
        {
            // The server is chosen from the parameters; the attachment's hash key decides whether
            // anything is uploaded.
            var deviceVm = GetDeviceVm(deviceUIParams);
            // The content is uploaded only when the server reports the hash missing, so saving the
            // same attachment twice sends its body once; the check and the save are two separate
            // server calls.
            if (!((IChannelService)deviceVm.Channel.Server.Proxy).HasAttachment(attachment.AttachmentHashKey))
            {
                ((IChannelService)deviceVm.Channel.Server.Proxy).SaveAttachment(attachment);
            }
        }

        /// <summary>
        /// Call Server to set attachment asyncronously
        /// </summary>
        /// <param name="deviceUIParams">DeviceUIParams Used to determine the server to execute with</param>
        /// <param name="attachment">Attachment with hash and content string</param>
        public async Task SetAttachmentAsync(IDeviceUIParams deviceUIParams, Attachment attachment)
        {
            var deviceVm = GetDeviceVm(deviceUIParams);
            // The awaits run in order, and SaveAttachmentAsync is skipped when HasAttachmentAsync
            // returns true.
            if (!await deviceVm.Channel.Server.Proxy.HasAttachmentAsync(attachment.AttachmentHashKey))
            {
                await deviceVm.Channel.Server.Proxy.SaveAttachmentAsync(attachment);
            }
        }

        /// <summary>
        /// Call Server to update a device list of attachment Keys
        /// </summary>
        public void UpdateDeviceAttachments(IDeviceUIParams deviceUIParams, Guid deviceKey, List<Guid> attachmentKeys)
        {
            // The key sent with the attachment keys is the resolved device's DeviceKey.
            var deviceVm = GetDeviceVm(deviceUIParams);
            ((IChannelService)deviceVm.Channel.Server.Proxy).UpdateDeviceAttachments(deviceVm.DeviceKey, attachmentKeys);
        }

        /// <summary>
        /// Call Server to update a device list of attachment Keys
        /// </summary>
        public async Task UpdateDeviceAttachmentsAsync(IDeviceUIParams deviceUIParams, List<Guid> attachmentKeys)
        {
            // The list of attachment keys goes to the server as given, under the resolved device's
            // key.
            var deviceVm = GetDeviceVm(deviceUIParams);
            await deviceVm.Channel.Server.Proxy.UpdateDeviceAttachmentsAsync(deviceVm.DeviceKey, attachmentKeys);
        }

        /// <summary>
        /// Call Server to get a device list of attachment Keys
        /// </summary>
        public IList<Guid> GetDeviceAttachments(IDeviceUIParams deviceUIParams, Guid deviceKey)
        {
            var deviceVm = GetDeviceVm(deviceUIParams);
            // ToList copies the server's sequence into a new list before it is returned.
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetDeviceAttachments(deviceVm.DeviceKey).ToList();
        }

        /// <summary>
        /// Call Server to get a device list of attachment Keys
        /// </summary>
        public async Task<IList<Guid>> GetDeviceAttachmentsAsync(IDeviceUIParams deviceUIParams)
        {
            var deviceVm = GetDeviceVm(deviceUIParams);
            return await deviceVm.Channel.Server.Proxy.GetDeviceAttachmentsAsync(deviceVm.DeviceKey);
        }

        public string GetDatabaseEDMX(IDeviceUIParams deviceUIParams, string provider, string connectionString, string modelName, List<ContextItem> filters = null)
        {
            // A null filter becomes an empty list before sending, so the server always receives a
            // list.
            return ((IChannelService)GetDeviceVm(deviceUIParams).Channel.Server.Proxy).GetDatabaseEDMX(provider, connectionString, modelName, filters ?? new List<ContextItem>());
        }

        /// <summary>
        /// Same null-to-empty substitution as the synchronous version; the provider, connection
        /// string and model name pass through untouched.
        /// </summary>
        public async Task<string> GetDatabaseEDMXAsync(IDeviceUIParams deviceUIParams, string provider, string connectionString, string modelName, List<ContextItem> filters = null)
        {
            return await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.GetDatabaseEDMXAsync(provider, connectionString, modelName, filters ?? new List<ContextItem>());
        }

        public async Task<List<ContextItem>> GetDatabaseSchemaAsync(IDeviceUIParams deviceUIParams, string provider, string connectionString)
        {
            return await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.GetDatabaseSchemaAsync(provider, connectionString);
        }


        /// <summary>
        /// All four strings go to the server unchanged; the device only selects which server runs
        /// the query.
        /// </summary>
        public async Task<List<ColumnItem>> GetTableColumnsAsync(IDeviceUIParams deviceUIParams, string provider, string connectionString, string nameSpace, string itemName)
        {
            return await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.GetTableColumnsAsync(provider, connectionString, nameSpace, itemName);
        }

        /// <summary>
        /// The request object goes to the server unchanged; paging and filtering are whatever it
        /// carries.
        /// </summary>
        public MessageQueryResponse QueryMessages(IDeviceUIParams deviceUIParams, MessageQueryRequest messageQueryRequest)
        {
            return ((IChannelService)GetDeviceVm(deviceUIParams).Channel.Server.Proxy).QueryMessages(messageQueryRequest);
        }

        public async Task<MessageQueryResponse> QueryMessagesAsync(IDeviceUIParams deviceUIParams, MessageQueryRequest messageQueryRequest)
        {
            return await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.QueryMessagesAsync(messageQueryRequest);
        }

        public IList<ProcessingHistory> GetProcessingHistories(IDeviceUIParams deviceUIParams, List<Int64> messageIds)
        {
            DeviceVm deviceVm = GetDeviceVm(deviceUIParams);
            // The resolved device's key is sent with the ids, so the histories are looked up for
            // that device.
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetProcessingHistories(deviceVm.DeviceKey, messageIds);
        }

        public async Task<IList<ProcessingHistory>> GetProcessingHistoriesAsync(IDeviceUIParams deviceUIParams, List<Int64> messageIds)
        {
            DeviceVm deviceVm = GetDeviceVm(deviceUIParams);
            return await deviceVm.Channel.Server.Proxy.GetProcessingHistoriesAsync(deviceVm.DeviceKey, messageIds);
        }

        public Queue.Entity.Message GetMessageDetail(IDeviceUIParams deviceUIParams, Int64 messageId)
        {
            var deviceVm = GetDeviceVm(deviceUIParams);
            // The message id is sent together with the device key taken from the resolved entity.
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetmessageDetail(deviceVm.DeviceEntity.DeviceKey, messageId);
        }

        public async Task<Queue.Entity.Message> GetMessageDetailAsync(IDeviceUIParams deviceUIParams, Int64 messageId)
        {
            var deviceVm = GetDeviceVm(deviceUIParams);
            return await deviceVm.Channel.Server.Proxy.GetmessageDetailAsync(deviceVm.DeviceEntity.DeviceKey, messageId);
        }

        /// <summary>
        /// Unlike the history methods, the key sent comes straight from deviceUIParams; GetDeviceVm
        /// is used only to validate the device and reach the proxy.
        /// </summary>
        public void ChangeMessageStatus(IDeviceUIParams deviceUIParams, List<Int64> messageIds, QueueType queueType)
        {
            ((IChannelService)GetDeviceVm(deviceUIParams).Channel.Server.Proxy).ChangeMessageStatus(deviceUIParams.DeviceKey, messageIds, queueType);
        }

        /// <summary>
        /// Awaits the status change; the task completes when the server call does and carries no
        /// result.
        /// </summary>
        public async Task ChangeMessageStatusAsync(IDeviceUIParams deviceUIParams, List<Int64> messageIds, QueueType queueType)
        {
            await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.ChangeMessageStatusAsync(deviceUIParams.DeviceKey, messageIds, queueType);
        }

        /// <summary>
        /// Both statuses and the two optional bounds are forwarded unchanged, with null bounds sent
        /// as null; the server decides which messages match.
        /// </summary>
        public void BulkChangeMessageStatus(IDeviceUIParams deviceUIParams, QueueType status, DateTime? StartRange, DateTime? EndRange, QueueType toStatus)
        {
            ((IChannelService)GetDeviceVm(deviceUIParams).Channel.Server.Proxy).BulkChangeMessageStatus(deviceUIParams.DeviceKey, status, StartRange, EndRange, toStatus);
        }

        public async Task BulkChangeMessageStatusAsync(IDeviceUIParams deviceUIParams, QueueType status, DateTime? StartRange, DateTime? EndRange, QueueType toStatus)
        {
            await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.BulkChangeMessageStatusAsync(deviceUIParams.DeviceKey, status, StartRange, EndRange, toStatus);
        }

        /// <summary>
        /// The key from deviceUIParams and the id list go to the server as given.
        /// </summary>
        public void PurgeMessageList(IDeviceUIParams deviceUIParams, List<Int64> messageIds)
        {
            ((IChannelService)GetDeviceVm(deviceUIParams).Channel.Server.Proxy).PurgeMessageList(deviceUIParams.DeviceKey, messageIds);
        }

        public async Task PurgeMessageListAsync(IDeviceUIParams deviceUIParams, List<Int64> messageIds)
        {
             await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.PurgeMessageListAsync(deviceUIParams.DeviceKey, messageIds);
        }

        /// <summary>
        /// olderThanXDays is forwarded with no range check on the client, so zero or negative
        /// values reach the server.
        /// </summary>
        public async Task PurgeMessagesAsync(IDeviceUIParams deviceUIParams, List<QueueType> statuses, int olderThanXDays)
        {
            await GetDeviceVm(deviceUIParams).Channel.Server.Proxy.PurgeMessagesAsync(deviceUIParams.DeviceKey, statuses, olderThanXDays);
        }

        /// <summary>
        /// The destination queue key also serves as the device key for the lookup, so the copy runs
        /// on the server that hosts the destination.
        /// </summary>
        [Obsolete("Use Async version")]
        public async void CopyMessagesToQueue(MessageQueryRequest request, Guid destinationQueueKey, OperationCompleted completedCallBack, object userState)
        {
            Exception error = null;
            try
            {
                var deviceVm = GetDeviceVm(destinationQueueKey);
                await deviceVm.Channel.Server.Proxy.CopyQueueMessagesByQueryAsync(destinationQueueKey, request);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                // The finally block reports both success and failure; when the callback is null
                // the outcome, including any error, is not reported anywhere.
                if (completedCallBack != null)
                {
                    // No Result is set, so a null Error is the only sign of success.
                    m_Dispatcher.BeginInvoke(new Action(() => completedCallBack.Invoke(new OperationCompletedEventArgs() { UserState = userState, Error = error })));
                }
            }
        }

        /// <summary>
        /// Task-based replacement for the callback version; the server is found from the
        /// destination key.
        /// </summary>
        public async Task CopyMessagesToQueueAsync(MessageQueryRequest request, Guid destinationQueueKey)
        {
            var deviceVm = GetDeviceVm(destinationQueueKey);
            await deviceVm.Channel.Server.Proxy.CopyQueueMessagesByQueryAsync(destinationQueueKey, request);
        }

        /// <summary>
        /// The server is chosen from destinationDeviceKey, and sourceDeviceKey is only passed on to
        /// the server call.
        /// </summary>
        [Obsolete("Use Async version")]
        public async void CopyMessagesToQueue(Guid sourceDeviceKey, List<Int64> messageIds, Guid destinationDeviceKey, OperationCompleted completedCallBack, object userState)
        {
            Exception error = null;
            try
            {
                var deviceVm = GetDeviceVm(destinationDeviceKey);
                await deviceVm.Channel.Server.Proxy.CopyQueueMessagesByMessageIdAsync(sourceDeviceKey, messageIds, destinationDeviceKey);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                if (completedCallBack != null)
                {
                    // Queued on the dispatcher like the other callback, with UserState handed back
                    // unchanged so the caller can match it to its request.
                    m_Dispatcher.BeginInvoke(new Action(() => completedCallBack.Invoke(new OperationCompletedEventArgs() { UserState = userState, Error = error })));
                }
            }
        }

        /// <summary>
        /// Same routing as the callback version: destinationDeviceKey picks the server, and the
        /// source key and ids are forwarded.
        /// </summary>
        public async Task CopyMessagesToQueueAsync(Guid sourceDeviceKey, List<Int64> messageIds, Guid destinationDeviceKey)
        {
            var deviceVm = GetDeviceVm(destinationDeviceKey);
            await deviceVm.Channel.Server.Proxy.CopyQueueMessagesByMessageIdAsync(sourceDeviceKey, messageIds, destinationDeviceKey);
        }


        public async Task ChangeMessageQueueNamesAsync(Guid deviceKey, List<long> messageIds, Guid destinationQueueKey)
        {
            // The contract has no move operation: the messages are copied by id to the other queue.
            var deviceVm = GetDeviceVm(deviceKey);
            // deviceKey both selects the server and is sent as the source of the copy.
            await deviceVm.Channel.Server.Proxy.CopyQueueMessagesByMessageIdAsync(deviceKey, messageIds, destinationQueueKey);
        }

        /// <summary>
        /// The device key only selects the server; the names and the bytes flag are forwarded, and
        /// the server call takes no device argument.
        /// </summary>
        public IList<AssemblyFile> GetAssemblyFiles(Guid deviceKey, List<string> assemblyNameStrings, bool includeFileBytes)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetAssemblyFiles(assemblyNameStrings, includeFileBytes);
        }

        public async Task<IList<AssemblyFile>> GetAssemblyFilesAsync(Guid deviceKey, List<string> assemblyNameStrings, bool includeFileBytes)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            return await deviceVm.Channel.Server.Proxy.GetAssemblyFilesAsync(assemblyNameStrings, includeFileBytes);
        }

        /// <summary>
        /// Here deviceKey is both the lookup key and an argument of the server call.
        /// </summary>
        public IList<AssemblyFile> GetDeviceAssemblyFiles(Guid deviceKey, bool includeFileBytes)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetDeviceAssemblyFiles(deviceKey, includeFileBytes);
        }

        public async Task<IList<AssemblyFile>> GetDeviceAssemblyFilesAsync(Guid deviceKey, bool includeFileBytes)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            return await deviceVm.Channel.Server.Proxy.GetDeviceAssemblyFilesAsync(deviceKey, includeFileBytes);
        }
        
        /// <summary>
        /// The file list goes to the server unchanged under the given device key.
        /// </summary>
        public void SaveDeviceAssemblyFiles(Guid deviceKey, List<AssemblyFile> assemblyFiles)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            ((IChannelService)deviceVm.Channel.Server.Proxy).SaveDeviceAssemblyFiles(deviceKey, assemblyFiles);
        }

        /// <summary>
        /// Same arguments as the synchronous save, awaited through the proxy.
        /// </summary>
        public async Task SaveDeviceAssemblyFilesAsync(Guid deviceKey, List<AssemblyFile> assemblyFiles)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            await deviceVm.Channel.Server.Proxy.SaveDeviceAssemblyFilesAsync(deviceKey, assemblyFiles);
        }

        /// <summary>
        /// pluginKey goes to the server, and deviceKey only selects which server.
        /// </summary>
        public IList<AssemblyFile> GetPluginAssemblyFiles(Guid deviceKey, Guid pluginKey, bool includeFileBytes)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetPluginAssemblyFiles(pluginKey, includeFileBytes);
        }

        public async Task<IList<AssemblyFile>> GetPluginAssemblyFilesAsync(Guid deviceKey, Guid pluginKey, bool includeFileBytes)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            return await deviceVm.Channel.Server.Proxy.GetPluginAssemblyFilesAsync(pluginKey, includeFileBytes);
        }

        /// <summary>
        /// The device key only selects the server; the lookup by assembly name is done there.
        /// </summary>
        public IList<Guid> GetDevicesReferencedByAssemblyName(Guid deviceKey, string assemblyNameString)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetDevicesReferencedByAssemblyName(assemblyNameString);
        }

        public async Task<IList<Guid>> GetDevicesReferencedByAssemblyNameAsync(Guid deviceKey, string assemblyNameString)
        {
            var deviceVm = GetDeviceVm(deviceKey);
            return await deviceVm.Channel.Server.Proxy.GetDevicesReferencedByAssemblyNameAsync(assemblyNameString);
        }

        /// <summary>
        /// Returns the collection exposed by the server view model's Plugins property; nothing is
        /// fetched remotely, though the device must still resolve and be connected.
        /// </summary>
        public SafeObservable<Plugin> GetPlugins(Guid deviceKey)
        {
            DeviceVm deviceVm = GetDeviceVm(deviceKey);

            return deviceVm.Channel.Server.Plugins;
        }

        public SafeObservable<DeviceDefinition> GetDeviceDefinitions(Guid deviceKey)
        {
            // The device plugins among the plugins the server view model holds; no remote call is made.
            DeviceVm deviceVm = GetDeviceVm(deviceKey);

            // A new SafeObservable, bound to this dispatcher, is built on each call from the
            // OfType filter; it is a separate object from the collection GetPlugins returns.
            return new SafeObservable<DeviceDefinition>(m_Dispatcher, deviceVm.Channel.Server.Plugins.OfType<DeviceDefinition>());
        }

        /// <summary>
        /// isDefaultValue is filled from the server call's out parameter; there is no Async
        /// counterpart, because an async method cannot have out parameters.
        /// </summary>
        public Int32 GetRepositoryMessageRetentionInDays(Guid deviceKey, out bool isDefaultValue)
        {
            DeviceVm deviceVm = GetDeviceVm(deviceKey);
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetDeviceMessageRetentionInDays(deviceKey, out isDefaultValue);
        }

        /// <summary>
        /// A null retentionInDays is forwarded as null; what null means is decided by the server.
        /// </summary>
        public void UpdateRepositoryMessageRetentionInDays(Guid deviceKey, Int32? retentionInDays)
        {
            DeviceVm deviceVm = GetDeviceVm(deviceKey);
            ((IChannelService)deviceVm.Channel.Server.Proxy).UpdateDeviceMessageRetentionInDays(deviceKey, retentionInDays);
        }

        /// <summary>
        /// Same arguments as the synchronous update, awaited through the proxy.
        /// </summary>
        public async Task UpdateRepositoryMessageRetentionInDaysAsync(Guid deviceKey, Int32? retentionInDays)
        {
            DeviceVm deviceVm = GetDeviceVm(deviceKey);
            await deviceVm.Channel.Server.Proxy.UpdateDeviceMessageRetentionInDaysAsync(deviceKey, retentionInDays);
        }

        public IList<Channel> GetChannelsUsingPlugin(Guid deviceKey, Guid pluginKey)
        {
            DeviceVm deviceVm = GetDeviceVm(deviceKey);

            // Asks the server view model, reached through tab and group, for the channels using
            // the plugin, and returns their entities as a new list.
            return deviceVm.Channel.Tab.Group.Server.GetChannelsUsingPlugin(pluginKey).Select(c => c.ChannelEntity).ToList();
        }

        /// <summary>
        /// Never calls GetDeviceVm, so the dialog opens even for an unknown or disconnected device;
        /// the dialog's constructor receives this provider along with the key.
        /// </summary>
        public void ShowHistoricalMessageCountDialog(Guid deviceKey)
        {
            Window viewWindow = new HistoricalQueueCountDialog(deviceKey, this);
            viewWindow.Owner = System.Windows.Application.Current.MainWindow;
            viewWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Show is modeless and returns at once; with the main window as owner, the dialog
            // opens centred on it and stays above it.
            viewWindow.Show();
        }

        /// <summary>
        /// Get Application Servers
        /// </summary>
        public SafeObservable<ApplicationServer> GetApplicationServers(Guid deviceKey)
        {
            // Like GetPlugins, returns a collection the server view model holds, reached here
            // through tab and group rather than Channel.Server.
            DeviceVm deviceVm = GetDeviceVm(deviceKey);

            return deviceVm.Channel.Tab.Group.Server.ApplicationServers;
        }

        /// <summary>
        /// Determine whether or not server for device is currently connected to server
        /// </summary>
        public bool IsServerConnected(IDeviceUIParams deviceUIParams)
        {
            // Resolves the device the same way GetDeviceVm does but never throws: an unknown
            // device yields false.
            DeviceVm deviceVm = (deviceUIParams as DeviceVm) ?? FindDeviceVm(deviceUIParams);
            // The connection flag is read from the server reached through tab and group, and false
            // is returned when the device is missing.
            return deviceVm != null && deviceVm.Channel.Tab.Group.Server.ConnectionManager.IsConnected;
        }
    }
}
