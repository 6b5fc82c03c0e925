/*
 * Command handlers and helpers for a queue device view model: CanExecute predicates that disable
 * commands while a query, purge or export runs, and handlers that reload, reprocess, purge, export
 * or inspect queued messages. A message's latest processing result is found by ordering its
 * ProcessingHistory by DateTime and taking the last entry, with the original serialized text or
 * Object used when there is no history. Most predicates share the IsQuerying and IsPurging flags.
 * Export and copy predicates share IsExportOrCopyInProgress, which OnExportOrCopyCompleted resets.
 * Query filters match each field by case-insensitive substring against QueryParameter properties,
 * which ClearQueryAndReloadMessages empties before a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using Alrora.Core;
using Alrora.Queue.Entity;
using Alrora.Device;
using Alrora.MessageViewers;
using Alrora.Share;
using System.Text;
using Alrora.Share.Entity;

namespace Alrora.SystemDevice.QueueDevice
{
	public partial class QueueDeviceViewModel2 : ViewModelBase, IQueueDeviceUI
	{
		#region Properties

		/// <summary>
		/// Raises PropertyChanged only when the value actually changes, so assigning the same value
		/// again does not notify bindings.
		/// </summary>
		public bool IsAggregating
		{
			get
			{
				return this._isAggregating;
			}
			set
			{
				if (this._isAggregating != value)
				{
					this._isAggregating = value;
					RaisePropertyChanged(nameof(this.IsAggregating));
				}
			}
		}

		#endregion Properties

		/// <summary>
		/// Copies the original serialized text and ignores any processing history; the text is
		/// supplied to CopyStringToClipboardAsync through a lambda.
		/// </summary>
		private async Task CopyOriginalMessageToClipboardAsync(Message message)
		{
			await CopyStringToClipboardAsync(message, () =>
			{
				return message.OriginalSerializedMessage;
			});
		}

		/// <summary>
		/// Copies the text rebuilt from the latest processing entry, or the original serialized
		/// text when history is empty. Example: entries dated 10:00 and 09:00, stored in that
		/// order, yield the 10:00 entry's text.
		/// </summary>
		private async Task CopyProcessedMessageToClipboardAsync(Message message)
		{
			await CopyStringToClipboardAsync(message, () =>
			{
				if (message.ProcessingHistory.Any())
				{
					// History entries are not assumed to be stored in time order; sorting by
					// DateTime makes the last entry the most recent processing result.
					var lastHistory = message.ProcessingHistory.OrderBy(history => history.DateTime).LastOrDefault();
					// The list is non-empty here, but its last element can itself be null, which
					// falls through to the original text.
					if (lastHistory != null)
					{
						return lastHistory.ReconstructMessageText();
					}
				}

				return message.OriginalSerializedMessage;
			});
		}

		/// <summary>
		/// Clears the cached object and processing history of every item in Messages with the same
		/// MessageId, then refreshes the default collection view through Dispatch so the list
		/// redraws.
		/// </summary>
		private void ResetMessageCache(Message message)
		{
			if (message == null)
			{
				return;
			}

			// Messages holds ISerializableMessage items; Cast throws InvalidCastException if any
			// of them is not a Message.
			var matchingMessages = from queued in Messages.Cast<Message>()
					 where message.MessageId == queued.MessageId
					 select queued;

			foreach (var matching in matchingMessages)
			{
				matching.ClearMessageObject();
				matching.ProcessingHistory.Clear();
			}

			Dispatch(() =>
			{
				CollectionViewSource.GetDefaultView(Messages)?.Refresh();
			});
		}

		/// <summary>
		/// Returns the latest history entry's OutboundObject, or Object when there is no history. A
		/// null OutboundObject is returned as null and does not fall back to Object. An exception
		/// raised while reading it becomes the returned object instead of propagating.
		/// </summary>
		private object GetOutboundObject(Message message)
		{
			if (!message.ProcessingHistory.Any())
			{
				return message.Object;
			}

			var lastHistory = message.ProcessingHistory.OrderBy(it => it.DateTime).LastOrDefault();

			try
			{
				if (lastHistory != null)
				{
					return lastHistory.OutboundObject;
				}

				return message.Object;
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		/// <summary>
		/// Text counterpart of GetOutboundObject. An exception from ReconstructMessageText is
		/// returned as its Message string. A null message still throws, because that happens before
		/// the try.
		/// </summary>
		private string GetOutboundMessageText(Message message)
		{
			if (!message.ProcessingHistory.Any())
			{
				return message.OriginalSerializedMessage;
			}

			var lastHistory = message.ProcessingHistory.OrderBy(it => it.DateTime).LastOrDefault();

			try
			{
				if (lastHistory != null)
				{
					return lastHistory.ReconstructMessageText();
				}

				return message.OriginalSerializedMessage;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Shows the selected entry's events and fills the in/out viewers. The message Object is
		/// the input. The output is the OutboundObject of the earliest entry sharing the selected
		/// entry's Grouping, or Object when that is null.
		/// </summary>
		private void ShowSelectedProcessingHistory(Message message)
		{
			if (message == null)
			{
				return;
			}

			if (message.SelectedProcessingHistory == null)
			{
				return;
			}

			var selectedHistory = message.SelectedProcessingHistory;
			ProcessingHistoryEvents = selectedHistory.Events;

			// Entries of the same run (the same Grouping as the selected entry) are matched, and the
			// earliest of them supplies the outbound view.
			var matchingHistory = from it in message.ProcessingHistory
					  where it.Grouping == selectedHistory.Grouping
					  select it;

			var firstHistory = matchingHistory.OrderBy(it => it.DateTime).FirstOrDefault();
			// The selected entry shares its own Grouping, so this branch is reached only when it
			// is no longer in ProcessingHistory. The message's cache is then reset instead of
			// updating the viewers.
			if (firstHistory == null)
			{
				ResetMessageCache(message);
				return;
			}

			InOutViewers.InMessage = message.Object;
			InOutViewers.OutMessage = firstHistory.OutboundObject ?? message.Object;
		}

		/// <summary>
		/// Because this is async void, callers cannot await the reprocessing. A null list is
		/// ignored.
		/// </summary>
		public async void ReprocessMessages(List<Message> messages)
		{
			if (messages == null)
			{
				return;
			}

			await ReprocessMessageAsync(messages);
		}

		/// <summary>
		/// Clears the keyword filter, the selection and the list, and loads messages with
		/// GetMessagesAsync(0, 0). Every loaded message is then made both selected and listed, and
		/// all of them are reprocessed.
		/// </summary>
		public async void ReprocessAllMessages(QueueType status)
		{
			QueryParameterKeywords = string.Empty;
			SelectedMessages.Clear();
			Messages.Clear();
			var messages = await GetMessagesAsync(0, 0);
			if (messages != null)
			{
				SelectedMessages = messages.ToList();
				Messages = messages.Cast<ISerializableMessage>().ToList();
				await ReprocessMessageAsync(SelectedMessages);
			}
		}

		/// <summary>
		/// ConfigureAwait(false) lets any continuation after the purge run without returning to the
		/// captured UI context.
		/// </summary>
		public async Task PurgeMessagesAsync(List<Message> messages)
		{
			await PurgeAllMessagesAsync(messages).ConfigureAwait(false);
		}

		#region Get Messages

        /// <summary>
        /// Empties all five query filters, the selection, the list and both viewers before
        /// requerying, so nothing from the previous result stays shown.
        /// </summary>
        private void ClearQueryAndReloadMessages()
        {
            QueryParameterKeywords = string.Empty;
            QueryParameterExamId = string.Empty;
            QueryParameterPatientId = string.Empty;
            QueryParameterAccountNumber = string.Empty;
            QueryParameterMessageType = string.Empty;
            SelectedMessages.Clear();
            Messages.Clear();
            InOutViewers.InMessage = null;
            InOutViewers.OutMessage = null;
            QueryForMessagesAsync(true);
        }

		#endregion Get Messages

        #region Commands

        /// <summary>
        /// Creates the RelayCommand on first read and reuses it afterwards; the other command
        /// properties here follow the same pattern.
        /// </summary>
        public ICommand HistoricalMessageCountCommand
        {
            get
            {
                return this._historicalMessageCountCommand ?? (_historicalMessageCountCommand = new RelayCommand(ShowHistoricalMessageCountExecute, HistoricalMessageCountCanExecute));
            }
        }

        /// <summary>
        /// Does nothing when ServiceProvider returns no IProxyHost.
        /// </summary>
        private void ShowHistoricalMessageCount()
        {
            var proxyHost = ServiceProvider.GetInstance<IProxyHost>();
            if (proxyHost != null)
            {
                proxyHost.ShowHistoricalMessageCountDialog(_deviceUIParams.DeviceKey);
            }
        }

        public ICommand ToggleAggregateModeCommand
        {
            get
            {
                return this._toggleAggregateModeCommand ?? (_toggleAggregateModeCommand = new RelayCommand(ToggleAggregateModeExecute, ToggleAggregateModeCanExecute));
            }
        }

        public ICommand GenerateSslCertificateCommand
        {
            get
            {
                return this._generateSslCertificateCommand ?? (_generateSslCertificateCommand = new RelayCommand(GenerateSslCertificateExecute, GenerateSslCertificateCanExecute));
            }
        }

        /// <summary>
        /// Requires a process running as local admin. It then creates a self-signed PFX with
        /// subject CN=Alrora_Queue_ plus the device key, valid from seven days ago to twenty years
        /// ahead and protected by a new GUID string. The finally block resets the cursor on every
        /// path, including the early return.
        /// </summary>
        private void GenerateSslCertificate()
        {
            try
            {
                if (!WPFHelpers.IsRunningAsLocalAdmin())
                {
                    MessageDialog.Show("The client application must be running with elevated priviliges "
                        + "on the same machine as the Alrora service to be able to generate valid certificates.", "Elevated Privileges Required", false, MessageDialogStyle.Ok);
                    return;
                }

                Mouse.OverrideCursor = Cursors.Wait;

                var password = Guid.NewGuid().ToString();

                var certificateBytes = Certificate.CreateSelfSignCertificatePfx(
                    string.Format("CN=Alrora_Queue_{0}", DeviceUIParams.DeviceKey),
                        DateTime.Now.AddDays(-7), DateTime.Now.AddYears(20), password);
                // An exception before this point leaves the password and certificate already on
                // Config unchanged.
                Config.X509Password = password;
                Config.SslCertificateBytes = certificateBytes;
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public ICommand ShowHexViewerCommand
        {
            get
            {
                return this._showHexViewerCommand ?? (_showHexViewerCommand = new RelayCommand(ShowHexViewerExecute, ShowHexViewerCanExecute));
            }
        }

        /// <summary>
        /// Shows the original serialized text as UTF-8 bytes, labelled with the message id and the
        /// plugin class name, or empty when MessageData is null. A parameter that is not a Message
        /// is ignored.
        /// </summary>
        private void ShowHexViewer(object parameter)
        {
            try
            {
                var message = parameter as Message;
                if (message != null)
                {
                    var hexViewer = new HexViewer(Encoding.UTF8.GetBytes(message.OriginalSerializedMessage))

                    {
                        Owner = Application.Current.MainWindow,
                        StatusLabel1 = message.MessageId.ToString(),
                        StatusLabel2 = message.MessageData != null ? message.MessageData.PluginClassName : string.Empty
                    };
                    hexViewer.Show();
                }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

		#endregion Commands

        /// <summary>
        /// The Task argument is not read; each call starts a fresh query with the arguments true
        /// and false.
        /// </summary>
        private Task RequeryMessages(Task task)
        {
            return QueryForMessagesAsync(true, false);
        }

        private void RefreshServerChannels()
        {
            GetServerChannels();
        }

        private bool IsOwnerChannel(Channel channel)
		{
			// The owner channel of _deviceUIParams is read without a null check. HasOwnerChannel is
			// the guard for this.
			return channel.ChannelKey == _deviceUIParams.OwnerChannel.ChannelKey;
		}

		private bool IsCurrentDevice(Alrora.Share.Entity.Device device)
		{
			return device.DeviceKey == _deviceUIParams.DeviceKey;
		}

		/// <summary>
		/// Copies the view-wide ProcessingHistorySortedAsc choice onto a single message.
		/// </summary>
		private void ApplyProcessingHistorySortOrder(Message message)
		{
            message.ProcessingHistorySortAsc = ProcessingHistorySortedAsc;
		}

		private void SetPendingFlag(object parameter)
		{
			fq = true;
		}

        private static bool AlwaysCanExecute(object parameter)
        {
            return true;
        }

        private void QueryMessages(object parameter)
		{
            QueryForMessagesAsync();
		}

		private bool CanQueryMessages(object parameter)
		{
            return !IsQuerying && !IsPurging;
		}

        private void OnFirstAction(object parameter)
		{
			ExportAllMessagesWithDefaults();
		}

		/// <summary>
		/// Besides the busy flags, this command stays disabled until HasSelectedMessages reports a
		/// selection.
		/// </summary>
		private bool CanRunFirstAction(object parameter)
		{
            return !IsQuerying && !IsPurging && HasSelectedMessages();
		}

        private void OnSecondAction(object parameter)
		{
			ExportQueryMessagesWithDefaults();
		}

		private bool CanRunSecondAction(object parameter)
		{
			return !IsQuerying && !IsPurging && HasSelectedMessages();
		}

        private void OnThirdAction(object parameter)
		{
			RefreshServerChannelList();
		}

        private static bool AlwaysCanExecuteSecond(object parameter)
		{
			return true;
		}

        /// <summary>
        /// Flips the sort direction and requeries at once. CanToggleSortOrder limits this to the
        /// Messages view while idle.
        /// </summary>
        private void ToggleSortOrder(object parameter)
		{
			IsSortedDescending = !IsSortedDescending;
			QueryForMessagesAsync();
		}

		private bool CanToggleSortOrder(object parameter)
		{
			return QueueView == QueueView.Messages && !IsQuerying && !IsPurging;
		}

        /// <summary>
        /// Requeries with false as the first argument, unlike ClearQueryAndReloadMessages, which
        /// passes true.
        /// </summary>
        private void ToggleIncludeCount(object parameter)
        {
            QueryIncludeCount = !QueryIncludeCount;
            QueryForMessagesAsync(false);
        }

		private bool CanToggleIncludeCount(object parameter)
		{
            return QueueView == QueueView.Messages && !IsQuerying && !IsPurging;
		}

        private bool CanRunQueryAction(object parameter)
        {
            return !IsQuerying && !IsPurging;
        }

        /// <summary>
        /// Enabled only when exactly one message is selected; zero or several disable it.
        /// </summary>
        private bool CanRunOnSingleSelection(object parameter)
        {
            return SelectedMessages != null && SelectedMessages.Count == 1 && !IsQuerying && !IsPurging;
        }

		private bool CanRunOnSingleSelectionSecond(object parameter) 
		{
            return SelectedMessages != null && SelectedMessages.Count == 1 && !IsQuerying && !IsPurging;
		}

        private void ReprocessSelectedMessages(object parameter)
        {
            ReprocessMessages(SelectedMessages);
        }

		/// <summary>
		/// The command parameter must also pass IsTextCellContextMenu, not just the idle check.
		/// </summary>
		private bool CanReprocessSelectedMessages(object parameter)
		{
            return IsTextCellContextMenu(parameter) && !IsQuerying && !IsPurging;
		}

		private bool CanPurgeSelectedMessages(object parameter)
		{
			return !IsQuerying && !IsPurging;
		}

		private void PurgeSelectedMessages(object parameter)
		{
			PurgeMessagesAsync(SelectedMessages);
		}

        private bool CanPurge(object parameter)
        {
            return !IsQuerying && !IsPurging;
        }

        private void Purge(object parameter)
        {
            BeginPurgeQueues();
        }

        private bool CanRunIdleAction(object parameter)
        {
            return !IsQuerying && !IsPurging;
        }

        private bool CanRunIdleActionSecond(object parameter)
        {
            return !IsQuerying && !IsPurging;
        }

        private static bool AlwaysCanExecuteThird(object parameter)
		{
			return true;
		}

        private static bool AlwaysCanExecuteFourth(object parameter)
        {
            return true;
        }

        /// <summary>
        /// GetOwnerChannelName and IsOwnerChannel read OwnerChannel without checking for null, so
        /// this test has to come first.
        /// </summary>
        private static bool HasOwnerChannel(IDeviceUIParams parameters)
		{
			return parameters.OwnerChannel != null;
		}

		private static string GetOwnerChannelName(IDeviceUIParams parameters)
		{
			return parameters.OwnerChannel.ChannelName;
		}

		/// <summary>
		/// A null or empty selection disables export, as does an export or copy already running.
		/// </summary>
		private bool CanExportSelectedMessages(object parameter)
		{
            return !IsExportOrCopyInProgress && SelectedMessages != null && SelectedMessages.Any();
		}

		private static long GetMessageId(Message message)
		{
			return message.MessageId;
		}

		private bool CanExport(object parameter) 
		{
			return !IsExportOrCopyInProgress;
		}

		/// <summary>
		/// Passes true as the third argument only when the parameter's string form is exactly "1";
		/// null or any other value gives false.
		/// </summary>
		private void ExportMessageObjects(object parameter) 
		{
			ExportAllMessagesWithDefaults(null, true, parameter != null && parameter.ToString() == "1");
		}

		private bool CanOpenInHL7Spy(object parameter) 
		{
            // Checks the export or copy progress flag (its field, not the property) and whether
            // HL7Spy is installed.
            return !_isExportOrCopyInProgress && HL7SpyHelper.IsHL7SpyInstalled;
		}

		private bool CanCopy(object parameter) 
		{
			return !IsExportOrCopyInProgress;
		}

		private static long GetMessageIdKey(Message message) 
		{
			return message.MessageId;
		}

		private bool CanExportStyled(object parameter) 
		{
			return !IsExportOrCopyInProgress;
		}

		private void ExportStyledMessageObjects(object parameter) 
		{
			ExportQueryMessagesWithDefaults(null, true, parameter != null && parameter.ToString() == "1");
		}

		private bool CanSendToHL7Spy(object parameter) 
		{
			return !IsExportOrCopyInProgress && HL7SpyHelper.IsHL7SpyInstalled;
		}

		/// <summary>
		/// Shows the exception chain when the task faulted. It then clears the status text and busy
		/// flag on every outcome, so the export and copy commands enable again even after a failure
		/// or cancellation.
		/// </summary>
		private void OnExportOrCopyCompleted(Task task)
		{
			if (task.Exception != null)
			{
				DisplayErrorDialog(task.Exception.GetExceptionChain());
			}

			OperationStatusText = string.Empty;
			IsExportOrCopyInProgress = false;
		}

		/// <summary>
		/// Case-insensitive substring match: keywords "ORU Lab" match the filter "lab". Null or
		/// empty keywords never match, but an empty filter matches any non-empty value, because
		/// IndexOf of an empty string returns 0. The other four Matches methods follow the same
		/// rule.
		/// </summary>
		private bool KeywordsMatch(Message message)
		{
			return !string.IsNullOrEmpty(message.Keywords) && message.Keywords.IndexOf(QueryParameterKeywords, StringComparison.InvariantCultureIgnoreCase) >= 0;
		}

		/// <summary>
		/// Returns the field unchanged; each Select companion below passes its string through
		/// as-is.
		/// </summary>
		private static string GetKeywords(Message message)
		{
			return message.Keywords;
		}

		private static string SelectKeywords(string value)
		{
			return value;
		}

		private bool ExamIdMatches(Message message)
		{
			return !string.IsNullOrEmpty(message.ExamId) && message.ExamId.IndexOf(QueryParameterExamId, StringComparison.InvariantCultureIgnoreCase) >= 0;
		}

		private static string GetExamId(Message message)
		{
			return message.ExamId;
		}

		private static string SelectExamId(string value)
		{
			return value;
		}

		private bool PatientIdMatches(Message message)
		{
			return !string.IsNullOrEmpty(message.PatientId) && message.PatientId.IndexOf(QueryParameterPatientId, StringComparison.InvariantCultureIgnoreCase) >= 0;
		}

		private static string GetPatientId(Message message)
		{
			return message.PatientId;
		}

		private static string SelectPatientId(string value)
		{
			return value;
		}

		private bool AccountNumberMatches(Message message)
		{
			return !string.IsNullOrEmpty(message.AccountNumber) && message.AccountNumber.IndexOf(QueryParameterAccountNumber, StringComparison.InvariantCultureIgnoreCase) >= 0;
		}

		private static string GetAccountNumber(Message message)
		{
			return message.AccountNumber;
		}

		private static string SelectAccountNumber(string value)
		{
			return value;
		}

		private bool MessageTypeMatches(Message message)
		{
			return !string.IsNullOrEmpty(message.MessageType) && message.MessageType.IndexOf(QueryParameterMessageType, StringComparison.InvariantCultureIgnoreCase) >= 0;
		}

		private static string GetMessageType(Message message)
		{
			return message.MessageType;
		}

		private static string SelectMessageType(string value)
		{
			return value;
		}
	}
}
