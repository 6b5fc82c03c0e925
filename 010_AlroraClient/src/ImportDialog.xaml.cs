/*
 * A dialog for importing channels from a parsed file. Its tree shows one of three things,
 * depending on how many groups and tabs the view model found: the groups, the first group's tabs,
 * or the channels of a single user tab. Group and tab check boxes copy their state down to their
 * children, and AutoSetDependencies then runs once for the whole change. Clicking a device image
 * opens a preview window beside the dialog, which moves with it, and closing the dialog passes the
 * result to the view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Client
{
	public partial class ImportDialog : Window
	{
		#region Private members

		private readonly ImportDialogVm m_Vm;
		/// <summary>
		/// Set while the group or tab handlers copy state to children, so the tab and channel
		/// handlers return early instead of resolving dependencies once per child.
		/// </summary>
		private bool m_SuspendChannelCheckHook;
		private DeviceConfigurationPreview m_PreviewWindow;
		/// <summary>
		/// Keeps Plugin_OnChecked from acting again while it is ticking the plugin's custom
		/// devices.
		/// </summary>
		private bool m_IsSettingCheckedState;
		
		#endregion

		#region Ctor

		public ImportDialog()
		{
			InitializeComponent();
			
			SizeChanged += (o, e) =>
			{
				if (e.WidthChanged)
					SetPreviewWindowLocation();
			};

			Closed += (o, e) =>
			{
				if (m_PreviewWindow != null)
					m_PreviewWindow.Close();
				m_Vm.Closing(DialogResult);
			};

			LocationChanged += (o, e) =>
			                   	{
			                   		if (m_PreviewWindow != null)
			                   			SetPreviewWindowLocation();
			                   	};
			WPFHelpers.CapWindowAutoSizeHeight(this);
		}

		public ImportDialog(string filename, ServerVm serverVm, ImportTargetTypes targetType, bool importAllAsNew = false) : this()
		{
			DataContext = m_Vm = new ImportDialogVm(filename, serverVm, ImportType.Channel, targetType, importAllAsNew);
			m_Vm.ShowAllNoneLinks = false;
			// Two groups, or a System target, show groups. One group with exactly one tab that is
			// neither a system tab nor the all tab shows that tab's channels and enables the
			// all/none links. Any other case shows the first group's tabs.
			if (m_Vm.Groups.Count > 1 || targetType == ImportTargetTypes.System)
				ChannelsTreeView.ItemsSource = m_Vm.GroupsView;
			else
			{
				var tabs = m_Vm.Groups.SelectMany(g => g.Tabs.Where(t => !t.IsSystemTab && !t.TabEntity.IsAllTab)).ToList();
				if (tabs.Count == 1)
				{
					ChannelsTreeView.ItemsSource = (System.Collections.IEnumerable)tabs[0].ChannelsView;
					m_Vm.ShowAllNoneLinks = true;
				}
				else
					ChannelsTreeView.ItemsSource = (System.Collections.IEnumerable)m_Vm.Groups[0].TabsView;
			}
		}
	
		#endregion

		public bool ParseSuccess { get { return m_Vm.ParseSuccess; } }

		private void DeviceList_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var listbx = sender as ListBox;
			if (listbx == null)
				return;
			
			// The channel is selected from the list's context before the click target is checked,
			// so a click anywhere in a channel's device list selects that channel.
			m_Vm.SelectedChannel = listbx.DataContext as ChannelVm;
			if (m_Vm.SelectedChannel == null)
				return;
			
			var img = e.OriginalSource as Image;
			if (img == null)
				return;
			
			var device = img.DataContext as DeviceVm;
			if (device == null)
				return;
			
			m_Vm.SelectedChannel.SelectedDevice = device;
			// One preview window is reused, and its Closed handler clears the field so a later
			// click builds a new one.
			if (m_PreviewWindow == null)
			{
				m_PreviewWindow = new DeviceConfigurationPreview
				{
					DataContext = DataContext,
					Width = 700,
					Owner = Owner,
					Height = Height,
					MinHeight = 400
				};
				SetPreviewWindowLocation();
				
				m_PreviewWindow.Closed += (o2, e2) =>
				                          	{
				                          		m_PreviewWindow = null;
				                          	};
			}
			m_PreviewWindow.Show();
		}

		private void SetPreviewWindowLocation()
		{
			if (m_PreviewWindow == null)
				return;
			// Places the preview flush against this dialog's right edge at the same top. For
			// example, Left 100 with ActualWidth 600 gives a preview Left of 700.
			m_PreviewWindow.Left = Left + ActualWidth;
			m_PreviewWindow.Top = Top;
		}

		private void Import_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		#region checkbox handling
		
		private void Tab_OnCheckChanged(object sender, RoutedEventArgs e)
		{
			if (m_SuspendChannelCheckHook)
				return;
			var chk = sender as CheckBox;
			if (chk == null)
				return;
			var tab = chk.DataContext as TabVm;
			if (tab == null)
				return;
			try
			{
				m_SuspendChannelCheckHook = true;
				tab.Channels.ForEach(c => c.IsChecked = chk.IsChecked.Value);
			}
			finally
			{
				// Because this is in finally, the flag is cleared and dependencies are recomputed
				// once per change, even if setting a channel throws.
				m_SuspendChannelCheckHook = false;
				m_Vm.AutoSetDependencies();
			}
		}

		/// <summary>
		/// Unlike the tab handler, this does not check the suspend flag, so a group change always
		/// copies its state down to its tabs and their channels.
		/// </summary>
		private void Group_OnCheckChanged(object sender, RoutedEventArgs e)
		{
			var chk = sender as CheckBox;
			if (chk == null)
				return;
			var group = chk.DataContext as GroupVm;
			if (group == null)
				return;
			try
			{
				m_SuspendChannelCheckHook = true;
				group.Tabs.ForEach(t =>
				{
					t.IsChecked = chk.IsChecked.Value;
					t.Channels.ForEach(c => c.IsChecked = chk.IsChecked.Value);
				});
			}
			finally
			{
				m_SuspendChannelCheckHook = false;
				m_Vm.AutoSetDependencies();
			}
		}

		private void Channel_OnCheckChanged(object sender, RoutedEventArgs e)
		{
			if (m_SuspendChannelCheckHook)
				return;
			var chk = sender as CheckBox;
			if (chk == null)
				return;
			var channel = chk.DataContext as ChannelVm;
			if (channel == null)
				return;
			m_Vm.AutoSetDependencies();
		}

		private void Plugin_OnChecked(object sender, RoutedEventArgs e)
		{
			// Changes made by the view model while it sets dependencies, or by this handler's own
			// copying, are ignored.
			if (m_Vm.IsSettingDependencies || m_IsSettingCheckedState)
				return;
			
			var chk = sender as CheckBox;
			if (chk == null)
				return;
			
			var plugin = chk.DataContext as Alrora.Share.Entity.Plugin;
			if (plugin == null)
				return;

			try
			{
				m_IsSettingCheckedState = true;
				// Every custom device whose assembly name matches the plugin's takes the check box
				// state.
				m_Vm.CustomDevices
					.Where(p => p.AssemblyNameString == plugin.AssemblyNameString)
					.ForEach(p => p.IsChecked = chk.IsChecked.Value);
			}
			finally
			{
				m_IsSettingCheckedState = false;
			}
		}

		#endregion
	}
}
