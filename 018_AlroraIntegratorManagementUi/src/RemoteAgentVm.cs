using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.ManagementUi
{
	/// <summary>
	/// A remote agent in the console: the agent entity, its hub, its channel view models and the
	/// progress bars of work running on it. The "All" agent stands for every agent in filters.
	/// </summary>
	public class RemoteAgentVm : ViewModelBase
	{
		/// <summary>
		/// An agent whose last heartbeat is older than this is shown as disconnected.
		/// </summary>
		private static readonly TimeSpan HeartbeatTimeout = TimeSpan.FromMinutes(1);

		private RemoteAgent m_RemoteAgent;
		private SafeObservable<ChannelVm> m_Channels;
		private ListCollectionView m_ChannelsView;
		private SafeObservable<FrameworkElement> m_ProgressBars;
		private DateTime m_ServerDateTime;

		public RemoteAgentVm(RemoteAgent remoteAgent, Hub hub, MainWindowVm mainWindowVm)
		{
			m_RemoteAgent = remoteAgent;
			Hub = hub;
			MainWindowVm = mainWindowVm;
		}

		public MainWindowVm MainWindowVm { get; private set; }

		public Hub Hub { get; set; }

		public bool IsAllRemoteAgent { get; set; }

		public RemoteAgent RemoteAgent
		{
			get { return m_RemoteAgent; }
			set
			{
				if (m_RemoteAgent == value)
					return;
				m_RemoteAgent = value;
				RaisePropertyChanged("RemoteAgent");
			}
		}

		public SafeObservable<ChannelVm> Channels
		{
			get { return m_Channels ?? (m_Channels = new SafeObservable<ChannelVm>(Dispatcher)); }
		}

		public ICollectionView ChannelsView
		{
			get
			{
				if (m_ChannelsView == null)
				{
					m_ChannelsView = new ListCollectionView(Channels);
					m_ChannelsView.SortDescriptions.Add(new SortDescription("IsAllChannel", ListSortDirection.Descending));
					m_ChannelsView.SortDescriptions.Add(new SortDescription("Channel.ChannelName", ListSortDirection.Ascending));
				}
				return m_ChannelsView;
			}
		}

		public SafeObservable<FrameworkElement> ProgressBars
		{
			get { return m_ProgressBars ?? (m_ProgressBars = SafeObservable<FrameworkElement>.CreateSafeObservable(Dispatcher)); }
		}

		/// <summary>
		/// The hub's clock at the last detail refresh; MinValue forces the next refresh.
		/// </summary>
		public DateTime ServerDateTime
		{
			get { return m_ServerDateTime; }
			set
			{
				if (m_ServerDateTime == value)
					return;
				m_ServerDateTime = value;
				RaisePropertyChanged("ServerDateTime");
				RaisePropertyChanged("IsConnected");
				RaisePropertyChanged("ConnectionState");
			}
		}

		public bool IsConnected
		{
			get
			{
				if (RemoteAgent == null || RemoteAgent.LastHeartbeatDateTime == null)
					return false;
				var now = ServerDateTime != DateTime.MinValue ? ServerDateTime : DateTime.UtcNow;
				return now - RemoteAgent.LastHeartbeatDateTime.Value < HeartbeatTimeout;
			}
		}

		public RemoteConnectionState ConnectionState
		{
			get { return IsConnected ? RemoteConnectionState.Connected : RemoteConnectionState.Disconnected; }
		}

		public RemoteAgentStates RemoteAgentState
		{
			get { return RemoteAgent != null && RemoteAgent.IsAuthorized ? RemoteAgentStates.Authorized : RemoteAgentStates.Awaiting_Authorization; }
		}

		/// <summary>
		/// Re-raises the values derived from the agent and the clock after a status poll.
		/// </summary>
		public void Refresh()
		{
			RaisePropertyChanged("IsConnected");
			RaisePropertyChanged("ConnectionState");
			RaisePropertyChanged("RemoteAgentState");
		}

		/// <summary>
		/// Loads the agent's channels from the hub into Channels.
		/// </summary>
		public async void LoadChannels()
		{
			try
			{
				await MainWindowVm.LoadChannelsAsync(this);
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		/// <summary>
		/// Tells the device screens of the agent's channels whether their channel is now shown.
		/// </summary>
		public void SetChannelScope(bool inScope)
		{
			foreach (var channel in Channels.Where(c => !c.IsAllChannel))
				foreach (var device in channel.Devices)
					device.RaiseOnChannelScopeChanged(inScope);
		}
	}
}
