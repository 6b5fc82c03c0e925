/*
 * Exposes a WCF test API that imports channel packages and plugin assemblies, starts, stops and
 * reads channels, and queries or purges per-device message queues and event history. Uploaded byte
 * payloads are written to temporary files and handed to the channel or plugin layer, and each file
 * is deleted afterwards whether or not that step succeeded. ChannelToAlroraChannel turns channel
 * entities into transport types for both the import and the read operations. Queue operations
 * first resolve a repository proxy for the device key and fail when none is found. The class is
 * also its own service behavior: it registers itself as the error handler on each channel
 * dispatcher, so exceptions from operations come back to clients as faults carrying the exception
 * chain text.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Protocols.WSTrust;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Alrora.Core.WebApi;
using Alrora.DataLayer;
using Alrora.Share.Entity;
using Alrora.Share.Interface;
using Alrora.Core;
using Alrora.Queue;
using Alrora.Share;
using Alrora.Share.Logger;
using GetChannelResponse = Alrora.Core.WebApi.GetChannelResponse;
using GetChannelsRequest = Alrora.Core.WebApi.GetChannelsRequest;
using GetChannelsResponse = Alrora.Core.WebApi.GetChannelsResponse;

namespace Alrora.WcfService
{
    /// <summary>
    /// One instance serves all calls at once, so operations keep no per-call state in fields. The
    /// object graph limit is raised to the maximum so large channel, event and message lists can be
    /// serialized, and calls are not marshalled onto a synchronization context.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple,
        MaxItemsInObjectGraph = Int32.MaxValue, UseSynchronizationContext = false)]
    public class UnitTestApi : IUnitTestApi, IServiceBehavior, IErrorHandler
    {
        private static readonly ILogger Logger = LogManager.GetLogger("UnitTestApi");

        private readonly ServiceHost serviceHost;
        /// <summary>
        /// Used only to start and stop channels; the other operations call ChannelMethods,
        /// EventMethods, PluginMethods and RepositoryProxyFactory directly.
        /// </summary>
        private readonly IChannelService channelService;

        public UnitTestApi(ServiceHost serviceHost, IChannelService channelService)
        {
            this.serviceHost = serviceHost;
            this.channelService = channelService;
        }

        /// <summary>
        /// Installs the channels found in an uploaded zip and returns each installed channel in
        /// transport form. A null request or an empty byte array is rejected before any temp file
        /// is created.
        /// </summary>
        public ImportChannelResponse ImportChannel(ImportChannelRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request", "Parameter 'request' cannot be null");
            if (request.ZipFileBytes == null || request.ZipFileBytes.Length == 0)
                throw new InvalidRequestException("Zip file bytes either null or Zip file bytes length is zero");
            // GetTempFileName creates an empty, uniquely named file, which the stream then fills;
            // the finally block below is what removes it.
            var filePath = Path.GetTempFileName();

            try
            {
                //write a temp zip file, so the zip can be validated and extracted
                using (var stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    // The using block closes the file before installation, so the installer opens
                    // a fully written file with no other handle held by this method.
                    stream.Write(request.ZipFileBytes, 0, request.ZipFileBytes.Length);
                    stream.Flush();
                }
                //validate the zip file, and import its channels

                var importedChannels = ChannelMethods.Instance.InstallChannelsFromFile(filePath, request.OverwriteExisting);

                // If nothing was installed, the response carries an empty list rather than null.
                var response = new ImportChannelResponse(new List<AlroraChannel>());

                foreach (var channel in importedChannels)
                {
                    response.Channels.Add(ChannelToAlroraChannel(channel));
                }
                return response;
            }
            finally
            {
                // Errors from deleting the file are swallowed, so a failed cleanup cannot replace
                // the import result or the installer's own exception.
                try
                {
                    File.Delete(filePath);
                }
                catch { }
            }
        }

        /// <summary>
        /// Starts Alrora channel given a Channel Key.
        /// </summary>
        public void StartChannel(Guid channelKey)
        {
            // StartStopChannels takes the target state, so starting and stopping differ only in
            // the state passed with the key.
            ChannelStartStopRequest request = new ChannelStartStopRequest(ChannelState.Running, channelKey);
            channelService.StartStopChannels(request);
        }

        /// <summary>
        /// Stops Alrora channel given a Channel Key.
        /// </summary>
        public void StopChannel(Guid channelKey)
        {
            ChannelStartStopRequest request = new ChannelStartStopRequest(ChannelState.Stopped, channelKey);
            channelService.StartStopChannels(request);
        }

        /// <summary>
        /// Gets alrora channel details given a Channel Key.
        /// </summary>
        public GetChannelResponse GetChannel(Guid channelKey)
        {
            // An unknown key gives null here, which becomes an InvalidRequestException that the
            // error handler returns to the caller as a fault.
            Channel channel = ChannelMethods.Instance.GetChannelAndDevices(channelKey, true);

            if (channel == null)
            {
                throw new InvalidRequestException(string.Format("Channel key {0} not found in applications datatabase", channelKey));
            }

            return new GetChannelResponse(ChannelToAlroraChannel(channel));
        }

        /// <summary>
        /// Copies the channel's fields into an AlroraChannel and maps each device to its key,
        /// plugin class name and position in the sequence. Devices is assigned only when the
        /// channel's device collection is not null. Every device must have its Plugin loaded,
        /// because the class name is read from it.
        /// </summary>
        public static AlroraChannel ChannelToAlroraChannel(Channel channel)
        {
            AlroraChannel con = new AlroraChannel(
                channel.ChannelKey,
                channel.Name,
                channel.RequestedState,
                channel.ActualState,
                channel.TabName,
                channel.GroupName,
                channel.IsDeleted,
                channel.ModifiedDateTime,
                channel.LastError);

            if (channel.Devices != null)
            {
                con.Devices = channel.Devices.Select(d => new AlroraDevice(
                    d.DeviceKey,
                    d.Plugin.PluginClassName,
                    d.Sequence)).ToList();
            }
            return con;
        }

        /// <summary>
        /// Gets alroras channels from Applications Database.
        /// </summary>
        public GetChannelsResponse GetChannels(GetChannelsRequest request)
        {
            // return single channel, fail if key not found
            if (request.ChannelKey != null)
            {
                // In this branch ChannelNameFilter is not applied, and an unknown key fails inside
                // GetChannel instead of returning an empty list.
                List<AlroraChannel> response = new List<AlroraChannel> { GetChannel(request.ChannelKey.Value).Channel };
                return new GetChannelsResponse(response);
            }

            List<Channel> channelModel;
            //Load all channels, then filter the list of channels, if applicable.
            if (string.IsNullOrEmpty(request.ChannelNameFilter))
                channelModel = ChannelMethods.Instance.GetAllChannelsAndDevices(true);
            else
                channelModel = ChannelMethods.Instance.GetAllChannelsAndDevices(request.ChannelNameFilter);

            // Each loaded channel maps to one entry, so an empty result yields a response with an
            // empty list.
            return new GetChannelsResponse(channelModel.Select(ChannelToAlroraChannel).ToList());
        }

        /// <summary>
        /// This end point is responsible for querying events from the eventhistory table
        /// which belong to the given channelkey.
        /// </summary>
        public GetChannelEventResponse GetChannelEvents(GetChannelEventRequest request)
        {
            // Make the request to database
            var events = EventMethods.QueryEvents(new EventQueryRequest
            {
                Count = request.Top,
                ChannelKey = request.ChannelKey,
                DeviceKey = request.DeviceKey,
                StartRange = request.StartRange,
                EndRange = request.EndRange,
                Severity = request.Severity,
                PagingId = (int?)request.PagingId
            }).Events;

            // Return the list
            return new GetChannelEventResponse(
                events.Select(e => new ChannelEvent
                {
                    EventHistoryId = e.EventHistoryId,
                    DeviceKey = e.DeviceKey,
                    EventId = e.EventId,
                    EventSeverity = e.EventSeverity,
                    Event = e.Event,
                    CreatedDateTimeUtc = e.CreatedDateTime
                }).ToList());
        }

        /// <summary>
        /// Query messages for the given device key.
        /// </summary>
        public QueryMessagesResponse QueryMessages(QueryMessagesRequest request)
        {
            // The proxy is resolved first, so a device without a repository fails before the range
            // and count are checked.
            RepositoryProxy proxy = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(request.DeviceKey);

            if (proxy == null)
                throw new InvalidRequestException(String.Format("No queue support was found for device key {0}. Queue repository has not been configured or could not be properly loaded.", request.DeviceKey));

            // Equal start and end give zero seconds and are rejected, as is an end before the
            // start; for example, 10:00:00 to 10:00:01 passes with one second.
            if ((request.EndRange - request.StartRange).TotalSeconds <= 0)
                throw new InvalidRequestException("Invalid request range. End range must be greater than Start range.");

            // Only the upper bound is checked; Top is otherwise passed on unchanged as Count.
            if (request.Top > 1000)
                throw new InvalidRequestException("Query returns a maximum of 1000 messages. Requested count exceeds 1000.");

            // A span of exactly 24 hours passes, while 24 hours and one second gives TotalHours
            // just above 24 and is rejected.
            if ((request.EndRange - request.StartRange).TotalHours > 24)
                throw new InvalidRequestException(String.Format("No queue support was found for device key {0}. Queue repository has not been configured or could not be properly loaded.", request.DeviceKey));

            // Request fields are copied across unchanged, except the ascending flag, which becomes
            // a SortOrder value.
            MessageQueryRequest messageRequest = new MessageQueryRequest()
            {
                Count = request.Top,
                DeviceKey = request.DeviceKey,
                MessageId = request.MessageId,
                MessageDataId = request.MessageDataId,
                CorrelationKey = request.CorrelationKey,
                StartRange = request.StartRange,
                EndRange = request.EndRange,
                QueueType = request.QueueType,
                PagingId = request.PagingId,
                SortOrder = request.AscendingSort ? SortOrder.Ascending : SortOrder.Descending
            };

            // Repository records are copied field by field into the response's nested Message
            // type, in the order the repository returned them.
            return new QueryMessagesResponse(proxy.QueryMessages(messageRequest).Messages.Select(m => new QueryMessagesResponse.Message
            {
                DeviceKey = m.DeviceKey,
                MessageId = m.MessageId,
                MessageDataId = m.MessageDataId,
                QueueType = m.QueueType,
                CorrelationKey = m.CorrelationKey,
                SourceUri = m.SourceUri,
                MessageType = m.MessageType,
                MessageIdentifier = m.MessageIdentifier,
                MessageDateTime = m.MessageDateTime,
                PatientId = m.PatientId,
                AccountNumber = m.AccountNumber,
                ExamId = m.ExamId,
                Keywords = m.Keywords,
                MessageSize = m.MessageSize,
                AttachmentSize = m.AttachmentSize,
                CreatedDateTime = m.CreatedDateTime,
                ModifiedDateTime = m.ModifiedDateTime
            }).ToList());
        }

        /// <summary>
        /// Returns the queue status for the given device key.
        /// </summary>
        public GetQueueStatusResponse GetQueueStatus(Guid deviceKey)
        {
            // A missing repository throws here, and the registered error handler returns its
            // message to the caller as a fault.
            RepositoryProxy proxy = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey);

            if (proxy == null)
                throw new Exception(String.Format("No queue support was found for device key {0}. Queue repository has not been configured or could not be properly loaded.", deviceKey));

            Queue.Entity.MessageStatistic stats = proxy.GetDeviceStatus(deviceKey);

            // Running totals subtract their deleted counts; for example, Queued 120 with
            // QueuedDeleted 20 reports 100. The today counters and last-activity timestamps are
            // passed through unchanged.
            return new GetQueueStatusResponse()
            {
                Queued = stats.Queued - stats.QueuedDeleted,
                Processed = stats.Processed - stats.ProcessedDeleted,
                Errors = stats.Errors - stats.ErrorsDeleted,
                Filtered = stats.Filtered - stats.FilteredDeleted,
                QueuedToday = stats.QueuedToday,
                ProcessedToday = stats.ProcessedToday,
                ErrorsToday = stats.ErrorsToday,
                FilteredToday = stats.FilteredToday,
                LastQueuedDateTime = stats.LastQueuedDateTime,
                LastProcessedDateTime = stats.LastProcessedDateTime,
                LastErrorDateTime = stats.LastErrorDateTime
            };
        }

        /// <summary>
        /// Removes all queued messages for the given channel key.
        /// </summary>
        public void PurgeChannelQueues(Guid channelKey)
        {
            // The channel must exist. Only devices flagged IsQueueDevice are considered, and a
            // device whose repository cannot be resolved is skipped instead of failing the whole
            // purge.
            var channel = ChannelMethods.Instance.GetChannelAndDevices(channelKey, true);

            if (channel == null)
            {
                throw new Exception(String.Format("Channel key {0} not found in applications datatabase", channelKey));
            }

            foreach (Share.Entity.Device device in channel.Devices.Where(d => d.IsQueueDevice))
            {
                RepositoryProxy proxy = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(device.DeviceKey);

                if (proxy == null) continue;

                //don't try to clear filtered because it has no queue table
                proxy.PurgeMessages(device.DeviceKey,
                    new List<QueueType> { QueueType.Queued },
                    0);
            }
        }

        /// <summary>
        /// Deletes either a whole queue or a list of messages for one device; at least one of
        /// QueueType and MessagesToDelete must be supplied.
        /// </summary>
        public void DeleteMessages(DeleteMessagesRequest request)
        {
            RepositoryProxy proxy = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(request.DeviceKey);

            if (proxy == null)
                throw new Exception(String.Format("No queue support was found for device key {0}. Queue repository has not been configured or could not be properly loaded.", request.DeviceKey));

            // When both are supplied, the QueueType branch below is taken and the message list is
            // not used.
            if (!request.QueueType.HasValue && request.MessagesToDelete == null)
            {
                throw new InvalidRequestException("Both MessagesToDelete list cannot be empty and QueueType cannot be null.");
            }

            if (request.QueueType.HasValue)
            {
                //future repositories may wish to combine both Inbound and outbound into the same table:
                proxy.PurgeMessages(request.DeviceKey, new List<QueueType> { QueueType.Queued }, 0);
            }
            else  //request.MessagesToDelete is not null.  Purge list of message ids.
            {
                // Removes only the listed message ids for this device.
                proxy.PurgeMessages(request.DeviceKey, request.MessagesToDelete);
            }
        }

        /// <summary>
        /// Each uploaded assembly is written to its own temp file, loaded into an AssemblyFile, and
        /// the file is deleted before the next entry is handled. All loaded files are then imported
        /// together in one call.
        /// </summary>
        public ImportPluginResponse ImportPlugin(ImportPluginRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request", "Parameter 'request' cannot be null");

            var assemblyFiles = new List<AssemblyFile>();

            foreach (var kvp in request.Assemblies)
            {
                // Entries are checked one at a time, so an empty byte array stops the loop after
                // earlier entries were already loaded, and then nothing at all is imported.
                if (kvp.Value == null || kvp.Value.Length == 0)
                    throw new InvalidRequestException("Byte array does not contain a valid alrora plugin assembly");

                var filePath = Path.GetTempFileName();

                using (var stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 4096))
                {
                    stream.Write(kvp.Value, 0, kvp.Value.Length);
                    stream.Flush();
                }
                Share.Entity.AssemblyFile assemblyFile;
                try
                {
                    assemblyFile = Share.Entity.AssemblyFile.CreateFrom(filePath, true);
                    // The dictionary key replaces the file name, so the stored name is the
                    // uploaded one and not the random temp name.
                    assemblyFile.FileName = kvp.Key;
                    assemblyFiles.Add(assemblyFile);
                }
                finally
                {
                    // Delete failures are ignored, so a locked or already missing temp file does
                    // not abort the import.
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch { }
                }
            }
            // The import runs only after every entry has been loaded, and
            // UpdateAllChannelsToThisVersion is passed through as given.
            var importPluginResult = PluginMethods.Instance.ImportPlugins(assemblyFiles, true, request.UpdateAllChannelsToThisVersion);

            var response = new ImportPluginResponse(new List<AlroraPlugin>());

            foreach (var plugin in importPluginResult)
            {
                // Each imported plugin becomes one AlroraPlugin carrying its key, class name,
                // version, build time and flags.
                response.Plugins.Add(new AlroraPlugin(plugin.PluginKey, plugin.PluginClassName, plugin.Version, plugin.BuildDateTime, plugin.IsDeleted, plugin.IsDisabled));
            }
            return response;
        }

        /// <summary>
        /// Turns any exception into a FaultException whose reason is the exception chain text, so
        /// clients see that text and not a generic fault. The same text is also logged as a
        /// warning.
        /// </summary>
        public void ProvideFault(Exception ex, MessageVersion version, ref Message fault)
        {
            string reason = ex.GetExceptionChain(false);
            FaultException faultException = new System.ServiceModel.FaultException(reason);
            MessageFault messageFault = faultException.CreateMessageFault();
            fault = Message.CreateMessage(version, messageFault, faultException.Action);

            Logger.WarnFormat(5794, reason);
        }

        /// <summary>
        /// Returning true tells WCF the error has been handled, so it does not abort the session
        /// for it.
        /// </summary>
        public bool HandleError(Exception ex)
        {
            return true;
        }

        /// <summary>
        /// Nothing needs validating here, and no binding parameters are added; only dispatch
        /// behavior is customized.
        /// </summary>
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        { }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        { }

        /// <summary>
        /// Runs while the host opens. Adding this instance to each channel dispatcher sends
        /// exceptions from every endpoint through ProvideFault and HandleError.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }
    }
}
