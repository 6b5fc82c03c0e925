/*
 * Filtering, paging and command logic for a queue device's message view. Message filters check
 * whether a message's identifier, correlation key or database key contains the matching query
 * text, ignoring case. Page filters accept only query responses tagged with the current page
 * number, or one or two pages behind it. Command handlers ask for confirmation, show a progress
 * bar in DeviceUIParams.ProgressBars, call the owner channel or IProxyHost, then remove the bar
 * and show any exception in an error dialog. The handlers share state through progressBarOn,
 * NotifyText, OperationStatusText and cancelOperation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Queue.Entity;
using Alrora.Share;

namespace Alrora.SystemDevice.QueueDevice
{
    public partial class QueueDeviceViewModel2 : ViewModelBase, IQueueDeviceUI
    {
        private static readonly ILogger logger =
            Alrora.Share.Logger.LogManager.GetLogger("QueueDeviceViewModel2");

        /// <summary>
        /// A null or empty identifier maps to -1 and never matches. For example, "ADT^A01" with
        /// query "a01" gives index 4, so it matches. An empty query gives index 0, so every message
        /// with an identifier matches.
        /// </summary>
        private bool FilterByMessageId(Message inMsg) => 
            (!string.IsNullOrEmpty(inMsg.MessageIdentifier)
                ? inMsg.MessageIdentifier.IndexOf(QueryParameterMessageId,
                    StringComparison.InvariantCultureIgnoreCase)
                : -1) >= 0;

        private static string MessageIdentifierSelector(Message inMsg) => inMsg.MessageIdentifier;

        private static string MessageIdentifierText(string text) => text;

        /// <summary>
        /// A null CorrelationKey makes the conditional chain yield null, which ?? turns into -1, so
        /// the message is excluded.
        /// </summary>
        private bool FilterByCorrelationKey(Message inMsg) => 
            (inMsg.CorrelationKey?.ToString().IndexOf(QueryParameterCorrId,
                StringComparison.InvariantCultureIgnoreCase) ?? -1) >= 0;

        private static string CorrelationKeySelector(Message inMsg) => inMsg.CorrelationKey.ToString();

        private static string CorrelationKeyText(string text) => text;

        /// <summary>
        /// MessageId is formatted with the invariant culture and matched as a substring. For
        /// example, query "12" matches 1234 and 5120.
        /// </summary>
        private bool FilterByDatabaseKey(Message inMsg) => inMsg.MessageId
            .ToString(CultureInfo.InvariantCulture)
            .IndexOf(QueryParameterDBKey, StringComparison.InvariantCultureIgnoreCase) >= 0;

        private static string DatabaseKeySelector(Message inMsg) =>
            inMsg.MessageId.ToString(CultureInfo.InvariantCulture);

        private static string DatabaseKeyText(string text) => text;

        /// <summary>
        /// These page filters keep only the responses for the current page _queryPage; older pages
        /// are dropped as stale.
        /// </summary>
        private bool DateFilter(QueryInfoHolder2 queryInfo) => queryInfo.queryPage == _queryPage;

        private bool LastDayFilter(QueryInfoHolder2 queryInfo) => queryInfo.queryPage == _queryPage;

        private bool LastHourFilter(QueryInfoHolder2 queryInfo) => queryInfo.queryPage == _queryPage;

        /// <summary>
        /// These two accept the responses that are one and two pages behind _queryPage.
        /// </summary>
        private bool LastDayMinusOneFilter(QueryInfoHolder2 queryInfo) => queryInfo.queryPage == _queryPage - 1;

        /// <summary>
        /// For example, with _queryPage at 5, LastDayMinusOneFilter accepts page 4 and this accepts
        /// page 3.
        /// </summary>
        private bool LastDayMinusTwoFilter(QueryInfoHolder2 queryInfo) => queryInfo.queryPage == _queryPage - 2;

        private bool MessageIdFilter(QueryInfoHolder2 queryInfo) => queryInfo.queryPage == _queryPage;

        private bool CorrelationKeyFilter(QueryInfoHolder2 queryInfo) => queryInfo.queryPage == _queryPage;

        /// <summary>
        /// Changes the response object in place by zeroing its match count.
        /// </summary>
        private static void ResetTotalMatches(QueryInfoHolder2 queryInfo)
        {
            queryInfo.queryResponse.TotalMatches = 0;
        }

        private bool MessageDatabaseKeyFilter(QueryInfoHolder2 queryInfo) => queryInfo.queryPage == _queryPage;

        /// <summary>
        /// The Task argument is not read. The handler only raises change notifications so that
        /// bindings to SelectedMessage and ReprocessAllHeader read their values again after a query
        /// is cleared.
        /// </summary>
        private void FilterEvent_OnQueryCleared(Task task)
        {
            RaisePropertyChanged("SelectedMessage");
            RaisePropertyChanged("ReprocessAllHeader");
        }

        /// <summary>
        /// These three date selectors all return the same history timestamp.
        /// </summary>
        private static DateTime CreationDateFilter(DeviceHistory dh) => dh.DateTime;

        private static DateTime StatusDateFilter(DeviceHistory dh) => dh.DateTime;

        private static DateTime RouteDateFilter(DeviceHistory dh) => dh.DateTime;

        /// <summary>
        /// MessageIdSelector and MessageKeySelector both return MessageId.
        /// </summary>
        private static long MessageIdSelector(Message inMsg) => inMsg.MessageId;

        private static long MessageKeySelector(Message inMsg) => inMsg.MessageId;

        private void LoadMore_Click(object parameter)
        {
            LoadMoreGenerator();
        }

        /// <summary>
        /// The load-more command is always enabled.
        /// </summary>
        private static bool CanLoadMore(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Each call flips IsAggregating, so two calls return it to its starting value.
        /// </summary>
        private void Aggregate_Click(object parameter)
        {
            IsAggregating = !IsAggregating;
        }

        private static bool CanAggregate(object parameter)
        {
            return true;
        }

        private void Copy_Click(object parameter)
        {
            this.CopyHandler();
        }

        private void ViewMessage_Click(object parameter)
        {
            OpenQueueMessageDialog(SelectedMessage);
        }

        /// <summary>
        /// Viewing is enabled only while a message is selected.
        /// </summary>
        private bool CanViewMessage(object p) => SelectedMessage != null;

        /// <summary>
        /// This is an async void event handler, so both branches catch their own exceptions. The
        /// multi-message path is tried first, and the single Message path is used only when
        /// Messages is null or empty.
        /// </summary>
        private async void Queue_Click(object sender, RoutedEventArgs e)
        {
            var md = new QueueMessageDialog(this, false) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            if (md.ShowDialog() != true)
                return;

            // The flag is cleared before the loop so a cancel from an earlier run does not stop
            // this one at once.
            cancelOperation = false; //cancel pressed on previous queue operation status window
            if (md.Messages != null && md.Messages.Any())
            {
                try
                {
                    var cnt = md.Messages.Count;
                    var idx = 0;
                    // ToList takes a snapshot, so the loop walks a fixed list.
                    foreach (var msg in md.Messages.ToList())
                    {
                        // ConfigureAwait(false) lets the code after this await continue on a
                        // thread other than the UI thread.
                        await
                            QueueHL7MessageAsync(new HL7Message(msg.Data)).ConfigureAwait(false);
                        // Progress is reported every tenth message. With 25 messages the text
                        // shows 10/25 and 20/25, and the last five pass silently.
                        if (++idx%10 == 0)
                        {
                            OperationStatusText =
                                $"Queueing...{idx.ToString(CultureInfo.InvariantCulture)}/{cnt.ToString(CultureInfo.InvariantCulture)}";
                        }
                        // Cancel is checked only after the current message has been queued, so
                        // that message is always sent.
                        if (cancelOperation)
                        {
                            OperationStatusText = string.Empty;
                            break;
                        }
                    }
                    OperationStatusText = string.Empty;
                    // Streams are closed after a normal finish or a cancel, but not when an
                    // exception is thrown.
                    md.CloseStreams();
                }
                catch (Exception ex)
                {
                    DisplayErrorDialog($"Queueing operation failed: {ExtensionMethods.GetExceptionChain(ex, false)}");
                }
            }
                //this is the legacy way to queue.  Maintain until we remove that feature from the UI
            else if (md.Message != null)
            {
                try
                {
                    // The busy cursor is restored in finally, whether queueing succeeds or fails.
                    Mouse.OverrideCursor = Cursors.AppStarting;
                    await QueueHL7MessageAsync(md.Message);
                }
                catch (Exception ex)
                {
                    DisplayErrorDialog($"Queueing operation failed: {ex.Message}");
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }
        
        /// <summary>
        /// Wraps the message in a context with no channel, marks it as manual input with queue type
        /// code "Q", and queues it to this device's key through the owner channel.
        /// </summary>
        internal async Task QueueHL7MessageAsync(object inmsg)
        {
            var outbound = MessageContext.CreateFrom((MessageChannel)null, inmsg);
            outbound.MessageSource = "Manual Input";
            outbound.QueueTypeCode = "Q";

            await _deviceUIParams.OwnerChannel.QueueMessageAsync(DeviceEntity.DeviceKey, outbound);
        }

        /// <summary>
        /// A progress bar is created up front but shown only after the user confirms. If the device
        /// is paused here, restart is passed on so the purge can resume it.
        /// </summary>
        private async Task PurgeQueues()
        {
            ProgressBar progressBar = WPFHelpers.CreateIndeterminateProgressBar();
            try
            {
                YesDialog yd = new YesDialog();
                yd.MessageText = "Warning! This will purge all messages from the queue and reset the statistics counters. This operation cannot be undone! Continue?";
                yd.Title = "Purge?";

                if (yd.ShowDialog() != true)
                    return;

                // A pause is asked for only when the channel is running and this device is in the
                // Running state.
                DeviceState ds = DeviceUIParams.OwnerChannel.GetDeviceState(DeviceUIParams.DeviceKey);
                bool restart = false;
                if (DeviceUIParams.OwnerChannel.IsChannelRunning && ds == DeviceState.Running)
                {
                    if (MessageDialog.ShowFormat("Pause?", false, MessageDialogStyle.YesNo,
                            "This channel is currently running. The queue device must be paused before purging can continue. Continue?") !=
                        true) return;

                    // Pausing sets restart to true so PurgeMessagesAsync knows the device was
                    // running before the purge.
                    await DeviceUIParams.OwnerChannel.SetDeviceStateAsync(DeviceUIParams.DeviceKey, DeviceState.Paused);
                    restart = true;
                }

                // The bar is added only after all confirmations, so an early return leaves nothing
                // to remove.
                DeviceUIParams.ProgressBars.Add(progressBar);
                NotifyText = "Purge in progress...";
                // The purge covers QueueType.All with 0 as the second argument.
                await
                    PurgeMessagesAsync(new List<QueueType> {QueueType.All}, 0,
                        restart);

                DeviceUIParams.ProgressBars.Remove(progressBar);
            }
            catch (Exception ex)
            {
                // Contains is checked because the exception may have been thrown before the bar
                // was added.
                if (DeviceUIParams.ProgressBars.Contains(progressBar))
                    DeviceUIParams.ProgressBars.Remove(progressBar);

                DisplayErrorDialog(ex);
            }
        }

        private async void GroupCopy_Click(object parameter)
        {
            // The command parameter is the destination queue container. Any other type makes the
            // handler do nothing.
            QueueInfoContainer destContainer = parameter as QueueInfoContainer;
            if (destContainer != null)
            {
                YesDialog yd = new YesDialog
                {
                    MessageText = $"Copy selected message(s) to {destContainer.Name}?",
                    Title = "Copy Message(s)?"
                };

                if (yd.ShowDialog().GetValueOrDefault(false) != true)
                    return;

                // The bar is added before the try block so that the finally block can always
                // remove it and reset progressBarOn and NotifyText.
                FrameworkElement copyPB = DeviceUIParams.ProgressBars.AddWithReturn<FrameworkElement>(WPFHelpers.CreateIndeterminateProgressBar());
                try
                {
                    progressBarOn = true;
                    // Only the MessageIds of the current selection are sent to the proxy.
                    var selected = SelectedMessages.Cast<Message>().Select(em => em.MessageId).ToList();

                    var proxy = ServiceProvider.GetInstance<IProxyHost>();
                    // If no IProxyHost is registered, nothing is copied and no error is shown.
                    if (proxy != null)
                    {
                        NotifyText = "Copying Messages...";
                        await proxy.CopyMessagesToQueueAsync(_deviceUIParams.DeviceKey, selected, destContainer.Key);
                    }
                }
                catch (Exception ex)
                {
                    DisplayErrorDialog(ex);
                }
                finally
                {
                    DeviceUIParams.ProgressBars.Remove(copyPB);
                    progressBarOn = false;
                    NotifyText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Follows the same confirm, progress and finally flow as GroupCopy_Click, but asks the
        /// proxy to move the selected messages to the destination queue name instead of copying
        /// them.
        /// </summary>
        private async void ChangeQueueName_Click(object parameter)
        {
            QueueInfoContainer destContainer = parameter as QueueInfoContainer;
            if (destContainer != null)
            {
                YesDialog yd = new YesDialog
                {
                    MessageText = $"Change selected messages' queue name to {destContainer.Name}?",
                    Title = "Change Queue Name?"
                };

                if (yd.ShowDialog().GetValueOrDefault(false) != true)
                    return;

                FrameworkElement mbc = DeviceUIParams.ProgressBars.AddWithReturn<FrameworkElement>(WPFHelpers.CreateIndeterminateProgressBar());
                try
                {
                    progressBarOn = true;
                    var selectedQueueMessages = SelectedMessages.Cast<Message>().Select(em => em.MessageId).ToList();
                    var proxy = ServiceProvider.GetInstance<IProxyHost>();

                    // As with copying, a missing proxy leaves the messages unchanged and shows no
                    // error.
                    if (proxy != null)
                    {
                        NotifyText = "Changing Queue Names...";
                        await proxy.ChangeMessageQueueNamesAsync(_deviceUIParams.DeviceKey, selectedQueueMessages,
                            destContainer.Key);
                    }
                }
                catch (Exception ex)
                {
                    DisplayErrorDialog(ex);
                }
                finally
                {
                    DeviceUIParams.ProgressBars.Remove(mbc);
                    progressBarOn = false;
                    NotifyText = string.Empty;
                }
            }
        }
    }
}
