/*
 * Implements the WCF channel-management service that clients call to save, start, stop and delete
 * channels, work with queued messages, manage plugins, configuration and databases, administer
 * application servers and channel groups, and read statistics. Nearly every operation first calls
 * HandleForwardedMessage. When it returns true, the same call is passed on through the callback
 * from RemoteEldetorManager and that result is returned. Otherwise the work is done locally
 * through ChannelMethods, PluginMethods, RepositoryProxyFactory or the routing proxies from
 * _routerEldetorManager. Operations that change running channels, devices or groups then send the
 * affected execution group an update, refresh or restart request through the routing proxy. Most
 * changes are recorded in the audit log through AddForwardingMessage, and the class is also its
 * own WCF error handler, turning every exception into a fault that carries the exception chain
 * text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Share;
using System.ServiceModel;
using System.Diagnostics;
using Alrora.Core;
using Alrora.DataLayer;
using System.IO;
using Alrora.Queue;
using Alrora.Queue.Entity;
using Alrora.Share.Entity;
using Alrora.Share.ServiceInterfaces.RoutingService.DTO;
using Ionic.Zip;
using Alrora.Share.Logger;
using Device = Alrora.Share.Entity.Device;
using System.Data;
using System.Collections.Concurrent;
using Alrora.Share.Provisioning;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.Data.Common;
using System.Data.SqlClient;
using Alrora.Share.Statistics;
using Alrora.EdmGenerator;
using Alrora.License;
using Alrora.Share.ServiceInterface;
using Alrora.SystemDevice.DatabaseMaintenance;
using System.Runtime.Serialization;
using System.Security.Principal;
using LoginInfo = Alrora.Share.LoginInfo;
using Message = System.ServiceModel.Channels.Message;

namespace Alrora.WcfService
{
	/// <summary>
	/// Details: http://msdn.microsoft.com/en-us/library/system.servicemodel.serviceknowntypeattribute.serviceknowntypeattribute(v=vs.110).aspx
	/// </summary>
	[ServiceKnownType(typeof(System.Data.DataSet))]
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, MaxItemsInObjectGraph = int.MaxValue, UseSynchronizationContext = false)]
	public class ChannelService : IChannelService, IExtensibleDataObject, IServiceBehavior, IErrorHandler
	{
		/// <summary>
		/// One logger shared by every instance and every concurrent call. ProvideFault and
		/// AddForwardingMessage write to it, and several operations also log directly with explicit
		/// event ids.
		/// </summary>
		private static readonly Logger Logger = LogManager.GetLogger("ChannelService");
        /// <summary>
        /// Supplies the instance configuration that HandleForwardedMessage uses to detect the
        /// master. It also provides the Statistics object used by Register and
        /// GetOperationalStatus.
        /// </summary>
        private readonly ServiceHost _serviceHost;
        /// <summary>
        /// GetProxy is given the request object itself, and the returned proxy is then called with
        /// that same request. This is the single path for UpdateChannel, RefreshExecutionGroup,
        /// StartStopDevice, RestartAppServer, ReconfigureAppServer and the device method
        /// invocations.
        /// </summary>
        private readonly RoutingServiceConnectionManager _routerEldetorManager;
        /// <summary>
        /// Static, so every caller shares it. The behavior attribute makes one instance serve
        /// concurrent calls, so this flag is how a second RunDatabaseOperation sees that a job is
        /// already running and is refused.
        /// </summary>
        private static bool _databaseMaintenanceInProgress;

        /// <summary>
        /// Both dependencies are stored as given and are never replaced afterwards.
        /// </summary>
        public ChannelService(ServiceHost serviceHost, RoutingServiceConnectionManager routingServiceConnectionManager)
        {
            _serviceHost = serviceHost;
            _routerEldetorManager = routingServiceConnectionManager;
        }

        /// <summary>
        /// Returns true only when three things hold: there is an operation context, this instance
        /// is configured as the master, and RemoteEldetorManager finds its header on the incoming
        /// message. A non-master instance always does the work itself, even when the header is
        /// present. A caller that gets true must pass the call on and return without touching local
        /// state.
        /// </summary>
        private bool HandleForwardedMessage(OperationContext ctx)
        {
            if (ctx == null)
                return false;

            // On the master, the header decides whether the call belongs to another instance.
            // Without the header the call is handled here.
            if (_serviceHost.Configuration.IsMasterInstance)
                return RemoteEldetorManager.HasHeader(ctx);

            return false;
        }

        /// <summary>
        /// Returns the channel to pass the call on to, taken from the current operation context. It
        /// only makes sense after HandleForwardedMessage returned true for that same context.
        /// </summary>
        private IChannelService GetCallBack()
        {
            return RemoteEldetorManager.GetCallBack(OperationContext.Current);
        }

        #region channel methods

        public SaveChannelResponse SaveChannel(SaveChannelRequest request)
        {
            // Passed-on calls return the remote response unchanged. No timing, audit entry or
            // routing notification happens on this side.
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().SaveChannel(request);

            // Timing starts after the forwarding check, so the elapsed times in the audit entries
            // below cover only the local work.
            var sw = Stopwatch.StartNew();


            Channel channel;
            // A new channel, or any save that asks to update an existing one, goes through
            // AddOrUpdateChannel. A plain edit of an existing channel goes through UpdateChannel.
            // Both paths fill channel through the out parameter, and the code after the branches
            // relies on it being set.
            if (request.Channel.IsNew || request.UpdateChannelIfExists)
            {
                // NotSaved returns the request's own channel with the cancel flag set and its
                // LastError as the reason. CanceledDueToExisting writes an audit entry and returns
                // the request channel without notifying routing or reordering devices. Any other
                // result continues to the shared path below.
                var result = ChannelMethods.Instance.AddOrUpdateChannel(request.Channel, request.UserKey, request.UpdateChannelIfExists, request.DevicesToSkipDuringUpdate, out channel);

                //cancel?
                if (result == ChannelMethods.AddOrUpdateChannelResult.NotSaved)
                    return new SaveChannelResponse(request.Channel) { SaveCanceledByServer = true, SaveCanceledByServerReason = request.Channel.LastError };
                    
                //return existing?
                if (result == ChannelMethods.AddOrUpdateChannelResult.CanceledDueToExisting)
                {
                    AddForwardingMessage(string.Format(ResourceStrings.ChannelService_SaveChannel_Canceled_due_to_existing, sw.ElapsedMilliseconds,channel));
                    return new SaveChannelResponse(request.Channel);
                }
            }
            else
            {
                ChannelMethods.Instance.UpdateChannel(request.Channel,request.UserKey, request.DevicesToSkipDuringUpdate,out channel);
            }

            // A null channel at this point means the add or update produced nothing. The call
            // fails with the request's channel key instead of returning an empty response.
            if (channel == null)
                throw new Exception(string.Format(ResourceStrings.ChannelService_SaveChannel_Was_null_after_adding_updating__channelKey_0_, request.Channel.ChannelKey));


            // Only devices that have a key and are marked deleted get their repository marked
            // deleted. A failure for one device is logged as event 5572 with its key and does not
            // stop the other devices or the save itself.
            foreach (var deletedDevice in channel.Devices.Where(c => c.DeviceKey != Guid.Empty && c.IsDeleted))
            {
                try
                {
                    //refresh the connected repository
                    RepositoryProxyFactory.Instance.MarkRepositoryDeleted(deletedDevice.DeviceKey);
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5572, ResourceStrings.ChannelService_SaveChannel_Error_refreshing_repository, new object[] { channel, deletedDevice.DeviceKey, ex.GetExceptionChain(false) });
                }
            }

            // Routing is sent an update that combines the saved channel's execution group with the
            // request's channel key. The proxy for that execution group receives the new
            // definition before the devices are reordered.
            var rq = new UpdateChannelRequest(channel.ChannelGroup.ExecutionGroupKey, request.Channel.ChannelKey);
            _routerEldetorManager.GetProxy(rq).UpdateChannel(rq);

            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_SaveChannel_completed_, sw.ElapsedMilliseconds, channel));
           

            //if this is a new channel, we have to re-order the devices again,
            //because device consumers that have an execution group different from the channel group didn't get a chance to know about their existence.
            ChannelMethods.Instance.OrderDevices(channel);

            //return result
            return new SaveChannelResponse(channel);
        }

        /// <summary>
        /// A straight read: the group key is passed to ChannelMethods and the result is wrapped in
        /// a response.
        /// </summary>
        public GetChannelsResponse GetChannels(GetChannelsRequest request)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetChannels(request);


            return new GetChannelsResponse(ChannelMethods.Instance.GetChannels(request.ChannelGroupKey));
        }

        /// <summary>
        /// The channels a remote agent's routes can target: each with its first queue device and whether it
        /// holds a remote agent inbound or outbound connector device.
        /// </summary>
        public Task<List<RemoteAgentChannelWrapper>> GetChannelsForRemoteAgentUiAsync()
        {
            // The synchronous lookup runs on a thread-pool task. GetChannels(null) is filtered to
            // channels that are not deleted. FirstQueueDevice is the non-deleted queue device with
            // the lowest Sequence, cast to Guid? so that a channel with no queue device gets null
            // rather than Guid.Empty. For example, queue devices with sequences 4 and 2 yield the
            // one with 2. The two connector flags test for an exact match of the plugin class
            // name.
            return Task.Run(() => ChannelMethods.Instance.GetChannels(null).Where(c => !c.IsDeleted).Select(c => new RemoteAgentChannelWrapper
            {
                ChannelKey = c.ChannelKey,
                ChannelName = c.Name,
                FirstQueueDevice = c.Devices.Where(d => d.IsQueueDevice && !d.IsDeleted).OrderBy(d => d.Sequence).Select(d => (Guid?)d.DeviceKey).FirstOrDefault(),
                HasInboundConnectorDevice = c.Devices.Any(d => d.Plugin.PluginClassName == "Alrora.Device.RemoteAgentConnector.RemoteAgentInboundConnectorDevice"),
                HasOutboundConnectorDevice = c.Devices.Any(d => d.Plugin.PluginClassName == "Alrora.Device.RemoteAgentConnector.RemoteAgentOutboundConnectorDevice")
            }).ToList());
        }

        public GetChannelResponse GetChannel(GetChannelRequest request)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetChannel(request);

            // Loads the channel together with its devices, passing true as DeleteChannels also
            // does.
            var channel = ChannelMethods.Instance.GetChannelAndDevices(request.ChannelKey, true);
            return new GetChannelResponse(channel);
        }

        /// <summary>
        /// Completely removes a channel from the database. The devices and attachment assemblies also get deleted. The histories however remain intact.
        /// </summary>
        public ChannelDeleteResponse DeleteChannels(ChannelDeleteRequest request)
        {
            // The context is read once and kept. The forwarding check and every audit entry
            // written inside the loop use this same request context.
            var sessionId = OperationContext.Current;

            if (HandleForwardedMessage(sessionId))
                return GetCallBack().DeleteChannels(request);

            // Used as a concurrent set: the byte value is ignored and only the keys matter. Each
            // execution group touched by any deleted channel is refreshed exactly once, after the
            // loop.
            var groupsToUpdate = new ConcurrentDictionary<Guid, byte>();
            int indx = 0;
            // Keys that no longer resolve to a channel are skipped silently, and no error is
            // reported for them.
            foreach (var channelKey in request.ChannelKeys)
            {
                var channel = ChannelMethods.Instance.GetChannelAndDevices(channelKey, true);
                if (channel != null)
                {
                    //Export channel with devices and assemblies
                    var groupKey = channel.ChannelGroup.ExecutionGroupKey;

                    if(! groupsToUpdate.ContainsKey(groupKey))
                        groupsToUpdate.AddOrUpdate(groupKey, (byte)0, (g, b) => (byte)0);

                    // Each device's queue is deleted first, before the export and before the
                    // channel record is removed.
                    channel.Devices.ForEach(d => RepositoryProxyFactory.Instance.DeleteQueue(d.DeviceKey));

                    string exportResult;
                    try
                    {
                        // The archive goes into an Exports folder under the resolver's root
                        // directory. Its name is the cleaned channel name, followed by a 14-digit
                        // local timestamp, then .zip.
                        var filePath = Path.Combine(Path.Combine(AssemblyResolver.RootDirectory, @"Exports"), FileUtility.CleanFileName(channel.Name, "") + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
                        using (var zipFile = new ZipFile(filePath))
                        {
                            // Wait blocks on the export, so a failure arrives here as an
                            // AggregateException and is caught below. indx is incremented only
                            // when an export is attempted, so each export in this request gets its
                            // own index, starting at 0.
                            ImportExport.ExportChannelToFile(@"Exports", channel, zipFile, this, indx++, false, false).Wait();
                        }

                        exportResult = string.Format(ResourceStrings.ChannelService_DeleteChannels_Channel__0__exported_to___1_, channel, filePath);
                    }
                    catch (Exception ex)
                    {
                        // A failed export changes only the audit text. The channel is still
                        // deleted on the next step.
                        exportResult = string.Format(ResourceStrings.ChannelService_DeleteChannels_Channel__0__could_not_be_exported_with_the_following_exception_message___1_, channel, ex.GetExceptionChain(false));
                    }

                    // Deletion runs after the export attempt, whether or not the export succeeded.
                    // The audit entry is written after the deletion.
                    ChannelMethods.Instance.DeleteChannel(channel.ChannelKey);
                    AddForwardingMessage(sessionId, exportResult);
                }
            }

            // Refreshes run in parallel, one per distinct execution group, after every requested
            // channel has been processed.
            Parallel.ForEach(groupsToUpdate, RefreshExecutionGroupCallback);

			return new ChannelDeleteResponse();
		}

        /// <summary>
        /// Stop started channels, and start stopped channels.
        /// </summary>
        public ChannelStartStopResponse StartStopChannels(ChannelStartStopRequest request)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().StartStopChannels(request);

			// Timing covers the whole parallel run and the group refreshes that follow it.
			var sw = Stopwatch.StartNew();
            // Used as a concurrent set keyed by execution group, because several parallel workers
            // may add the same group at once.
            var executionGroupThatRequireDeviceListChangeNotification = new ConcurrentDictionary<Guid, byte>();
            var retErrors = new ConcurrentQueue<Exception>();
            // Channels are started or stopped in parallel. Any target state other than Attached
            // means stop. An exception for one channel is queued instead of thrown, so the
            // remaining channels still run.
            Parallel.ForEach(request.ChannelKeys, channelKey =>
            {
                try
                {
                    Channel channel;
                    if (request.TargetState == ChannelState.Attached)
                        channel = ChannelMethods.Instance.StartChannel(channelKey);
                    else
                        channel = ChannelMethods.Instance.StopChannel(channelKey);

                    // A channel contributes its execution group only when the start or stop call
                    // returned it. Duplicate keys collapse, so ten channels in one group cause one
                    // refresh.
                    if(channel != null)
                        executionGroupThatRequireDeviceListChangeNotification.AddOrUpdate(channel.ChannelGroup.ExecutionGroupKey, (byte)0, (g, b) => (byte)0);

                }
                catch (Exception ex)
                {
                    retErrors.Enqueue(ex);
                }
            });


            // Groups are refreshed before any error is reported. Channels that did change are
            // passed to routing even when others failed.
            Parallel.ForEach(executionGroupThatRequireDeviceListChangeNotification, RefreshExecutionGroupCallback);

			AddForwardingMessage(string.Format(ResourceStrings.ChannelService_StartStopChannels_StartStopChannels_completed__0__, sw.ElapsedMilliseconds, request.Serialize(false)));
            // All collected errors are thrown together after the audit entry is written. For
            // example, with three keys and one failure, the groups of the two successful channels
            // are refreshed, the entry is logged, and an AggregateException holding that single
            // exception is thrown.
            if (retErrors.Count > 0)
                throw new AggregateException(retErrors);

            return new ChannelStartStopResponse();
        }

        /// <summary>
        /// Parallel.ForEach callback: sends one RefreshExecutionGroup request for the group key and
        /// ignores the byte value.
        /// </summary>
        private void RefreshExecutionGroupCallback(KeyValuePair<Guid, byte> executionGroup)
        {
            var req = new RefreshExecutionGroupRequest(executionGroup.Key);
            _routerEldetorManager.GetProxy(req).RefreshExecutionGroup(req);
        }

        public ChannelLockResponse UpdateChannelLock(ChannelLockRequest request)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().UpdateChannelLock(request);


            // Any lock state other than Locked unlocks the channel. The user key is passed only
            // when locking.
            if (request.LockState == LockState.Locked)
                ChannelMethods.Instance.LockChannel(request.ChannelKey, request.UserKey);
            else
                ChannelMethods.Instance.UnLockChannel(request.ChannelKey);

            return new ChannelLockResponse();
        }

        #endregion

        #region notes and attachments

        /// <summary>
        /// The note and attachment operations below go straight to ChannelMethods after the
        /// forwarding check, and none of them writes an audit entry.
        /// </summary>
        public Note GetNote(Guid noteKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetNote(noteKey);

            return ChannelMethods.Instance.GetNote(noteKey);
        }

        public void SaveNote(Note note)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().SaveNote(note);
                return;
            }

            ChannelMethods.Instance.SaveNote(note);
        }

        public void DeleteNote(Guid noteKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().DeleteNote(noteKey);
                return;
            }

            ChannelMethods.Instance.DeleteNote(noteKey);
        }

        public Attachment GetAttachment(Guid attachmentHashKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetAttachment(attachmentHashKey);

            return ChannelMethods.Instance.GetAttachment(attachmentHashKey);
        }

        /// <summary>
        /// Answers from the local ChannelMethods call, or from the remote side when the call is
        /// passed on.
        /// </summary>
        public bool HasAttachment(Guid attachmentHashKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().HasAttachment(attachmentHashKey);

            return ChannelMethods.Instance.HasAttachment(attachmentHashKey);
        }

        public void SaveAttachment(Attachment attachment)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().SaveAttachment(attachment);
                return;
            }

            ChannelMethods.Instance.SaveAttachment(attachment);
        }

        #endregion

        public void SetChannelSequences(Dictionary<Guid, int> sequences)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().SetChannelSequences(sequences);
                return;
            }

            // The whole map is handed to ChannelMethods in one call. No audit entry or routing
            // refresh follows.
            ChannelMethods.Instance.SetChannelSequences(sequences);
        }

        /// <summary>
        /// Start / stop a device
        /// </summary>
        public void UpdateDevice(StartStopDeviceRequest request)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().UpdateDevice(request);
                return;
            }

            Share.Entity.Device device;

            // Only Paused stops the device; every other target state starts it. The audit entry is
            // written before the call, so it is recorded even when the start or stop throws.
            if (request.TargetState == DeviceState.Paused)
            {
                AddForwardingMessage(string.Format(ResourceStrings.ChannelService_UpdateDevice_Stopping_deviceKey__0_, request.DeviceKey));
                device = ChannelMethods.Instance.StopDevice(request.DeviceKey);
            }
            else
            {
                AddForwardingMessage(string.Format(ResourceStrings.ChannelService_UpdateDevice_Starting_deviceKey__0_, request.DeviceKey));
                device = ChannelMethods.Instance.StartDevice(request.DeviceKey);
            }

            // The request is given the execution group of the device's channel before it is sent,
            // so routing picks the proxy for that group. StopDevice or StartDevice must return a
            // device with its channel and group loaded.
            request.ExecutionGroupKey = device.Channel.ChannelGroup.ExecutionGroupKey;
            _routerEldetorManager.GetProxy(request).StartStopDevice(request);
        }

        /// <summary>
        /// Replace the attachment assemblies that receive this devices messages
        /// </summary>
        public void UpdateDeviceAttachments(Guid deviceKey, IList<Guid> attachmentKeys)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().UpdateDeviceAttachments(deviceKey, attachmentKeys);
                return;
            }

            // The full key list is handed over as is. There is no audit entry or routing refresh
            // for this change.
            ChannelMethods.Instance.UpdateDeviceAttachment(deviceKey, attachmentKeys);
        }

        public IList<Guid> GetDeviceAttachments(Guid deviceKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetDeviceAttachments(deviceKey);

            return ChannelMethods.Instance.GetDeviceAttachments(deviceKey);
        }

        /// <summary>
        /// Get all attachment and/or device assemblies
        /// </summary>
        public IList<AssemblyFile> GetDeviceAssemblyFiles(Guid deviceKey, bool includeFileBytes)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetDeviceAssemblyFiles(deviceKey, includeFileBytes);

            // With includeFileBytes false, only the file descriptions are expected rather than
            // their contents; the flag is passed through unchanged.
            return ChannelMethods.Instance.GetDeviceAssemblyFiles(deviceKey, includeFileBytes);
        }

        /// <summary>
        /// Save assemblies that were attached to a device
        /// </summary>
        public void SaveDeviceAssemblyFiles(Guid deviceKey, IList<AssemblyFile> assemblyFiles)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().SaveDeviceAssemblyFiles(deviceKey, assemblyFiles);
                return;
            }

            ChannelMethods.Instance.SaveDeviceAssemblyFiles(deviceKey, assemblyFiles);
        }

        /// <summary>
        /// Makes the given assemblies usable for plugin devices.
        /// The assembly must be deployed to all application servers. This is done automatically when saving a channel.
        /// Just adding the assembly to the service folder will not load the assembly.
        /// </summary>
        public IList<Plugin> ImportPlugins(IList<AssemblyFile> assemblies)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().ImportPlugins(assemblies);


            var sw = Stopwatch.StartNew();
            // Elapsed time is measured around the import only. The two flags are passed as true
            // and false.
            var plugins = PluginMethods.Instance.ImportPlugins(assemblies, true, false);


            // The audit entry lists each imported plugin's assembly-qualified name, joined with
            // commas, after the elapsed milliseconds.
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_ImportPlugins_Completed,sw.ElapsedMilliseconds, plugins.Select(t=>t.AssemblyQualifiedName).Stringify(", ")));

            return plugins;
        }

        /// <summary>
        /// Get all assembly files for a particular plugin
        /// </summary>
        public IList<AssemblyFile> GetPluginAssemblyFiles(Guid pluginKey, bool includeFileBytes)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetPluginAssemblyFiles(pluginKey, includeFileBytes);


            return PluginMethods.Instance.GetPluginAssemblyFiles(pluginKey, includeFileBytes);
        }

        /// <summary>
        /// Gets a configuration item base on the configuration key
        /// </summary>
        public Configuration GetConfiguration(Guid configurationKey, string nameSpace)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetConfiguration(configurationKey, nameSpace);


            // ConfigurationMethods is called statically, so configuration reads do not go through
            // the ChannelMethods instance.
            return ConfigurationMethods.GetConfiguration(configurationKey, nameSpace);
        }

        /// <summary>
        /// Saves a configuration item
        /// </summary>
        public void SaveConfiguration(Configuration configuration)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().SaveConfiguration(configuration);
                return;
            }

            // An empty configuration key is rejected before anything is written.
            if(configuration.ConfigurationKey == Guid.Empty)
                throw new Exception(ResourceStrings.ChannelService_SaveConfiguration_Cannot_write_configuration_without_configurationKey);

            ConfigurationMethods.SaveConfiguration(configuration);
        }

        public MessageQueryResponse QueryMessages(MessageQueryRequest query)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().QueryMessages(query);

            var sw = Stopwatch.StartNew();
            // The repository is chosen by the queried device's key, so the query runs against the
            // repository that holds that device's queue.
            var repository = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(query.DeviceKey);

		    var retVal = repository.QueryMessages(query);

            // debug is false here, so only the audit entry is written. The separate Debug line
            // below records the user and the elapsed time instead.
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_QueryMessages_movement_completed__0__, sw.ElapsedMilliseconds, query.Serialize(false)), false);
            Logger.Debug(string.Format(ResourceStrings.ChannelService_QueryMessages_User__0__query__1__ms,OperationContext.Current.GetUser(),sw.ElapsedMilliseconds));

		    return retVal;
        }

        public Alrora.Queue.Entity.Message GetmessageDetail(Guid deviceKey, long messageId)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetmessageDetail(deviceKey, messageId);

            // The device key both selects the repository and is passed on to identify the message.
            var m = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey).GetMessageDetail(deviceKey, messageId);

			// Only a message that was found is audited; the entry includes its message id, patient
			// id and device key. A missing message returns null and leaves no record.
			if(m!=null)
                AddForwardingMessage(string.Format(ResourceStrings.ChannelService_GetmessageDetail_messageId___0___PatientId___1___, messageId, m.PatientId, deviceKey), false);

            return m;
        }

        public int ChangeMessageStatus(Guid deviceKey, IList<long> messages, QueueType status)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().ChangeMessageStatus(deviceKey, messages, status);

            // The repository's integer result is both included in the audit entry and returned to
            // the caller.
            var ret = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey).ChangeMessageStatus(deviceKey, messages, status);

            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_ChangeMessageStatus_Change_messages_for_device__0___1__to__2_, deviceKey, ret, status));

            return ret;
        }

        public void BulkChangeMessageStatus(Guid deviceKey, QueueType fromStatus, DateTime? startDate, DateTime? endDate, QueueType toStatus)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().BulkChangeMessageStatus(deviceKey,fromStatus,startDate,endDate,toStatus);
                return;
            }

            var sw = Stopwatch.StartNew();

            // Status changes over a date range are done in one repository call. Null start or end
            // dates are passed through unchanged.
            RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey).ChangeMessageStatus(deviceKey, startDate, endDate, fromStatus, toStatus);
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_BulkChangeMessageStatus_message_movement_completed__0____Device_key____1___Change_from__2__to__3___Query_parameters__StartDate___4__EndDate___5__, new object[]{sw.ElapsedMilliseconds, deviceKey, fromStatus, toStatus, startDate, endDate }));

        }

        public void QueueMessage(Guid queueDeviceKey, Alrora.Queue.Entity.Message message)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().QueueMessage(queueDeviceKey, message);
                return;
            }

            // The message is stored by the repository that owns the queue device, and the audit
            // entry names the device and the message id.
            RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(queueDeviceKey).QueueMessage(message, queueDeviceKey);
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_QueueMessage_QueueMessage___deviceKey___0___ExternalMessageId__ , queueDeviceKey,(message.MessageId)));
        }

        public void CopyQueueMessagesByQuery(Guid destinationQueueDeviceKey, MessageQueryRequest queryParameters)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().CopyQueueMessagesByQuery(destinationQueueDeviceKey, queryParameters);
                return;
            }

            var sw = Stopwatch.StartNew();
	        // It is the destination device's repository, not the source's, that receives the
	        // forward request along with the query. The audit entry records the serialized query
	        // and the elapsed time, without a debug line.
	        RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(destinationQueueDeviceKey).ForwardMessages(queryParameters, destinationQueueDeviceKey);
			AddForwardingMessage(string.Format(ResourceStrings.ChannelService_CopyQueueMessagesByQuery_copying_messages_completed__0__, sw.ElapsedMilliseconds, queryParameters.Serialize(false)), false);
        }

        public void CopyQueueMessagesByMessageId(Guid sourceDeviceKey, IList<long> messageIds, Guid destinationDeviceKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().CopyQueueMessagesByMessageId(sourceDeviceKey, messageIds, destinationDeviceKey);
                return;
            }

	        // Same pattern by id: the destination's repository is handed the source key, the id
	        // list and the destination key. The audit entry records how many ids were passed.
	        RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(destinationDeviceKey).ForwardMessages(sourceDeviceKey, messageIds, destinationDeviceKey);
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_CopyQueueMessagesByMessageId_CopyQueueMessagesByMessageId___deviceKey___0____copy__1__messages_into_new_queue___deviceKey____2__, sourceDeviceKey, messageIds.Count, destinationDeviceKey));
        }

        public List<ProcessingHistory> GetProcessingHistories(Guid queueDeviceKey, List<long> messageIds)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetProcessingHistories(queueDeviceKey, messageIds);

            // Only the message ids reach the repository call; the queue device key serves only to
            // pick the repository.
            return RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(queueDeviceKey).GetProcessingHistories(messageIds);
        }

        public void PurgeMessages(Guid deviceKey, IList<QueueType> statuses, int olderThanXDays)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().PurgeMessages(deviceKey, statuses, olderThanXDays);
                return;
            }

            var sw = Stopwatch.StartNew();
            // Removes messages in the given statuses that are older than the day count. The audit
            // entry joins the statuses with commas.
            RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey).PurgeMessages(deviceKey, statuses, olderThanXDays);
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_PurgeMessages_Message_removal_completed__0____deviceKey___1___Status___2___Age__older_than_X_days______3__, sw.ElapsedMilliseconds, deviceKey, statuses.Stringify(", "), olderThanXDays));
        }

        public void PurgeMessageList(Guid deviceKey, IList<long> messageIds)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().PurgeMessageList(deviceKey, messageIds);
                return;
            }

            // An overload of the same repository method that removes by explicit ids instead of by
            // status and age.
            RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey).PurgeMessages(deviceKey, messageIds);
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_PurgeMessageList__0___messages_purged_From_queue__1__, deviceKey, messageIds.Count));
        }

        #region eventHistories
        public EventQueryResponse QueryEvents(EventQueryRequest query)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                return GetCallBack().QueryEvents(query);
            }

            // Event history is handled by the static EventMethods rather than by a repository
            // chosen by device.
            return EventMethods.QueryEvents(query);
        }

        public string GetEventData(int eventHistoryId)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetEventData(eventHistoryId);

            return EventMethods.GetEventHistoryData(eventHistoryId);
        }

        public void ClearEvents(EventQueryRequest request)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().ClearEvents(request);
                return;
            }

            var sw = Stopwatch.StartNew();
            // Clearing takes the same request type as QueryEvents, and the serialized request is
            // kept in the audit entry.
            EventMethods.ClearEvents(request);

            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_ClearEvents_Client_event_history_cleared_in__0__ms_with_criteria___1__, sw.ElapsedMilliseconds, request.Serialize(false)));
        }

        #endregion

        public void ClearLastError(Guid? channelKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().ClearLastError(channelKey);
                return;
            }

            // A null channel key is passed through to ChannelMethods unchanged.
            ChannelMethods.Instance.ClearLastError(channelKey);
        }

        /// <summary>
        /// Gets a plugin. Pass "*" as pluginNameOrNullForAll to retrieve all plugins.
        /// </summary>
        public IList<Plugin> GetPlugins(string pluginNameOrNullForAll)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetPlugins(pluginNameOrNullForAll);


            return PluginMethods.Instance.GetPlugins(pluginNameOrNullForAll);
        }

        public void DeletePlugin(Guid pluginKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().DeletePlugin(pluginKey);
                return;
            }

            // DeletePlugin returns the removed plugin or null. Only a non-null result is audited,
            // so deleting an unknown key leaves no record.
            var plugin = PluginMethods.Instance.DeletePlugin(pluginKey);
            if (plugin != null)
                AddForwardingMessage(string.Format(ResourceStrings.ChannelService_DeletePlugin_Plugin_deleted___0__, plugin.AssemblyQualifiedName));
        }

        public void ChangePluginVisibility(Guid pluginKey, bool visible)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().ChangePluginVisibility(pluginKey, visible);
                return;
            }

            // Same pattern: the audit entry, with the new visibility, is written only when a
            // plugin came back.
            var plugin = PluginMethods.Instance.ChangePluginVisibility(pluginKey, visible);
            if (plugin != null)
                AddForwardingMessage(string.Format(ResourceStrings.ChannelService_ChangePluginVisibility_Plugin____0____visibility_changed_to__1__, plugin.AssemblyQualifiedName, visible));
        }

        /// <summary>
        /// Gets the assembly file objects that the plugin assemblies are referencing
        /// </summary>
        public IList<AssemblyFile> GetReferencedAssemblyFiles()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetReferencedAssemblyFiles();


            return PluginMethods.Instance.GetReferencedAssemblyFiles();
        }

        public IList<AssemblyFile> GetAssemblyFiles(IList<string> assemblyNameStrings, bool includeFileBytes)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetAssemblyFiles(assemblyNameStrings, includeFileBytes);


            return PluginMethods.Instance.GetAssemblyFiles(assemblyNameStrings, includeFileBytes);
        }

        /// <summary>
        /// Gets all the devices that reference a certian assembly
        /// </summary>
        public IList<Guid> GetDevicesReferencedByAssemblyName(string assemblyNameString)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetDevicesReferencedByAssemblyName(assemblyNameString);


            return PluginMethods.Instance.GetDevicesReferencedByAssemblyName(assemblyNameString);
        }

        /// <summary>
        /// Perform index maintenance, integrity check and cleanup
        /// </summary>
        public DatabaseOperationResponse RunDatabaseOperation(DatabaseOperationRequest request)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().RunDatabaseOperation(request);

			var sw = Stopwatch.StartNew();
            // This check sits before the try block. A refused call therefore throws without
            // reaching the finally and does not lower the flag of the job that is already running.
            if(_databaseMaintenanceInProgress)
                throw new Exception(ResourceStrings.ChannelService_RunDatabaseOperation_Another_database_operation_is_already_in_progress);

            
            var job = new DatabaseMaintenanceJob();
            try
            {
                // Settings come from ChannelMethods. A null Item aborts inside the try, before the
                // flag is raised.
                var settings = ChannelMethods.Instance.GetEnterpriseSettings().Item;

                if (settings == null)
                    throw new Exception(ResourceStrings.ChannelService_RunDatabaseOperation_Could_not_retrieve_enterprise_settings);

                //repository and management settings from request
                request.Repository.IsBackupEnabled = request.Backup;
                // The request's option flags are copied onto the repository object itself, so the
                // job reads its switches from the repository it is given.
                request.Repository.IsIndexMaintenanceEnabled = request.IndexMaintenance;
                request.Repository.IsIntegrityCheckEnabled = request.IntegrityCheck;
                request.Repository.IsNightlyCleanupScriptEnabled = request.Cleanup;
                request.Repository.EmergencyFreeSpace = request.EmergencyFreeUpSpace;

                // The flag is raised only after validation, right before the job runs. The finally
                // lowers it whether the job returns or throws.
                _databaseMaintenanceInProgress = true;

                var result = job.Execute(request.Repository, settings, true);

                // The result description is audited for both outcomes. On error it is also logged
                // as event 5163 and then thrown with the first error, so the caller receives a
                // fault while the audit still records the run.
                var resultString = result.GenerateResultDescription();
                var resultStatus = result.HasError ? ResourceStrings.ChannelService_RunDatabaseOperation_Failed : ResourceStrings.ChannelService_RunDatabaseOperation_Successful;
                AddForwardingMessage(string.Format(ResourceStrings.ChannelService_RunDatabaseOperation_Database_maintenance_job__0___1__Security_context___2__, sw.ElapsedMilliseconds, resultStatus, resultString));

                if (result.HasError)
                {
                    Logger.ErrorFormat(5163, ResourceStrings.ChannelService_RunDatabaseOperation_Database_maintenance_job_returned_with_error____0____1_, resultString, result);
                    throw new Exception(string.Format(ResourceStrings.ChannelService_RunDatabaseOperation_Job_resulted_in_the_folloiwing_error___0____Exception_message______1_, resultString,result.FirstError));
                }

                Logger.InfoFormat(ResourceStrings.ChannelService_RunDatabaseOperation_Database_maintenance_job_completed_with_the_following_output__0__________1_, resultString, result);

            }
            finally
            {
                _databaseMaintenanceInProgress = false;
            }

            return new DatabaseOperationResponse();
        }

        /// <summary>
        /// An override connection string wins outright. Otherwise a string is built only when the
        /// provider equals the resource-defined provider name. Any other provider yields null,
        /// which the callers assign to the connection as is.
        /// </summary>
        private string GetConnectionString(DatabaseConnectionParameters sqlClient)
        {
            if (! string.IsNullOrEmpty(sqlClient.OverrideConnectionString))
                return sqlClient.OverrideConnectionString;
                 
            
            if(sqlClient.SafeProvider == ResourceStrings.ChannelService_GetConnectionString_System_Data_SqlClient)
                return BuildSQLConnectionString(sqlClient).ConnectionString;
            
            return null;
        }

        private SqlConnectionStringBuilder BuildSQLConnectionString(DatabaseConnectionParameters sqlClient)
        {
            // The stored password is decrypted with SymmetricDecryptData before it goes into the
            // builder. UseWindowsAuthentication becomes IntegratedSecurity, and the user id and
            // password are set in either case.
            var password = sqlClient.Password.SymmetricDecryptData();
            return new SqlConnectionStringBuilder
            {
                DataSource = sqlClient.DatabaseServerHost,
                InitialCatalog = sqlClient.InitialCatalog,
                IntegratedSecurity = sqlClient.UseWindowsAuthentication,
                UserID = sqlClient.UserName,
                Password = password
            };
        }

        public void TestDatabaseConnection(DatabaseConnectionParameters connectionParams)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().TestDatabaseConnection(connectionParams);
                return;
            }

            // The provider factory is found from the invariant name in SafeProvider; GetFactory
            // throws an ArgumentException for a name that is not registered.
            var factory = DbProviderFactories.GetFactory(connectionParams.SafeProvider);
            using (var conn = factory.CreateConnection())
            {
                if (conn == null)
                    throw new Exception(string.Format(ResourceStrings.ChannelService_TestDatabaseConnection_Could_not_find_an_ADO_NET_provider_called__0_, connectionParams.SafeProvider));

                conn.ConnectionString = GetConnectionString(connectionParams);
                // Success simply means Open returned. The using block closes the connection, and
                // nothing is queried.
                conn.Open();
            }
        }


        /// <summary>
        /// Test the connection using the connecting users credentials.
        /// </summary>
        public void TestDatabaseConnectionWithAdminRole(DatabaseConnectionParameters connectionParams)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().TestDatabaseConnectionWithAdminRole(connectionParams);
                return;
            }

            WindowsImpersonationContext windowsImpersonationContext = null;
            try
            {
                // The builder already holds the decrypted password at this point.
                var sqlClient = BuildSQLConnectionString(connectionParams);
                // A user id containing @ together with a non-empty password switches to
                // impersonation with NewCredentials: the supplied account is used for outbound
                // network authentication while the local identity stays the same. The builder then
                // switches to integrated security, so the server sees that account.
                if (sqlClient.UserID.Contains("@") && ! string.IsNullOrEmpty(sqlClient.Password))
                {
                    //user name and password supplied by client.
                    windowsImpersonationContext = Alrora.Share.LogonUtility.ImpersonateUser(sqlClient.UserID,
                        sqlClient.Password, LogonUtility.LogonTypes.NewCredentials);
                    sqlClient.Password = string.Empty; //user Password was basically used as a mean to transport the username and password. not needed anymore.

                    sqlClient.IntegratedSecurity = true;
                }

                // The provisioner receives the builder's full connection string, including the
                // password whenever no impersonation took place.
                var provisioner = new DatabaseProvisioner(sqlClient.ToString());

                //also checks for connection issues
                string error;

                if (provisioner.HasRequiredServerPermissions(sqlClient.InitialCatalog, out error) == false)
                    throw new Exception(error);
            }
            finally
            {
                //undo impersonation
                if (windowsImpersonationContext != null)
                {
                    // Undo comes before Dispose, which restores the service's own identity. This
                    // runs even when the permission check throws.
                    windowsImpersonationContext.Undo();
                    windowsImpersonationContext.Dispose();
                }
            }
        }

        public DataSet ExecuteQuerySQL(string sql, DatabaseConnectionParameters connectionParams)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().ExecuteQuerySQL(sql, connectionParams);

            var sw = Stopwatch.StartNew();

            // The connection string is worked out before timing starts, unlike in
            // ExecuteNonQuerySQL.
            var cn = GetConnectionString(connectionParams);

            var factory = DbProviderFactories.GetFactory(connectionParams.SafeProvider);
            using (var conn = factory.CreateConnection())
            {
                // The SQL text runs exactly as given, as a text command without parameters, on a
                // connection built from the supplied parameters.
                var command = factory.CreateCommand();
                command.CommandText = sql;
                command.CommandType = CommandType.Text;

                command.Connection = conn;
                conn.ConnectionString = cn;
                conn.Open();

                var adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = command;

                var ds = new DataSet();
                // Fill uses the connection that is already open and leaves it open. The using
                // block closes it after the audit entry records the elapsed time and the SQL text.
                // A DataSet can be returned because the class declares it as a known type.
                adapter.Fill(ds);

                AddForwardingMessage(string.Format(ResourceStrings.ChannelService_ExecuteQuerySQL_Query_completed__0____milliseconds__Query______1__, sw.ElapsedMilliseconds,sql));
                return ds;
            }
        }

        public int ExecuteNonQuerySQL(string sql, DatabaseConnectionParameters connectionParams)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().ExecuteNonQuerySQL(sql, connectionParams);

            var cn = GetConnectionString(connectionParams);

            var sw = Stopwatch.StartNew();
            var factory = DbProviderFactories.GetFactory(connectionParams.SafeProvider);
            using (var conn = factory.CreateConnection())
            {
                var command = factory.CreateCommand();
                command.CommandText = sql;
                command.CommandType = CommandType.Text;

                command.Connection = conn;
                conn.ConnectionString = cn;
                conn.Open();

                // ExecuteNonQuery returns the number of rows affected for INSERT, UPDATE and
                // DELETE, and -1 for other statements. That value is returned unchanged.
                var retVal = command.ExecuteNonQuery();
                AddForwardingMessage(string.Format(ResourceStrings.ChannelService_ExecuteNonQuerySQL_Query_completed__0____milliseconds__Query______1__, sw.ElapsedMilliseconds, sql));

                return retVal;
            }
        }

        public string GetEncryptionPublicKey()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetEncryptionPublicKey();

            // A call that is not passed on always gets an empty string.
            return string.Empty;
        }

        public LicenseInfo GetLicenseInfo()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetLicenseInfo();

            // The license details come from the ILicenseInfoProvider instance held by Initializer.
            return Initializer.GetInstance<ILicenseInfoProvider>().LicenseInfo;
        }

        public ClientRegisterResponse Register(ClientRegisterRequest request)
        {
            // Register is never passed on. Even on the master, it creates a client entry on this
            // instance.
            if (request == null)
                throw new Exception(ResourceStrings.ChannelService_Register_Unexpected_request_type);

            IStatClient client;

            // Unlike HandleForwardedMessage, this tests only the header and not whether this
            // instance is the master. A registration with the header gets a WpfClient that reads
            // statistics through the remote connection.
            if (RemoteEldetorManager.HasHeader(OperationContext.Current))
            {
                var remoteEldetor = RemoteEldetorManager.GetRemoteEldetor(OperationContext.Current);
                client = new WpfClient(OperationContext.Current, remoteEldetor, request.StatisticsVersion);
            }
            else
                switch (request.ClientType)
                {
                    // Without the header, dashboards get a WpfDashboard over all remote
                    // connections, and every other client type gets a WpfClient that reads this
                    // host's operational status.
                    case ClientTypes.WpfDashboard:
                        client = new WpfDashboard(OperationContext.Current, RemoteEldetorManager.RemoteCxns);
                        break;
                    default:
                        client = new WpfClient(OperationContext.Current, _serviceHost.Statistics.GetOperationalStatus, request.StatisticsVersion);
                        break;
                }

            // The client is registered before the statistics are told that a client attached.
            ClientCallbackManager.RegisterClient(client);
            
            _serviceHost.Statistics.NotifyClientAttached();
            return new ClientRegisterResponse();
        }

        public string GetDiagnosticInformation()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetDiagnosticInformation();

            return SystemInformation.GetDiagnosticInformation();
        }

        public byte[] GetBugReportData()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetBugReportData();

            // The report is labelled with the calling user and the local time. The audit entry
            // records only its size in bytes.
            var fileBytes = SystemInformation.GetBugReportData(string.Format(ResourceStrings.ChannelService_GetBugReportData_Generated_bug_report_for_user__0__on__1_, OperationContext.Current.GetUser(),DateTime.Now));
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_GetBugReportData_Serving_bug_report__0__bytes, fileBytes.Length));
            return fileBytes;

        }


        public void SendEmail(EmailNotificationConfiguration emailConfig)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().SendEmail(emailConfig);
                return;
            }

            var msg = new System.Net.Mail.MailMessage
            {
                Subject = ResourceStrings.ChannelService_SendEmail_Alrora_Bug_Report_,
                Body = SystemInformation.GetDiagnosticInformation()
            };

            // Wait blocks until the send task finishes, so a send failure reaches the caller
            // wrapped in an AggregateException. The numeric argument is passed through unchanged.
            emailConfig.SendMessageAsync(new SerializeableMailMessage(msg), 6000).Wait();
        }

        public Share.LoginInfo GetLoginInfo()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetLoginInfo();

            // Only the server's domain is filled in.
            return new Share.LoginInfo { ServerDomain = Environment.UserDomainName };
        }

        public void RestartExecutionGroup(Guid executionGroupKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().RestartExecutionGroup(executionGroupKey);
                return;
            }

            var requestBody = new RestartExecutionGroupRequest(executionGroupKey);
            // The audit entry is written only after the routing call returns, so a failed restart
            // leaves no success record.
            _routerEldetorManager.GetProxy(requestBody).RestartExecutionGroup(requestBody);

            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_RestartExecutionGroup_Restarted_execution_group__0__successfully,executionGroupKey ));
        }


        public void LogClientEvents(IList<EventHistory> messages)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            { 
                GetCallBack().LogClientEvents(messages);
                return;
            }

            // Each client event is logged as a warning under its own event id, together with the
            // calling user and IP address; these events are only logged.
            foreach (var m in messages)
            {
                Logger.WarnFormat(m.EventId, ResourceStrings.ChannelService_LogClientEvents_log_event_by_client__user______0__Remote_IP_____1____Event_message______2_, OperationContext.Current.GetUser(), OperationContext.Current.GetIpAddress(), m.Event);
            }
        }

		#region Database Design

		public string GetDatabaseEDMX(string provider, string cn, string modelName, IList<ContextItem> filters)
		{
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetDatabaseEDMX(provider, cn, modelName, filters);

            // ModelGen takes the connection string first and the provider second, the reverse of
            // this method's parameters and of GetSchema and GetTableColumns below. Its boolean
            // argument is passed as true.
            return EdmGenerator.EdmGenerator.ModelGen(cn, provider, modelName, true, filters);
		}

		public List<ContextItem> GetDatabaseSchema(string provider, string cn)
		{
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetDatabaseSchema(provider, cn);

			return EdmGenerator.EdmGenerator.GetSchema(provider, cn);
		}

		public List<ColumnItem> GetTableColumns(string provider, string cn, string nameSpace, string itemName)
		{
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetTableColumns(provider, cn, nameSpace, itemName);

			return EdmGenerator.EdmGenerator.GetTableColumns(provider, cn, nameSpace, itemName);
		}

		#endregion

        /// <summary>
        /// Writes a file to the device's temp folder
        /// </summary>
        public void SendFile(Guid deviceKey, string fileName, byte[] fileBytes, bool overwriteExisting)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().SendFile(deviceKey, fileName, fileBytes, overwriteExisting);
                return;
            }

            // Each device has its own folder under the resolver's temp directory, named by the
            // device key in lower case.
            var tempDirectory = Path.Combine(AssemblyResolver.TempDirectory, deviceKey.ToString().ToLowerInvariant());
            var filePath = Path.Combine(tempDirectory, fileName);

            // The folder's full path is given exactly one trailing separator, so the prefix test
            // only matches files inside it. For example, fileName ..\a.dll resolves to a file
            // directly in the temp directory and fails. A sibling folder whose name starts with
            // the same key also fails, because of that separator. The test ignores case.
            var fullTempDirectory = Path.GetFullPath(tempDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(filePath).StartsWith(fullTempDirectory, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException(string.Format("The file name '{0}' does not refer to a file inside the device's temp folder.", fileName), nameof(fileName));

            // An existing file is deleted first, but only when overwriting is allowed. Otherwise
            // the call fails before anything is written.
            if (File.Exists(filePath))
            {
                if (! overwriteExisting)
                    throw new Exception(string.Format(ResourceStrings.ChannelService_SendFile_File_already_exists_on_disk___0__,filePath));

                //we could move it to a "previous versions" folder. any device might still use it though (plugins).
                File.Delete(filePath);
            }

            // CreateDirectory does nothing when the folder already exists.
            var di = Directory.CreateDirectory(tempDirectory);

            //write to temp file
            var tempFilePath = filePath + ".tmp";
            // The bytes are written first to a .tmp file next to the target, replacing any
            // leftover one, and then renamed. The target name only ever appears with its complete
            // contents.
            using (var stream = File.Open(tempFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                stream.Write(fileBytes, 0, fileBytes.Length);
            }

            File.Move(tempFilePath, filePath);
        }


        #region stats & dashboard queries

	    public IList<MessageStatisticHistory> GetStatisticsSummary(Guid deviceKey, DateTime startDate, DateTime endDate, Guid? statsForDeviceKey)
        {
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetStatisticsSummary(deviceKey, startDate, endDate, statsForDeviceKey);

            // The repository is picked by deviceKey, while the statistics can cover another device
            // given by statsForDeviceKey.
            return RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey).GetStatisticsSummary(startDate, endDate, statsForDeviceKey);
        }

        public IList<MessageStatisticHistory> GetStatistics(Guid deviceKey, DateTime startDate, DateTime endDate, IList<Guid> statsForDeviceKeys)
        {
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetStatistics(deviceKey, startDate, endDate, statsForDeviceKeys);

            // Same as above, but with a list of devices to report on instead of a single optional
            // one.
            return RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey).GetStatistics(startDate, endDate, statsForDeviceKeys);
        }

        public DataTable GetStatistic(Guid repositoryKey, StatisticsType statisticsType, Guid? deviceKey, DateTime? minDateTime, DateTime? maxDateTime)
        {
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetStatistic(repositoryKey, statisticsType, deviceKey, minDateTime, maxDateTime);


            // Unlike the two methods above, this one picks the repository by its own key. The
            // device key is only an optional filter passed to it.
            return RepositoryProxyFactory.Instance.GetRepositoryByRepositoryKey(repositoryKey).GetStatistics(deviceKey, minDateTime, maxDateTime, statisticsType);
        }

        #endregion

        #region implementation of IServiceBehavior

        public void ProvideFault(Exception ex, MessageVersion version, ref Message fault)
        {
            // Every exception, whatever its type, becomes an untyped FaultException whose text is
            // the exception chain. Clients receive the full message instead of a generic fault,
            // and the same text is logged as warning 5539.
            var faultMessage = ex.GetExceptionChain(false);

            var exception = new FaultException(faultMessage);
            var msg = exception.CreateMessageFault();
            fault = Message.CreateMessage(version, msg, exception.Action);

            ChannelService.Logger.WarnFormat(5539, faultMessage);
        }

        public bool HandleError(Exception ex)
        {
            // Returning true tells WCF the error has been handled, so the session and instance
            // context are not aborted after a fault.
            return true;
        }

	    /// <summary>
	    /// Neither validation nor binding parameters are changed; only the dispatch hook below does
	    /// anything.
	    /// </summary>
	    public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
	    {
	    }

	    public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints,
		    BindingParameterCollection bindingParameters)
	    {
	    }

	    public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
	    {
		    // Adds this instance as the error handler on every channel dispatcher of the host, so
		    // operation exceptions reach ProvideFault above.
		    foreach (ChannelDispatcher c in serviceHostBase.ChannelDispatchers)
			    c.ErrorHandlers.Add(this);
		}

        #endregion

        public IList<ChangeTracking> GetChangeTrackingHistory(int count, Guid? groupKey, Guid? channelKey, int? pageId)
        {
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetChangeTrackingHistory(count, groupKey, channelKey, pageId);

            // count, the optional filters and the page id are passed to ChannelMethods unchanged.
            return ChannelMethods.Instance.GetChangeTrackingHistory(count, groupKey, channelKey, pageId);
        }

	    public Tuple<ChangeTracking, ChangeTracking> GetPrevAndNextChangeTrackingHistory(int changeTrackerId, Guid channelKey, bool prev, bool next)
		{
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetPrevAndNextChangeTrackingHistory(changeTrackerId, channelKey, prev, next);

		    // prev and next choose which neighbouring entries are asked for. The tuple comes back
		    // exactly as ChannelMethods builds it.
		    return ChannelMethods.Instance.GetPrevAndNextChangeTrackingHistory(changeTrackerId,channelKey,prev,next);
		}

		public ChangeTracking GetChangeTracking(int changeTrackingHistoryId)
		{
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetChangeTracking(changeTrackingHistoryId);

			// Returns what GetChangeTrackingBytes produces for that id.
			return ChannelMethods.Instance.GetChangeTrackingBytes(changeTrackingHistoryId);
		}

        public void UpdateChangeTracking(ChangeTracking changeTracking)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().UpdateChangeTracking(changeTracking);
                return;
            }

            ChannelMethods.Instance.UpdateChangeTracking(changeTracking);
        }

        public void PurgeChangeTrackingHistory(Guid? groupKey, Guid? channelKey, DateTime fromDate)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().PurgeChangeTrackingHistory(groupKey, channelKey, fromDate);
                return;
            }

            var sw = Stopwatch.StartNew();
            // The audit entry records the elapsed time, the optional group and channel filters,
            // and the cutoff date.
            ChannelMethods.Instance.PurgeChangeTrackingHistory(groupKey, channelKey, fromDate);
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_PurgeChangeTrackingHistory_Removing_change_tracking_history_complete,sw.ElapsedMilliseconds, groupKey,channelKey, fromDate));

        }


		#region enterprise operations

		public void RestartApplicationServer(RestartAppServerRequest request)
		{
			// Unlike the other operations, this one has no forwarding check and goes straight to
			// the routing proxy for the request.
			_routerEldetorManager.GetProxy(request).RestartAppServer(request);
		}

        public List<ApplicationServer> GetApplicationServers()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetApplicationServers();


            return ChannelMethods.Instance.GetApplicationServers();
        }

        public void UpdateApplicationServer(ApplicationServer node)
        {
            bool wasRenamed;

            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().UpdateApplicationServer(node);
                return;
            }

            // UpdateApplicationServer returning non-null is read as "renamed". Only then is that
            // server restarted, with the request's flag set to true.
            wasRenamed = ChannelMethods.Instance.UpdateApplicationServer(node) != null;

            if (wasRenamed == false)
                return;

            var request = new RestartAppServerRequest(node.ApplicationServerKey, true);
            _routerEldetorManager.GetProxy(request).RestartAppServer(request);
        }

        public ApplicationServer AddApplicationServer(ApplicationServer node)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().AddApplicationServer(node);


            return ChannelMethods.Instance.AddApplicationServer(node);
        }

        public void DeleteApplicationServer(Guid applicationServerKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().DeleteApplicationServer(applicationServerKey);
                return;
            }

            var removed = ChannelMethods.Instance.DeleteApplicationServer(applicationServerKey);
            if (removed != null)
                AddForwardingMessage(string.Format(ResourceStrings.ChannelService_DeleteApplicationServer_Application_server__0__removed_from_configuration, removed.MachineName));
        }

        public void SetActiveApplicationServer(Guid currentActiveAppServerKey, Guid newActiveAppServerKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().SetActiveApplicationServer(currentActiveAppServerKey, newActiveAppServerKey);
                return;
            }

            // The audit entry comes first. Then the current server's restart is requested with the
            // flag true, and after the pause the new server's restart is requested with false.
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_SetActiveApplicationServer_Forcing_new_master_application_server_to_be__0__, newActiveAppServerKey));

            var oldMasterRequest = new RestartAppServerRequest(currentActiveAppServerKey, true);
            _routerEldetorManager.GetProxy(oldMasterRequest).RestartAppServer(oldMasterRequest);

            //wait a bit to prevent race condition in startup sequence.
            Thread.Sleep(1000);
            var request = new RestartAppServerRequest(newActiveAppServerKey, false);

            _routerEldetorManager.GetProxy(request).RestartAppServer(request);
        }

        public List<Repository> GetDatabases()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetDatabases();


            return ChannelMethods.Instance.GetDatabases();
        }

        public void UpdateRepository(Repository repository)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().UpdateRepository(repository);
                return;
            }

            ChannelMethods.Instance.UpdateRepository(repository);
        }

        public void CreateOrAttachDatabase(Repository repository, string encryptedElevatedCn)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().CreateOrAttachDatabase(repository, encryptedElevatedCn);
                return;
            }

            // The elevated connection string arrives encrypted and is decrypted only for this
            // call. The database is created or attached with the enterprise's global database
            // account before the repository record is saved, so a failed creation leaves the
            // record untouched.
            RepositoryProxyFactory.Instance.CreateOrUpdateDatabase(repository, encryptedElevatedCn.SymmetricDecryptData(), ChannelMethods.Instance.EnterpriseSettings.GlobalDatabaseUserAccount);
            ChannelMethods.Instance.UpdateRepository(repository);
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_CreateOrAttachDatabase_Adding_or_updating_repository__0_____repository_key____1___with_elevated_credentials, repository.Catalog, repository.RepositoryKey));
        }

	    /// <summary>
	    /// Gets statistics about a repository
	    /// </summary>
	    public RepositoryInfo GetRepositoryInfo(Guid repositoryKey)
	    {
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetRepositoryInfo(repositoryKey);


            // .Result blocks with no cancellation until the task finishes, and a failure arrives
            // as an AggregateException.
            return ChannelMethods.Instance.GetRepositoryInfo(repositoryKey, CancellationToken.None).Result;
	    }

		/// <summary>
		/// gets the number of days to keep messages in a repoistory
		/// </summary>
		/// <param name="repositoryKey">the repository key</param>
		/// <returns>the number of days to retain messages</returns>
		public int GetRepositoryDefaultMessageRetentionInDays(Guid repositoryKey)
		{
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetRepositoryDefaultMessageRetentionInDays(repositoryKey);

			// a repository *SHOULD ALWAYS* exist with the MessageRetentionInDaysKey config item set...if not, there is a bug.
			var repo = RepositoryProxyFactory.Instance.GetRepositoryByRepositoryKey(repositoryKey);
			// A repository that cannot be found throws with its key rather than returning a
			// default.
			if (repo == null)
			{
				throw new Exception(string.Format(ResourceStrings.ChannelService_GetRepositoryDefaultMessageRetentionInDays_Unabled_to_locate_repository_0_, repositoryKey));
			}

			var config = repo.GetQueueConfiguration(RepositoryProxy.MessageRetentionInDaysKey);
			// Falls back to 90 days when the repository has no retention entry or its UserInt is
			// null. For example, an entry with UserInt 30 gives 30, and no entry gives 90.
			return config?.UserInt ?? 90;
		}

		public void UpdateRepositoryDefaultMessageRetentionInDays(Guid repositoryKey, int numberOfDays)
		{
			if (HandleForwardedMessage(OperationContext.Current))
			{
				GetCallBack().UpdateRepositoryDefaultMessageRetentionInDays(repositoryKey, numberOfDays);
				return;
			}

			// Zero and negative values are rejected. A positive value is written under the
			// retention key through AddOrUpdateQueueConfiguration.
			if (numberOfDays <= 0)
			{
				throw new ArgumentException(string.Format(ResourceStrings.ChannelService_UpdateRepositoryDefaultMessageRetentionInDays_The_value__0__is_not_valid_for_updating_the_message_retention_in_days,numberOfDays), ResourceStrings.ChannelService_UpdateRepositoryDefaultMessageRetentionInDays_numberOfDays);
			}

			RepositoryProxyFactory.Instance.GetRepositoryByRepositoryKey(repositoryKey).AddOrUpdateQueueConfiguration(new QueueConfiguration() { Name = RepositoryProxy.MessageRetentionInDaysKey, UserInt = numberOfDays });
			AddForwardingMessage(string.Format(ResourceStrings.ChannelService_UpdateRepositoryDefaultMessageRetentionInDays_Updated_default_message_retention_in_days_for__0__to__1_, repositoryKey, numberOfDays));
		}

	    public int GetDeviceMessageRetentionInDays(Guid deviceKey, out bool isDefaultValue)
	    {
		    if (HandleForwardedMessage(OperationContext.Current))
			    return GetCallBack().GetDeviceMessageRetentionInDays(deviceKey, out isDefaultValue);

		    // The device's repository is found by key, and its external device record is fetched
		    // or created before its setting is read.
		    var repository = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey);
		    var device = repository.GetOrCreateExternalDeviceFromKey(deviceKey);
		    // A device with no value of its own reports the repository default with isDefaultValue
		    // true. For example, a null device setting in a repository set to 30 returns 30 and
		    // true, while a device set to 14 returns 14 and false.
		    isDefaultValue = device.MessageRetentionInDays == null;

		    return isDefaultValue ? GetRepositoryDefaultMessageRetentionInDays(repository.Repository.RepositoryKey) : device.MessageRetentionInDays.Value;
		}

		public void UpdateDeviceMessageRetentionInDays(Guid deviceKey, int? numberOfDays)
		{
			if (HandleForwardedMessage(OperationContext.Current))
			{
				GetCallBack().UpdateDeviceMessageRetentionInDays(deviceKey, numberOfDays);
				return;
			}

			// A null numberOfDays compares false against 0 and passes. Storing null clears the
			// device's own value, after which GetDeviceMessageRetentionInDays falls back to the
			// repository default. Zero and negative values throw.
			if (numberOfDays <= 0)
				throw new ArgumentException(string.Format(ResourceStrings.ChannelService_UpdateDeviceMessageRetentionInDays_The_value__0__is_not_valid_for_updating_the_message_retention_in_days,numberOfDays), nameof(numberOfDays));

			var dbWithValue = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey);
			if (dbWithValue == null)
				throw new Exception(string.Format(ResourceStrings.ChannelService_UpdateDeviceMessageRetentionInDays_Repository_for_device___0___not_found,deviceKey));

			var edWithValue = dbWithValue.GetOrCreateExternalDeviceFromKey(deviceKey);
			if (edWithValue == null)
				throw new Exception(string.Format(ResourceStrings.ChannelService_UpdateDeviceMessageRetentionInDays_Device_key___0____was_not_found_in_repository__1__,deviceKey, dbWithValue.Repository.Catalog));

			// The value is set on the external device record and saved through the same repository
			// it was read from.
			edWithValue.MessageRetentionInDays = numberOfDays;
			dbWithValue.UpdateExternalDevice(edWithValue);

			AddForwardingMessage(string.Format(ResourceStrings.ChannelService_UpdateDeviceMessageRetentionInDays_Updated_message_retention_in_days_for__0__to__1_, deviceKey, numberOfDays));
		}
		#endregion

		#region noated

		public List<ChannelGroup> GetGroups()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetGroups();

            // Reads the groups from ChannelMethods with the flag false.
            return ChannelMethods.Instance.GetGroups(false);
        }

	    public List<ChannelGroup> GetGroupTabs(Guid groupKey)
	    {
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetGroupTabs(groupKey);

		    return ChannelMethods.Instance.GetGroupTabs(groupKey);
	    }

	    public ChannelGroup GetGroup(Guid groupKey)
	    {
			if (HandleForwardedMessage(OperationContext.Current))
				return GetCallBack().GetGroup(groupKey);

	        return ChannelMethods.Instance.GetGroup(groupKey);
	    }

        public MoveChannelsResponse AddChannelsToChannelGroup(MoveChannelsRequest request)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().AddChannelsToChannelGroup(request);

            // The channel keys are copied into a list for ChannelMethods. The source execution
            // group is always refreshed. The target is refreshed too only when its key differs, so
            // a move within one execution group costs one refresh and a move between two costs
            // two.
            ChannelMethods.Instance.MoveChannelsToChannelGroup(request.TargetChannelGroupKey,
                request.ChannelKeys.ToList());

            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_AddChannelsToChannelGroup_Added_channels_to_channel_group__0_, request.Serialize(false)));

            // notify app server and reset execution group of the channels
            var requestSource = new RefreshExecutionGroupRequest(request.SourceExecutionGroupKey);
            _routerEldetorManager.GetProxy(requestSource).RefreshExecutionGroup(requestSource);

            // do we use multiple execution groups in our channel group?
            if (request.SourceExecutionGroupKey != request.TargetExecutionGroupKey)
            {
                // notify app server and reset execution group of the channels
                var requestTarget = new RefreshExecutionGroupRequest(request.TargetExecutionGroupKey);
                _routerEldetorManager.GetProxy(requestTarget).RefreshExecutionGroup(requestTarget);
            }

            return new MoveChannelsResponse();
        }


        public void AddChannelGroup(ChannelGroup channelGroup)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().AddChannelGroup(channelGroup);
                return;
            }

            ChannelMethods.Instance.AddChannelGroup(channelGroup);
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_AddChannelGroup_Added_new_channel_group__0_, channelGroup.Serialize(false)));
        }

        public void DeleteChannelGroup(Guid channelGroupKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().DeleteChannelGroup(channelGroupKey);
                return;
            }

            // A null result means nothing was removed; in that case there is no audit entry and no
            // refresh.
            var removed = ChannelMethods.Instance.DeleteChannelGroup(channelGroupKey);
            if(removed == null)
                return;

            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_DeleteChannelGroup_Deleted_channel_group__0_,removed.Serialize(false)));

            var req = new RefreshExecutionGroupRequest(removed.ExecutionGroupKey);
            _routerEldetorManager.GetProxy(req).RefreshExecutionGroup(req);
        }

        public void UpdateChannelGroup(ChannelGroup channelGroup)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().UpdateChannelGroup(channelGroup);
                return;
            }

            // current is what UpdateChannelGroup returns. Its execution group and application
            // server are compared below with the requested values in channelGroup.
            var current = ChannelMethods.Instance.UpdateChannelGroup(channelGroup);

            //refresh
            var req = new RefreshExecutionGroupRequest(current.ExecutionGroupKey);
            req.ApplicationServerKey = current.ApplicationServerKey;

            var r =_routerEldetorManager.GetProxy(req);
            // The first refresh targets current's execution group on current's application server,
            // and it is skipped when GetProxy returns null.
            r?.RefreshExecutionGroup(req);

            //change and there is more than just the default execution group?
            if (current.ApplicationServerKey != channelGroup.ApplicationServerKey || channelGroup.ExecutionGroupKey != VelreVanDefaults.DefaultExecutionGroup)
            {
                // When the two application servers differ, or the requested execution group is not
                // the default one, the requested application server is told to reconfigure.
                // Otherwise only the requested execution group is refreshed as well.
                var appReq = new ReconfigureAppServerRequest(channelGroup.ApplicationServerKey);
                _routerEldetorManager.GetProxy(appReq).ReconfigureAppServer(appReq);
            }
            else
            {
                //just refresh the second execution group for refresh above
                req = new RefreshExecutionGroupRequest(channelGroup.ExecutionGroupKey);
                _routerEldetorManager.GetProxy(req).RefreshExecutionGroup(req);
            }

        }

        public List<NugetRepository> GetNugetRepositories()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetNugetRepositories();
            // The NuGet repository operations go straight to ChannelMethods, with no audit entry
            // and no routing refresh.
            return ChannelMethods.Instance.GetNugetRepositories();
        }

        public void AddNugetRepository(NugetRepository nugetRepository)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().AddNugetRepository(nugetRepository);
                return;
            }

            ChannelMethods.Instance.AddNugetRepository(nugetRepository);
        }

        public void DeleteNugetRepository(Guid nugetRepoKey)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().DeleteNugetRepository(nugetRepoKey);
                return;
            }

            ChannelMethods.Instance.DeleteNugetRepository(nugetRepoKey);
        }

        public void UpdateNugetRepository(NugetRepository nugetRepository)
        {
            if (HandleForwardedMessage(OperationContext.Current))
            {
                GetCallBack().UpdateNugetRepository(nugetRepository);
                return;
            }

            ChannelMethods.Instance.UpdateNugetRepository(nugetRepository);
        }
        #endregion

        /// <summary>
        /// Gets the serialized operational status, either from the forwarding instance or from this one.
        /// </summary>
        public byte[] GetOperationalStatus(long version)
        {
            long newVersion = 0;
            byte[] bytes = null;
            // The caller's client entry is looked up by session id. A missing entry, or one that
            // is not a WpfClient, gives null, and then no version is recorded.
            var client = Alrora.Share.ClientCallbackManager.GetClient(OperationContext.Current.SessionId) as Alrora.Share.WpfClient;

            if (HandleForwardedMessage(OperationContext.Current))
            {
                try
                {
                    // A caller whose call is passed on gets the remote connection's bytes. A
                    // failure is logged as warning 5629 and leaves bytes null and newVersion 0.
                    bytes = RemoteEldetorManager.GetRemoteEldetor(OperationContext.Current).GetStatisticsBytes(version, out newVersion);
                }
                catch (Exception ex)
                {
                    RemoteEldetorManager.Logger.WarnFormat(5629, "Unable to refresh remote operational status (this can happen when waiting for database connection on a single ConsoleHost instance): {0}", new object[] { ex.GetExceptionChain(false) });
                }
            }
            else
            {
                // Locally, the status for the requested version is serialized with ProtoSerialize,
                // and its Version is kept for the client.
                var status = _serviceHost.Statistics.GetOperationalStatus(version);
                newVersion = status.Version;
                bytes = Serialization.ProtoSerialize(status);
            }

            // The client remembers the version it was last sent; after a failed remote fetch that
            // version becomes 0.
            if (client!=null)
                client.StatsVersion = newVersion;

            return bytes;
        }

		public EnterpriseOperationalStatus GetEnterpriseOperationalStatus()
		{
		    if (HandleForwardedMessage(OperationContext.Current))
		        return GetCallBack().GetEnterpriseOperationalStatus();

			// Combines the current application servers and repositories from ChannelMethods into
			// one status object.
			return new EnterpriseOperationalStatus(ChannelMethods.Instance.GetApplicationServers(), ChannelMethods.Instance.GetRepositories());
		}

        public InvokeMethodResponse InvokeDeviceMethod(InvokeMethodRequest request)
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().InvokeDeviceMethod(request);

            // Device method calls always go through routing. The audit entry records the request,
            // not the response, and is written only after the call returns.
            var response = _routerEldetorManager.GetProxy(request).InvokeDeviceMethod(request);
            AddForwardingMessage(string.Format(ResourceStrings.ChannelService_InvokeDeviceMethod_response__0_, request.Serialize(false)));
            return response;
        }


        public async Task<InvokeMethodResponse> InvokeDeviceAsyncMethod(InvokeMethodRequest request)
        {
            // The context is captured before the first await and passed explicitly to the audit
            // call. OperationContext.Current is tied to the thread and may not be available once
            // the await resumes.
            var ctx = OperationContext.Current;
            if (HandleForwardedMessage(ctx))
                return await GetCallBack().InvokeDeviceAsyncMethod(request);


            var response = await _routerEldetorManager.GetProxy(request).InvokeDeviceAsyncMethod(request);
            AddForwardingMessage(ctx, string.Format(ResourceStrings.ChannelService_InvokeDeviceMethod_response__0_, request.Serialize(false)));
            return response;
        }

        #region callback control

        /// <summary>
        /// When debug is true, the message is written to the debug log with the caller's user name.
        /// It is always written to the audit log at Info severity for the given context.
        /// </summary>
        private void AddForwardingMessage(OperationContext ctx, string message, bool debug = true)
        {
            if(debug)
                ChannelService.Logger.Debug(string.Format(ResourceStrings.ChannelService_AddForwardingMessage_user___0____message____1_, ctx.GetUser(), message));

            ChannelService.Logger.Audit(ctx, EventSeverity.Info, message);
        }

        /// <summary>
        /// This overload reads OperationContext.Current, so it belongs on the request thread. Code
        /// after an await uses the overload that takes a captured context.
        /// </summary>
        private void AddForwardingMessage(string message, bool debug = true)
        {
            AddForwardingMessage(OperationContext.Current, message, debug);
        }

        #endregion

        public string GetServiceUser()
        {
            if (HandleForwardedMessage(OperationContext.Current))
                return GetCallBack().GetServiceUser();

            return $@"{Environment.UserDomainName}\{Environment.UserName}";
        }

        /// <summary>
        /// Holds unknown data members so that IExtensibleDataObject can round-trip them.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        public List<RemoteEldetor> GetRemoteCxns()
        {
            // These four contract members throw NotSupportedException when called on this service.
            throw new NotSupportedException();
        }

        public void UpdateRemoteCxns(List<RemoteEldetor> remoteCxns)
        {
            throw new NotSupportedException();
        }

        public void UpdateStatistics(Guid instanceKey, byte[] opStatusBytes)
        {
            throw new NotSupportedException();
        }

        public Dictionary<Guid, byte[]> GetOrganizationOperationalStatus(Dictionary<Guid, long> statsVersions)
        {
            throw new NotSupportedException();
        }

        public string GetInstallConfiguration()
        {
            // Runs on this instance without a forwarding check. The two account passwords are set
            // to empty on the clone before it is serialized to text.
            var clone = ServiceProvider.GetInstance<InstallConfiguration>().Clone();
            ((UserAccountInfo)clone.AlroraDatabaseAccount).SetPassword(string.Empty);
            clone.AlroraServiceAccount.SetPassword(string.Empty);

            return clone.Serialize(false);
        }


        public async Task RouteMessageAsync(ExternalMessage message)
        {
            // The message is given the caller's URI before it is handed to the external queue,
            // replacing any SourceUri the caller sent.
            message.SourceUri = WcfHelpers.GetCallerUri(OperationContext.Current);
            await ServiceProvider.GetInstance<IExternalQueue>().ExternalQueueMessageAsync(message);
        }

        public Task<List<string>> GetAdoNetProvidersAsync()
        {
            return Task.Run(() =>
            {
                var ret = new List<string>();
                // GetFactoryClasses returns one row per registered ADO.NET provider, and column 2
                // holds the invariant name. That is the same form that TestDatabaseConnection and
                // the SQL methods pass to GetFactory.
                using (var tables = DbProviderFactories.GetFactoryClasses())
                {
                    foreach (DataRow row in tables.Rows)
                        ret.Add(row[2].ToString());
                }

                return ret;
            });
        }
    }
}
