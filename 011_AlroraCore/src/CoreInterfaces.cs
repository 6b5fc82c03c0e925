/*
 * Declares the contracts that tie channels, devices and their WPF editors together, plus the enums
 * these contracts pass around. An IDevice takes a configuration string through Load, has start,
 * stop and pause calls, and handles IMessageContext objects. Its editor receives an
 * IDeviceUIParams, which exposes the owning IClientChannel, a logger, an encryption provider and
 * channel lifecycle events. IClientChannel carries channel-wide operations such as saving,
 * queueing messages, sending files and running SQL, with Task-returning forms beside obsolete
 * callback or blocking ones. The file holds no state or behavior, only signatures and enum values
 * that implementers and callers must agree on.
 */
using System.Windows.Media.Imaging;

namespace Alrora.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Security;
    using System.ServiceModel;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Net.Mail;
    using HL7;
    using System.Windows;
    using System.Collections.ObjectModel;

    public interface IMessage : IMessageData
    {
        /// <summary>
        /// Only the setter is declared here; reading the data comes through the inherited
        /// IMessageData members.
        /// </summary>
        void SetData(string value);

        IMessageSource Source { get; }
    }

    public interface IBaseCustomCode
    {
        IMessageChannelDevice MessageChannel { get; set; }
    }

    /// <summary>
    /// Deriving from INotifyPropertyChanged lets WPF bindings observe state properties such as
    /// IsDirty, IsSaving and IsChannelRunning on the same object.
    /// </summary>
    public interface IClientChannel : INotifyPropertyChanged
    {
        bool IsDirty { get; }
        bool IsSaving { get; }
        bool IsImport { get; }
        IQueueDeviceUI GetUpstreamQueueDevice(IDeviceUIParams deviceUIParams);
        Task<IQueueDeviceUI> GetUpstreamQueueDeviceAsync(IDeviceUIParams deviceUIParams);
        List<IDeviceUIParams> GetServerQueues();
        List<IDeviceUIParams> GetGroupQueues();
        /// <summary>
        /// The SMTP server, port and SSL choice travel with each call instead of being read from
        /// channel settings.
        /// </summary>
        Task SendEmailAsync(string fromAddress, string toAddresses, string username,
            string password, string smtpServerAddress, int port, bool enableSsl);

        /// <summary>
        /// Each obsolete member here has a Task-returning counterpart. The obsolete forms report
        /// through a callback plus a caller-supplied userState object, or by blocking.
        /// </summary>
        [Obsolete("Please use the Async version using the async/await pattern")]
        void TestConnection(DatabaseConnectionParameters connectionParams, OperationCompleted testCompleted,
            object userState);

        Task TestConnectionAsync(DatabaseConnectionParameters connectionParams);

        [Obsolete("Please use the Async version using the async/await pattern")]
        void TestDatabaseConnectionWithAdminRole(DatabaseConnectionParameters connectionParams,
            OperationCompleted testCompleted, object userState);

        Task TestDatabaseConnectionWithAdminRoleAsync(DatabaseConnectionParameters connectionParams);

        [Obsolete("Please use the Async version using the async/await pattern")]
        DataSet ExecuteQuerySQL(string sql, DatabaseConnectionParameters connectionParams);

        /// <summary>
        /// Returns a DataSet for queries, while ExecuteNonQuerySqlAsync returns an int, so the
        /// caller picks the method by the kind of statement it sends.
        /// </summary>
        Task<DataSet> ExecuteQuerySqlAsync(string sql, DatabaseConnectionParameters connectionParams);

        [Obsolete("Please use the Async version using the async/await pattern")]
        int ExecuteNonQuerySQL(string sql, DatabaseConnectionParameters connectionParams);

        Task<int> ExecuteNonQuerySqlAsync(string sql, DatabaseConnectionParameters connectionParams);

        bool IsChannelRunning { get; }
        Guid ChannelKey { get; }
        Guid ChannelGroupKey { get; }
        Uri ServerUri { get; }
        /// <summary>
        /// The state is read synchronously, while the setter is offered as both an obsolete
        /// blocking form and SetDeviceStateAsync.
        /// </summary>
        DeviceState GetDeviceState(Guid queueDeviceKey);

        [Obsolete("Please use the Async version using the async/await pattern")]
        void SetDeviceState(Guid queueDeviceKey, DeviceState queueState);

        Task SetDeviceStateAsync(Guid queueDeviceKey, DeviceState queueState);
        string ChannelName { get; }
        string TabName { get; }
        string GroupName { get; }
        Guid RepositoryKey { get; }

        /// <summary>
        /// The async replacement drops the aSync flag. Both forms leave skipChannelChangeDialog
        /// false unless the caller passes true.
        /// </summary>
        [Obsolete("Please use the Async version using the async/await pattern")]
        void SaveChannel(bool aSync, bool skipChannelChangeDialog = false);

        Task SaveChannelAsync(bool skipChannelChangeDialog = false);
        /// <summary>
        /// Takes the channel key and a configuration string for the channel to revert to; no async
        /// form is declared.
        /// </summary>
        void RevertChannel(Guid channelKey, string toChannelConfig);

        [Obsolete("Please use the Async version using the async/await pattern")]
        void SendFile(Guid deviceKey, string fileName, byte[] fileBytes, bool overwriteExisting,
            EventHandler<AsyncCompletedEventArgs> uploadCompleted, object userState);

        Task SendFileAsync(Guid deviceKey, string fileName, byte[] fileBytes, bool overwriteExisting);

        [Obsolete("Please use the Async version using the async/await pattern")]
        void QueueMessage(Guid queueDeviceKey, ISerializableMessage message);

        Task QueueMessageAsync(Guid queueDeviceKey, ISerializableMessage message);

        /// <summary>
        /// Settings are read and written as one whole NugetSettings object rather than field by
        /// field.
        /// </summary>
        Alrora.Core.NugetSettings GetNugetSettings();
        void SetNugetSettings(Alrora.Core.NugetSettings settings);
        string CurrentUser { get; }
        bool IsNew { get; }
    }
    /// <summary>
    /// The interface lists lifecycle hooks but imposes no call order; any order the host uses must
    /// be checked in the host code.
    /// </summary>
    public interface IDevice
    {
        Guid DeviceKey { get; set; }
        IMessageChannelDevice MessageChannel { get; set; }
        void Load(string configuration);
        void ChannelStarting();
        void ChannelStopping();
        void Start();
        void Stop();
        void Pause();
        bool IsAlive();
        void ProcessMessage(IMessageContext context);
        /// <summary>
        /// Sits beside the synchronous ProcessMessage. Only this form accepts a CancellationToken
        /// for abandoning work.
        /// </summary>
        Task ProcessMessageAsync(IMessageContext context, CancellationToken cancellationToken);
        void OnError(IMessageContext context, ErrorEventArgs args);
        void ClientProcessMessage(IMessageContext context);

        /// <summary>
        /// DeviceChangesMessage below is get-only, so code that sets this flag has no settable
        /// replacement.
        /// </summary>
        [Obsolete("This will be removed in a future release. Please use DeviceChangesMessage instead.")]
        bool UpdatesMessage { get; set; }

        bool DeviceChangesMessage { get; }
        RealtimeDeviceDisplayStatus RealtimeDeviceDisplayStatus { get; }
    }

    public interface IDeviceContextMenuItems
    {
        List<MenuItem> DeviceContextMenuItems { get; }
    }

    public interface IDeviceInfoControls
    {
        FrameworkElement DeviceInfobarControl { get; }
    }

    public interface IDeviceStatusProvider
    {
        void SetStatus(Guid deviceKey, RealtimeDeviceDisplayStatus displayStatus);
    }

    /// <summary>
    /// Gives a device editor access to its channel, logging, validation, encryption and host
    /// environment, and raises the channel lifecycle events.
    /// </summary>
    public interface IDeviceUIParams
    {
        /// <summary>
        /// This event is the only before or after event with a dedicated argument type,
        /// ChannelSaveEventArgs; the other lifecycle events use plain EventArgs.
        /// </summary>
        event EventHandler<ChannelSaveEventArgs> OnBeforeChannelSaved;

        event EventHandler<EventArgs> OnAfterChannelSaved;

        event EventHandler<EventArgs> OnBeforeChannelStarted;

        event EventHandler<EventArgs> OnAfterChannelStarted;

        event EventHandler<EventArgs> OnBeforeChannelStopped;

        event EventHandler<EventArgs> OnAfterChannelStopped;

        event EventHandler<ChannelStateChangedEventArgs> OnChannelStateChanged;

        event EventHandler<EventArgs> OnDeviceDeleted;

        event EventHandler<EventArgs> OnDeviceSelected;

        event EventHandler<KeyEventArgs> OnGlobalKeyDown;

        event EventHandler<ChannelUiScopeChangedEventArgs> OnChannelScopeChanged;

        Guid DeviceKey { get; }
        ILog Logger { get; }
        IClientChannel OwnerChannel { get; }
        string DeviceName { get; set; }
        string DefaultDeviceName { get; }

        ObservableCollection<ValidationError> ValidationErrors { get; }

        ClientChannelDeviceContext ClientChannelDeviceContext { get; }
        IMessageContext GetProcessedMessage(bool processMessage = false);
        /// <summary>
        /// Both flags default to false, so a bare call uses the narrowest reset the implementation
        /// defines.
        /// </summary>
        void ResetCustomMessages(bool forwardOnly = false, bool includeCurrentDevice = false);
        void SetCustomMessage(object message);
        IEncryption EncryptionProvider { get; }
        bool IsDeleted { get; }
        string DeviceWarningMessage { get; set; }
        /// <summary>
        /// A null deviceToSelect means no device is named for selection after the restart.
        /// </summary>
        void SetRestartParameters(bool shouldRestartClientOnExit, bool shouldRestartWithElevatedPriviliges, Guid? deviceToSelect);
        bool IsRunningWithElevatedPriviliges { get; }
        bool IsRunningOnServer { get; }
        bool IsAdminUser { get; }
        bool IsExiting { get; }
        event EventHandler OnIsAdminUserChanged;

        /// <summary>
        /// Its signature matches a WPF Validation.Error handler, so it can be attached directly to
        /// that event.
        /// </summary>
        void OnValidationChanged(object sender, ValidationErrorEventArgs e);

        void RunVsDeviceTemplate(string customCodeControlConfiguration);
        bool IsSelected { get; }
        SafeObservable<FrameworkElement> ProgressBars { get; }
        void SelectDevice(Guid deviceKey);
        Guid TabKey { get; }
        Guid GroupKey { get; }
        int ProcessId { get; }
        string ProcessHost { get; }
        int ConfigurationVersion { get; }

        /// <summary>
        /// Determines if this client is a remote alrora, which means it uses a different Server/Database
        /// than a locally configured client.
        /// </summary>
        bool IsRemoteAlrora { get; }

        /// <summary>
        /// Indicates whether this is the master alrora
        /// </summary>
        bool IsMasterAlrora { get; }

        /// <summary>
        /// Gets a proxy to perform CRUD operations on the remote client's database.
        /// </summary>
        /// <typeparam name="T">IDevice derived type</typeparam>
        T GetServerDeviceProxy<T>() where T : class;

        Task<List<string>> GetAdoNetProvidersAsync();
    }

    public interface IEmailService
    {
        void QueueEmailMessage(Guid destinationQueueDeviceKey, SerializeableMailMessage message);
    }

    public interface IEmbeddedHelpFile
    {
        Stream GetHelpFile();
        string FileName { get; }
        string Keyword { get; }
        string CachePath { get; set; }
    }

    public interface IExtendedConfigurationProvider
    {
        string GetConfiguration();
        void SetConfiguration(string configuration);
    }

    public interface IKeyValueStorageProvider
    {
        /// <summary>
        /// Entries are addressed by a Guid together with a namespace string, so the same key can
        /// hold separate values under different namespaces.
        /// </summary>
        string GetConfiguration(Guid configurationKey, string nameSpace);
        /// <summary>
        /// Returns a DateTime alongside the save instead of returning nothing.
        /// </summary>
        DateTime SaveConfiguration(Guid configurationKey, string nameSpace, string configuration);
    }

    public interface ILog
    {
        /// <summary>
        /// Lets callers test a severity before building format arguments that Write would discard.
        /// </summary>
        bool IsEnabled(EventSeverity severity);
        /// <summary>
        /// Takes a composite format string with params arguments; the overload below adds a numeric
        /// errorId.
        /// </summary>
        void Write(EventSeverity severity, string format, params object[] args);
        void Write(EventSeverity severity, int errorId, string format, params object[] args);
        void Audit(string user, string endpoint, EventSeverity severity, string format, params object[] args);
        /// <summary>
        /// Identifies the caller through a WCF OperationContext instead of the explicit user and
        /// endpoint strings of the overload above.
        /// </summary>
        void Audit(OperationContext operationContext, EventSeverity severity, string format, params object[] args);
    }

    public interface IMessageAttachment
    {
        DateTime CreationTime { get; set; }
        string Path { get; }
        string Comment { get; set; }
        /// <summary>
        /// Indicates if the attachment is compressed
        /// </summary>
        bool Compressed { get; }
        /// <summary>
        /// A compressed and an uncompressed size are both exposed, so callers can report either
        /// without reading the content.
        /// </summary>
        long CompressedSize { get; }
        long UncompressedSize { get; }
        Stream GetStream();
        byte[] GetBytes();
        string GetString();
        /// <summary>
        /// GetStream, GetBytes, GetString and Deserialize give four views of the same content.
        /// </summary>
        T Deserialize<T>();
    }

    public interface IConfigurationFactory
    {
        /// <summary>
        /// The returned object is an INotifyPropertyChanged view model; GetConfiguration converts
        /// state back to a string.
        /// </summary>
        INotifyPropertyChanged LoadConfiguration(string configurationData);
        string GetConfiguration();
        string LoadConfigurationStatus { get; }
        FrameworkElement GetUserInterface(IDeviceUIParams deviceUI);
        BitmapImage DeviceImage { get; }
        BitmapImage DeviceImageSmall { get; }
        string[] Categories { get; }
        List<string> Keywords { get; }
        /// <summary>
        /// The dictionary carries Guid-to-Guid key pairs for the import.
        /// </summary>
        bool OnAfterImport(Dictionary<Guid, Guid> keys);
        /// <summary>
        /// Returns the configuration text to export and appends any problems to the caller's
        /// warnings builder instead of throwing.
        /// </summary>
        string OnBeforeExport(string configuration, StringBuilder warnings);

        ObservableCollection<FrameworkElement> DeviceOverlays { get;}

    }

    public interface ICustomCodeDeviceConfiguration 
    {
        void UpdateReference(string toAssemblyName, Guid fromPluginKey, Guid toPluginKey);
        void UpgradeInternalReferences(Dictionary<Guid, string> pluginClassNames);
        void UpdateInternalReferences(List<System.Reflection.AssemblyName> references);
    }


    /// <summary>
    /// The byte base type keeps the value to one byte. The default value, zero, is
    /// Lz4.
    /// </summary>
    public enum DataFormatType : byte
    {
        /// <summary>
        /// Values follow declaration order: GZip is 1, Uncompressed 2 and Object 3, so inserting or
        /// reordering members changes what any existing number means.
        /// </summary>
        Lz4,
        GZip,
        Uncompressed,
        Object
    }


    /// <summary>
    /// Declaration order gives rising numbers, Trace 0 up to Fatal 5, with Off last at 6.
    /// </summary>
    public enum EventSeverity
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
        Off
    }

    /// <summary>
    /// Each member is a distinct power of two, so values combine with bitwise OR. For example,
    /// Source | CanPause is 1 + 32 = 33, and testing (flags &amp; CanPause) != 0 finds the second
    /// bit.
    /// </summary>
    [Flags]
    public enum DeviceDefinitionFlags
    {
        None = 0,
        Source = 1,
        System = 2,
        NonProcessingDevice = 4,
        Disabled = 8,
        Invisible = 16,
        CanPause = 32,
        OutboundDevice = 64,
        DefaultReadOnly = 128,
        CanSourceMessages = 256,
        CanRespond = 512,
        CanStop = 1024,
        Hidden = 2048,
        LegacyPlugin = 4096,
        OutboundQueue = 8192,
        RemoteDevice = 16384,
        Service = 32768,
        SupportsStreaming = 65536,
        SupportsUnitProcedures = 131072,
        SystemCategory = 262144,
        SystemDevice = 524288,
        SystemFacilitySource = 1048576,
        /// <summary>
        /// The highest flag is 2^21, well inside the int range of this enum.
        /// </summary>
        UnsupportedFramework = 2097152
    }

    public enum HandlerType
    {
        OnPublisherThread,
        OnBackgroundThread
    }

    public enum ChannelState
    {
        Stopped,
        Stopping,
        Starting,
        Running,
        Paused,
        Disabled,
        Attached
    }

    /// <summary>
    /// Bit flags stored in a short; for example Set | Has0x0A is 1 + 4 = 5.
    /// </summary>
    [Flags]
    public enum DataContentState : short
    {

        None = 0,
        Set = 1,
        Has0x0D = 2,
        Has0x0A = 4,
        HasIllegalCharacters = 8,
    }

    public interface ICompressedStorage
    {
        DataFormatType StorageFormat { get; set; }
        int MessageSize { get; set; }
        byte[] MessageDataBytes { get; set; }
    }

    /// <summary>
    /// Paused is 0, so default(DeviceState) and an uninitialized field read as Paused, not Running.
    /// </summary>
    public enum DeviceState
    {
        Paused,
        Running
    }

    public interface IDataLayer
    {
        /// <summary>
        /// ForwardMessage and QueueMessage take identical arguments: the context, the sending
        /// device key and a list of target device keys.
        /// </summary>
        void ForwardMessage(IMessageContext messageContext, Guid fromDeviceKey,
            IList<Guid> devicesToSendTo);

        void QueueMessage(IMessageContext messageContext, Guid fromDeviceKey,
            IList<Guid> devicesToSendTo);
    }

    /// <summary>
    /// Offers byte, string and SecureString inputs; IDecryption below has a method of matching
    /// shape for each.
    /// </summary>
    public interface IEncryption
    {
        byte[] Encrypt(byte[] data);
        string EncryptString(string plainText);
        string EncryptSecureString(SecureString secureString);
    }

    public interface IDecryption
    {
        byte[] Decrypt(byte[] data);
        string DecryptToString(string encryptedString);
        /// <summary>
        /// Returns a SecureString for callers that want to keep the plaintext out of an ordinary
        /// string.
        /// </summary>
        SecureString DecryptToSecureString(string encryptedString);
    }

    /// <summary>
    /// PropertyChanged is declared directly rather than by deriving from INotifyPropertyChanged, so
    /// an implementer is not treated as INotifyPropertyChanged unless it declares that interface
    /// too.
    /// </summary>
    public interface IExpressionEvaluator
    {
        string DefaultExpression { get; set; }
        bool IsCondition { get; set; }
        string Expression { get; set; }
        bool IsEmpty { get; }
        /// <summary>
        /// Holds a validation failure as a settable Exception instead of throwing it from a setter.
        /// </summary>
        Exception ValidationError { get; set; }
        object Evaluate(IPathResolver HL7PathResolver);
        event PropertyChangedEventHandler PropertyChanged;
    }

    public interface IExpressionEvaluatorControlProvider
    {
        IExpressionEvaluatorControl ExpressionControl { get; }
    }

    public interface IExpressionEvaluatorControl
    {
        IExpressionEvaluator ExpressionEvaluator { get; set; }
        /// <summary>
        /// Exposes the WPF DependencyProperty that carries the evaluator, so a control can bind to
        /// it instead of only setting ExpressionEvaluator.
        /// </summary>
        DependencyProperty ExpressionEvaluatorDependencyProperty { get; }
    }

    public interface IExpressionEvaluatorProvider
    {
        IExpressionEvaluator ExpressionEvaluator { get; }
    }
}
