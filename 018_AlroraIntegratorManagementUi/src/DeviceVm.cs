/*
 * Wraps one exported device record of a channel for the management UI, and its exported properties
 * read and write straight through to that record. Construction resolves the plugin type from the
 * record's assembly-qualified name and creates the configuration factory named by the type's
 * DevicePluginAttribute. For the Mongo queue device it also starts loading the device UI at once.
 * With a factory present, the Device entity is built lazily, and the device UI is built on a
 * background dispatch that forwards configuration changes to the owning channel. The class also
 * serves as host parameters for plugin UIs, mostly with fixed defaults, and sends proxy method
 * calls to the remote agent hub as serialized requests.
 */
namespace Alrora.Integrator.ManagementUi
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Reflection;
    using System.ServiceModel;
    using IClientChannel = Alrora.Core.IClientChannel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    using Alrora.Core;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using Alrora.Share.Logger;
    using Integrator.Common;

    /// <summary>
    /// View model for a single device that also acts as the host (IDeviceUIParams) and the proxy
    /// factory (IDeviceProxyFactory) handed to the device's plugin UI.
    /// </summary>
    public class DeviceVm : ViewModelBase, IDeviceUIParams, IDeviceProxyFactory
    {
        #region Private Members

        /// <summary>
        /// Backing store for every exported-entity property below. Setters and UpdateFrom change
        /// this instance in place; they never replace it.
        /// </summary>
        private readonly ExportedDevice m_ExportDevice;
        /// <summary>
        /// Configuration JSON passed to the factory's LoadConfiguration when the device UI is
        /// built.
        /// </summary>
        private readonly string m_JsonConfig;
        private readonly ChannelVm m_ChannelVm;

        /// <summary>
        /// Assigned only in ExtractDevice. It stays null for the 'All' device, for an assembly name
        /// without a comma, when the attribute is missing, or when loading fails, and several
        /// members check it before use.
        /// </summary>
        private IConfigurationFactory m_DeviceFactory;
        private Device m_DeviceEntity;
        private DeviceStatistic m_DeviceStatistic;

        /// <summary>
        /// Static, so every DeviceVm writes through the same logger, which the Logger property
        /// exposes.
        /// </summary>
        private static Logger _Logger = LogManager.GetLogger("RemoteAgent.ManagementUi");

        #endregion

        /// <summary>
        /// Field assignment must come first, because ExtractDevice reads DeviceDisplayName and
        /// AssemblyName through m_ExportDevice. ExtractDevice must run before
        /// InitializeDeviceStatistics, which depends on PluginType and the factory that
        /// ExtractDevice sets.
        /// </summary>
        public DeviceVm(ChannelVm channelVm, ExportedDevice device, string jsonConfig)
        {
            this.m_ExportDevice = device;
            this.m_JsonConfig = jsonConfig;
            this.m_ChannelVm = channelVm;
            this.ExtractDevice();
            this.InitializeDeviceStatistics();
        }

        /// <summary>
        /// Gets the channel that owns this device.
        /// </summary>
        public ChannelVm Channel
        {
            get
            {
                return this.m_ChannelVm;
            }
        }

        /// <summary>
        /// Null whenever ExtractDevice could not create a configuration factory.
        /// </summary>
        public IConfigurationFactory Factory
        {
            get
            {
                return this.m_DeviceFactory;
            }
        }

        /// <summary>
        /// Gets/Sets the device entity for this device view model.
        /// </summary>
        public Device DeviceEntity
        {
            get
            {
                // Created on first read. When creation fails the field stays null, so every later
                // read tries again and logs again.
                return this.m_DeviceEntity ?? (this.m_DeviceEntity = this.CreateDeviceEntity(this.m_ExportDevice));
            }
        }

        /// <summary>
        /// Returns the same instance that the property setters and UpdateFrom modify, so callers
        /// see those updates.
        /// </summary>
        public ExportedDevice ExportedDeviceEntity
        {
            get
            {
                return this.m_ExportDevice;
            }
        }

        /// <summary>
        /// Updates this DeviceVm with infomation from a newer ExportDevice.
        /// </summary>
        /// <param name="device">An updated ExportDevice</param>
        public void UpdateFrom(ExportedDevice device)
        {
            // Each assignment goes through a setter that writes into the wrapped ExportedDevice,
            // and none of these setters raises PropertyChanged.
            this.Sequence = device.Sequence;
            this.DeviceKey = device.DeviceKey;
            this.PluginClassName = device.PluginClassName;
            this.DeviceDisplayName = device.DeviceDisplayName;
            this.AssemblyName = device.AssemblyName;
            this.ConfigurationVersion = device.ConfigurationVersion;
            this.ConfigurationModifiedDateTime = device.ConfigurationModifiedDateTime;
            this.CreatedDateTime = device.CreatedDateTime;
            this.ModifiedDateTime = device.ModifiedDateTime;

            // Reading DeviceEntity here builds the entity if it does not exist yet. It stays null
            // without a configuration factory (the 'All' device, or a plugin without one).
            if (this.DeviceEntity != null)
            {
                // Only the entity's Name is synced here; Sequence, configuration version and the
                // other entity fields keep the values captured when the entity was created.
                this.DeviceEntity.Name = device.DeviceDisplayName;
            }
        }

        /// <summary>
        /// Starts loading the device UI eagerly only when the resolved plugin type's full name
        /// exactly matches the Mongo queue device; every other device waits for an explicit
        /// LoadDeviceUi call. Failures are logged rather than shown in a dialog.
        /// </summary>
        private void InitializeDeviceStatistics()
        {
            try
            {
                // PluginType is null when ExtractDevice returned early or threw before resolving
                // the type.
                if (this.PluginType == null)
                {
                    return;
                }

                if (this.PluginType.FullName == "Alrora.Queue.Mongo.MongoQueueDevice")
                {
                    this.LoadDeviceUi();
                }
            }
            catch (Exception ex)
            {
                this.Logger.Write(EventSeverity.Error, "Failed to initialize queue device: {0}", ex.GetExceptionChain());
            }
        }

        /// <summary>
        /// Gets a predetermined value indicating if this device represents the 'All' virtual device.
        /// </summary>
        public bool IsAllDevice { get; set; }

        /// <summary>
        /// Set by ExtractDevice from the plugin assembly; InitializeDeviceStatistics reads it.
        /// </summary>
        private Type PluginType { get; set; }

        private void ExtractDevice()
        {
            try
            {
                // The 'All' virtual device has no plugin, so it gets no factory and no icon.
                if (this.DeviceDisplayName == "All")
                {
                    return;
                }

                int index = this.AssemblyName.IndexOf(',');
                // Without a comma there is no assembly part to resolve, and the factory stays
                // null.
                if (index < 0)
                {
                    return;
                }

                string partialAssemblyName = this.AssemblyName.Substring(index + 1).Trim();
                AssemblyName assemblyName = new AssemblyName(partialAssemblyName);
                // Assembly.GetType returns null for an unknown class name. GetCustomAttribute then
                // throws on the null type, and the catch below shows the error.
                Assembly a = Share.AssemblyResolver.Instance.Resolve(assemblyName);
                this.PluginType = a.GetType(this.PluginClassName);
                DevicePluginAttribute attribute = System.Attribute.GetCustomAttribute(this.PluginType, typeof(DevicePluginAttribute)) as DevicePluginAttribute;

                if (attribute == null)
                {
                    return;
                }

                // Assembly.CreateInstance returns null when the type is not defined in that
                // assembly, so the factory type must live in the plugin's own assembly and have a
                // parameterless constructor.
                string UiFactoryType = attribute.UserInterfaceFactory.FullName;
                this.m_DeviceFactory = a.CreateInstance(UiFactoryType) as IConfigurationFactory;

                if (this.m_DeviceFactory == null)
                {
                    return;
                }

                // The icon is set only here, so any device without a factory keeps a null
                // DeviceIcon.
                this.DeviceIcon = this.m_DeviceFactory.DeviceImage;
            }
            catch (Exception exception)
            {
                // Failures here are shown to the user as a dialog, whereas the entity and
                // statistics paths only log.
                this.DisplayErrorDialog(string.Format("Device load failed: {0}", exception.GetExceptionChain()));
            }
        }

        /// <summary>
        /// Builds a Device from the exported record plus the owning channel's key. The Channel
        /// object is a new instance that carries only that key.
        /// </summary>
        private Device CreateDeviceEntity(ExportedDevice exportedDevice)
        {
            try
            {
                Device deviceEntity = new Device
                {
                    DeviceKey = exportedDevice.DeviceKey,
                    Sequence = exportedDevice.Sequence,
                    ChannelKey = this.Channel.ChannelKey,
                    Channel = new Channel { ChannelKey = this.Channel.ChannelKey },
                    ConfigurationVersion = exportedDevice.ConfigurationVersion,
                    ConfigurationModifiedDateTime = exportedDevice.ConfigurationModifiedDateTime
                };

                deviceEntity.Plugin = new Plugin { PluginClassName = exportedDevice.PluginClassName };
                try
                {
                    // TypeName splits the assembly-qualified string so that only the assembly's
                    // full name is stored. If parsing throws, the raw string is kept instead.
                    var typeName = new TypeName(exportedDevice.AssemblyName);
                    deviceEntity.Plugin.AssemblyNameString = typeName.AssemblyName.FullName;
                }
                catch
                {
                    deviceEntity.Plugin.AssemblyNameString = exportedDevice.AssemblyName;
                }

                // With a null factory this call throws, and the catch below turns that into a
                // logged warning and a null result.
                deviceEntity.Configuration = this.m_DeviceFactory.GetConfiguration();
                return deviceEntity;
            }
            catch (Exception ex)
            {
                this.Logger.Write(EventSeverity.Warning, 0, "Failed to create device entity from channel bytes: Some devices may have limited functionality: {0}", ex.GetExceptionChain());
            }

            // Reached only after a logged failure; DeviceEntity then returns null to its callers.
            return null;
        }

        public DeviceStatistic DeviceStatistic
        {
            get
            {
                // Created empty on first read; nothing in this class fills it.
                return this.m_DeviceStatistic ?? (this.m_DeviceStatistic = new DeviceStatistic());
            }
        }

        #region Device Exported Entity Properties

        /// <summary>
        /// Used to sort devices if 'Show devices in sequential order'
        /// </summary>
        public int Sequence
        {
            // Like the other exported properties, this reads and writes the wrapped ExportedDevice
            // directly, without change notification.
            get { return this.m_ExportDevice.Sequence; }

            set { this.m_ExportDevice.Sequence = value; }
        }

        public Guid DeviceKey
        {
            get { return this.m_ExportDevice.DeviceKey; }

            set { this.m_ExportDevice.DeviceKey = value; }
        }

        public string PluginClassName
        {
            get { return this.m_ExportDevice.PluginClassName; }

            set { this.m_ExportDevice.PluginClassName = value; }
        }

        public string DeviceDisplayName
        {
            get { return this.m_ExportDevice.DeviceDisplayName; }

            set { this.m_ExportDevice.DeviceDisplayName = value; }
        }

        public string AssemblyName
        {
            get { return this.m_ExportDevice.AssemblyName; }

            set { this.m_ExportDevice.AssemblyName = value; }
        }

        public int ConfigurationVersion
        {
            get { return this.m_ExportDevice.ConfigurationVersion; }

            set { this.m_ExportDevice.ConfigurationVersion = value; }
        }

        public DateTime ConfigurationModifiedDateTime
        {
            get { return this.m_ExportDevice.ConfigurationModifiedDateTime; }

            set { this.m_ExportDevice.ConfigurationModifiedDateTime = value; }
        }

        public DateTime CreatedDateTime
        {
            get { return this.m_ExportDevice.CreatedDateTime; }

            set { this.m_ExportDevice.CreatedDateTime = value; }
        }

        public DateTime ModifiedDateTime
        {
            get { return this.m_ExportDevice.ModifiedDateTime; }

            set { this.m_ExportDevice.ModifiedDateTime = value; }
        }

        /// <summary>
        /// Assigned once in ExtractDevice from the factory's DeviceImage.
        /// </summary>
        public BitmapImage DeviceIcon { get; set; }

        #endregion

        /// <summary>
        /// Neighbour link compared by reference; the notification fires only when the value
        /// actually changes.
        /// </summary>
        public DeviceVm NextDevice
        {
            get
            {
                return this.m_NextDevice;
            }

            set
            {
                if (this.m_NextDevice != value)
                {
                    this.m_NextDevice = value;
                    this.RaisePropertyChanged("NextDevice");
                }
            }
        }

        private DeviceVm m_NextDevice;

        /// <summary>
        /// Mirror of NextDevice for the preceding device.
        /// </summary>
        public DeviceVm PrevDevice
        {
            get
            {
                return this.m_PrevDevice;
            }

            set
            {
                if (this.m_PrevDevice != value)
                {
                    this.m_PrevDevice = value;
                    this.RaisePropertyChanged("PrevDevice");
                }
            }
        }

        private DeviceVm m_PrevDevice;

        /// <summary>
        /// Case-insensitive substring test on the class name. For example,
        /// "Alrora.Queue.Mongo.MongoQueueDevice" contains "QueueDevice" and gives true. This is
        /// broader than the exact full-name match in InitializeDeviceStatistics.
        /// </summary>
        public bool IsQueueDevice
        {
            get
            {
                if (this.PluginClassName == null)
                {
                    return false;
                }

                return this.PluginClassName.IndexOf("queuedevice", StringComparison.InvariantCultureIgnoreCase) >= 0;
            }
        }

        public string JsonConfig
        {
            get
            {
                return this.m_JsonConfig;
            }
        }

        /// <summary>
        /// Returns early when the UI has already been built or there is no factory. Otherwise it
        /// hands LoadDeviceUiInternal to DispatchBackground.
        /// </summary>
        public void LoadDeviceUi()
        {
            try
            {
                if (this.m_DeviceUi != null || this.m_DeviceFactory == null)
                {
                    return;
                }

                this.DispatchBackground(this.LoadDeviceUiInternal);
            }
            catch (Exception ex)
            {
                this.DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Loads the stored JSON into the factory's configuration object and subscribes to its
        /// PropertyChanged. It then asks the factory for the UI, passing this view model as the
        /// host parameters.
        /// </summary>
        private void LoadDeviceUiInternal()
        {
            try
            {
                var factory = this.m_DeviceFactory.LoadConfiguration(this.m_JsonConfig);
                // Plain PropertyChangedEventArgs always mark the channel as changed. Only
                // EldetorPropertyChangedEventArgs with MakesChannelDirty false are ignored.
                factory.PropertyChanged += (o, e) =>
                    {
                        var message = e as EldetorPropertyChangedEventArgs;

                        if (message != null && message.MakesChannelDirty == false)
                        {
                            return;
                        }

                        // The original sender and event arguments are forwarded to the channel
                        // unchanged.
                        this.Channel.DeviceConfigChanged(o, e);
                    };

                // Passing this lets the plugin UI reach the channel, the events and the proxy
                // methods defined below.
                this.DeviceUi = this.m_DeviceFactory.GetUserInterface(this);
                var deviceInfobar = this.DeviceUi as IDeviceInfoControls;
                // Only UIs that implement IDeviceInfoControls supply a toolbar; for any other UI,
                // Toolbar keeps its previous value.
                if (deviceInfobar != null)
                {
                    this.Toolbar = deviceInfobar.DeviceInfobarControl;
                }
            }
            catch (Exception exception)
            {
                this.DisplayErrorDialog(exception);
            }
        }

        /// <summary>
        /// For a channel named "Orders" and a device named "Queue1", this gives "Orders &gt;
        /// Queue1".
        /// </summary>
        public string DisplayName
        {
            get
            {
                return string.Format("{0} > {1}", this.Channel.Channel.ChannelName, this.DeviceDisplayName);
            }
        }

        /// <summary>
        /// Notifies only when a different instance is assigned.
        /// </summary>
        public FrameworkElement Toolbar
        {
            get
            {
                return this.m_Toolbar;
            }

            set
            {
                if (!object.ReferenceEquals(this.m_Toolbar, value))
                {
                    this.m_Toolbar = value;
                    this.RaisePropertyChanged("Toolbar");
                }
            }
        }

        public FrameworkElement DeviceUi
        {
            get
            {
                return this.m_DeviceUi;
            }

            set
            {
                if (!object.Equals(this.m_DeviceUi, value))
                {
                    this.m_DeviceUi = value;
                    this.RaisePropertyChanged("DeviceUi");
                }
            }
        }

        private FrameworkElement m_Toolbar;
        private FrameworkElement m_DeviceUi;

        #region IDeviceUIParams Members

        /// <summary>
        /// Plugin UIs subscribe to these events through IDeviceUIParams.
        /// </summary>
        public event EventHandler<ChannelSaveEventArgs> OnBeforeChannelSaved;

        public event EventHandler<EventArgs> OnAfterChannelSaved;

        public event EventHandler<EventArgs> OnBeforeChannelStarted;

        public event EventHandler<EventArgs> OnAfterChannelStarted;

        public event EventHandler<EventArgs> OnBeforeChannelStopped;

        public event EventHandler<EventArgs> OnAfterChannelStopped;

        public event EventHandler<ChannelStateChangedEventArgs> OnChannelStateChanged;

        public event EventHandler<EventArgs> OnDeviceSelected;

        /// <summary>
        /// Provides a mechanism to hook into global KeyDown events.
        /// </summary>
        public event EventHandler<KeyEventArgs> OnGlobalKeyDown;


        /// <summary>
        /// Occurs when the user flips to/from admin mode
        /// </summary>
        public event EventHandler OnIsAdminUserChanged;

        /// <summary>
        /// Provides a mechanism to monitor when a channel is scoped in or out of the
        /// application
        /// </summary>
        public event EventHandler<ChannelUiScopeChangedEventArgs> OnChannelScopeChanged;

        /// <summary>
        /// Occurs after the device is deleted
        /// </summary>
        public event EventHandler<EventArgs> OnDeviceDeleted;

        /// <summary>
        /// Every raise method follows the same pattern: check for subscribers, then invoke with
        /// this view model as sender and freshly created, default-valued arguments.
        /// </summary>
        public void RaiseOnBeforeChannelSaved()
        {
            if (this.OnBeforeChannelSaved != null)
            {
                this.OnBeforeChannelSaved(this, new ChannelSaveEventArgs());
            }
        }

        public void RaiseOnBeforeChannelStarted()
        {
            if (this.OnBeforeChannelStarted != null)
            {
                this.OnBeforeChannelStarted(this, new EventArgs());
            }
        }

        public void RaiseOnBeforeChannelStopped()
        {
            if (this.OnBeforeChannelStopped != null)
            {
                this.OnBeforeChannelStopped(this, new EventArgs());
            }
        }

        /// <summary>
        /// Passes isInScope on to handlers through the arguments' IsInScope property.
        /// </summary>
        public void RaiseOnChannelScopeChanged(bool isInScope)
        {
            if (this.OnChannelScopeChanged != null)
            {
                this.OnChannelScopeChanged(this, new ChannelUiScopeChangedEventArgs { IsInScope = isInScope });
            }
        }

        public void RaiseOnDeviceDeleted()
        {
            if (this.OnDeviceDeleted != null)
            {
                this.OnDeviceDeleted(this, new EventArgs());
            }
        }

        #endregion

        #region IDeviceEngineParams Members

        /// <summary>
        /// Gets the device-specific Logger.
        /// </summary>
        public ILog Logger
        {
            // Returns the shared static logger, so all devices log under the same name.
            get { return _Logger; }
        }

        /// <summary>
        /// Get the owner channel.
        /// </summary>
        public IClientChannel OwnerChannel
        {
            // The ChannelVm is returned as Alrora.Core.IClientChannel; the using alias picks that
            // interface over the System.ServiceModel one.
            get
            {
                return this.m_ChannelVm;
            }
        }

        /// <summary>
        /// Always reads as empty, and the setter discards any value.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return string.Empty;
            }

            set
            {
            }
        }

        public string DefaultDeviceName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Each read returns a new empty collection, so nothing added to it persists between reads.
        /// </summary>
        public ObservableCollection<ValidationError> ValidationErrors
        {
            get
            {
                return new ObservableCollection<ValidationError>();
            }
        }

        public ClientChannelDeviceContext ClientChannelDeviceContext
        {
            get
            {
                // Created empty on first read and reused after that.
                return this.m_ClientChannelDeviceContext ?? (this.m_ClientChannelDeviceContext = new ClientChannelDeviceContext());
            }
        }

        private ClientChannelDeviceContext m_ClientChannelDeviceContext;

        /// <summary>
        /// processMessage is ignored. Each call builds a new context over a new message channel,
        /// with an empty string and false.
        /// </summary>
        public IMessageContext GetProcessedMessage(bool processMessage = false)
        {
            MessageChannel messageChannel = new MessageChannel("Dummy");
            return new MessageContext(messageChannel, string.Empty, false);
        }

        public void ResetCustomMessages(bool forwardOnly = false, bool includeCurrentDevice = false)
        {
        }

        /// <summary>
        /// Throws NotSupportedException on every read.
        /// </summary>
        public IEncryption EncryptionProvider
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsDeleted
        {
            get
            {
                return false;
            }
        }

        public string DeviceWarningMessage
        {
            get { return string.Empty; }
            set { }
        }

        public void SetRestartParameters(bool shouldRestartClientOnExit, bool shouldRestartWithElevatedPriviliges, Guid? deviceToSelect)
        {
        }

        /// <summary>
        /// This and the following flags return fixed false values regardless of the environment.
        /// </summary>
        public bool IsRunningWithElevatedPriviliges
        {
            get { return false; }
        }

        public bool IsRunningOnServer
        {
            get
            {
                return false;
            }
        }

        public bool IsAdminUser
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating if the application is exiting.
        /// </summary>
        public bool IsExiting
        {
            get { return false; }
        }

        public void OnValidationChanged(object sender, ValidationErrorEventArgs e)
        {
        }

        public void RunVsDeviceTemplate(string customCodeControlConfiguration)
        {
        }

        public bool IsSelected
        {
            get
            {
                // Compares by reference with the channel's current selection; no change
                // notification is raised when the selection moves.
                return this.m_ChannelVm.SelectedDevice == this;
            }
        }

        public SafeObservable<FrameworkElement> ProgressBars
        {
            // Returns the progress-bar collection of the remote agent view model, so all devices
            // under that agent share it.
            get { return this.m_ChannelVm.RemoteAgentVm.ProgressBars; }
        }

        public void SelectDevice(Guid deviceKey)
        {
        }

        public Guid TabKey
        {
            // Always Guid.Empty, as is GroupKey below.
            get { return Guid.Empty; }
        }

        public Guid GroupKey
        {
            get { return Guid.Empty; }
        }

        public Tuple<Guid, string> GetServerPortUsage(int port)
        {
            // Gives the same empty pair for any port.
            return new Tuple<Guid, string>(Guid.Empty, string.Empty);
        }

        /// <summary>
        /// Gets the process id for the current local process.
        /// </summary>
        public int ProcessId
        {
            // Always 0; ProcessHost likewise returns an empty string.
            get { return 0; }
        }

        public string ProcessHost
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating if this application is connected to another Alrora application.
        /// </summary>
        public bool IsRemoteAlrora
        {
            get { return false; }
        }

        public bool IsMasterAlrora
        {
            get { return false; }
        }

        #endregion

        #region IDeviceProxyFactory Members

        /// <summary>
        /// Each non-null argument is serialized together with its runtime type. A null argument
        /// becomes a Parameter with both values null, so argument positions are kept: for { 5, null
        /// } the list holds an int entry and then an empty entry. The request is addressed by
        /// remote agent key, channel key and device key.
        /// </summary>
        public object InvokeMethod(string methodName, object[] parameters)
        {
            List<Parameter> parameterList = new List<Parameter>(parameters.Length);
            foreach (var p in parameters)
            {
                if (p == null)
                {
                    parameterList.Add(new Parameter(null, null));
                    continue;
                }

                parameterList.Add(new Parameter(p.GetType(), Serialization.Serialize(p, false)));
            }

            var request = new InvokeMethodOnRemoteRequest(
                this.Channel.RemoteAgentVm.RemoteAgent.RemoteAgentKey,
                this.Channel.ChannelKey,
                this.DeviceKey,
                methodName,
                parameterList);

            // Blocks until the hub returns a response.
            var response = this.Channel.RemoteAgentVm.MainWindowVm.ConnectionManager.Hub.InvokeMethod(request);
            if (response.Exception != null)
            {
                // A remote exception is rethrown as a plain Exception carrying only its text.
                throw new Exception(response.Exception.ToString());
            }

            if (response.ReturnType == null || response.SerializedResponse == null)
            {
                // A missing return type or payload is treated as a null result, as in a void call.
                return null;
            }

            return Serialization.Deserialize(response.ReturnType, response.SerializedResponse);
        }

        /// <summary>
        /// Same steps as InvokeMethod, except that the hub call is awaited instead of blocking.
        /// </summary>
        public async Task<object> InvokeAsyncMethod(string methodName, object[] parameters)
        {
            List<Parameter> parameterList = new List<Parameter>(parameters.Length);
            foreach (var p in parameters)
            {
                if (p == null)
                {
                    parameterList.Add(new Parameter(null, null));
                    continue;
                }

                parameterList.Add(new Parameter(p.GetType(), Serialization.Serialize(p, false)));
            }

            var request = new InvokeMethodOnRemoteRequest(
                this.Channel.RemoteAgentVm.RemoteAgent.RemoteAgentKey,
                this.Channel.ChannelKey,
                this.DeviceKey,
                methodName,
                parameterList);

            var response = await this.Channel.RemoteAgentVm.MainWindowVm.ConnectionManager.Hub.InvokeAsyncMethod(request);
            if (response.Exception != null)
            {
                throw new Exception(response.Exception.ToString());
            }

            if (response.ReturnType == null || response.SerializedResponse == null)
            {
                return null;
            }

            return Serialization.Deserialize(response.ReturnType, response.SerializedResponse);
        }

        /// <summary>
        /// Passes this view model as the IDeviceProxyFactory for the proxy that DeviceProxyFactory
        /// creates.
        /// </summary>
        public T GetServerDeviceProxy<T>() where T : class
        {
            return DeviceProxyFactory.GetInstance<T>(this);
        }

        /// <summary>
        /// Throws NotSupportedException on every call, as SetCustomMessage below does.
        /// </summary>
        public Task<List<string>> GetAdoNetProvidersAsync()
        {
            throw new NotSupportedException();
        }

        public void SetCustomMessage(object message)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
