/*
 * Backs a WPF event-viewer screen. It turns the selected application server, channel, device,
 * severity, date range and text filters into an EventQueryRequest, sends it through the selected
 * server's proxy, and publishes the returned page of up to 1000 events through change-notifying
 * properties. Most filter setters start a fresh query themselves, while the text filters and
 * custom dates wait for GetEventsCommand. Paging runs on a static list of paging ids shared by all
 * instances: ReadQueryParameters resets, rewinds or reads that list before each request, and
 * QueryForEvents appends the reply's id after it. The same view model clears events on the server
 * and exports every page to a text file by stepping that same paging state forward.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
	public class EventViewerViewModel : ViewModelBase
	{
		// Keep a list of query ids for paging purposes
		public static readonly List<int> m_QueryHistory = new List<int>();
		/// <summary>
		/// Source of the selected server, whose Proxy carries every query and clear request and
		/// whose ProgressBars list shows export progress.
		/// </summary>
		private readonly MainWindowVm m_MainWindowVm;

		/// <summary>
		/// True only while a query awaits the proxy. It blocks re-entry into QueryForEvents and
		/// disables GetEventsCommand.
		/// </summary>
		private bool m_IsQuerying;
		private RelayCommand m_PreviousQueryCommand;
		private RelayCommand m_NextQueryCommand;
		private RelayCommand m_OpenLogFolderCommand;
		private RelayCommand m_GetEventsCommand;

		private List<EventHistory> m_Events;
		private EventHistory m_SelectedEvent;

		private List<string> m_SeveritiesWithAll;

		private List<string> m_Severities;

		private string m_NotifyText;
		/// <summary>
		/// Starts empty rather than null so ReadQueryParameters can call IsNullOrEmpty and Trim
		/// before the user types anything.
		/// </summary>
		private string m_FilterEventId = String.Empty;
		private string m_FilterEvent = String.Empty;
		

		private ApplicationServer m_SelectedApplicationServer;
		private DateRangesWithCustom m_SelectedDateRange;
		private DateTime m_CustomDateRangeStart;
		private DateTime m_CustomDateRangeEnd;
		private ChannelVm m_SelectedChannel;
		private DeviceVm m_SelectedDevice;
		private string m_SelectedSeverity;

		/// <summary>
		/// Requires mainWindowVm.SelectedServer to be set. While SuspendQuerying is true, every
		/// setter's QueryForEvents call returns at once; SelectedChannel also pushes its AllDevice
		/// into SelectedDevice. No query runs once querying resumes here.
		/// </summary>
		public EventViewerViewModel(MainWindowVm mainWindowVm)
		{
			m_MainWindowVm = mainWindowVm;

			// Set an initial query range
			SuspendQuerying = true;
			// With EndDate adding one day, these defaults make a Custom query cover three whole
			// local days: two days before today through the end of today.
			CustomDateRangeStart = DateTime.Now.Date.AddDays(-2);
			CustomDateRangeEnd = DateTime.Now.Date;
			SelectedDateRange = DateRangesWithCustom.Today;
			SelectedSeverity = "Info";
			SelectedApplicationServer = mainWindowVm.SelectedServer.AllApplicationServer;
			SelectedChannel = mainWindowVm.SelectedServer.AllChannel;
			SuspendQuerying = false;
		}

		public MainWindowVm MainWindowVm
		{
			get { return m_MainWindowVm; }
		}

		/// <summary>
		/// Always enabled. With two or fewer history entries it falls back to reloading the first
		/// page.
		/// </summary>
		public ICommand PreviousQueryCommand
		{
			get
			{
				return m_PreviousQueryCommand ??
					   (m_PreviousQueryCommand =
						new RelayCommand(p => QueryForEvents(false, false), p => true));
			}
		}

		/// <summary>
		/// Enabled only when the current page holds exactly 1000 events, the page size requested in
		/// ReadQueryParameters. A shorter page means nothing follows it.
		/// </summary>
		public ICommand NextQueryCommand
		{
			get
			{
				return m_NextQueryCommand ??
					   (m_NextQueryCommand =
						new RelayCommand(p => QueryForEvents(false, true), p => Events != null && Events.Count == 1000));
			}
		}

		public ICommand OpenLogFolderCommand
		{
			get
			{
				return m_OpenLogFolderCommand ??
					   (m_OpenLogFolderCommand =
						new RelayCommand(p => Process.Start(AssemblyResolver.LogDirectory), p => true));
			}
		}

		public ICommand GetEventsCommand
		{
			get
			{
				return m_GetEventsCommand ??
					   (m_GetEventsCommand =
						new RelayCommand(p => QueryForEvents(true, false), p => !m_IsQuerying));
			}
		}

		/// <summary>
		/// Returns without a request when suspended, already querying, or the server isn't loaded.
		/// ExportEvents awaits it, while the property setters fire it without awaiting. Any
		/// exception, including one from building the request, goes to DisplayErrorDialog, and the
		/// finally block always clears m_IsQuerying.
		/// </summary>
		public async Task QueryForEvents(bool isNewQuery, bool isForwardQuery)
		{
			if (SuspendQuerying || m_IsQuerying || !MainWindowVm.SelectedServer.IsLoaded)
				return;

			try
			{

				// Building the request also moves the paging history, before anything is sent.
				var eventQueryRequest = ReadQueryParameters(isNewQuery, isForwardQuery);

				NotifyText = "Querying...";

				m_IsQuerying = true;

				var result = await MainWindowVm.SelectedServer.Proxy.QueryEventsAsync(eventQueryRequest);
				// A null reply leaves Events and SelectedEvent unchanged and appends nothing to
				// the history.
				if (result == null)
					return;

				Events = result.Events;
				// A missing paging id is stored as 0, which forward paging reads as having no id
				// to continue from.
				m_QueryHistory.Add(result.PagingId.GetValueOrDefault());

				NotifyText = Events.Any() ? String.Empty : "No Events";

				// Null when the page is empty.
				SelectedEvent = Events.FirstOrDefault();
			}
			catch (Exception exc)
			{
				DisplayErrorDialog(exc);
			}
			finally
			{
				m_IsQuerying = false;
			}
		}

		/// <summary>
		/// Requires non-null SelectedChannel and SelectedDevice, and a SelectedSeverity that
		/// Enum.Parse maps to an EventSeverity member. A null key leaves that dimension unfiltered.
		/// </summary>
		private EventQueryRequest ReadQueryParameters(bool isNewQuery, bool isForwardQuery)
		{
			var eventQueryRequest = new EventQueryRequest
			{
				Count = 1000,
				ApplicationServerKey = SelectedApplicationServer != null && !SelectedApplicationServer.IsAllApplicationServer
					? SelectedApplicationServer.ApplicationServerKey
					: (Guid?)null,
				Severity = (EventSeverity)Enum.Parse(typeof(EventSeverity), SelectedSeverity),
				Event = FilterEvent.Trim(),
				ChannelKey = !SelectedChannel.ChannelEntity.IsAllChannel
					? SelectedChannel.ChannelKey
					: (Guid?)null,
				DeviceKey = !SelectedDevice.IsAllDevice
					? SelectedDevice.DeviceKey
					: (Guid?)null,
				StartRange = StartDate,
				EndRange = EndDate
			};

			int eventId;
			// Text that doesn't parse, such as "12a", silently drops the event-id filter instead
			// of failing the query.
			if (!String.IsNullOrEmpty(FilterEventId) && Int32.TryParse(FilterEventId, out eventId))
			{
				eventQueryRequest.EventId = eventId;
			}

			if (!isNewQuery)
			{
				if (isForwardQuery)
				{
					// After a new query the history is [0, p1], so Next sends p1. If the last
					// stored id is 0, no PagingId is sent and the first page comes back.
					if (m_QueryHistory.Last() != 0)
						eventQueryRequest.PagingId = m_QueryHistory.Last();
				}
				else
				{
					// On page 3 the history is [0,p1,p2,p3]. prevIndex is 1, so p1 is sent and
					// entries 3 and 2 are removed, leaving [0,p1]. The reply appends p2 again,
					// giving page 2. On page 2 the history is [0,p1,p2], so paging id 0 is sent
					// and only [0] remains.
					if (m_QueryHistory.Count > 2)
					{
						var prevIndex = m_QueryHistory.Count - 3;
						eventQueryRequest.PagingId = m_QueryHistory[prevIndex];

						for (var i = m_QueryHistory.Count - 1; i > prevIndex; i--)
							m_QueryHistory.RemoveAt(i);
					}
					else
					{
						// On the first page, Previous clears the history to [0] and sends no
						// paging id, which reloads that page.
						m_QueryHistory.Clear();
						m_QueryHistory.Add(0);
					}
				}
			}
			else
			{
				// A new query resets the history to [0], and the reply then appends its own paging
				// id.
				m_QueryHistory.Clear();
				m_QueryHistory.Add(0);
			}

			return eventQueryRequest;
		}

		public bool SuspendQuerying { get; set; }

		/// <summary>
		/// Never returns null: a null list, including one assigned from a reply, is replaced by an
		/// empty list on read. The setter compares references, which the export loop uses to notice
		/// an unchanged page.
		/// </summary>
		public List<EventHistory> Events
		{
			get { return m_Events ?? (m_Events = new List<EventHistory>()); }
			set
			{
				if (m_Events != value)
				{
					m_Events = value;
					RaisePropertyChanged("Events");
				}
			}
		}

		public EventHistory SelectedEvent
		{
			get { return m_SelectedEvent; }
			set
			{
				if (m_SelectedEvent != value)
				{
					m_SelectedEvent = value;
					RaisePropertyChanged("SelectedEvent");
				}
			}
		}

		/// <summary>
		/// ClearEvents treats "All" as no severity filter and does not parse it.
		/// </summary>
		public List<string> SeveritiesWithAll
		{
			get
			{
				return m_SeveritiesWithAll ??
					   (m_SeveritiesWithAll = new List<string> { "All", "Info", "Warning", "Error", "Fatal" });
			}
		}

		public List<string> Severities
		{
			get { return m_Severities ?? (m_Severities = new List<string> { "Info", "Warning", "Error", "Fatal" }); }
		}

		public string NotifyText
		{
			get { return m_NotifyText; }
			set
			{
				if (m_NotifyText != value)
				{
					m_NotifyText = value;
					RaisePropertyChanged("NotifyText");
				}
			}
		}

		/// <summary>
		/// Any change starts a fresh, unawaited query from the first page.
		/// </summary>
		public ApplicationServer SelectedApplicationServer
		{
			get { return m_SelectedApplicationServer; }
			set
			{
				if (m_SelectedApplicationServer != value)
				{
					m_SelectedApplicationServer = value;
					RaisePropertyChanged("SelectedApplicationServer");

					QueryForEvents(true, false);
				}
			}
		}

		/// <summary>
		/// Switching to Custom doesn't query, so the user can set the custom dates first and then
		/// run GetEventsCommand.
		/// </summary>
		public DateRangesWithCustom SelectedDateRange
		{
			get { return m_SelectedDateRange; }
			set
			{
				if (m_SelectedDateRange != value)
				{
					m_SelectedDateRange = value;
					RaisePropertyChanged("SelectedDateRange");

					if (m_SelectedDateRange != DateRangesWithCustom.Custom)
						QueryForEvents(true, false);
				}
			}
		}

		/// <summary>
		/// Today gives local midnight. Last_2_Days gives yesterday's midnight, so two calendar
		/// days. Last_7_Days and Last_30_Days keep the current time of day: at 15:00, Last_7_Days
		/// starts at 15:00 six days earlier. Each value is converted to UTC, and any other range
		/// has no lower bound.
		/// </summary>
		DateTime? StartDate
		{
			get
			{
				switch (SelectedDateRange)
				{
					case DateRangesWithCustom.Custom:
						return CustomDateRangeStart.ToUniversalTime();
					case DateRangesWithCustom.Today:
						return DateTime.Now.Date.ToUniversalTime();
					case DateRangesWithCustom.Last_2_Days:
						return DateTime.Now.Date.AddDays(-1).ToUniversalTime();
					case DateRangesWithCustom.Last_7_Days:
						return DateTime.Now.AddDays(-6).ToUniversalTime();
					case DateRangesWithCustom.Last_30_Days:
						return DateTime.Now.AddDays(-29).ToUniversalTime();
				}

				return null;
			}
		}

		/// <summary>
		/// Only a Custom range has an upper bound. Adding one day to an end picked as a midnight
		/// date yields the next midnight, so the whole end day is included.
		/// </summary>
		DateTime? EndDate
		{
			get
			{
				return SelectedDateRange != DateRangesWithCustom.Custom ? null : (DateTime?)CustomDateRangeEnd.AddDays(1).ToUniversalTime();
			}
		}

		/// <summary>
		/// Changing either custom date doesn't query. The dates are read at the next query.
		/// </summary>
		public DateTime CustomDateRangeStart
		{
			get { return m_CustomDateRangeStart; }
			set
			{
				if (m_CustomDateRangeStart != value)
				{
					m_CustomDateRangeStart = value;
					RaisePropertyChanged("CustomDateRangeStart");
				}
			}
		}

		public DateTime CustomDateRangeEnd
		{
			get { return m_CustomDateRangeEnd; }
			set
			{
				if (m_CustomDateRangeEnd != value)
				{
					m_CustomDateRangeEnd = value;
					RaisePropertyChanged("CustomDateRangeEnd");
				}
			}
		}

		/// <summary>
		/// Resets the device to the new channel's AllDevice, and the SelectedDevice setter issues
		/// the query, so no query runs if that device is already selected. A null channel leaves
		/// the device as it was.
		/// </summary>
		public ChannelVm SelectedChannel
		{
			get { return m_SelectedChannel; }
			set
			{
				if (m_SelectedChannel != value)
				{
					m_SelectedChannel = value;
					RaisePropertyChanged("SelectedChannel");

					if (m_SelectedChannel == null)
						return;

					SelectedDevice = m_SelectedChannel.AllDevice;
				}
			}
		}

		/// <summary>
		/// Setting null deselects the device without querying, since ReadQueryParameters
		/// dereferences it.
		/// </summary>
		public DeviceVm SelectedDevice
		{
			get { return m_SelectedDevice; }
			set
			{
				if (m_SelectedDevice != value)
				{
					m_SelectedDevice = value;
					RaisePropertyChanged("SelectedDevice");

					if (value != null)
						QueryForEvents(true, false);
				}
			}
		}

		public string SelectedSeverity
		{
			get { return m_SelectedSeverity; }
			set
			{
				if (m_SelectedSeverity != value)
				{
					m_SelectedSeverity = value;
					RaisePropertyChanged("SelectedSeverity");

					QueryForEvents(true, false);
				}
			}
		}

		/// <summary>
		/// Neither text filter queries on change; both are read when the next query is built.
		/// </summary>
		public string FilterEventId
		{
			get { return m_FilterEventId; }
			set
			{
				if (m_FilterEventId != value)
				{
					m_FilterEventId = value;
					RaisePropertyChanged("FilterEventId");
				}
			}
		}

		public string FilterEvent
		{
			get { return m_FilterEvent; }
			set
			{
				if (m_FilterEvent != value)
				{
					m_FilterEvent = value;
					RaisePropertyChanged("FilterEvent");
				}
			}
		}

		/// <summary>
		/// Kept apart from SelectedChannel so the clear panel can target another channel.
		/// ShowClearEventsPanelCommand seeds it from the current selection.
		/// </summary>
		private ChannelVm m_ClearEventsChannelFilter;
		public ChannelVm ClearEventsChannelFilter
		{
			get { return m_ClearEventsChannelFilter; }
			set
			{
				if (m_ClearEventsChannelFilter != value)
				{
					m_ClearEventsChannelFilter = value;
					RaisePropertyChanged("ClearEventsChannelFilter");
				}
			}
		}

		private string m_ClearSeverity = "All";
		public string ClearSeverity
		{
			get { return m_ClearSeverity; }
			set
			{
				if (m_ClearSeverity != value)
				{
					m_ClearSeverity = value;
					RaisePropertyChanged("ClearSeverity");
				}
			}
		}

		private int m_ClearOlderThanDays = 30;
		public int ClearOlderThanDays
		{
			get { return m_ClearOlderThanDays; }
			set
			{
				if (m_ClearOlderThanDays != value)
				{
					// A negative value throws and keeps the previous value.
					if (value < 0)
						throw new Exception("Must be greater than or equal to 0");

					m_ClearOlderThanDays = value;
					RaisePropertyChanged("ClearOlderThanDays");
				}
			}
		}

		private Visibility m_ClearPanelVisibility = Visibility.Collapsed;
		public Visibility ClearPanelVisibility
		{
			get { return m_ClearPanelVisibility; }
			set
			{
				if (m_ClearPanelVisibility != value)
				{
					m_ClearPanelVisibility = value;
					RaisePropertyChanged("ClearPanelVisibility");
				}
			}
		}

		private RelayCommand m_ShowClearEventsPanelCommand;
		public ICommand ShowClearEventsPanelCommand
		{
			get
			{
				return m_ShowClearEventsPanelCommand ??
					   (m_ShowClearEventsPanelCommand = new RelayCommand(p =>
					   {
						   ClearPanelVisibility = Visibility.Visible;
						   ClearEventsChannelFilter = SelectedChannel;
					   }, p => true));
			}
		}

		private RelayCommand m_ClearEventsCommand;
		public ICommand ClearEventsCommand
		{
			get
			{
				return m_ClearEventsCommand ??
					   (m_ClearEventsCommand = new RelayCommand(p => ClearEvents(),
					   p =>
					   {
						   // Guards the null dereference in ClearEvents; the negative check
						   // mirrors the setter's rule.
						   if (ClearEventsChannelFilter == null || ClearOlderThanDays < 0)
							   return false;

						   return true;
					   }));
			}
		}

		/// <summary>
		/// The confirmation runs outside the try block. The request carries only the age, severity
		/// and channel, never the device. On success it hides the panel and requeries from the
		/// first page.
		/// </summary>
		public async void ClearEvents()
		{
			// Allow canceling
			if (MessageDialog.ShowFormat("Clear?", false, MessageDialogStyle.OkCancel, "Clear events in channel '{0}', older than {1} days, and with severity {2}?",
			                             ClearEventsChannelFilter.ChannelName, ClearOlderThanDays, ClearSeverity) != true) return;

			try
			{
				var eventQueryRequest = new EventQueryRequest
				{
					OlderThanDays = ClearOlderThanDays,
					Severity = null
				};

				// "All" leaves Severity null instead of going through Enum.Parse.
				if (ClearSeverity != "All")
				{
					eventQueryRequest.Severity = (EventSeverity)Enum.Parse(typeof(EventSeverity), ClearSeverity);
				}

				if (!ClearEventsChannelFilter.ChannelEntity.IsAllChannel)
				{
					eventQueryRequest.ChannelKey = ClearEventsChannelFilter.ChannelKey;
				}

				NotifyText = "Clearing Events...";
				await m_MainWindowVm.SelectedServer.Proxy.ClearEventsAsync(eventQueryRequest);

				NotifyText = String.Empty;

				ClearPanelVisibility = Visibility.Collapsed;

				QueryForEvents(true, false);
			}
			catch (Exception exc)
			{
				DisplayErrorDialog(exc);
			}
		}


		private RelayCommand m_ClearAllEventsCommand;
		public ICommand ClearAllEventsCommand
		{
			get
			{
				return m_ClearAllEventsCommand ??
					   (m_ClearAllEventsCommand = new RelayCommand(p => ClearAllEvents(), p => true));
			}
		}

		/// <summary>
		/// Sends OlderThanDays 0. It narrows to the selected device when a specific one is chosen,
		/// otherwise to a specific channel, otherwise sends neither key; at most one key is ever
		/// set.
		/// </summary>
		private async void ClearAllEvents()
		{
			try
			{
				var dlg = new YesDialog { MessageText = "All events (for all channels and devices) in this system will be permanently cleared! Continue?" };
				if (dlg.ShowDialog() != true) return;

				var eventQueryRequest = new EventQueryRequest
				{
					OlderThanDays = 0
				};

				if (SelectedDevice != null && !SelectedDevice.IsAllDevice)
				{
					eventQueryRequest.DeviceKey = SelectedDevice.DeviceKey;
				}
				else if (SelectedChannel != null && !SelectedChannel.ChannelEntity.IsAllChannel)
				{
					eventQueryRequest.ChannelKey = SelectedChannel.ChannelKey;
				}

				NotifyText = "Clearing Events...";
				await m_MainWindowVm.SelectedServer.Proxy.ClearEventsAsync(eventQueryRequest);

				NotifyText = String.Empty;

				QueryForEvents(true, false);
			}
			catch (Exception exc)
			{
				DisplayErrorDialog(exc);
			}
		}


		private RelayCommand m_ClearTodayEventsCommand;
		public ICommand ClearTodayEventsCommand
		{
			get
			{
				return m_ClearTodayEventsCommand ??
					   (m_ClearTodayEventsCommand = new RelayCommand(p => ClearTodaysEvents(), p => true));
			}
		}

		private async void ClearTodaysEvents()
		{
			try
			{
				var dlg = new YesDialog { MessageText = "Today's events (for all channels and devices) will be permanently cleared. Continue?" };
				if (dlg.ShowDialog() != true) return;

				// Covers local midnight today, expressed in UTC, up to the current UTC instant,
				// with the same device-before-channel narrowing as ClearAllEvents.
				var eventQueryRequest = new EventQueryRequest
				{
					OlderThanDays = 0,
					StartRange = DateTime.Now.Date.ToUniversalTime(),
					EndRange = DateTime.UtcNow
				};

				if (SelectedDevice != null && !SelectedDevice.IsAllDevice)
				{
					eventQueryRequest.DeviceKey = SelectedDevice.DeviceKey;
				}
				else if (SelectedChannel != null && !SelectedChannel.ChannelEntity.IsAllChannel)
				{
					eventQueryRequest.ChannelKey = SelectedChannel.ChannelKey;
				}

				NotifyText = "Clearing Events...";
				await m_MainWindowVm.SelectedServer.Proxy.ClearEventsAsync(eventQueryRequest);

				NotifyText = String.Empty;

				QueryForEvents(true, false);
			}
			catch (Exception exc)
			{
				DisplayErrorDialog(exc);
			}
		}

		private bool m_IsExporting;
		/// <summary>
		/// Set only by ExportEvents; the shown code reads it nowhere else.
		/// </summary>
		public bool IsExporting
		{
			get { return m_IsExporting; }
			set
			{
				if (m_IsExporting != value)
				{
					m_IsExporting = value;
					RaisePropertyChanged("IsExporting");
				}
			}
		}

		private RelayCommand m_ExportEventsCommand;
		public ICommand ExportEventsCommand
		{
			get
			{
				return m_ExportEventsCommand ??
					   (m_ExportEventsCommand = new RelayCommand(p => ExportEvents(),
					   p =>
					   {
						   // Relies on Events never being null.
						   return Events.Any();
					   }));
			}
		}

		/// <summary>
		/// The progress bar is added before the save dialog, so even a cancel passes through the
		/// finally block, which requeries and removes the bar.
		/// </summary>
		private async void ExportEvents()
		{
			var pb = WPFHelpers.CreateIndeterminateProgressBar();

			try
			{
				IsExporting = true;

				MainWindowVm.ProgressBars.Add(pb);

				var dlg = new Microsoft.Win32.SaveFileDialog
				{
					DefaultExt = ".txt",
					Title = "Export events to text file",
					FileName = "AlroraEvents",
					Filter = "Text Documents (*.txt)|*.txt"
				};

				// Show save file dialog box
				if (dlg.ShowDialog() != true) return;

				// Restarts paging at the first page, whatever page the user was viewing.
				await QueryForEvents(true, false);

				using (var sw = new StreamWriter(new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write)))
				{
					while (true)
					{
						foreach (var evt in Events)
						{
							// Fields are separated by "~". The format's trailing "\n" plus
							// WriteLineAsync's own terminator puts an empty line after each
							// record.
							await sw.WriteLineAsync(
								String.Format("{0}~{1}~{2}~{3}~{4}\n", evt.EventHistoryId, evt.LocalCreatedDateTime,
											  evt.EventSeverity, evt.EventId, evt.Event));
						}

						// A short page is the last one. A page of exactly 1000 triggers one more
						// forward query, which may come back empty.
						if (Events.Count < 1000)
							break;

						// If this query is skipped or returns null, Events stays the same and the
						// export stops.
						var previousEvents = Events;
						await QueryForEvents(false, true);
						if (Events == previousEvents)
							break;
					}
				}
			}
			catch (Exception exc)
			{
				DisplayErrorDialog(exc);
			}
			finally
			{
				// Query for new results
				QueryForEvents(true, false).ContinueWith(r =>
				{
					MainWindowVm.ProgressBars.Remove(pb);
					IsExporting = false;
				}, TaskScheduler.FromCurrentSynchronizationContext());
			}
		}
	}
}
