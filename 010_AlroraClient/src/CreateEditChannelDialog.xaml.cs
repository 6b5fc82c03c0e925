/*
 * Dialog for creating or editing a channel that works on the passed channel view model in place.
 * The constructor begins an edit and adds a placeholder device, and the main window view model is
 * flagged while the dialog is open. Closing with a true DialogResult first rejects a name already
 * used by another undeleted channel in the same tab, compared case-insensitively, and keeps the
 * dialog open. Otherwise it adds a new channel to its tab or refreshes an edited one, removes
 * placeholder and plugin-less devices, rewires the devices and saves asynchronously. Any other
 * close cancels the edit and clears the flag.
 */
using System;
using System.Linq;
using System.Windows;
using Alrora.Core;
using Alrora.Share.Entity;
using Alrora.SystemDevice.QueueDevice;

namespace Alrora.Client {
	public partial class CreateEditChannelDialog : Window {
		readonly string m_SqlQueue = typeof(QueueDevice).FullName;

		public CreateEditChannelDialog(ChannelVm channel) {
			InitializeComponent();

			DataContext = m_Channel = channel;
			channel.BeginEdit();
			ChannelName.Text = channel.ChannelEntity.Name;

			channel.AddPlaceholderDevice();

			Loaded += (o, e) => {
				Channel.Server.MainWindowVm.IsCreateEditChannelWindowOpen = true;

				// Background priority delays selecting the name until after the window has loaded
				// and rendered.
				Dispatcher.BeginInvoke(new Action(() => {
					ChannelName.SelectAll();
				}), System.Windows.Threading.DispatcherPriority.Background);
			};

			Closing += (o, e) => {
				if (DialogResult == true) {
						if (channel.Tab.Channels.Any(c => c != channel && !c.ChannelEntity.IsDeleted && string.Compare(c.ChannelEntity.Name, channel.ChannelEntity.Name, StringComparison.OrdinalIgnoreCase) == 0)) {
							//Duplicate name - cancel save.
							MessageDialog.ShowFormat("Duplicate Channel Name", true,
								MessageDialogStyle.Ok, string.Format("A channel with name '{0}' already exists in this tab. Names must be unique within a tab.",
								channel.ChannelEntity.Name));

							ChannelName.SelectAll();
							ChannelName.Focus();
							// Cancelling the close keeps the edit open, so the user can enter
							// another name and save again.
							e.Cancel = true;
							return;
						}

					if (Channel.ChannelEntity.IsNew) {
						Channel.Tab.Channels.Add(Channel);
						Channel.Tab.SelectedChannel = Channel;
					}
					else {
						//Edit Channel.	
						Channel.RefreshDevicesView();
					}
					//Remove dummy device.
					channel.Devices.Remove(d => d.DeviceEntity.Plugin == null || d.DeviceEntity.IsPlaceHolder);
					channel.ChannelEntity.Devices.Remove(d => d.Plugin == null || d.IsPlaceHolder);

					Channel.Server.MainWindowVm.IsCreateEditChannelWindowOpen = false;
					Channel.WireDevices();
					Channel.SaveChannelAsync(true);
				}
				else {
					Channel.CancelEdit();
					Channel.Server.MainWindowVm.IsCreateEditChannelWindowOpen = false;
				}
			};

			try {
				Owner = Application.Current.MainWindow;
			}
			catch { }

			WPFHelpers.CapWindowAutoSizeHeight(this);
		}

		public ChannelVm Channel {
			get { return m_Channel; }
		}

		readonly ChannelVm m_Channel;

		private void Cancel_Click(object sender, RoutedEventArgs e) {
			Close();
		}

		private void Save_Click(object sender, RoutedEventArgs e) {
			// Setting DialogResult on a window shown with ShowDialog closes it, and that close
			// runs the Closing handler's save path.
			DialogResult = true;
		}
	}
}
