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
        private async Task GetProcessingHistory(ISerializableMessage message)
        {
            // Does nothing when the same message is selected again, so its detail is not reloaded
            // and the handler is not attached twice.
            bool flag = !object.ReferenceEquals(this._currentMessage, message);
            if (flag)
            {
                bool flag2 = this._currentMessage != null;
                if (flag2)
                {
                    // Detaches from the previous message and clears its selected history entry
                    // before switching, so later changes to it no longer reach this view model.
                    this._currentMessage.PropertyChanged -= this.OnCurrentMessagePropertyChanged;
                    this._currentMessage.SelectedProcessingHistory = null;
                }
                this._currentMessage = (message as Alrora.Queue.Entity.Message);
                bool flag3 = this._currentMessage == null;
                if (flag3)
                {
                    this.MessageIndex = -1;
                }
                else
                {
                    this._currentMessage.PropertyChanged += this.OnCurrentMessagePropertyChanged;
                    // The index is -1 when the message is not in the current page list.
                    this.MessageIndex = this.Messages.IndexOf(this._currentMessage);
                    await this.DisplayMessageAsync(this._currentMessage);
                    this.RaisePropertyChanged("SetSelectedMessage");
                    this.RaisePropertyChanged("ReprocessAllHeader");
                }
            }
        }
        public async Task DisplayMessageAsync(Alrora.Queue.Entity.Message e)
        {
            bool flag = e == null;
            if (!flag)
            {
                e.ProcessingHistorySortAsc = this.ProcessingHistorySortedAsc;
                await this.LoadMessageDetailAsync(e);
                this.UpdateMessageViewers(e);
                // The message is placed on the channel device context only after its detail has
                // loaded.
                this._deviceParams.ClientChannelDeviceContext.SetCustomMessage(e);
                dynamic ownerChannel = this._deviceParams.OwnerChannel;
                Alrora.Share.Entity.Channel channel = ownerChannel.ChannelEntity as Alrora.Share.Entity.Channel;
                Alrora.Share.MessageChannel messageChannel = new Alrora.Share.MessageChannel(channel);
                this._deviceParams.ClientChannelDeviceContext.OutMessageContext = new Alrora.Share.MessageContext(messageChannel, e);
                // The inbound and outbound contexts refer to the same MessageContext instance.
                this._deviceParams.ClientChannelDeviceContext.InMessageContext = this._deviceParams.ClientChannelDeviceContext.OutMessageContext;
                this.InOutViewers.MessageAttachmentKeys = e.Attachments.Paths.ToList<string>();
            }
        }
        public async Task LoadMessageDetailAsync(Alrora.Queue.Entity.Message e)
        {
            if (e != null)
            {
                // Detail is fetched only once per message. After the first load, Object is
                // expected to be filled and the call returns without another round trip.
                if (e.Object == null)
                {
                    string text;
                    Alrora.Queue.Entity.Message detailMessage;
                    try
                    {
                        detailMessage = await this._proxyHost.GetMessageDetailAsync(this._deviceParams, e.MessageId);
                        if (detailMessage == null)
                        {
                            throw new Exception("No detailed message returned from message query.");
                        }
                    }
                    catch (Exception ex)
                    {
                        text = "Failed to load entire message:\n\n" + ex.GetExceptionChain(false);
                        this.DeviceUIParams.Logger.Write(EventSeverity.Error, 5080, text, new object[0]);
                        this.DisplayErrorDialog(text);
                        // On failure the message is left unchanged and the error is logged and
                        // shown. The caller still goes on to update the viewers with whatever the
                        // message already holds.
                        return;
                    }
                    e.MessageData = detailMessage.MessageData;
                    e.StorageFormat = detailMessage.StorageFormat;
                    int groupId = 0;
                    // Each history entry is copied into a new object instead of being shared.
                    // GroupId numbers the entries 0, 1, 2… in the order the server returned them.
                    foreach (Alrora.Queue.Entity.ProcessingHistory current in detailMessage.ProcessingHistories)
                    {
                        Alrora.Queue.Entity.ProcessingHistory processingHistory = new Alrora.Queue.Entity.ProcessingHistory();
                        processingHistory.MessageSize = current.MessageSize;
                        processingHistory.DataStorageFormat = current.DataStorageFormat;
                        processingHistory.StorageFormat = current.StorageFormat;
                        processingHistory.MessageDataBytes = current.MessageDataBytes;
                        processingHistory.GroupId = groupId;
                        Alrora.Queue.Entity.ProcessingHistory item = processingHistory;
                        e.ProcessingHistories.Add(item);
                        groupId++;
                    }
                    e.HasProcessingHistory = (detailMessage.ProcessingHistories.Count > 0);
                    e.AttachmentDataBytes = detailMessage.AttachmentDataBytes;
                    e.RefreshDataBindings();
                }
            }
        }
        public void UpdateMessageViewers(Alrora.Queue.Entity.Message e)
        {
            // Viewer services stay suspended while both the inbound and outbound messages are set.
            // They are resumed at the end even if a setter throws, because each setter's exception
            // is caught and shown in its place.
            this.InOutViewers.SuspendServices();
            object inMessage;
            try
            {
                inMessage = e.Object;
            }
            catch (Exception ex0)
            {
                inMessage = ex0;
            }
            // With no processing history the outbound view shows the same object as the inbound
            // view, and the event list is emptied.
            bool flag2 = System.Linq.Enumerable.Any<Alrora.Share.DeviceHistory>(e.ProcessingHistory);
            object outMessage;
            if (flag2)
            {
                // The outbound view uses the last history entry that has an outbound message. If
                // there is none, it falls back to the message itself.
                Alrora.Share.DeviceHistory deviceHistory = System.Linq.Enumerable.LastOrDefault<Alrora.Share.DeviceHistory>(e.ProcessingHistory, (Alrora.Share.DeviceHistory h) => h.OutboundMessage != null);
                try
                {
                    // An error while reading the outbound object is passed to the viewer as the
                    // exception itself, so the view shows the error instead of failing.
                    outMessage = ((deviceHistory != null) ? deviceHistory.OutboundObject : e.Object);
                }
                catch (Exception ex)
                {
                    outMessage = ex;
                }
                ProcessingEventCollection processingEventCollection = new ProcessingEventCollection();
                int num = 1;
                using (IEnumerator<Alrora.Share.DeviceHistory> enumerator = e.ProcessingHistory.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Alrora.Share.DeviceHistory deviceHistory2 = enumerator.Current;
                        foreach (ProcessingEvent current in deviceHistory2.Events)
                        {
                            Alrora.Share.Entity.Device device = System.Linq.Enumerable.FirstOrDefault<Alrora.Share.Entity.Device>(this.Devices, (Alrora.Share.Entity.Device d) => d.DeviceKey == deviceHistory2.DeviceKey);
                            // Events whose device key is not found in Devices are labeled
                            // "Unknown".
                            current.DeviceName = ((device != null) ? device.DeviceDisplayName : "Unknown");
                            // Grouping numbers only devices that have events, starting at 1. For
                            // example, histories with 2, 0 and 3 events get groups 1 and 2; the
                            // empty history does not use a number.
                            current.Grouping = num;
                        }
                        bool flag3 = Enumerable.Any<Alrora.Core.ProcessingEvent>(deviceHistory2.Events);
                        if (flag3)
                        {
                            processingEventCollection.AddRange(deviceHistory2.Events);
                            num++;
                        }
                    }
                }
                this.ProcessingHistoryEvents = processingEventCollection;
            }
            else
            {
                outMessage = inMessage;
                this.ProcessingHistoryEvents = new ProcessingEventCollection();
            }
            try
            {
                this.InOutViewers.InMessage = inMessage;
            }
            catch (Exception ex2)
            {
                this.InOutViewers.InMessage = ex2;
            }
            try
            {
                this.InOutViewers.OutMessage = outMessage;
            }
            catch (Exception ex3)
            {
                this.InOutViewers.OutMessage = ex3;
            }
            this.InOutViewers.ResumeServices();
        }
        public async Task RunQueryAsync(bool newQuery = false, bool nextPage = false, MessageQueryRequest request = null)
        {
            try
            {
                if (this.DeviceUIParams != null)
                {
                    if (!this.DeviceUIParams.OwnerChannel.IsImport)
                    {
                        // A call made while a query is already running is ignored, not queued.
                        if (!this.IsQuerying)
                        {
                            this.IsQuerying = true;
                            if (this._proxyHost == null)
                            {
                                throw new Exception("Unable to locate the IProxyHost provider.");
                            }
                            if (request == null)
                            {
                                request = this.GetQueryParameters();
                            }
                            this.NotifyText = "Querying";
                            int attempts = 0;
                            // Waits up to about five seconds (ten 500 ms delays) for the owning
                            // channel to finish saving. After that the query runs anyway.
                            while (this._deviceParams.OwnerChannel.IsSaving)
                            {
                                if (attempts++ >= 10)
                                {
                                    break;
                                }
                                await Task.Delay(500);
                            }
                            QueryInfoHolder2 queryInfoHolder = null;
                            // A new query discards all cached pages and restarts at page 0.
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
                                queryInfoHolder = System.Linq.Enumerable.FirstOrDefault<QueryInfoHolder2>(this._queryHistory, this.MatchesQuery);
                                bool flag = queryInfoHolder != null;
                                if (flag)
                                {
                                    bool flag2 = nextPage;
                                    if (flag2)
                                    {
                                        // A stored page that came back full (for example, 50
                                        // messages for a request count of 50) means more rows may
                                        // follow, so the next page is looked up. A short page is
                                        // treated as the end: the holder is cleared, and a fresh
                                        // query runs with the paging id of the matching stored
                                        // entry.
                                        bool flag3 = queryInfoHolder.queryResponse.Messages.Count == queryInfoHolder.queryRequest.Count;
                                        if (flag3)
                                        {
                                            this._queryPage++;
                                            queryInfoHolder = System.Linq.Enumerable.FirstOrDefault<QueryInfoHolder2>(this._queryHistory, this.MatchesNextPage);
                                        }
                                        else
                                        {
                                            queryInfoHolder = null;
                                        }
                                    }
                                    else
                                    {
                                        // Paging back from page 0 clamps to 0. The holder is then
                                        // set to null, so page 0 is queried again rather than
                                        // served from history.
                                        this._queryPage--;
                                        bool flag4 = this._queryPage < 0;
                                        if (flag4)
                                        {
                                            queryInfoHolder = null;
                                            this._queryPage = 0;
                                        }
                                        else
                                        {
                                            queryInfoHolder = System.Linq.Enumerable.FirstOrDefault<QueryInfoHolder2>(this._queryHistory, this.MatchesPreviousPage);
                                        }
                                    }
                                }
                            }
                            bool flag5 = queryInfoHolder != null;
                            if (flag5)
                            {
                                bool flag6 = !this.IsAggregating;
                                if (flag6)
                                {
                                    this.Messages = Enumerable.Cast<ISerializableMessage>(queryInfoHolder.queryResponse.Messages).ToList<ISerializableMessage>();
                                }
                                else
                                {
                                    this.Messages.AddRange(Enumerable.Cast<ISerializableMessage>(queryInfoHolder.queryResponse.Messages));
                                }
                                this.PagingText = queryInfoHolder.ToString();
                            }
                            else
                            {
                                MessageQueryResponse queryResponse = null;
                                MessageQueryRequest queryRequest = request;
                                bool queryIncludeCount = this.QueryIncludeCount;
                                if (queryIncludeCount)
                                {
                                    // IncludeCount is added to the caller's request object, which
                                    // is also stored in the history.
                                    queryRequest.QueryOptions |= QueryOptions.IncludeTotalCount;
                                }
                                bool flag7 = !newQuery;
                                if (flag7)
                                {
                                    QueryInfoHolder2 existingHolder = System.Linq.Enumerable.FirstOrDefault<QueryInfoHolder2>(this._queryHistory, this.MatchesPagingQuery);
                                    bool flag8 = existingHolder != null;
                                    if (flag8)
                                    {
                                        queryRequest.PagingId = new long?(existingHolder.queryResponse.PagingId);
                                        queryRequest.PagingDateTime = new DateTime?(existingHolder.queryResponse.PagingDateTime);
                                    }
                                }
                                else
                                {
                                    // A new query always starts without a paging id. For a new
                                    // query, the paging date time is not cleared here.
                                    queryRequest.PagingId = null;
                                }
                                queryResponse = await this._proxyHost.QueryMessagesAsync(this._deviceParams, queryRequest);
                                bool flag9 = queryResponse == null;
                                if (flag9)
                                {
                                    // A null response ends the method here, so the message list,
                                    // paging text and the selected message all keep their previous
                                    // values.
                                    this.NotifyText = string.Empty;
                                    this.IsQuerying = false;
                                    return;
                                }
                                queryInfoHolder = null;
                                bool flag10 = this._queryHistory != null;
                                if (flag10)
                                {
                                    bool flag11 = queryResponse.TotalMatches > 0;
                                    if (flag11)
                                    {
                                        // A non-zero total from this response is copied into every
                                        // stored page, so paging text from any cached page shows
                                        // the same total.
                                        this._queryHistory.ForEach(delegate (QueryInfoHolder2 e)
                                        {
                                            e.queryResponse.TotalMatches = queryResponse.TotalMatches;
                                        });
                                    }
                                    bool hasValue = queryRequest.PagingId.HasValue;
                                    if (hasValue)
                                    {
                                        // A positive paging id that comes back with no messages
                                        // means the requested page lies past the end of the
                                        // results. The paging id is then taken from the stored
                                        // last page and the page counter is stepped back, so the
                                        // entry stored below is filed under the last page that
                                        // actually had data.
                                        bool flag13 = queryRequest.PagingId.GetValueOrDefault() > 0L && queryResponse.Messages.Count == 0;
                                        if (flag13)
                                        {
                                            queryRequest.PagingId = new long?(System.Linq.Enumerable.First<QueryInfoHolder2>(this._queryHistory, this.MatchesLastPage).queryResponse.PagingId);
                                            this._queryPage--;
                                        }
                                    }
                                    queryInfoHolder = System.Linq.Enumerable.FirstOrDefault<QueryInfoHolder2>(this._queryHistory, this.MatchesCurrentPage);
                                }
                                QueryInfoHolder2 queryInfoHolder3 = new QueryInfoHolder2();
                                queryInfoHolder3.queryRequest = queryRequest;
                                queryInfoHolder3.queryResponse = queryResponse;
                                queryInfoHolder3.queryPage = this._queryPage;
                                QueryInfoHolder2 queryInfoHolder2 = queryInfoHolder3;
                                List<QueryInfoHolder2> list = this._queryHistory;
                                bool flag14 = list == null;
                                if (flag14)
                                {
                                    // The history list is created on the first successful query if
                                    // it does not already exist.
                                    list = (this._queryHistory = new List<QueryInfoHolder2>());
                                }
                                List<QueryInfoHolder2> list2 = list;
                                // Replaces an older entry for the same page rather than adding a
                                // duplicate, so each page appears at most once in the history.
                                bool flag15 = queryInfoHolder != null;
                                if (flag15)
                                {
                                    list2.Remove(queryInfoHolder);
                                }
                                list2.Add(queryInfoHolder2);
                                List<ISerializableMessage> list3 = new List<ISerializableMessage>();
                                bool isAggregating = this.IsAggregating;
                                // In aggregating mode the new page is added after the messages
                                // already shown, instead of replacing them.
                                if (isAggregating)
                                {
                                    list3.AddRange(this.Messages);
                                }
                                list3.AddRange(queryResponse.Messages);
                                this.Messages = list3;
                                this.PagingText = queryInfoHolder2.ToString();
                            }
                            bool flag16 = this.Messages != null && Enumerable.Any<ISerializableMessage>(this.Messages);
                            if (flag16)
                            {
                                // Selecting the first message of the result triggers loading of
                                // its detail through the selection path.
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
                // Any exception clears the busy flag. The error dialog is shown through the
                // dispatcher because this code can resume off the UI thread after an await.
                this.IsQuerying = false;
                base.Dispatch(delegate
                {
                    this.DisplayErrorDialog(ex.GetExceptionChain(false));
                });
            }
        }
    }
}
