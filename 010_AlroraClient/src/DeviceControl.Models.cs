/*
 * Acts as the view model for one device in a channel editor. It wraps a device entity and its
 * owning ChannelVm, tracks unsaved edits, and builds the device's configuration, editor UI,
 * context menu and version list when they are first needed. It also forwards channel lifecycle
 * events to per-device subscribers. Edits arrive through DeviceConfigurationPropertyChanged, which
 * marks this device and its channel dirty and rebuilds the device when its Plugin changes.
 * LoadDeviceConfiguration must run before DeviceConfiguration is read, and the client test
 * pipeline chains devices by Sequence so each one processes the output of the nearest earlier
 * device.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alrora.Client.Properties;
using Alrora.Core;
using Alrora.Device;
using Alrora.Queue.Entity;
using Alrora.Share;
using Alrora.Share.Entity;
using Microsoft.Win32;
using Alrora.Share.Logger;

using ListCollectionView = System.Windows.Data.ListCollectionView;

#endregion

namespace Alrora.Client
{
	/// <summary>
	/// Implements IDeviceUIParams and IDeviceProxyFactory, so a device's editor UI can reach its
	/// channel, logger, encryption provider and server-side device methods through this object.
	/// </summary>
	public class DeviceVm : ViewModelBase, IDeviceUIParams, IDeviceProxyFactory
	{
		// ReSharper disable InconsistentNaming
		private static readonly Logger _Logger = LogManager.GetLogger("DeviceVm");
		// ReSharper restore InconsistentNaming

		private Thickness m_SelectionPadding = new Thickness(-1);

	    private readonly ChannelVm m_Channel;
        private readonly Share.Entity.Device m_Device;
		/// <summary>
		/// While this flag is set, DeviceConfigurationPropertyChanged ignores every change, so
		/// updates made between SuspendDirtyTracking and ResumeDirtyTracking mark nothing dirty.
		/// </summary>
		private bool m_IsDirtyTrackingSuspended;

	    private bool m_IsDirty;

        #region Events
        /// <summary>
        /// Raised when the main window reports an IsInAdminMode change. The constructor wires this,
        /// but only when the channel has a tab and a group.
        /// </summary>
        public event EventHandler OnIsAdminUserChanged;

        public event EventHandler<EventArgs> OnDeviceSelected;

        public event EventHandler<KeyEventArgs> OnGlobalKeyDown;

        public event EventHandler<EventArgs> OnDeviceDeleted;

        /// <summary>
        /// WireChannelEvents re-raises the channel-level events from the owning ChannelVm, but only
        /// while this device is not deleted.
        /// </summary>
        public event EventHandler<ChannelSaveEventArgs> OnBeforeChannelSaved;

        public event EventHandler<EventArgs> OnAfterChannelSaved;

        public event EventHandler<EventArgs> OnBeforeChannelStarted;

        public event EventHandler<EventArgs> OnAfterChannelStarted;

        public event EventHandler<EventArgs> OnBeforeChannelStopped;

        public event EventHandler<EventArgs> OnAfterChannelStopped;

        public event EventHandler<ChannelStateChangedEventArgs> OnChannelStateChanged;

        public event EventHandler<ChannelUiScopeChangedEventArgs> OnChannelScopeChanged;

        #endregion

		/// <summary>
		/// With a null device, the constructor logs and returns before storing anything, so
		/// m_Device and m_Channel stay null and nothing is wired. If the channel has no tab or
		/// group, only the entity's property hookup is made: plugin lookup, admin-mode forwarding
		/// and channel event forwarding are all skipped.
		/// </summary>
		public DeviceVm(Share.Entity.Device device, ChannelVm channel)
		{
			if (device == null)
			{
				_Logger.Warn(5202, "Null device passed as a parameter into the DeviceControl ViewModel.");
				return;
			}

			m_Device = device;
			m_Channel = channel;

			((INotifyPropertyChanged)device).PropertyChanged += DeviceConfigurationPropertyChanged;

			if (channel.Tab == null || channel.Tab.Group == null)
				return;

			if (device.Plugin == null)
			{
				// Resolves a missing Plugin by matching PluginKey against the server's loaded
				// plugins. FirstOrDefault leaves Plugin null when no key matches.
				device.Plugin = channel.Tab.Group.Server.Plugins.FirstOrDefault(d => d.PluginKey == device.PluginKey);
			}

			// The handler is an anonymous lambda, so this view model has no reference with which
			// to detach it later.
			m_Channel.Server.MainWindowVm.PropertyChanged += (o, e) =>
			{
				if (e.PropertyName != "IsInAdminMode")
					return;

				if (OnIsAdminUserChanged != null)
				{
					OnIsAdminUserChanged(this, new EventArgs());
				}
			};

			WireChannelEvents();
		}

        public void SuspendDirtyTracking()
		{
			m_IsDirtyTrackingSuspended = true;
		}

		/// <summary>
		/// Tracking is a plain flag, not a counter. A single resume ends any number of earlier
		/// suspend calls.
		/// </summary>
		public void ResumeDirtyTracking()
		{
			m_IsDirtyTrackingSuspended = false;
		}

		/// <summary>
		/// Decides whether a change to the entity or to its configuration object counts as an
		/// unsaved edit. The checks run in this order: suspension, an
		/// EldetorPropertyChangedEventArgs that says it does not dirty the channel, an empty
		/// property name, then a fixed list of excluded names. Anything that passes all of them
		/// marks both this device and its channel dirty.
		/// </summary>
		private void DeviceConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (m_IsDirtyTrackingSuspended)
				return;

			if (e is EldetorPropertyChangedEventArgs)
			{
				var eea = e as EldetorPropertyChangedEventArgs;
				if (!eea.MakesChannelDirty)
				{
					// ReSharper disable ExplicitCallerInfoArgument
					_Logger.DebugFormat("Skipping dirty state set: {0}", eea.PropertyName);
					// ReSharper restore ExplicitCallerInfoArgument
					return;
				}
			}

			// ReSharper disable AssignNullToNotNullAttribute
			if (String.IsNullOrWhiteSpace(e.PropertyName))
			{
				// An empty or whitespace property name means every property may have changed. It
				// is logged and never treated as an edit.
				_Logger.DebugFormat("Global refresh (empty propertyname) sent.");
				return;
			}

			// Changes to any of these properties are only logged. They never set IsDirty on the
			// device or the channel.
			if (e.PropertyName == "DeviceUi"
				|| e.PropertyName == "ConfigurationBytes"
				|| e.PropertyName == "DeviceConfigurationFactory"
				|| e.PropertyName == "Rowversion"
				|| e.PropertyName == "IsPaused"
				|| e.PropertyName == "DeviceConfiguration"
				|| e.PropertyName == "Keywords"
				|| e.PropertyName == "ModifiedDateTime"
				|| e.PropertyName == "ConfigurationVersion"
				|| e.PropertyName == "CreatedDateTime"
				)
			{
				_Logger.DebugFormat("Skipping dirty state set (String-match): {0}", e.PropertyName);
				return;
			}

			// A change to IsDeleted fires OnDeviceDeleted only when the flag is now true. The
			// change still goes on to mark the channel dirty.
			if (e.PropertyName == "IsDeleted" && DeviceEntity.IsDeleted)
			{
				FireDeletedEvent();
			}

			if (e.PropertyName == "Plugin")
			{
				// A new Plugin discards the cached client-side processing instance.
				// GetProcessedMessageInternal then creates a fresh one from the new assembly and
				// class name.
				m_ProcessingDevice = null;
			}

			// ReSharper disable ExplicitCallerInfoArgument
			_Logger.DebugFormat("Dirty state set: {0}.", e.PropertyName);
			IsDirty = true;
			Channel.IsDirty = true;
			// Every edit that passes the checks makes the processing instance reload its
			// serialized configuration on the next test run.
			m_IsProcessingConfigurationLoaded = false;

			if (e.PropertyName == "Plugin")
			{
				// The plugin-change rebuild runs only after the dirty flags have been set. It goes
				// through OnDeviceDefinitionChanged on the dispatcher.
				OnDeviceDefinitionChanged();
			}

			// Start/pause visibility depends on queue configuration and plugin flags, so bindings
			// re-query it after every edit.
			base.RaisePropertyChanged("IsStartPauseImageVisible");
		}

		#region Properties

		public bool IsDirty
		{
			get
			{
				return m_IsDirty;
			}
			set
			{
				if (m_IsDirty != value)
				{
					m_IsDirty = value;
					RaisePropertyChanged("IsDirty");
				}
			}
		}

		private RelayCommand m_InsertBlankDeviceBeforeCommand;
		public ICommand InsertBlankDeviceBeforeCommand
		{
			get
			{
				// The command is created on first read and reused afterwards. It is enabled only
				// once the entity has a Plugin.
				return m_InsertBlankDeviceBeforeCommand ?? (m_InsertBlankDeviceBeforeCommand =
															new RelayCommand((p) =>
															{
																Channel.InsertNewDeviceBefore(this);
															},
																(p) => DeviceEntity.Plugin != null));
			}
		}

		public bool IsAllDevice { get; set; }

		private bool m_ImportDevice;

		public bool ImportDevice
		{
			get { return m_ImportDevice; }
			set
			{
				if (m_ImportDevice != value)
				{
					m_ImportDevice = value;
					RaisePropertyChanged("ImportDevice");
				}
			}
		}

		private RealtimeDeviceDisplayStatus m_DisplayStatus;
		public RealtimeDeviceDisplayStatus DisplayStatus
		{
			get
			{
				return m_DisplayStatus;
			}
			set
			{
				if (!Object.Equals(m_DisplayStatus, value))
				{
					m_DisplayStatus = value;
					RaisePropertyChanged("DisplayStatus");
				}
			}
		}
		
		public ChannelVm Channel
		{
			get
			{
				return m_Channel;
			}
		}

		/// <summary>
		/// ToggleDeviceStateAsync sets this to local time after each successful start or pause
		/// request.
		/// </summary>
		public DateTime StartPausedStamp { get; set; }

		private DeviceVm m_NextDevice;

		/// <summary>
		/// The device that will be added to the right of the selected device
		/// </summary>
		public DeviceVm NextDevice
		{
			get
			{
				return m_NextDevice;
			}
			set
			{
				if (m_NextDevice != value)
				{
					m_NextDevice = value;
					RaisePropertyChanged("NextDevice");
				}
			}
		}

		private DeviceVm m_PrevDevice;

		/// <summary>
		/// The device that will be added to the left of the selected device
		/// </summary>
		public DeviceVm PrevDevice
		{
			get
			{
				return m_PrevDevice;
			}
			set
			{
				if (m_PrevDevice != value)
				{
					m_PrevDevice = value;
					RaisePropertyChanged("PrevDevice");
				}
			}
		}

		/// <summary>
		/// The padding around the selected devicepoint needed to "surround" a device, typically with a dotted line
		/// </summary>
		public Thickness SelectionPadding
		{
			get
			{
				// The -1 left value from the field initializer means "not yet computed". The first
				// read picks 2 on every side for system channels, otherwise 5 above and below
				// only, and caches the result.
				if (m_SelectionPadding.Left < 0)
				{
					m_SelectionPadding = Channel.ChannelEntity.IsSystemEntity ? new Thickness(2, 2, 2, 2) : new Thickness(0, 5, 0, 5);
				}

				return m_SelectionPadding;
			}
		}

		private double m_SelectionRadius;
		/// <summary>
		/// The radius for circle used to surround a device, typically with a dotted line
		/// </summary>
		public double SelectionRadius
		{
			get
			{
				// Zero means "not yet computed". System channels get 4 and others get 8, and
				// neither value is zero, so the choice is made once and then kept.
				if (m_SelectionRadius == 0)
				{
					m_SelectionRadius = Channel.ChannelEntity.IsSystemEntity ? 4 : 8;
				}

				return m_SelectionRadius;
			}
		}

		private string m_DeviceWarningMessage;
		/// <summary>
		/// A message assigned by the designer of the device to indicate a critical bug or limitation for the device.
		/// </summary>
		public string DeviceWarningMessage
		{
			get
			{
				return m_DeviceWarningMessage;
			}
			set
			{
				if (value != m_DeviceWarningMessage)
				{
					m_DeviceWarningMessage = value;
					RaisePropertyChanged("DeviceWarningMessage");
				}
			}
		}

		private static BitmapImage m_UnknownImage;
		public static BitmapImage UnknownImage
		{
			get
			{
				// The image is shared by every DeviceVm and created on the first read. It is not
				// frozen, so it belongs to the thread that first reads it.
				if (m_UnknownImage == null)
				{
					m_UnknownImage = new BitmapImage();
					m_UnknownImage.BeginInit();
					m_UnknownImage.UriSource = new Uri("../Images/generic.png", UriKind.RelativeOrAbsolute);
					m_UnknownImage.EndInit();
				}

				return m_UnknownImage;
			}
		}

		private static BitmapImage m_StartImage;
		public static BitmapImage StartImage
		{
			get
			{
				if (m_StartImage == null)
				{
					m_StartImage = new BitmapImage();
					m_StartImage.BeginInit();
					m_StartImage.UriSource = new Uri("../Images/play.png", UriKind.RelativeOrAbsolute);
					m_StartImage.EndInit();
				}

				return m_StartImage;
			}
		}

		private static BitmapImage m_PauseImage;
		public static BitmapImage PauseImage
		{
			get
			{
				if (m_PauseImage == null)
				{
					m_PauseImage = new BitmapImage();
					m_PauseImage.BeginInit();
					m_PauseImage.UriSource = new Uri("../Images/stop.png", UriKind.RelativeOrAbsolute);
					m_PauseImage.EndInit();
				}

				return m_PauseImage;
			}
		}

		private FrameworkElement m_Toolbar;
		public FrameworkElement Toolbar
		{
			get
			{
				return m_Toolbar;
			}
			set
			{
				if (m_Toolbar != value)
				{
					m_Toolbar = value;
					RaisePropertyChanged("Toolbar");
				}
			}
		}

		private FrameworkElement m_ClonedToolbar;
		public FrameworkElement ClonedToolbar
		{
			get
			{
				return m_ClonedToolbar;
			}
			set
			{
				if (m_ClonedToolbar != value)
				{
					m_ClonedToolbar = value;
					RaisePropertyChanged("ClonedToolbar");
				}
			}
		}

		public Share.Entity.Device DeviceEntity
		{
			get
			{
				return m_Device;
			}
		}

		public bool IsStartPauseImageVisible
		{
			get
			{
				// Hidden when there is no entity and on import channels.
				if (DeviceEntity == null || Channel.IsImportChannel)
					return false;

				// Queue devices show the control only when their configuration is not synchronous.
				// Reading this may create the configuration through LoadDeviceConfiguration.
				if (DeviceEntity.IsQueueDevice)
				{
					LoadDeviceConfiguration();
                    // A queue device must carry an IQueueDeviceConfiguration; any other
                    // configuration type makes this cast throw.
                    return !((IQueueDeviceConfiguration)DeviceEntity.DeviceConfiguration).IsSynchronous;
				}

				// Non-queue devices need a plugin whose DeviceDefinitionFlags include CanStop.
				if (DeviceEntity.Plugin == null || (!DeviceEntity.Plugin.DeviceDefinitionFlags.HasFlag(DeviceDefinitionFlags.CanStop)))
				{
					return false;
				}

				return true;
			}
		}

		public bool IsQueueDevice
		{
			get
			{
				return DeviceEntity != null && DeviceEntity.IsQueueDevice;
			}
		}

		private bool m_ImplementsHelp;

		/// <summary>
		/// True if the control publishes help 
		/// </summary>
		public bool ImplementsHelp
		{
			get
			{
				return m_ImplementsHelp;
			}
			set
			{
				if (m_ImplementsHelp != value)
				{
					m_ImplementsHelp = value;
					RaisePropertyChanged("ImplementsHelp");
				}
			}

		}

		private string m_HelpTooltip;
		public string HelpTooltip
		{
			get
			{
				return m_HelpTooltip; ;
			}
			set
			{
				if (m_HelpTooltip != value)
				{
					m_HelpTooltip = value;
					RaisePropertyChanged("HelpTooltip");
				}
			}

		}

		private string m_HelpUri;

		/// <summary>
		/// Send this value to the ShxOpenUrlInternal shell function to show help
		/// </summary>
		public string HelpUri
		{
			get
			{
				return m_HelpUri;
			}
			set
			{
				if (m_HelpUri != value)
				{
					m_HelpUri = value;
					RaisePropertyChanged("HelpUri");
				}
			}
		}

		private string m_HelpKeyword;

		/// <summary>
		/// Send this value to the ShxOpenUrlInternal shell function to show help
		/// </summary>
		public string HelpKeyword
		{
			get
			{
				return m_HelpKeyword;
			}
			set
			{
				if (m_HelpKeyword != value)
				{
					m_HelpKeyword = value;
					RaisePropertyChanged("HelpKeyword");
				}
			}
		}

		private RelayCommand m_RemoveDeviceCommand;
		public ICommand RemoveDeviceCommand
		{
			get
			{
				return m_RemoveDeviceCommand ?? (m_RemoveDeviceCommand = new RelayCommand((p) => 
				{
					RemoveDevice();
				},
				(p) => DeviceEntity.Sequence != 99999));
			}
		}

		/// <summary>
		/// Queue devices need an OK from the user first. Removal is a soft delete: setting
		/// IsDeleted can reach DeviceConfigurationPropertyChanged, which fires OnDeviceDeleted. The
		/// channel then renumbers its devices and re-checks validation.
		/// </summary>
		public void RemoveDevice()
		{
			if (IsQueueDevice)
			{
				var result = MessageDialog.Show("Any messages associated with this queue will be lost. Continue?", "Removal Check", false, MessageDialogStyle.OkCancel);
				if (result != true)
					return;
			}

			DeviceEntity.IsDeleted = true;
			Channel.SequenceDevices();
			Channel.InspectForValidationErrors();
		}

		private RelayCommand m_SetDeviceDefinitionCommand;

		/// <summary>
		/// Command used to change the device definition applicable to this device
		/// </summary>
		public ICommand SetDeviceDefinitionCommand
		{
			get
			{
				return m_SetDeviceDefinitionCommand ?? (m_SetDeviceDefinitionCommand = new RelayCommand(p =>
				{
					// The parameter is a Plugin picked from a list. When the server has plugins
					// with the same class name, the one ranked highest by PluginVersionComparer
					// replaces it.
					var pdd = (Plugin)p;
					
                    var actualPluginDefinition = Channel.Tab.Group.Server.Plugins
                        .Where(pl => pl.PluginClassName == pdd.PluginClassName)
                        .OrderByDescending(pl => pl, new PluginVersionComparer())
                        .FirstOrDefault();

					if (actualPluginDefinition != null) { pdd = actualPluginDefinition; }

					// When the current configuration is a NullDeviceConfig, its Configuration text
					// is copied back to the entity before the plugin changes. The rebuild then
					// loads from that text.
					var dcu = DeviceEntity.DeviceConfiguration as NullDeviceConfig;
					if (dcu != null)
					{
						DeviceEntity.Configuration = dcu.Configuration;
					}

					// Assigning Plugin is the change that DeviceConfigurationPropertyChanged
					// reacts to. It clears the processing instance and schedules the rebuild.
					DeviceEntity.Plugin = pdd;
					DeviceEntity.PluginKey = pdd.PluginKey;
				}
					, (p) => true));
			}
		}

		private RelayCommand m_ToggleDeviceStateCommand;
		public ICommand ToggleDeviceStateCommand
		{
			get
			{
				return m_ToggleDeviceStateCommand ??
						(m_ToggleDeviceStateCommand = new RelayCommand(p => ToggleDeviceStateAsync(), p => true));
			}
		}

		/// <summary>
		/// Does nothing until the stats cache has supplied DeviceStateInfo. The server is asked for
		/// the opposite of the current state. Local IsPaused values flip only after the call
		/// returns, so if the request throws they stay unchanged, and the finally block still
		/// restores the cursor.
		/// </summary>
		public async Task ToggleDeviceStateAsync()
		{
			try
			{
				if (DeviceStateInfo == null)
					return;

				Mouse.OverrideCursor = Cursors.AppStarting;

				// For example, IsPaused true sends DeviceState.Running, and IsPaused false sends
				// DeviceState.Paused.
				await m_Channel.Server.Proxy.UpdateDeviceAsync(new StartStopDeviceRequest(DeviceStateInfo.IsPaused ? DeviceState.Running : DeviceState.Paused, Channel.Tab.TabEntity.ExecutionGroupKey, Channel.ChannelKey, DeviceKey));

				// One assignment updates both the cached state info and the entity. IsPaused is on
				// the excluded list in DeviceConfigurationPropertyChanged, so this flip does not
				// dirty the channel.
				DeviceStateInfo.IsPaused = DeviceEntity.IsPaused = !DeviceStateInfo.IsPaused;
				StartPausedStamp = DateTime.Now;
				Channel.ChannelStatistic.RefreshPausedState();
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		private RelayCommand m_DeviceInformationCommand;
		public ICommand DeviceInformationCommand
		{
			get
			{
				return m_DeviceInformationCommand ?? (m_DeviceInformationCommand = new RelayCommand(p => ShowDeviceInfo()));
			}
		}

		public void ShowDeviceInfo()
		{
			try
			{
				// The dialog is modal, centred on the main window and given this view model. Any
				// exception it throws goes to an error dialog.
				var di = new DeviceInfoDialog(this)
				{
					Owner = Application.Current.MainWindow,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};

				di.ShowDialog();
			}
			catch (Exception e) { DisplayErrorDialog(e); }
		}

		/// <summary>
		/// Get the assembly references for the device. This can only be evaluated on the server.
		/// </summary>
		public string References
		{
			get
			{
				// Each read makes a blocking server call for the plugin's assembly files, then
				// sorts them by name.
				var sortedReferences = Channel.Server.Proxy.GetPluginAssemblyFiles(DeviceEntity.Plugin.PluginKey, false).OrderBy(r => r.Name);

				var l = new StringBuilder();
				foreach (var reference in sortedReferences)
				{
					l.AppendLine(String.Format("{0}, Assembly Version={1}, File Version={2}, Build Date={3}", reference.Name, reference.Version, reference.FileVersion, reference.BuildDateTime));
				}

				// An empty list produces "<None>". Trim removes the final line break that
				// AppendLine adds.
				if (l.Length == 0)
				{
					l.Append("<None>");
				}

				return l.ToString().Trim();
			}
		}

		public string AssemblyLocation
		{
			get
			{
				// Reports the assembly that defines the configuration's runtime type.
				// DeviceConfiguration must already be loaded.
				return DeviceEntity.DeviceConfiguration.GetType().Assembly.Location;
			}
		}

		public DateTime AssemblyBuildDate
		{
			get
			{
				return ExtractAssemblyBuildDate.GetBuildDateTime(DeviceEntity.DeviceConfigurationFactory.GetType().Assembly);
			}
		}

		public DateTime LastModified
		{
			get
			{
				// Stored times are converted to local time here, while DeviceInfo below is
				// labelled as UTC.
				return DeviceEntity.ModifiedDateTime.ToLocalTime();
			}
		}

		public DateTime CreatedDateTime
		{
			get
			{
				return DeviceEntity.CreatedDateTime.ToLocalTime();
			}
		}

		public string DeviceInfo
		{
			get
			{
				return DeviceEntity.DeviceInfo + " UTC";
			}
		}

		public string UIType
		{
			get
			{
				// Without a plugin, the factory's type name is shown instead, which requires
				// DeviceConfigurationFactory to exist.
				return DeviceEntity.Plugin == null
					? DeviceEntity.DeviceConfigurationFactory.GetType().Name
					: DeviceEntity.Plugin.UserInterfaceTypeName;
			}
		}

		public string EventTopics
		{
			get
			{
				// Topics are joined one per line. An empty or whitespace result is shown as
				// "<None>".
				var result = DeviceEntity.EventTopics.Select(e => e.Event.Topic).Stringify("\n");
				return !String.IsNullOrWhiteSpace(result) ? result.Trim() : "<None>";
			}
		}

		private RelayCommand m_EditDeviceConfigurationCommand;
		public ICommand EditDeviceConfigurationCommand
		{
			get
			{
				return m_EditDeviceConfigurationCommand ?? (m_EditDeviceConfigurationCommand = new RelayCommand
				(
					p =>
					{
						EditDeviceConfig();
					}
					, p => true
				));
			}
		}

		/// <summary>
		/// The configuration is edited as raw JSON. On OK the text is written to this device's
		/// entity, and then this device is rebuilt from it.
		/// </summary>
		private void EditDeviceConfig()
		{
			try
			{
				var ss = new JsonConfigurationSerializer();
				// Editing is skipped while the channel has no selected device or this device has
				// no factory. After OK, ResetDevice clears the factory, configuration and UI, so
				// they are rebuilt from the newly written Configuration text.
				if (Channel.SelectedDevice == null || DeviceEntity.DeviceConfigurationFactory == null) return;

				var e = new RawJsonEditor(ss.Serialize(DeviceEntity.DeviceConfiguration));
				if (e.ShowDialog() != true)
					return;

				DeviceEntity.Configuration = e.GetConfiguration();
				ResetDevice();
				Channel.SelectedDevice = this;
			}
			catch (Exception e) { DisplayErrorDialog(e); }
		}

		public async Task<List<string>> GetAdoNetProvidersAsync()
		{
			return await Channel.Tab.Group.Server.Proxy.GetAdoNetProvidersAsync();
		}

		public bool IsRemoteAlrora
		{
			get
			{
				return Channel.Tab.Group.Server.InstallConfiguration.IsRemoteInstance;
			}
		}

		public bool IsMasterAlrora
		{
			get
			{
				return Channel.Tab.Group.Server.InstallConfiguration.IsMasterInstance;
			}
		}

		public int ConfigurationVersion
		{
			get
			{
				return DeviceEntity.ConfigurationVersion;
			}
		}

		public int ProcessId
		{
			get
			{
				// ProcessInfo holds the process id as text. Int32.Parse throws when it is empty or
				// not a number.
				return Int32.Parse(Channel.Tab.TabEntity.ProcessInfo);
			}
		}

		public string ProcessHost
		{
			get
			{
				return Channel.Tab.Group.Server.ServerEntity.Host;
			}
		}

		public Guid TabKey
		{
			get
			{
				return Channel.Tab.TabEntity.ChannelGroupKey;
			}
		}

		public Guid GroupKey
		{
			get
			{
				return Channel.Tab.Group.GroupEntity.ChannelGroupKey;
			}
		}

		public void SelectDevice(Guid deviceKey)
		{
			// Searches every channel on the server, not only this one. The first channel holding
			// the key is brought into view and its matching device is selected; an unknown key
			// does nothing.
			var channel = Channel.Tab.Group.Server.Channels.FirstOrDefault(c => c.Devices.Any(d => d.DeviceKey == deviceKey));
			if (channel == null)
				return;

			channel.JumpToThis();
			channel.SelectedDevice = channel.Devices.FirstOrDefault(d => d.DeviceKey == deviceKey);
		}

		/// <summary>
		/// Any exception from a subscriber is discarded. Once one subscriber in the delegate chain
		/// throws, the subscribers after it are not called.
		/// </summary>
		public void FireSelectedEvent()
		{
			if (OnDeviceSelected != null)
			{
				try
				{
					OnDeviceSelected(this, new EventArgs());
				}
				catch { }
			}
		}

		public void FireDeletedEvent()
		{
			if (OnDeviceDeleted != null)
			{
				try
				{
					OnDeviceDeleted(this, new EventArgs());
				}
				catch { }
			}
		}

		public void FireKeyDownEvent(KeyEventArgs e)
		{
			if (OnGlobalKeyDown != null)
			{
				try
				{
					OnGlobalKeyDown(this, e);
				}
				catch { }
			}
		}

		public bool IsSelected
		{
			get
			{
				// Compares by reference with the channel's current selection.
				return m_Channel.SelectedDevice == this;
			}
		}

		public bool IsRunningWithElevatedPriviliges
		{
			get
			{
				return WPFHelpers.IsRunningAsLocalAdmin();
			}
		}

		public bool IsAdminUser
		{
			get
			{
				return m_Channel.Server.MainWindowVm.IsInAdminMode;
			}
		}

		public bool IsExiting
		{
			get
			{
				return m_Channel.Server.MainWindowVm.IsAppClosing;
			}
		}

		private static bool? m_IsRunningOnServer;
		/// <summary>
		/// The result is cached in a static field, so it is worked out once per process and shared
		/// by every DeviceVm. A host equal to this machine's name or to localhost, ignoring case,
		/// gives true at once. Otherwise the host is resolved and its addresses are compared with
		/// each local unicast address.
		/// </summary>
		public bool IsRunningOnServer
		{
			get
			{
				if (m_IsRunningOnServer == null)
				{
					try
					{
						if (String.Compare(Channel.Server.ServerEntity.Host, Environment.MachineName, StringComparison.OrdinalIgnoreCase) == 0 ||
							String.Compare(Channel.Server.ServerEntity.Host, "localhost", StringComparison.OrdinalIgnoreCase) == 0)
						{
							m_IsRunningOnServer = true;
							return m_IsRunningOnServer.Value;
						}

						var iptask = Dns.GetHostEntryAsync(Channel.Server.ServerEntity.Host);
						// If the lookup does not finish within 1000 ms, the method returns false.
						// The finally block still runs and caches false, so later reads skip the
						// check.
						if (!iptask.Wait(1000))
						{
							return false;
						}

						var ipEntry = iptask.Result;
						foreach (var netinterface in NetworkInterface.GetAllNetworkInterfaces())
						{
							foreach (var ipaddress in netinterface.GetIPProperties().UnicastAddresses)
							{
								foreach (var ipAddress in ipEntry.AddressList)
								{
									// Addresses are compared by their string form.
									if (ipAddress.ToString() == ipaddress.Address.ToString())
									{
										m_IsRunningOnServer = true;
										return m_IsRunningOnServer.Value;
									}
								}
							}
						}
					}
					catch (Exception e)
					{
						_Logger.WarnFormat(5687, "Error checking IsRunningOnServer. {0}", e.GetExceptionChain());
					}
					finally
					{
						// Any outcome without a match, whether a timeout, no matching address or
						// an exception, leaves the field null until here, where false is cached.
						if (m_IsRunningOnServer == null)
						{
							m_IsRunningOnServer = false;
						}
					}
				}

				return m_IsRunningOnServer.Value;
			}
		}

		public IEncryption EncryptionProvider
		{
			get
			{
				return Channel.Server.EncryptionProvider;
			}
		}

		public bool IsDeleted
		{
			get
			{
				return DeviceEntity.IsDeleted;
			}
		}

		public Guid DeviceKey
		{
			get
			{
				return DeviceEntity.DeviceKey;
			}
		}

		public Alrora.Core.ILog Logger
		{
			get
			{
				return _Logger;
			}
		}

		public IClientChannel OwnerChannel
		{
			get
			{
				return Channel;
			}
		}

		public string DeviceName
		{
			get
			{
				// An empty or whitespace entity name falls back to DefaultDeviceName, and the
				// setter writes the value to the entity unchanged.
				return String.IsNullOrWhiteSpace(DeviceEntity.Name) ? DefaultDeviceName : DeviceEntity.Name;
			}
			set
			{
				DeviceEntity.Name = value;
			}
		}

		public string DefaultDeviceName
		{
			get
			{
				// For example, channel "Orders", display name "Filter" and Sequence 2 give "Orders
				// > Filter [3]", because the shown number is Sequence plus one.
				return String.Format("{0} > {1} [{2}]", Channel.ChannelName, DeviceEntity.DeviceDisplayName, DeviceEntity.Sequence + 1);
			}
		}

		private SafeObservable<ValidationError> m_ValidationErrors;
		public ObservableCollection<ValidationError> ValidationErrors
		{
			get
			{
				// The collection is created on first read on this view model's Dispatcher. Each
				// add or remove re-raises ValidationErrors and asks the channel to re-check its
				// validation state.
				if (m_ValidationErrors == null)
				{
					m_ValidationErrors = new SafeObservable<ValidationError>(base.Dispatcher);
					m_ValidationErrors.CollectionChanged += (o, e) =>
					{
						RaisePropertyChanged("ValidationErrors");
						Channel.InspectForValidationErrors();
					};
				}

				return m_ValidationErrors;
			}
		}

		/// <summary>
		/// Receives WPF validation error events from the device UI, hooked in LoadDeviceUiInternal.
		/// Any action other than Added is treated as a removal.
		/// </summary>
		public void OnValidationChanged(object sender, ValidationErrorEventArgs e)
		{
			if (e.Action == ValidationErrorEventAction.Added)
			{
				ValidationErrors.Add(e.Error);
			}
			else
			{
				ValidationErrors.Remove(e.Error);
			}
		}

		/// <summary>
		/// Holds this device's client test-run state: the custom inbound message, the last input
		/// and output message contexts, the source device name and the last processing error.
		/// </summary>
		private readonly ClientChannelDeviceContext m_DeviceContext = new ClientChannelDeviceContext();
		public ClientChannelDeviceContext ClientChannelDeviceContext
		{
			get
			{
				return m_DeviceContext;
			}
		}

		/// <summary>
		/// A client-side instance of the plugin class used for test processing. It is created on
		/// demand and cleared when Plugin changes.
		/// </summary>
		BaseDevice m_ProcessingDevice;
		/// <summary>
		/// False makes the processing instance reload the serialized configuration before its next
		/// run. Any dirtying edit resets it to false.
		/// </summary>
		private bool m_IsProcessingConfigurationLoaded;
		/// <summary>
		/// Ensures UpdateDeviceContextMenu adds the UI's extra menu items only once per view model.
		/// </summary>
		private bool m_DeviceContextItemsAdded;

		public IMessageContext GetProcessedMessage(bool processMessage = false)
		{
			// The channel's ClientMessageChannelLock serializes test runs across devices. A null
			// result from the internal method becomes a message context that carries an exception
			// instead.
			lock (Channel.ClientMessageChannelLock)
			{
				var msg = GetProcessedMessageInternal(processMessage);
				if (msg == null)
				{
					msg = MessageContext.CreateFrom(new MessageChannel(Channel.ChannelEntity), new Exception("Failed to initialize / retrieve a processed message from the client message channel. Check the event log for details."), false);
				}

				return msg;
			}
		}

		/// <summary>
		/// Builds the message this device would receive and, when processMessage is true, runs it
		/// through the client-side plugin instance. The input comes from the first of these that
		/// applies: a cached input when selected, a cached output when not selected, the processed
		/// output of the nearest earlier device, or this device's custom inbound message. Input and
		/// output are cached in the device context.
		/// </summary>
		public MessageContext GetProcessedMessageInternal(bool processMessage = false)
		{
			try
			{
// ReSharper disable PossibleMultipleEnumeration
				var ps = Channel.Devices.Where(d => !d.DeviceEntity.IsDeleted && !d.DeviceEntity.IsNonProcessingDevice && d.DeviceEntity.Sequence < DeviceEntity.Sequence);
				// The prior device is the non-deleted processing device with the highest Sequence
				// below this one. For example, with sequences 0, 1 (non-processing) and 2, device
				// 2 reads from device 0.
				var priorDevice = ps.OrderByDescending(d => d.DeviceEntity.Sequence).FirstOrDefault();
				// ReSharper restore PossibleMultipleEnumeration

				MessageContext inputMessage;

				// A selected device returns a clone of its cached input straight away, without
				// building or processing anything.
				if (m_DeviceContext.InMessageContext != null && IsSelected)
				{
					return ((MessageContext)m_DeviceContext.InMessageContext).CloneContext();
				}

				// An unselected device with a cached output starts from that output context
				// itself.
				if (m_DeviceContext.OutMessageContext != null && !IsSelected)
				{
					inputMessage = (MessageContext)m_DeviceContext.OutMessageContext;
				}
				else if (m_DeviceContext.CustomInboundMessage == null && priorDevice != null)
				{
					// This is recursive: the prior device works out its own input the same way and
					// processes it. A request on the last device can therefore run the whole chain
					// back to a device with cached data or a custom message.
					inputMessage = priorDevice.GetProcessedMessageInternal(true);
				}
				else
				{
					// A custom inbound message takes the place of the chain. A Message entity is
					// wrapped directly; any other value, or an empty string when none is set, goes
					// through MessageContext.CreateFrom.
					var customOutboundMessageAsEntity = m_DeviceContext.CustomInboundMessage as Message;
					var chan = new MessageChannel(Channel.ChannelEntity);
					inputMessage = customOutboundMessageAsEntity != null
										? new MessageContext(chan, customOutboundMessageAsEntity)
										: MessageContext.CreateFrom(chan, m_DeviceContext.CustomInboundMessage ?? String.Empty, true);

					// Even with a custom body, attachments, SourceUri and other entity fields are
					// copied from the prior device's cached output when one exists.
					if (priorDevice != null && priorDevice.ClientChannelDeviceContext.OutMessageContext != null)
					{
						var priorMc = (MessageContext)priorDevice.ClientChannelDeviceContext.OutMessageContext;
						if (priorMc.Attachments.Any())
						{
							inputMessage.Attachments.Import(priorDevice.ClientChannelDeviceContext.OutMessageContext.Attachments);
						}

						inputMessage.MessageEntity.SourceUri = priorMc.MessageEntity.SourceUri;
						inputMessage.UpdateMessageContextFromEntity(priorMc.MessageEntity);
					}

					// Every device in the channel records this device's name as the source of the
					// test message.
					Channel.Devices.ForEach(d => d.ClientChannelDeviceContext.SourceDevice = DeviceName);
				}

				if (inputMessage.Message == null)
				{
					inputMessage.Message = String.Empty;
				}
				
				// A clone of the input is stored as this device's cached input before any
				// processing happens.
				m_DeviceContext.InMessageContext = inputMessage.CloneContext();

				if (m_ProcessingDevice == null)
				{
					// The instance is created by reflection from the plugin's assembly name and
					// class name. If the class is not a BaseDevice, the cast yields null and
					// messages pass through unprocessed.
					var assembly = Assembly.Load(DeviceEntity.Plugin.AssemblyName);
					m_ProcessingDevice = assembly.CreateInstance(DeviceEntity.Plugin.PluginClassName) as BaseDevice;
					if (m_ProcessingDevice != null)
					{
						// The instance gets a test message channel bound to this entity and
						// carries the entity's key.
						m_ProcessingDevice.MessageChannel = MessageChannelDevice.CreateTestMessageChannelDevice(m_ProcessingDevice, DeviceEntity);
						m_ProcessingDevice.DeviceKey = DeviceEntity.DeviceKey;
					}
				}

				LoadDeviceConfiguration();

				// The configuration is serialized and loaded into the instance once, and again
				// only after an edit clears the flag.
				if (m_ProcessingDevice != null && !m_IsProcessingConfigurationLoaded)
				{
					m_ProcessingDevice?.Load(Serialization.Serialize(DeviceEntity.DeviceConfiguration, false));
					m_IsProcessingConfigurationLoaded = true;
				}

				// A ClientProcessingException entry marks a failure earlier in the chain. This
				// device records that text as its own error and does not process, so the first
				// failure reaches later devices unchanged.
				bool exceptionExists = inputMessage.UserContext.Contains("ClientProcessingException");

				try
				{
					if (exceptionExists)
					{
						m_DeviceContext.ProcessingError = inputMessage.UserContext["ClientProcessingException"].ToString();
					}
					else
					{
						if (processMessage && m_ProcessingDevice != null)
						{
							m_ProcessingDevice.ClientProcessMessage(inputMessage);
						}

						m_DeviceContext.ProcessingError = null;
					}

					// The output is cached only when no exception occurs. On failure, the previous
					// output context stays in place.
					m_DeviceContext.OutMessageContext = inputMessage.CloneContext();
				}
				catch (Exception e)
				{
					// The error text names this device and is added to the message's user context.
					// Every later device then skips processing and reports the same text.
					m_DeviceContext.ProcessingError = String.Format("Processing failed @ {0}: {1}", DeviceName, e);
					inputMessage.UserContext.Add("ClientProcessingException", m_DeviceContext.ProcessingError);
				}

				return inputMessage;
			}
			catch (Exception e)
			{
				// Failures outside the processing step, such as a plugin assembly that cannot be
				// loaded, are logged and returned as null. GetProcessedMessage turns that null
				// into an error message context.
				Logger.Write(EventSeverity.Error, "Failed to construct the client message channel: {0}", e);
				return null;
			}
		}

		/// <summary>
		/// Clears custom inbound messages around this device. Unless forwardOnly is set, it first
		/// walks back from this device through earlier processing devices. It then walks forward
		/// from the next device, or from this one when includeCurrentDevice is set. Each walk stops
		/// at the first queue device, and a queue device met on the backward walk ends the whole
		/// method.
		/// </summary>
		public void ResetCustomMessages(bool forwardOnly = false, bool includeCurrentDevice = false)
		{
			if (!forwardOnly)
			{
// ReSharper disable PossibleMultipleEnumeration
				var included = Channel.Devices.Where(d => !d.DeviceEntity.IsDeleted && !d.DeviceEntity.IsNonProcessingDevice && d.DeviceEntity.Sequence <= DeviceEntity.Sequence);
                foreach (var dev in included.OrderByDescending(d => d.DeviceEntity.Sequence))
                {
                    if (dev.IsQueueDevice)
                    {
                        return;
                    }

                    dev.ClientChannelDeviceContext.ResetCustomMessage();
                }
            }

			// For example, this device at Sequence 3 with includeCurrentDevice false starts the
			// forward walk at Sequence 4.
			var seq = includeCurrentDevice ? DeviceEntity.Sequence : DeviceEntity.Sequence + 1;
			var later = Channel.Devices.Where(d => !d.DeviceEntity.IsDeleted && !d.DeviceEntity.IsNonProcessingDevice && d.DeviceEntity.Sequence >= seq);
			// ReSharper restore PossibleMultipleEnumeration

		    foreach (var dev in later.OrderBy(d => d.DeviceEntity.Sequence))
		    {
		        if (dev.IsQueueDevice)
		        {
		            return;
		        }

		        dev.ClientChannelDeviceContext.ResetCustomMessage();
            }
		}

		/// <summary>
		/// First clears custom messages on later devices in Sequence order, stopping at the first
		/// queue device or at the first device with its own custom message. The finally block runs
		/// even if that walk stops early or throws, so this device's cached input and output are
		/// always dropped and the new message is stored.
		/// </summary>
		public void SetCustomMessage(object message)
		{
			try
			{
				var after = Channel.Devices.Where(d => !d.DeviceEntity.IsDeleted && !d.DeviceEntity.IsNonProcessingDevice && d.DeviceEntity.Sequence > DeviceEntity.Sequence);
// ReSharper disable PossibleMultipleEnumeration
				foreach (var dev in after.OrderBy(d => d.DeviceEntity.Sequence))
				{
                    if (dev.IsQueueDevice || dev.ClientChannelDeviceContext.CustomInboundMessage != null)
                    {
                        return;
                    }
                    dev.ClientChannelDeviceContext.ResetCustomMessage();
				}
			}
			finally
			{
				m_DeviceContext.InMessageContext = m_DeviceContext.OutMessageContext = null;
				m_DeviceContext.CustomInboundMessage = message;
			}
		}

		private ContextMenu m_DeviceContextMenu;
		public ContextMenu DeviceContextMenu
		{
			get
			{
				// The menu is built once on first read, with DataContext set to this view model so
				// each item binds its command by property name. Export, version, re-import,
				// debugging and device-manager items are added only when the plugin is a user
				// plugin at build time; a later plugin change does not add or remove them.
				if (m_DeviceContextMenu == null)
				{
					var s = new Stopwatch();
					s.Start();

					m_DeviceContextMenu = new ContextMenu
					{
						DataContext = this,
						VerticalContentAlignment = VerticalAlignment.Center,
						VerticalAlignment = VerticalAlignment.Center
					};

                    
					var deviceInformation = new MenuItem
					{
						Header = "Device Information",
						Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/Info.png", UriKind.RelativeOrAbsolute)) },
						VerticalAlignment = VerticalAlignment.Center
					};

					deviceInformation.SetBinding(MenuItem.CommandProperty, "DeviceInformationCommand");
					m_DeviceContextMenu.Items.Add(deviceInformation);

					var editDeviceConfiguration = new MenuItem
					{
						Header = "Device Configuration Editor",
						Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/DeviceConfigurationEditor.png", UriKind.RelativeOrAbsolute)), Width = 16 },
						VerticalAlignment = VerticalAlignment.Center
					};

					editDeviceConfiguration.SetBinding(MenuItem.CommandProperty, "EditDeviceConfigurationCommand");
					m_DeviceContextMenu.Items.Add(editDeviceConfiguration);

					var importConfiguration = new MenuItem
					{
						Header = "Import Configuration",
						Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/ImportDeviceConfiguration.png", UriKind.RelativeOrAbsolute)) },
						VerticalAlignment = VerticalAlignment.Center
					};

					// The from-file item passes "File" as its parameter, which makes
					// ImportDeviceConfiguration show a file picker. The loaded-channel item passes
					// null.
					var importFromFile = new MenuItem
					{
						Header = "From Channel File...",
						CommandParameter = "File",
						Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/OpenFromFile.png", UriKind.RelativeOrAbsolute)) },
						VerticalAlignment = VerticalAlignment.Center
					};

					importFromFile.SetBinding(MenuItem.CommandProperty, "ImportDeviceConfigurationCommand");
					importConfiguration.Items.Add(importFromFile);

					var importFromChannel = new MenuItem
					{
						Header = "Currently Loaded Channel...",
						Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/MultipleChannels.png", UriKind.RelativeOrAbsolute)) },
						VerticalAlignment = VerticalAlignment.Center
					};

					importFromChannel.SetBinding(MenuItem.CommandProperty, "ImportDeviceConfigurationCommand");
					importConfiguration.Items.Add(importFromChannel);

					m_DeviceContextMenu.Items.Add(importConfiguration);

					var showEventLog = new MenuItem
					{
						Header = "View Device Event Log",
						Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/DeviceEvents.png", UriKind.RelativeOrAbsolute)) },
						VerticalAlignment = VerticalAlignment.Center
					};

					showEventLog.SetBinding(MenuItem.CommandProperty, "ShowDeviceEventLogCommand");
					m_DeviceContextMenu.Items.Add(showEventLog);

					var deviceSetName = new MenuItem
					{
						Header = "Set Device Name",
						Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/RenameDevice.png", UriKind.RelativeOrAbsolute)), Width = 16 },
						VerticalAlignment = VerticalAlignment.Center
					};

					deviceSetName.SetBinding(MenuItem.CommandProperty, "EditDeviceNameCommand");
					m_DeviceContextMenu.Items.Add(deviceSetName);

					if (DeviceEntity.Plugin != null && DeviceEntity.Plugin.IsUserPlugin)
					{
						var exportToNuget = new MenuItem
						{
							Header = "Export to Nuget",
							Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/ExportDevice.png", UriKind.RelativeOrAbsolute)) },
							VerticalAlignment = VerticalAlignment.Center
						};

						exportToNuget.SetBinding(MenuItem.CommandProperty, "ExportDeviceToNugetCommand");
						m_DeviceContextMenu.Items.Add(exportToNuget);

						// Its header binds to VersionHeader and its children to VersionsView. The
						// class-name parameter lets SetDeviceVersionParentCommand enable the item
						// only when several versions exist.
						var setDeviceVersionMenu = new MenuItem
						{
							Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/worldlocal.png", UriKind.RelativeOrAbsolute)), Width = 16 },
							VerticalAlignment = VerticalAlignment.Center,
							CommandParameter = DeviceEntity.Plugin == null ? null : DeviceEntity.Plugin.PluginClassName
						};

						setDeviceVersionMenu.SetBinding(HeaderedItemsControl.HeaderProperty, "VersionHeader");
						setDeviceVersionMenu.SetBinding(MenuItem.CommandProperty, "SetDeviceVersionParentCommand");
						setDeviceVersionMenu.SetBinding(ItemsControl.ItemsSourceProperty, "VersionsView");
						setDeviceVersionMenu.SetValue(ItemsControl.ItemContainerStyleProperty, Application.Current.Resources["QueueContextMenuVersionStyle"]);
						m_DeviceContextMenu.Items.Add(setDeviceVersionMenu);

						var reImport = new MenuItem
						{
							Header = "Re-Import Device",
							Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/devicereimport.png", UriKind.RelativeOrAbsolute)), Width = 16 },
							VerticalAlignment = VerticalAlignment.Center
						};

						reImport.SetBinding(MenuItem.CommandProperty, "ReImportDeviceCommand");
						m_DeviceContextMenu.Items.Add(reImport);

						var debugInVisualStudio = new MenuItem
						{
							Header = "Debug in Visual Studio",
							Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/visualstudio.png", UriKind.RelativeOrAbsolute)), Width = 16 },
							VerticalAlignment = VerticalAlignment.Center
						};

						debugInVisualStudio.SetBinding(MenuItem.CommandProperty, "AttachVsCommand");
						m_DeviceContextMenu.Items.Add(debugInVisualStudio);

						var setVsLocation = new MenuItem
						{
							Header = "Set Debugging Files",
							Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/visualstudio.png", UriKind.RelativeOrAbsolute)), Width = 16 },
							VerticalAlignment = VerticalAlignment.Center
						};

						setVsLocation.SetBinding(MenuItem.CommandProperty, "SetVSLocationCommand");
						m_DeviceContextMenu.Items.Add(setVsLocation);

						var deviceManager = new MenuItem
						{
							Header = "Manage Devices",
							Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Client;component/Images/ManageDevices.png", UriKind.RelativeOrAbsolute)), Width = 16 },
							VerticalAlignment = VerticalAlignment.Center,
							CommandParameter = DeviceEntity.Plugin == null ? null : DeviceEntity.Plugin.PluginClassName
						};

						// The binding path reaches the server's command through the channel, tab
						// and group.
						deviceManager.SetBinding(MenuItem.CommandProperty, "Channel.Tab.Group.Server.ShowDeviceManagerCommand");
						m_DeviceContextMenu.Items.Add(deviceManager);
					}

					// Each time the menu opens, bound ItemsSource values on top-level items are
					// refreshed and the version list is re-filtered, so plugins loaded after the
					// menu was built appear.
					m_DeviceContextMenu.Opened += (o, e) =>
					{
						foreach (var contextMenuItem in m_DeviceContextMenu.Items)
						{
							var menuItem = contextMenuItem as MenuItem;
							if (menuItem != null)
							{
								var be = menuItem.GetBindingExpression(MenuItem.ItemsSourceProperty);
								if (be != null) { be.UpdateTarget(); }
							}
						}

						VersionsView.Refresh();
					};

					s.Stop();
				}

				return m_DeviceContextMenu;
			}
		}

		public Visibility DisplayUserDeviceMenus
		{
			get
			{
				if (DeviceEntity.Plugin != null)
				{
					// Only user plugins show their extra menus. A device without a plugin
					// collapses them.
					return !DeviceEntity.Plugin.IsUserPlugin ? Visibility.Collapsed : Visibility.Visible;
				}

				return Visibility.Collapsed;
			}
		}

		private string m_VersionHeader;
		public string VersionHeader
		{
			get
			{
				// The value is computed on first read and cached. ResetDevice assigns it again
				// after a plugin change.
				return m_VersionHeader ?? (m_VersionHeader = String.Format("Version {0}", DeviceEntity.Plugin == null ? "?" : DeviceEntity.Plugin.AssemblyName.Version.ToString()));
			}
			set
			{
				if (m_VersionHeader != value)
				{
					m_VersionHeader = value;
					RaisePropertyChanged("VersionHeader");
				}
			}
		}

		private ICollectionView m_VersionsView;
		public ICollectionView VersionsView
		{
			get
			{
				if (m_VersionsView == null)
				{
					// A live view over the server's plugin list that shows other versions of this
					// device's class, highest Version first and then newest build. Disabled
					// plugins are left out, and a deleted device or a device without a plugin
					// shows an empty list.
					m_VersionsView = new ListCollectionView(Channel.Tab.Group.Server.Plugins)
					{
						Filter = d =>
						{
							var dd = (Plugin)d;

							if (dd.IsDisabled || IsDeleted)
							{
								return false;
							}

							if (DeviceEntity.Plugin == null)
							{
								return false;
							}

							// Don't include the current definition
							return !dd.Equals(DeviceEntity.Plugin) && dd.PluginClassName == DeviceEntity.Plugin.PluginClassName;
						}
					};

					m_VersionsView.SortDescriptions.Add(new SortDescription("Version", ListSortDirection.Descending));
					m_VersionsView.SortDescriptions.Add(new SortDescription("BuildDateTime", ListSortDirection.Descending));
				}

				return m_VersionsView;
			}
		}

		private RelayCommand m_ImportDeviceConfigurationCommand;
		public ICommand ImportDeviceConfigurationCommand
		{
			get
			{
				return m_ImportDeviceConfigurationCommand ?? (m_ImportDeviceConfigurationCommand = new RelayCommand(ImportDeviceConfiguration, p => true));
			}
		}
		/// <summary>
		/// Records this device on the server as the import target before any dialog opens;
		/// IsTypeBeingImported compares against it. A non-null parameter asks for a channel file
		/// first, and cancelling that skips the import dialog. A null parameter opens the dialog
		/// over the loaded channels.
		/// </summary>
		private void ImportDeviceConfiguration(object param)
		{
			Channel.Server.ImportingDevice = this;
			
			if (param != null)
			{
				var dlg = new OpenFileDialog
				{
					CheckFileExists = true,
					DefaultExt = "eldetor",
					Filter = "Alrora Channel (*.eldetor)|*.eldetor|All Files (*.*)|*.*",
					Title = "Select a channel file containing the device configuration to import."
				};

				var result = dlg.ShowDialog();
				if (result != null && result.Value)
				{
                
	                var frm = new ImportDeviceConfigDialog(dlg.FileName, Channel.Server)
	                {
                        Owner = Channel.Server.MainWindowVm.MainWindow
	                };

					frm.ShowDialog();
				}
			}
			else
			{
				var frm = new ImportDeviceConfigDialog(Channel.Server)
				{
					Owner = Channel.Server.MainWindowVm.MainWindow
				};
				frm.ShowDialog();
			}
		}

		public bool IsTypeBeingImported
		{
			// Requires Channel.Server.ImportingDevice and both devices' plugins to be set. It
			// throws when any of them is null.
			get
			{
				// ReSharper disable once ExceptionNotDocumented
				return DeviceEntity.Plugin.PluginKey == Channel.Server.ImportingDevice.DeviceEntity.Plugin.PluginKey;
			}
		}

		private bool m_IsSelectedForImport;
		public bool IsSelectedForImport
		{
			get { return m_IsSelectedForImport; }
			set
			{
				if (m_IsSelectedForImport != value)
				{
					m_IsSelectedForImport = value;
					RaisePropertyChanged("IsSelectedForImport");
				}
			}
		}

		private RelayCommand m_ShowDeviceEventLogCommand;
		public ICommand ShowDeviceEventLogCommand
		{
			get
			{
				return m_ShowDeviceEventLogCommand ?? (m_ShowDeviceEventLogCommand = new RelayCommand
				(
					p => ShowDeviceEventLog(),
					(p) => true
				));
			}
		}

		public void ShowDeviceEventLog()
		{
			// The event log window opens without blocking and is owned by the main window when an
			// application is running.
			var propertiesWindow = new EventDialog(Channel, this)
			{
				// ReSharper disable once AssignNullToNotNullAttribute
				Owner = Application.Current != null ? Application.Current.MainWindow : null,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			};
			propertiesWindow.Show();
		}

		private RelayCommand m_ExportDeviceToNugetCommand;
		public ICommand ExportDeviceToNugetCommand
		{
			get
			{
				return m_ExportDeviceToNugetCommand ?? (m_ExportDeviceToNugetCommand = new RelayCommand(p => Channel.Server.ExportDeviceToNugetAsync(DeviceEntity.Plugin), p => true));
			}
		}

		private RelayCommand m_EditDeviceNameCommand;

		public ICommand EditDeviceNameCommand
		{
			get { return m_EditDeviceNameCommand ?? (m_EditDeviceNameCommand = new RelayCommand(p => RenameDevice(), p => true)); }
		}

		private void RenameDevice()
		{
			// Only an OK result writes the name. Submitting an empty name makes DeviceName fall
			// back to DefaultDeviceName.
			var renameWindow = new SetDeviceNameDialog { DeviceName = DeviceName, Owner = Application.Current.MainWindow };
			var result = renameWindow.ShowDialog();
			if (result != null && result.Value)
			{
				DeviceName = renameWindow.DeviceName;
			}
		}
		#endregion

		public void SetRestartParameters(bool shouldRestartClientOnExit, bool shouldRestartWithElevatedPriviliges, Guid? deviceToSelect)
		{
			// The restart flags are static on MainWindow. The device to select is overwritten only
			// when one is given.
			MainWindow.RestartWithAdminPriviliges = shouldRestartWithElevatedPriviliges;
			if (deviceToSelect.HasValue)
				MainWindow.SelectDeviceOnRestart = deviceToSelect.Value;
			MainWindow.ShouldRestartClientOnExit = shouldRestartClientOnExit;
		}

		/// <summary>
		/// All three loaders run the same preparation synchronously. They differ only in when the
		/// UI is built: at once, queued at Background priority, or queued and awaited.
		/// </summary>
		public void LoadDeviceUi(bool forceRecreate = false)
		{
			if (!PrepareLoadDeviceUiInternal(forceRecreate))
				return;

			LoadDeviceUiInternal();
		}

		public void LoadDeviceUiDispatched(bool forceRecreate = false)
		{
			if (!PrepareLoadDeviceUiInternal(forceRecreate))
				return;

			base.Dispatcher.BeginInvoke(new Action( this.LoadDeviceUiInternal), DispatcherPriority.Background);
		}

		public async Task LoadDeviceUiAsync(bool forceRecreate = false)
		{
			if (!PrepareLoadDeviceUiInternal(forceRecreate))
				return;

			await Dispatcher.BeginInvoke(new Action(LoadDeviceUiInternal), DispatcherPriority.Background);
		}

		/// <summary>
		/// Runs preparation without forcing, then on the dispatcher builds the UI if needed and
		/// returns its DataContext. It throws when DeviceUi is still null afterwards, for example
		/// for a device without a plugin.
		/// </summary>
		public async Task<object> LoadDeviceViewModelAsync()
		{
			bool loadUi = PrepareLoadDeviceUiInternal();
			var result = await this.DispatchAsync<object>(() =>
				{
					if (loadUi)
					{
						LoadDeviceUiInternal();
					}

					return ((FrameworkElement)this.DeviceEntity.DeviceUi).DataContext;
				});

			return result;
		}

		#region Methods
		/// <summary>
		/// Returns true only when a UI should be built: a plugin exists, the UI is missing or a
		/// rebuild is forced, a UI type name is declared, and the configuration loads. Any failure
		/// replaces the device with the null configuration UI through SetDeviceLoadFailed and
		/// returns false.
		/// </summary>
		private bool PrepareLoadDeviceUiInternal(bool forceRecreate = false)
		{
			if (DeviceEntity == null || DeviceEntity.Plugin == null)
				return false;

			if (DeviceEntity.DeviceUi != null && !forceRecreate)
				return false;

			try
			{
				if (DeviceEntity.Plugin.UserInterfaceTypeName == null)
					throw new InvalidOperationException(String.Format("Missing user interface factory type for '{0}'", DeviceEntity.Plugin.PluginClassName));

				LoadDeviceConfiguration(forceRecreate);

				var factWarn = DeviceEntity.DeviceConfigurationFactory.LoadConfigurationStatus;
				if (!String.IsNullOrWhiteSpace(factWarn))
				{
					// Factory warnings are appended on their own line. For example, an existing
					// message "A" plus the warning " B " gives "A\nB".
					DeviceWarningMessage += String.Format("{0}{1}", String.IsNullOrEmpty(DeviceWarningMessage) ? "" : "\n", factWarn.Trim());
				}

				return true;
			}
			catch (Exception e)
			{
				SetDeviceLoadFailed(e);
				return false;
			}
		}

		/// <summary>
		/// Creates the editor UI from the factory, stores it on the entity and hooks validation.
		/// Help, toolbar and extra context-menu items come from optional interfaces on the UI, each
		/// in its own try block so one failing part does not stop the others.
		/// </summary>
		private void LoadDeviceUiInternal()
		{
			try
			{
				var ui = DeviceEntity.DeviceConfigurationFactory.GetUserInterface(this);
				// A null UI leaves DeviceUi and the help, toolbar and menu state unchanged.
				if (ui == null) return;

				DeviceEntity.DeviceUi = ui;
				Validation.AddErrorHandler(ui, OnValidationChanged);
				// Validation errors are re-applied each time the UI is loaded into the visual
				// tree.
				ui.Loaded += SetDeviceValidationErrors;
				ui.Unloaded -= SetDeviceValidationErrors;

				var help = ui as IEmbeddedHelpFile;
				if (help != null)
				{
					try
					{
						ImplementsHelp = true;
						HelpTooltip = String.Format("Show {0} Help", DeviceEntity.DeviceDisplayName);
						HelpUri = help.FileName;
						HelpKeyword = help.Keyword;
					}
					catch (Exception e) { Logger.Write(EventSeverity.Error, 0, "Failed to load device help: {0}", e.GetExceptionChain()); }
				}

				var tbui = ui as IDeviceInfoControls;
				if (tbui != null)
				{
					try
					{
						Toolbar = tbui.DeviceInfobarControl;
					}
					catch (Exception e) { Logger.Write(EventSeverity.Error, 0, "Failed to load device toolbar: {0}", e.GetExceptionChain()); }
				}

				try
				{

					var dcmi = ui as IDeviceContextMenuItems;
					if (dcmi != null)
					{
						var xItems = dcmi.DeviceContextMenuItems;
						UpdateDeviceContextMenu(xItems);
					}
				}
				catch (Exception e) { Logger.Write(EventSeverity.Error, 0, "Could not load device custom context menu: {0}", e.GetExceptionChain()); }
			}
			catch (Exception e)
			{
				SetDeviceLoadFailed(e);
			}
		}

		private void SetDeviceValidationErrors(object sender, EventArgs e)
		{
			if (this.DeviceEntity != null && this.DeviceEntity.DeviceUi != null)
				ControlValidator.RePopValidationErrors((DependencyObject)this.DeviceEntity.DeviceUi);
		}

		private FrameworkElement m_ClonedDeviceUi;
		public FrameworkElement ClonedDeviceUi
		{
			// Creates a second UI instance from the same factory, once per view model. Unlike
			// DeviceUi, it is not stored on the entity or hooked to validation, and its toolbar
			// goes to ClonedToolbar.
			get
			{
				if (m_ClonedDeviceUi != null) return m_ClonedDeviceUi;

				LoadDeviceConfiguration();
				m_ClonedDeviceUi = DeviceEntity.DeviceConfigurationFactory.GetUserInterface(this);

				var tbui = m_ClonedDeviceUi as IDeviceInfoControls;
				if (tbui != null)
				{
					ClonedToolbar = tbui.DeviceInfobarControl;
				}

				return m_ClonedDeviceUi;
			}
		}

		private void UpdateDeviceContextMenu(IEnumerable<MenuItem> items)
		{
			try
			{
				// The separator and items are added only once. A failing item is logged and
				// skipped, and the rest are still added.
				if (m_DeviceContextItemsAdded) return;

				DeviceContextMenu.Items.Add(new Separator());
				foreach (var item in items)
				{
					try
					{
						DeviceContextMenu.Items.Add(item);
					}
					catch (Exception e) { Logger.Write(EventSeverity.Error, 0, "Could not load device custom context menu item: {0}", e.GetExceptionChain()); }
				}

				m_DeviceContextItemsAdded = true;
			}
			catch (Exception e) { Logger.Write(EventSeverity.Error, 0, "Could not load device custom context menu: {0}", e.GetExceptionChain()); }
		}

		/// <summary>
		/// Ensures the factory and configuration exist. The factory is created from the entity and
		/// also becomes the plugin's factory when the plugin has none. The configuration is loaded
		/// from the entity's Configuration text only when it is missing or forced. The handler is
		/// removed before being added, so one configuration object never holds it twice.
		/// </summary>
		public void LoadDeviceConfiguration(bool forceRecreate = false)
		{
			if (DeviceEntity.Plugin == null)
				// We're Screwed!
				return;

			if (DeviceEntity.DeviceConfigurationFactory == null)
			{
				DeviceEntity.DeviceConfigurationFactory = DeviceEntity.CreateConfigurationFactory();
				if (DeviceEntity.Plugin.Factory == null)
				{
					DeviceEntity.Plugin.Factory = DeviceEntity.DeviceConfigurationFactory;
				}
			}

		    if (DeviceEntity.DeviceConfigurationFactory == null)
            {
                return;
            }

		    if (forceRecreate || DeviceEntity.DeviceConfiguration == null)
		    {
		        DeviceEntity.DeviceConfiguration = DeviceEntity.DeviceConfigurationFactory.LoadConfiguration(DeviceEntity.Configuration);
		        DeviceEntity.DeviceConfiguration.PropertyChanged -= DeviceConfigurationPropertyChanged;
		        DeviceEntity.DeviceConfiguration.PropertyChanged += DeviceConfigurationPropertyChanged;
		    }
		}

		/// <summary>
		/// Follows the same creation steps for an entity that has no view model. It does not
		/// subscribe to configuration changes and never replaces an existing configuration.
		/// </summary>
		public static void LoadDeviceConfiguration(Share.Entity.Device device)
		{
			if (device.Plugin == null)
				// We're Screwed!
				return;

			if (device.DeviceConfigurationFactory == null)
			{
				device.DeviceConfigurationFactory = device.CreateConfigurationFactory();
				if (device.Plugin.Factory == null)
				{
					device.Plugin.Factory = device.DeviceConfigurationFactory;
				}
			}

			if (device.DeviceConfiguration == null && device.DeviceConfigurationFactory != null)
			{
				device.DeviceConfiguration = device.DeviceConfigurationFactory.LoadConfiguration(device.Configuration);
			}
		}

		/// <summary>
		/// Swaps in NullDeviceConfigurationFactory so the device still shows an editor. The message
		/// names the plugin class, the failed factory's assembly location and the exception. The
		/// warning is cut to 300 characters, while the full text goes into the NullDeviceConfig
		/// Comment.
		/// </summary>
		private void SetDeviceLoadFailed(Exception exception)
		{
			string configurationLocation = "<Unknown>";

			if (DeviceEntity.DeviceConfigurationFactory != null)
			{
				try
				{
					configurationLocation = DeviceEntity.DeviceConfigurationFactory.GetType().Assembly.Location;
				}	
				catch
				{
					configurationLocation = "<Assembly Not Found>";
				}
			}

			DeviceEntity.DeviceConfigurationFactory = new NullDeviceConfigurationFactory();

			var message = String.Format("Could not load {0} in {1}:\n\n{2}",
				DeviceEntity.Plugin == null ? "<Unknown>" : DeviceEntity.Plugin.PluginClassName, configurationLocation, exception);

			DeviceWarningMessage = message.Truncate(300);

			DeviceEntity.DeviceConfigurationFactory.LoadConfiguration(DeviceEntity.Configuration);
			var ui = DeviceEntity.DeviceConfigurationFactory.GetUserInterface(this);


			var dc = ui.DataContext as NullDeviceConfig;
			// DeviceUi is replaced only when the fallback UI's DataContext is a NullDeviceConfig.
			if (dc == null) return;

			dc.Comment = message;
			DeviceEntity.DeviceUi = ui;
		}

		private void OnDeviceDefinitionChanged()
		{
			// The rebuild is sent through the dispatcher, and import channels skip it. When the
			// create/edit channel window is open, a placeholder device is added after the reset.
			base.Dispatch(() =>
			{
				if (Channel.IsImportChannel)
				{
					return;
				}

				ResetDevice();

				if (Channel.Server.MainWindowVm.IsCreateEditChannelWindowOpen)
				{
					Channel.AddPlaceholderDevice();
				}

				base.RaisePropertyChanged("IsQueueDevice");
				base.RaisePropertyChanged("IsStartPauseImageVisible");
			});
		}

		/// <summary>
		/// Drops all per-device event subscribers and every cached part of the device: factory,
		/// configuration, UI, validation errors and warning. It then has the channel renumber and
		/// re-wire its devices and reset topics and name. Only the selected device gets its UI
		/// rebuilt here, queued on the dispatcher.
		/// </summary>
		public void ResetDevice()
		{
			UnwireEvents();

			DeviceEntity.DeviceConfigurationFactory = null;
			DeviceEntity.DeviceConfiguration = null;
			DeviceEntity.DeviceUi = null;
			ValidationErrors.Clear();
			DeviceWarningMessage = "";
			Channel.SequenceDevices();
			Channel.WireDevices();
			DeviceEntity.ResetEventTopics();
			DeviceEntity.ResetName();
			VersionHeader = String.Format("Version {0}", DeviceEntity.Plugin == null ? "?" : DeviceEntity.Plugin.AssemblyName.Version.ToString());
			VersionsView.Refresh();

			if (Channel.SelectedDevice == this)
			{
				LoadDeviceUiDispatched(false);
			}

			RaisePropertyChanged("DisplayUserDeviceMenus");
		}

		/// <summary>
		/// Refresh UI elements whose content might be different after a device
		/// reimport. (e.g. ComboBoxes that depend on the device configuration
		/// instance)
		/// </summary>
		public void RefreshUi()
		{
			LoadDeviceConfiguration();
		}

		private DeviceStatistic m_DeviceStatistic;
		public DeviceStatistic DeviceStatistic
		{
			get
			{
				// Looked up in the server's stats cache on first read. A missing entry leaves
				// null, so the lookup is tried again on the next read. ResetDeviceStatistic clears
				// both cached values and re-raises them.
				if (m_DeviceStatistic == null)
				{
					if (Channel.Tab.Group.Server.StatsCache != null)
					{
						Channel.Tab.Group.Server.StatsCache.DeviceStatistics.TryGetValue(DeviceKey, out m_DeviceStatistic);
					}
				}

				return m_DeviceStatistic;
			}
		}

		private DeviceStateInfo m_DeviceStateInfo;
		public DeviceStateInfo DeviceStateInfo
		{
			get
			{
				if (m_DeviceStateInfo == null)
				{
					if (Channel.Tab.Group.Server.StatsCache != null)
					{
						Channel.Tab.Group.Server.StatsCache.DeviceStates.TryGetValue(DeviceKey, out m_DeviceStateInfo);
					}
				}

				return m_DeviceStateInfo;
			}
		}

		public void ResetDeviceStatistic()
		{
			m_DeviceStatistic = null;
			m_DeviceStateInfo = null;
			RaisePropertyChanged("DeviceStatistic");
			RaisePropertyChanged("DeviceStateInfo");
		}

		/// <summary>
		/// Gives the factory the key map from an import so it can remap its own references. Returns
		/// false when no factory can be created.
		/// </summary>
		public bool AfterImport(Dictionary<Guid, Guid> keys)
		{
			LoadDeviceConfiguration();
			return DeviceEntity.DeviceConfigurationFactory != null && DeviceEntity.DeviceConfigurationFactory.OnAfterImport(keys);
		}

		private RelayCommand m_SetDeviceVersionParentCommand;
		public ICommand SetDeviceVersionParentCommand
		{
			get
			{
				// The parent menu has no action of its own. The command exists so that CanExecute
				// can enable or disable the version submenu.
				return m_SetDeviceVersionParentCommand ?? (m_SetDeviceVersionParentCommand = new RelayCommand(p => DoNothing(), p => HasMultipleVersions(p)));
			}
		}

		void DoNothing()
		{
		}

		/// <summary>
		/// A null parameter disables the command. A class name containing "Null" enables it, and
		/// otherwise more than one plugin must share the class name.
		/// </summary>
		bool HasMultipleVersions(object p)
		{
			if (p == null) return false;
			var className = p.ToString();
			if (className.Contains("Null")) return true;
			return Channel.Tab.Group.Server.Plugins.Count(d => d.PluginClassName == className) > 1;
		}

		private RelayCommand m_SetDeviceVersionWithPromptCommand;
		public ICommand SetDeviceVersionWithPromptCommand
		{
			get
			{
				return m_SetDeviceVersionWithPromptCommand ?? (m_SetDeviceVersionWithPromptCommand = new RelayCommand(p => SetDeviceVersionAsync(p as Plugin, true), p => true));
			}
		}

		/// <summary>
		/// Switches this device to the target plugin after an optional confirmation and keeps the
		/// cached device state on the same key. It then reloads every custom-code configuration in
		/// the channel, rebuilds its UI, and upgrades its internal references by plugin key and to
		/// the target assembly's references. Errors, including a null target, are shown in a
		/// dialog.
		/// </summary>
		public async Task SetDeviceVersionAsync(Plugin targetDefinition, bool verboseUi = true)
		{
			try
			{
				if (targetDefinition == null)
					throw new Exception(String.Format("Target device definition not provided"));

				if (verboseUi)
				{
					var dResult = MessageDialog.ShowFormat("Change Device Version", false, MessageDialogStyle.OkCancel, "Some settings may be lost. Change the selected device(s) to version {0}?", targetDefinition.AssemblyName.Version);
					if (dResult != true)
						return;
				}

				DeviceEntity.PluginKey = targetDefinition.PluginKey;
				DeviceEntity.Plugin = targetDefinition;

				DeviceStateInfo stateInfo;
				if (Channel.Tab.Group.Server.StatsCache != null && Channel.Tab.Group.Server.StatsCache.DeviceStates.TryGetValue(DeviceKey, out stateInfo))
				{
					stateInfo.PluginKey = targetDefinition.PluginKey;
				}

				var refs = AssemblyReferenceCacheCecil.GetReferencedAssemblies(targetDefinition.AssemblyName).Values.ToList();
				var plugins = new Dictionary<Guid, string>();

				// Builds a map from plugin key to class name. Duplicate keys are logged, and the
				// first entry is kept.
				foreach (Plugin plugin in Channel.Server.Plugins)
				{
					if (plugins.ContainsKey(plugin.PluginKey))
					{
						_Logger.Warn(5963, String.Format("Plugin {0} already exists in the collection", plugin.AssemblyQualifiedName));
						continue;
					}

					plugins[plugin.PluginKey] = plugin.PluginClassName;
				}

				foreach (DeviceVm device in Channel.Devices)
				{
					device.LoadDeviceConfiguration();

					var processingConfiguration = device.DeviceEntity.DeviceConfiguration as ICustomCodeDeviceConfiguration;
					if (processingConfiguration != null)
					{
						// reload ui so the updated config's references are available.
						device.LoadDeviceUi();

						processingConfiguration.UpgradeInternalReferences(plugins);
						processingConfiguration.UpdateInternalReferences(refs);
						Channel.InvokeOnDeviceVersionChanged();
					}
				}
			}
			catch (Exception e)
			{
				DisplayErrorDialog(e);
			}
		}

		private RelayCommand m_ReImportDeviceCommand;
		public ICommand ReImportDeviceCommand
		{
			get
			{
				return m_ReImportDeviceCommand ?? (m_ReImportDeviceCommand = new RelayCommand(p => ReImportDevice(), p => CanReImportDevice()));
			}
		}

		/// <summary>
		/// Enabled only for the selected device whose configured device DLL exists on disk. The DLL
		/// must not already be loaded as a plugin with the same name, version, build time and file
		/// version, and it must differ from the current plugin in build time, assembly version or
		/// file version. Any exception disables the command.
		/// </summary>
		bool CanReImportDevice()
		{
			try
			{
				if (!IsSelected) return false;

				var af = GetDeviceAssemblyFile();
				if (af == null) return false;

				if (!File.Exists(af.AssemblyName.CodeBase)) return false;

				if (Channel.Tab.Group.Server.Plugins.Any(p => p.AssemblyName.Name == af.AssemblyName.Name && p.Version == af.Version && p.BuildDateTime == af.BuildDateTime && p.FileVersion == af.FileVersion))
				{
					return false;
				}

				return af.BuildDateTime != DeviceEntity.Plugin.BuildDateTime ||
						af.AssemblyVersion != DeviceEntity.Plugin.AssemblyVersion ||
						af.FileVersion != DeviceEntity.Plugin.FileVersion;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Imports the DLLs listed in this device's import settings and switches to the imported
		/// plugin with the same class name. It then updates custom-code configurations the same way
		/// SetDeviceVersionAsync does, registers the plugin's categories and has WPF re-query
		/// command states. Each missing piece ends the method quietly.
		/// </summary>
		private async Task ReImportDevice()
		{
			try
			{
				if (GetDeviceAssemblyFile() == null) return;

				var setting = Channel.Server.DeviceImportSettings.FirstOrDefault(i => i.PluginClassName == DeviceEntity.Plugin.PluginClassName);
				if (setting == null) return;
                var plugins = (await Channel.Server.ImportPluginsAsync(setting.Dlls)).ToList();

				if (!plugins.Any()) return;

				var plugin = plugins.FirstOrDefault(d => d.PluginClassName == DeviceEntity.Plugin.PluginClassName);
				if (plugin == null) return;

				DeviceEntity.Plugin = plugin;
				DeviceEntity.PluginKey = plugin.PluginKey;

				var refs = AssemblyReferenceCacheCecil.GetReferencedAssemblies(plugin.AssemblyName).Values.ToList();
				var pluginClassNames = Channel.Server.Plugins.ToDictionary(p => p.PluginKey, p => p.PluginClassName);

				foreach (DeviceVm device in Channel.Devices)
				{
					device.LoadDeviceConfiguration();

					var processingConfiguration = device.DeviceEntity.DeviceConfiguration as ICustomCodeDeviceConfiguration;
					if (processingConfiguration != null)
					{
						// reload ui so the updated config's references are available.
						device.LoadDeviceUi();

						processingConfiguration.UpgradeInternalReferences(pluginClassNames);
						processingConfiguration.UpdateInternalReferences(refs);
						Channel.InvokeOnDeviceVersionChanged();
					}
				}

				Channel.Tab.Group.Server.AddDefinitionCategories(plugin);

				InvalidateRequerySuggested();
			}
			catch (Exception e) { DisplayErrorDialog(e); }
		}

		/// <summary>
		/// Returns null when there is no plugin, no import setting for its class, or the DLL cannot
		/// be read; the last case is also logged.
		/// </summary>
		private AssemblyFile GetDeviceAssemblyFile()
		{
			try
			{
				if (DeviceEntity.Plugin == null) return null;

				var setting = Channel.Server.DeviceImportSettings.FirstOrDefault(i => i.PluginClassName == DeviceEntity.Plugin.PluginClassName);
				if (setting == null) return null;

				return AssemblyFile.CreateFrom(setting.DeviceDllPath, true);

			}
			catch (Exception e)
			{
				// ReSharper disable ExplicitCallerInfoArgument
				_Logger.InfoFormat("Failed to load assembly file (UI) for device {0}", e.GetExceptionChain());
				// ReSharper restore ExplicitCallerInfoArgument
			}

			return null;
		}

		private RelayCommand m_SetVSLocationCommand;
		public ICommand SetVSLocationCommand
		{
			get
			{
				return m_SetVSLocationCommand ?? (m_SetVSLocationCommand = new RelayCommand(p => SetVSLocationAsync(), p => IsSelected && !String.IsNullOrWhiteSpace(VsAutomation.GetActivationType())));
			}
		}

		/// <summary>
		/// Creates import settings for this plugin class if none exist, then asks for a solution
		/// file and the device DLLs. Cancelling either dialog returns without saving. The chosen
		/// DLLs replace the stored list, and the one holding the same plugin class becomes
		/// DeviceDllPath. Settings are saved even when the scan fails.
		/// </summary>
		async Task SetVSLocationAsync()
		{
			try
			{
				var dis = Channel.Server.DeviceImportSettings.FirstOrDefault(i => i.PluginClassName == DeviceEntity.Plugin.PluginClassName) ??
							Channel.Server.DeviceImportSettings.AddWithReturn(new DeviceImportSetting { PluginClassName = DeviceEntity.Plugin.PluginClassName, Dlls = new List<String>() });

				MessageDialog.Show("Please select the location of the solution for this device.", "Sln Location", false, MessageDialogStyle.Ok);

				var dlg = new OpenFileDialog
				{
					Filter = "Visual Studio Solution (*.sln)|*.sln|All Files (*.*)|*.*",
					Title = "Select the location of the solution file",
					CheckFileExists = true,
					Multiselect = false
				};

				var result = dlg.ShowDialog();
				if (result != true)
				{
					return;
				}

				dis.SolutionPath = dlg.FileName;

				MessageDialog.Show("Please select the DLLs required for this device (typically in \\bin\\debug or \\bin\\release).", "Device Assemblies", false, MessageDialogStyle.Ok);

				dlg = new OpenFileDialog
				{
					Filter = "Visual Studio Solution (*.dll)|*.dll|All Files (*.*)|*.*",
					Title = "Select Device DLLs",
					CheckFileExists = true,
					Multiselect = true
				};

				result = dlg.ShowDialog();
				if (result != true)
				{
					return;
				}

				dis.Dlls.Clear();
				dis.Dlls.AddRange(dlg.FileNames);

				try
				{
					var scnr = await PluginScanner.GetPluginsAsync(dlg.FileNames.ToList(), false);
					var plugDef = scnr.Definitions.FirstOrDefault(d => d.PluginClassName == DeviceEntity.Plugin.PluginClassName);
					if (plugDef != null)
					{
						dis.DeviceDllPath = plugDef.FileName;
					}
				}
				catch
				{
					DisplayErrorDialog("Failed to find the definition for this device within the DLLs you selected.");
				}

				Channel.Tab.Group.Server.SaveDeviceImportSettings();
			}
			catch (Exception e) { DisplayErrorDialog(e); }
		}

		private RelayCommand m_AttachVsCommand;
		public ICommand AttachVsCommand
		{
			get
			{
				return m_AttachVsCommand ?? (m_AttachVsCommand = new RelayCommand(p => AttachVs(), p => CanAttachVs()));
			}
		}

		/// <summary>
		/// Requires selection, a running channel, a plugin with a stored solution path, and at
		/// least one local process with the name checked below. Any exception disables the command.
		/// </summary>
		private bool CanAttachVs()
		{
			try
			{
				if (!IsSelected) return false;

				if (Channel.ChannelStatistic.ChannelStatistic.ActualStateTypeCode != ChannelState.Running.ToString())
					return false;


				if (DeviceEntity.Plugin == null)
					return false;

				var dis = Channel.Server.DeviceImportSettings.FirstOrDefault(i => i.PluginClassName == DeviceEntity.Plugin.PluginClassName);
				if (dis == null)
					return false;

				if (String.IsNullOrWhiteSpace(dis.SolutionPath))
					return false;

				if (!Process.GetProcessesByName("Alrora").Any())
					return false;

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Without local admin rights, it offers a restart instead. The flags make the client
		/// restart elevated and reselect this device, and closing the main window starts that
		/// restart. Otherwise it attaches the debugger from the stored solution to the process id
		/// held in the tab's ProcessInfo.
		/// </summary>
		private void AttachVs()
		{
			try
			{
				if (!WPFHelpers.IsRunningAsLocalAdmin())
				{
					var result = MessageDialog.Show(
						"The client must be running with elevated priviliges to attach to Visual Studio. Restart now with elevated permissions?",
						"Admin Priviliges Required"
						, false, MessageDialogStyle.OkCancel);

					if (result == true)
					{
						MainWindow.SelectDeviceOnRestart = DeviceKey;
						MainWindow.RestartWithAdminPriviliges = true;
						MainWindow.ShouldRestartClientOnExit = true;
						Application.Current.MainWindow.Close();
					}
					return;
				}

				Mouse.OverrideCursor = Cursors.Wait;
				if (!Process.GetProcessesByName("Alrora").Any())
				{
					MessageDialog.Show("No running Alrora services were found. Ensure the client application is running on the same machine as the Alrora service.", "No Process Found", false, MessageDialogStyle.Ok);
					return;
				}

				var dis = Channel.Server.DeviceImportSettings.FirstOrDefault(i => i.PluginClassName == DeviceEntity.Plugin.PluginClassName);
				if (dis == null)
					throw new Exception("No solution information was found for this device.");

				VsAutomation.AttachVs(null, dis.SolutionPath, Int32.Parse(Channel.Tab.TabEntity.ProcessInfo));
			}
			catch (Exception e)
			{
				DisplayErrorDialog(e);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}
		#endregion

		public Share.Entity.Device MatchingDeviceForImport { get; set; }

		/// <summary>
		/// Returns null when either side is null. Both strings have their whitespace removed and
		/// are reformatted as JSON before the line-mode diff, so the comparison runs on the
		/// reformatted lines.
		/// </summary>
		public static List<Core.Diff> Diff(string firstDeviceConfiguration, string secondDeviceConfiguration)
		{
			if (firstDeviceConfiguration == null || secondDeviceConfiguration == null) return null;

			var dmp = new diff_match_patch();
			bool isValid;

			var fst = JsonFormatter.FormatJson(firstDeviceConfiguration.RemoveWhitespace(), out isValid, 50000);
			var sst = JsonFormatter.FormatJson(secondDeviceConfiguration.RemoveWhitespace(), out isValid, 50000);

			return dmp.diff_lineMode(fst, sst);
		}

		private RelayCommand m_ToggleUnchangedBlockVisibilityCommand;
		public ICommand ToggleUnchangedBlockVisibilityCommand
		{
			get
			{
				return m_ToggleUnchangedBlockVisibilityCommand ?? (m_ToggleUnchangedBlockVisibilityCommand = new RelayCommand(p => ShowUnchangedBlocks = !ShowUnchangedBlocks, p => true));
			}
		}

		private bool m_ShowUnchangedBlocks = true;
		public bool ShowUnchangedBlocks
		{
			get
			{
				return m_ShowUnchangedBlocks;
			}
			set
			{
				if (m_ShowUnchangedBlocks != value)
				{
					m_ShowUnchangedBlocks = value;
					RaisePropertyChanged("ShowUnchangedBlocks");
					if (DiffsView != null)
						DiffsView.Refresh();
				}
			}
		}

		private List<Core.Diff> m_Diffs;
		public List<Core.Diff> Diffs
		{
			get
			{
				return m_Diffs;
			}
			// A new list drops the cached view, re-raises DiffOp and DiffsView, and sets HasDiffs
			// when any block is not EQUAL.
			set
			{
				if (m_Diffs != value)
				{
					m_Diffs = value;
					RaisePropertyChanged("Diffs");
					RaisePropertyChanged("DiffOp");
					m_DiffsView = null;
					RaisePropertyChanged("DiffsView");
					HasDiffs = m_Diffs != null && m_Diffs.Any(d => d.Operation != Operation.EQUAL);
				}
			}
		}

		private bool m_HasDiffs;

		public bool HasDiffs
		{
			get { return m_HasDiffs; }
			set
			{
				if (m_HasDiffs != value)
				{
					m_HasDiffs = value;
					RaisePropertyChanged("HasDiffs");
				}
			}
		}


		private ICollectionView m_DiffsView;
		public ICollectionView DiffsView
		{
			get
			{
				if (m_DiffsView == null && Diffs != null)
				{
					m_DiffsView = new ListCollectionView(Diffs);
					// Unchanged blocks are hidden only when ShowUnchangedBlocks is false. The
					// toggle command flips that flag, and the setter refreshes this view.
					m_DiffsView.Filter = f => ShowUnchangedBlocks || (!ShowUnchangedBlocks && ((Core.Diff)f).Operation != Operation.EQUAL);
				}

				return m_DiffsView;
			}
		}

		private string m_DiffException;

		public string DiffException
		{
			get
			{
				return m_DiffException;
			}
			set
			{
				if (m_DiffException != value)
				{
					m_DiffException = value;
					RaisePropertyChanged("DiffException");
				}
			}
		}

		/// <summary>
		/// Summarises the blocks. All EQUAL gives EQUAL, and INSERT mixed with EQUAL gives MIXED.
		/// An empty list also gives EQUAL, because All is true when there are no items.
		/// </summary>
		public Operation? DiffOp
		{
			get
			{
				if (Diffs == null) return null;

				if (Diffs.All(d => d.Operation == Operation.EQUAL))
				{
					return Operation.EQUAL;
				}

				if (Diffs.All(d => d.Operation == Operation.INSERT))
				{
					return Operation.INSERT;
				}

				if (Diffs.All(d => d.Operation == Operation.DELETE))
				{
					return Operation.DELETE;
				}

				if (Diffs.Any())
				{
					return Operation.MIXED;
				}

				return null;
			}
		}

		private List<Share.ChangeTrackingDetail> m_PropChanges;
		public List<Share.ChangeTrackingDetail> PropChanges
		{
			get
			{
				return m_PropChanges;
			}
			set
			{
				if (m_PropChanges != value)
				{
					m_PropChanges = value;
					RaisePropertyChanged("PropChanges");
				}
			}
		}

		private string m_PropChangesException;

		public string PropChangesException
		{
			get
			{
				return m_PropChangesException;
			}
			set
			{
				if (m_PropChangesException != value)
				{
					m_PropChangesException = value;
					RaisePropertyChanged("PropChangesException");
				}
			}
		}

		private SafeObservable<FrameworkElement> m_ProgressBars;
		public SafeObservable<FrameworkElement> ProgressBars
		{
			get
			{
				return m_ProgressBars ?? (m_ProgressBars = SafeObservable<FrameworkElement>.CreateSafeObservable(Dispatcher));
			}
		}

		private RelayCommand m_JumpToDeviceCommand;
		public ICommand JumpToDeviceCommand
		{
			get
			{
				return m_JumpToDeviceCommand ?? (m_JumpToDeviceCommand = new RelayCommand(SelectDevice, p => true));
			}
		}

		private void SelectDevice(object p)
		{
			if (!(p is Guid)) return;
			SelectDevice((Guid)p);
		}

		/// <summary>
		/// Calls each subscriber separately through DynamicInvoke. An exception is logged with the
		/// event name, and the remaining subscribers still run.
		/// </summary>
		private void InvokeEvent(EventHandler<EventArgs> eventHandler, object o, EventArgs e, string eventName)
		{
			foreach (var item in eventHandler.GetInvocationList())
			{
				try
				{
					item.DynamicInvoke(new[] { o, e });
				}
				catch (Exception x)
				{
					Logger.Write(EventSeverity.Warning, "{0} subscriber threw an exception: {1}", eventName, x.GetExceptionChain());
				}
			}
		}

		/// <summary>
		/// Each forwarder is an anonymous lambda on the channel and cannot be detached from here.
		/// It forwards only while this device has subscribers and is not deleted. The before-save
		/// and state-changed forwarders also log the failing subscriber's Target.
		/// </summary>
		private void WireChannelEvents()
		{
			m_Channel.OnAfterChannelSaved += (o, e) =>
													{
														if (OnAfterChannelSaved == null || IsDeleted) return;
														InvokeEvent(OnAfterChannelSaved, o, e, "OnAfterChannelSaved");
													};

			m_Channel.OnAfterChannelStarted += (o, e) =>
													{
														if (OnAfterChannelStarted == null || IsDeleted) return;
														InvokeEvent(OnAfterChannelStarted, o, e, "OnAfterChannelStarted");
													};

			m_Channel.OnAfterChannelStopped += (o, e) =>
													{
														if (OnAfterChannelStopped == null || IsDeleted) return;
														InvokeEvent(OnAfterChannelStopped, o, e, "OnAfterChannelStopped");
													};

			m_Channel.OnBeforeChannelSaved += (o, e) =>
													{
														if (OnBeforeChannelSaved == null || IsDeleted) return;
														foreach (var item in OnBeforeChannelSaved.GetInvocationList())
														{
															try
															{
																item.DynamicInvoke(new[] { o, e });
															}
															catch (Exception x)
															{
																Logger.Write(EventSeverity.Warning,
																			 "OnBeforeChannelSaved subscriber threw an exception. Target = {0}: {1}",
																			 item.Target, x.GetExceptionChain());
															}
														}
													};

			m_Channel.OnBeforeChannelStarted += (o, e) =>
													{
														if (OnBeforeChannelStarted == null || IsDeleted) return;
														InvokeEvent(OnBeforeChannelStarted, o, e, "OnBeforeChannelStarted");
													};

			m_Channel.OnBeforeChannelStopped += (o, e) =>
													{
														if (OnBeforeChannelStopped == null || IsDeleted) return;
														InvokeEvent(OnBeforeChannelStopped, o, e, "OnBeforeChannelStopped");
													};

			m_Channel.OnChannelStateChanged +=
				(o, e) =>
				{
					if (OnChannelStateChanged == null || IsDeleted) return;
					foreach (var item in OnChannelStateChanged.GetInvocationList())
					{
						try
						{
							item.DynamicInvoke(new[] { o, e });
						}
						catch (Exception x)
						{
							Logger.Write(EventSeverity.Warning, "OnChannelStateChanged subscriber threw an exception. Target = {0}. {1}", item.Target, x.GetExceptionChain());
						}
					}
				};
		}

		/// <summary>
		/// Clears the subscriber lists of the events named here. ResetDevice calls it before
		/// rebuilding, so handlers from the old UI stop receiving events.
		/// </summary>
		private void UnwireEvents()
		{
			OnIsAdminUserChanged = null;
			OnDeviceSelected = null;
			OnGlobalKeyDown = null;
			OnBeforeChannelSaved = null;
			OnAfterChannelSaved = null;
			OnBeforeChannelStarted = null;
			OnAfterChannelStarted = null;
			OnBeforeChannelStopped = null;
			OnAfterChannelStopped = null;
			OnChannelStateChanged = null;
			OnChannelScopeChanged = null;
		}

		public override string ToString()
		{
			if (DeviceEntity != null)
			{
				return DeviceName;
			}
			return "<Null>";
		}

		#region IDeviceProxyFactory Methods


		/// <summary>
		/// Refused during an import. Each argument is sent with its runtime type, so a null
		/// argument throws at GetType. Exception text from the server is rethrown as a plain
		/// Exception; otherwise the serialized response is deserialized to the reported type.
		/// </summary>
		public object InvokeMethod(string methodName, object[] parameters)
		{
			if (Channel.IsImport)
			{
				throw new InvalidInvocationException(String.Format("Cannot call server-side methods during import. The method '{0}' will not be invoked.", methodName));
			}

			var request = new InvokeMethodRequest(DeviceKey, Channel.ChannelKey, Channel.ChannelGroupKey, methodName, parameters.Select(p => new Parameter(p.GetType(), p)).ToList());
			var result = Channel.Tab.Group.Server.Proxy.InvokeDeviceMethod(request);

			if (!string.IsNullOrEmpty(result.Exception))
			{
				throw new Exception(result.Exception.ToString());
			}

			return Serialization.Deserialize(result.ReturnType, result.SerializedResponse);
		}

		public async Task<object> InvokeAsyncMethod(string methodName, object[] parameters)
		{
			if (Channel.IsImport)
			{
				throw new InvalidInvocationException(String.Format("Cannot call server-side methods during import. The method '{0}' will not be invoked.", methodName));
			}

			var request = new InvokeMethodRequest(DeviceKey, Channel.ChannelKey, Channel.ChannelGroupKey, methodName, parameters.Select(p => new Parameter(p.GetType(), p)).ToList());
			var result = await Channel.Tab.Group.Server.Proxy.InvokeDeviceAsyncMethod(request);

			if (!string.IsNullOrEmpty(result.Exception))
			{
				throw new Exception(result.Exception.ToString());
			}

			// When the return type or response is missing, this yields null before deserializing.
			if (result.ReturnType == null || result.SerializedResponse == null)
			{
				return null;
			}

			return Serialization.Deserialize(result.ReturnType, result.SerializedResponse);
		}

		/// <summary>
		/// Deserializes the custom-code control configuration and passes it to the main window to
		/// create a template. Failures, including a null result, are shown in a dialog.
		/// </summary>
		public void RunVsDeviceTemplate(string customCodeControlConfiguration)
		{
			try
			{
				var c = Serialization.Deserialize<WPFCustomCodeControlConfiguration>(customCodeControlConfiguration);
				if (c == null)
				{
					throw new Exception("Couldn't deserialize customCodeControlConfiguration paramter into the expected object type");
				}

				Channel.Tab.Group.Server.MainWindowVm.CreateVSTemplate(c);
			}
			catch (Exception e)
			{
				DisplayErrorDialog(e);
			}
		}

		/// <summary>
		/// DeviceProxyFactory builds the proxy around this object, whose InvokeMethod and
		/// InvokeAsyncMethod carry calls to the server.
		/// </summary>
		public T GetServerDeviceProxy<T>() where T : class
		{
			return DeviceProxyFactory.GetInstance<T>(this);
		}
		#endregion
	}
}
