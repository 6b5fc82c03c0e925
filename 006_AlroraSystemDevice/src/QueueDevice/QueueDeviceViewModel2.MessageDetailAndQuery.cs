/*
 * Handles selecting a queue message, loading its full detail from the host on first display, and
 * filling the in/out viewers and the processing event list from it. It also runs paged message
 * queries, keeping earlier pages in a cache. GetProcessingHistory swaps the current message and
 * its change subscription, then calls DisplayMessageAsync. DisplayMessageAsync calls
 * LoadMessageDetailAsync, then UpdateMessageViewers, then rebuilds the device context.
 * RunQueryAsync either replays a cached page from _queryHistory or asks the host for one and
 * records the answer, then sets Messages, PagingText and SelectedMessage. _currentMessage,
 * _queryHistory, _queryPage and IsQuerying are shared across these calls.
 */
using Alrora.Core;
using Alrora.Device;
using Alrora.License;
using Alrora.Queue.Entity;
using Alrora.Share;
using Alrora.Share.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace Alrora.SystemDevice.QueueDevice
{
    public partial class QueueDeviceViewModel2 : ViewModelBase, IQueueDeviceUI
    {
        /// <summary>
        /// Does nothing when the same instance is passed again, so reselecting a message neither
        /// reloads it nor subscribes twice.
        /// </summary>
        private async Task GetProcessingHistory(ISerializableMessage message)
        {
            if (!object.ReferenceEquals(this._currentMessage, message))
            {
                if (this._currentMessage != null)
                {
                    // Detaches the handler and clears the selection on the old message, so it
                    // stops notifying this view model and shows no selected history if it is
                    // displayed again.
                    this._currentMessage.PropertyChanged -= this.OnCurrentMessagePropertyChanged;
                    this._currentMessage.SelectedProcessingHistory = null;
                }
                // Any input that is not an Alrora.Queue.Entity.Message, or null, leaves no current
                // message, and the index becomes -1.
                this._currentMessage = (message as Alrora.Queue.Entity.Message);
                if (this._currentMessage == null)
                {
                    this.MessageIndex = -1;
                }
                else
                {
                    this._currentMessage.PropertyChanged += this.OnCurrentMessagePropertyChanged;
                    // IndexOf gives -1 when the message is not in the current Messages list.
                    this.MessageIndex = this.Messages.IndexOf(this._currentMessage);
                    await this.DisplayMessageAsync(this._currentMessage);
                    // Raised only after DisplayMessageAsync completes, so bindings read the detail
                    // and viewers that were just loaded.
                    this.RaisePropertyChanged("SetSelectedMessage");
                    this.RaisePropertyChanged("ReprocessAllHeader");
                }
            }
        }
        /// <summary>
        /// Null input does nothing. Detail must be loaded before UpdateMessageViewers, because the
        /// viewers read e.Object and the message data filled in by the load.
        /// </summary>
        public async Task DisplayMessageAsync(Alrora.Queue.Entity.Message e)
        {
            if (e != null)
            {
                // The sort direction is copied onto the message before loading, so its histories
                // follow the view's current ordering.
                e.ProcessingHistorySortAsc = this.ProcessingHistorySortedAsc;
                await this.LoadMessageDetailAsync(e);
                this.UpdateMessageViewers(e);
                this._deviceUIParams.ClientChannelDeviceContext.SetCustomMessage(e);
                // OwnerChannel is read dynamically, so ChannelEntity is resolved at run time. The
                // as-cast yields null when that value is not a Channel.
                dynamic ownerChannel = this._deviceUIParams.OwnerChannel;
                Alrora.Share.Entity.Channel channel = ownerChannel.ChannelEntity as Alrora.Share.Entity.Channel;
                Alrora.Share.MessageChannel messageChannel = new Alrora.Share.MessageChannel(channel);
                this._deviceUIParams.ClientChannelDeviceContext.OutMessageContext = new Alrora.Share.MessageContext(messageChannel, e);
                // Inbound and outbound contexts are the same object, so a change through either
                // one is seen through both.
                this._deviceUIParams.ClientChannelDeviceContext.InMessageContext = this._deviceUIParams.ClientChannelDeviceContext.OutMessageContext;
                this.InOutViewers.MessageAttachmentKeys = e.Attachments.Paths.ToList();
            }
        }
        /// <summary>
        /// Fetches detail only when e.Object is null, which is taken to mean the detail is not
        /// loaded yet. On failure the error is logged as event 5080 and shown in a dialog, and the
        /// message is left as it was.
        /// </summary>
        public async Task LoadMessageDetailAsync(Alrora.Queue.Entity.Message e)
        {
            if (e != null)
            {
                if (e.Object == null)
                {
                    Alrora.Queue.Entity.Message detailMessage;
                    try
                    {
                        detailMessage = await this._host.GetMessageDetailAsync(this._deviceUIParams, e.MessageId);
                        if (detailMessage == null)
                        {
                            // Turns a null result into an exception, so it takes the same
                            // log-and-dialog path as a failed call.
                            throw new Exception("No detailed message returned from message query.");
                        }
                    }
                    catch (Exception ex)
                    {
                        string error = "Failed to load entire message:\n\n" + ex.GetExceptionChain(false);
                        this.DeviceUIParams.Logger.Write(EventSeverity.Error, 5080, error);
                        this.DisplayErrorDialog(error);
                        return;
                    }
                    e.MessageData = detailMessage.MessageData;
                    e.StorageFormat = detailMessage.StorageFormat;
                    // Copied histories are appended to e.ProcessingHistories and numbered from 0
                    // in response order. For example, three histories get GroupId 0, 1 and 2.
                    int groupId = 0;
                    foreach (Alrora.Queue.Entity.ProcessingHistory current in detailMessage.ProcessingHistories)
                    {
                        e.ProcessingHistories.Add(new Alrora.Queue.Entity.ProcessingHistory
                        {
                            MessageSize = current.MessageSize,
                            DataStorageFormat = current.DataStorageFormat,
                            StorageFormat = current.StorageFormat,
                            MessageDataBytes = current.MessageDataBytes,
                            GroupId = groupId
                        });
                        groupId++;
                    }
                    // Computed from the detail response, not from e's collection, which may
                    // already have held entries before the append.
                    e.HasProcessingHistory = (detailMessage.ProcessingHistories.Count > 0);
                    e.AttachmentDataBytes = detailMessage.AttachmentDataBytes;
                    // Called once, after every field has been copied, so bindings refresh against
                    // the complete message.
                    e.RefreshDataBindings();
                }
            }
        }
        /// <summary>
        /// Viewer services are suspended while both sides are replaced and resumed at the end.
        /// Reading e.Object can throw, and the caught exception is then shown in the viewer in
        /// place of the message.
        /// </summary>
        public void UpdateMessageViewers(Alrora.Queue.Entity.Message e)
        {
            this.InOutViewers.SuspendServices();
            object inMessage;
            try
            {
                inMessage = e.Object;
            }
            catch (Exception ex)
            {
                inMessage = ex;
            }
            object outMessage;
            // The output side is the outbound object of the last history entry that has an
            // OutboundMessage. When no entry has one, e.Object is used.
            if (e.ProcessingHistory.Any())
            {
                Alrora.Share.DeviceHistory deviceHistory = e.ProcessingHistory.LastOrDefault(h => h.OutboundMessage != null);
                try
                {
                    outMessage = ((deviceHistory != null) ? deviceHistory.OutboundObject : e.Object);
                }
                catch (Exception ex)
                {
                    outMessage = ex;
                }
                ProcessingEventCollection processingEventCollection = new ProcessingEventCollection();
                // Grouping starts at 1 and advances only after a history that has events, so group
                // numbers have no gaps. For example, histories with 2, 0 and 3 events give the
                // groupings 1,1,2,2,2.
                int grouping = 1;
                foreach (Alrora.Share.DeviceHistory history in e.ProcessingHistory)
                {
                    foreach (ProcessingEvent current in history.Events)
                    {
                        // Looks up the device by DeviceKey. When no device matches, the name
                        // "Unknown" is used.
                        Alrora.Share.Entity.Device device = this.Devices.FirstOrDefault(d => d.DeviceKey == history.DeviceKey);
                        current.DeviceName = ((device != null) ? device.DeviceDisplayName : "Unknown");
                        current.Grouping = grouping;
                    }
                    if (history.Events.Any())
                    {
                        processingEventCollection.AddRange(history.Events);
                        grouping++;
                    }
                }
                this.ProcessingHistoryEvents = processingEventCollection;
            }
            else
            {
                // Without processing history there is no separate outbound object, so both viewers
                // show the same message and the event list is emptied.
                outMessage = inMessage;
                this.ProcessingHistoryEvents = new ProcessingEventCollection();
            }
            try
            {
                // A setter that throws is retried with the exception, so the viewer shows the
                // error instead of the whole update failing.
                this.InOutViewers.InMessage = inMessage;
            }
            catch (Exception ex)
            {
                this.InOutViewers.InMessage = ex;
            }
            try
            {
                this.InOutViewers.OutMessage = outMessage;
            }
            catch (Exception ex)
            {
                this.InOutViewers.OutMessage = ex;
            }
            this.InOutViewers.ResumeServices();
        }
        /// <summary>
        /// Returns quietly when there are no UI params, when the owner channel is an import, or
        /// when a query is already running. IsQuerying is the guard against overlapping runs and is
        /// cleared on every exit path. Any exception resets it and shows the error chain in a
        /// dialog through Dispatch.
        /// </summary>
        public async Task RunQueryAsync(bool newQuery = false, bool nextPage = false, MessageQueryRequest request = null)
        {
            try
            {
                if (this.DeviceUIParams != null)
                {
                    if (!this.DeviceUIParams.OwnerChannel.IsImport)
                    {
                        if (!this.IsQuerying)
                        {
                            this.IsQuerying = true;
                            if (this._host == null)
                            {
                                throw new Exception("Unable to locate the IProxyHost provider.");
                            }
                            if (request == null)
                            {
                                request = this.GetQueryParameters();
                            }
                            this.NotifyText = "Querying";
                            int attempts = 0;
                            // While the channel is saving, waits in 500 ms steps and gives up
                            // after 10 waits, about 5 seconds, then queries anyway.
                            while (this._deviceUIParams.OwnerChannel.IsSaving)
                            {
                                if (attempts++ >= 10)
                                {
                                    break;
                                }
                                await Task.Delay(500);
                            }
                            QueryInfoHolder2 queryInfoHolder = null;
                            // A new query throws away every cached page and restarts paging at
                            // page 0.
                            if (newQuery)
                            {
                                if (this._queryHistory != null)
                                {
                                    this._queryHistory.Clear();
                                    this._queryPage = 0;
                                }
                            }
                            else
                            {
                                // The cached holder chosen by the MatchesQuery predicate decides
                                // the navigation below. A null holder at the end means a fresh
                                // host query.
                                queryInfoHolder = this._queryHistory.FirstOrDefault(this.MatchesQuery);
                                if (queryInfoHolder != null)
                                {
                                    if (nextPage)
                                    {
                                        // A page holding exactly the requested count may have more
                                        // after it, so the page number moves forward and a cached
                                        // next page is looked up. A shorter page leaves no cached
                                        // holder, so the host is queried.
                                        if (queryInfoHolder.queryResponse.Messages.Count == queryInfoHolder.queryRequest.Count)
                                        {
                                            this._queryPage++;
                                            queryInfoHolder = this._queryHistory.FirstOrDefault(this.MatchesNextPage);
                                        }
                                        else
                                        {
                                            queryInfoHolder = null;
                                        }
                                    }
                                    else
                                    {
                                        // Without nextPage the call moves back one page. Going
                                        // below 0 clamps to page 0 and queries the host again
                                        // instead of using the cache.
                                        this._queryPage--;
                                        if (this._queryPage < 0)
                                        {
                                            queryInfoHolder = null;
                                            this._queryPage = 0;
                                        }
                                        else
                                        {
                                            queryInfoHolder = this._queryHistory.FirstOrDefault(this.MatchesPreviousPage);
                                        }
                                    }
                                }
                            }
                            if (queryInfoHolder != null)
                            {
                                // In aggregating mode cached results are appended to the list
                                // already shown rather than replacing it.
                                if (!this.IsAggregating)
                                {
                                    this.Messages = queryInfoHolder.queryResponse.Messages.Cast<ISerializableMessage>().ToList();
                                }
                                else
                                {
                                    this.Messages.AddRange(queryInfoHolder.queryResponse.Messages.Cast<ISerializableMessage>());
                                }
                                this.PagingText = queryInfoHolder.ToString();
                            }
                            else
                            {
                                MessageQueryResponse queryResponse = null;
                                MessageQueryRequest queryRequest = request;
                                // QueryIncludeCount adds IncludeTotalCount on top of whatever
                                // options the request already carries.
                                if (this.QueryIncludeCount)
                                {
                                    queryRequest.QueryOptions |= QueryOptions.IncludeTotalCount;
                                }
                                if (!newQuery)
                                {
                                    // For a continuation, PagingId and PagingDateTime come from
                                    // the cached response chosen by MatchesPagingQuery, so the
                                    // host continues from that point.
                                    QueryInfoHolder2 existingHolder = this._queryHistory.FirstOrDefault(this.MatchesPagingQuery);
                                    if (existingHolder != null)
                                    {
                                        queryRequest.PagingId = existingHolder.queryResponse.PagingId;
                                        queryRequest.PagingDateTime = existingHolder.queryResponse.PagingDateTime;
                                    }
                                }
                                else
                                {
                                    queryRequest.PagingId = null;
                                }
                                queryResponse = await this._host.QueryMessagesAsync(this._deviceUIParams, queryRequest);
                                // A null response clears the status text and ends the run, leaving
                                // Messages and the cache unchanged.
                                if (queryResponse == null)
                                {
                                    this.NotifyText = string.Empty;
                                    this.IsQuerying = false;
                                    return;
                                }
                                queryInfoHolder = null;
                                if (this._queryHistory != null)
                                {
                                    if (queryResponse.TotalMatches > 0)
                                    {
                                        // Every cached response takes the latest nonzero total, so
                                        // all pages report the same count.
                                        this._queryHistory.ForEach(delegate (QueryInfoHolder2 e)
                                        {
                                            e.queryResponse.TotalMatches = queryResponse.TotalMatches;
                                        });
                                    }
                                    if (queryRequest.PagingId.HasValue)
                                    {
                                        // A nonzero PagingId that returns no messages means the
                                        // run paged past the end. The request takes the PagingId
                                        // of the holder chosen by MatchesLastPage, and the page
                                        // number steps back by one.
                                        if (queryRequest.PagingId > 0 && queryResponse.Messages.Count == 0)
                                        {
                                            queryRequest.PagingId = this._queryHistory.First(this.MatchesLastPage).queryResponse.PagingId;
                                            this._queryPage--;
                                        }
                                    }
                                    // A cached holder matched to the current page is removed below
                                    // and replaced by the new one, so the page is stored once.
                                    queryInfoHolder = this._queryHistory.FirstOrDefault(this.MatchesCurrentPage);
                                }
                                QueryInfoHolder2 newHolder = new QueryInfoHolder2
                                {
                                    queryRequest = queryRequest,
                                    queryResponse = queryResponse,
                                    queryPage = this._queryPage
                                };
                                List<QueryInfoHolder2> history = this._queryHistory;
                                if (history == null)
                                {
                                    history = (this._queryHistory = new List<QueryInfoHolder2>());
                                }
                                if (queryInfoHolder != null)
                                {
                                    history.Remove(queryInfoHolder);
                                }
                                history.Add(newHolder);
                                // A fresh list is built each time, so the Messages setter always
                                // receives a new instance. When aggregating, the earlier messages
                                // come first.
                                List<ISerializableMessage> shownMessages = new List<ISerializableMessage>();
                                if (this.IsAggregating)
                                {
                                    shownMessages.AddRange(this.Messages);
                                }
                                shownMessages.AddRange(queryResponse.Messages);
                                this.Messages = shownMessages;
                                this.PagingText = newHolder.ToString();
                            }
                            // Selects the first message of the result, which triggers its display.
                            // An empty result leaves the selection unchanged.
                            if (this.Messages != null && this.Messages.Any())
                            {
                                this.SelectedMessage = this.Messages[0];
                            }
                            this.NotifyText = string.Empty;
                            this.IsQuerying = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.IsQuerying = false;
                base.Dispatch(delegate
                {
                    this.DisplayErrorDialog(ex.GetExceptionChain(false));
                });
            }
        }
    }
}
