using System;
using System.Net;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    using Share.Logger;
    using Share.Threading;
    using System.Threading;

    /// <summary>
    /// Base class that represents a AlroraRunner Device.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The positional location of the Device in the Channel is determined by the Previous and Next properties.
    /// If Previous equals null, then the Device is the first Device in the Channel. If Next equals null, then the
    /// Device is the last Device in the Channel. If Previous and Next are not null, then they can be 
    /// accessed through those properties.</para>
    /// <note type="caution">
    /// Method calls for some of the classes and properties of this class are not thread-safe.
    /// The interface documentation for the methods describes what methods are safe to call 
    /// in a multi-threaded environment.</note>
    /// </remarks>
    public class MessageChannelDevice : IMessageChannelDevice
    {
        MessageChannelDevice previous;
        public MessageChannelDevice Previous { get { return previous; } internal set { previous = value; } }

        MessageChannelDevice next;
        public MessageChannelDevice Next { get { return next; } internal set { next = value; } }

        Logger.Logger logger = null;
        internal readonly SimpleHybridLock SimpleLock = new SimpleHybridLock();
        private readonly object loggerLock = new object();
        private bool _loaded = false;
        private bool _running = false;
        private bool _changing = false;
        readonly bool _isStubChannelDevice = false; // false by default

        /// <summary>
        /// Constructor for MessageChannelDevice
        /// </summary>
        /// <param name="messageChannel">Associated MessageChannel</param>
        /// <param name="device">Associated Device. Reference to the running instance of the device included in the Messaging Channel.</param>
        /// <param name="deviceEntity">Device Entity. Reference to the Device Entity object containing configuration and operational state and settings information.</param>
        /// <remarks>
        /// <para>
        /// The object will automatically set itself to the Device.MessageChannel property.     
        /// </para>
        /// </remarks>
        public MessageChannelDevice(MessageChannel messageChannel, IDevice device, Device deviceEntity)
        {
            this.MessageChannel = messageChannel;
            this.Device = device;
            this.Device.MessageChannel = this; // set back reference						
            this.DeviceEntity = deviceEntity;
        }

        private MessageChannelDevice(MessageChannel messageChannel, IDevice device, Device deviceEntity, bool isStubChannelDevice) : this(messageChannel, device, deviceEntity)
        {
            _isStubChannelDevice = isStubChannelDevice;
        }

        /// <summary>
        /// Creates an instance of <see cref="MessageChannelDevice"/> suitable for unit-testing. It is not part of any channel or coordinator, nor
        /// is it running.
        /// </summary>
        /// <param name="device">The device implementation to use. If omitted, a NullDevice will be used.</param>
        /// <param name="deviceEntity">The <see cref="Device"/> object to use for this device. Will be created if omitted.</param>
        /// <returns>An initialized <see cref="MessageChannelDevice"/> instance.</returns>
        public static MessageChannelDevice CreateTestMessageChannelDevice(IDevice device = null, Device deviceEntity = null)
        {
            var chan = new MessageChannel();
            var innerDevice = device ?? new NullDevice();

            return new MessageChannelDevice(chan, innerDevice, deviceEntity ?? new Device(), true);
        }

        /// <summary>
        /// Parent MessageChannel associated with the Device.         
        /// </summary>
        public MessageChannel MessageChannel { get; private set; }

        /// <summary>
        /// Returns a reference to the underlying device instance.
        /// </summary>
        public IDevice Device { get; internal set; }

        /// <summary>
        /// Device Entity object containing configuration and operational state and settings information for the device.
        /// </summary>
        public Device DeviceEntity { get; private set; }

        /// <summary>
        /// This function returns the underlying instance of the plugin as the specific type <typeparam name="T"/>, or null if the underlying
        /// instance is not an instance of that type.
        /// </summary>
        /// <typeparam name="T">The device type to inquire about. Must be an interface type (not a class).</typeparam>
        /// <returns>The underlying <see cref="IDevice"/> instance, if it is the right type, else 'null'.</returns>
        /// <remarks>
        /// <para>The restriction for <typeparamref name="T"/> (class) is intended to encourage the use of interfaces to refer to the
        /// devices that show up in a device chain. Any plugins you write should expose themselves as interfaces.</para>
        /// </remarks>
        public T GetDevice<T>() where T:class
        {
            return this.Device as T;
        }

        public System.Collections.Generic.List<T> GetDevices<T>() where T : IDevice
        {
            return MessageChannel.GetDevices<T>();
        }

        public bool IsAlive()
        {
            return Device.IsAlive();
        }

        internal void LoadConfiguration()
        {
            if (_loaded)
            {
                return;
            }
            Device.Load(DeviceEntity.Configuration);
            _loaded = true;
        }

        /// <summary>
        /// Starts this instance.
        /// The user of the instance should call this method to start the instance. Failure to call this method
        /// will result in no processing taking place in the class.
        /// </summary>
        public void Start()
        {
            var lockTaken = false;
            try
            {
                // Drops a cached logger whose name no longer matches ToString(), so a renamed
                // channel or device gets a logger under the new name on next use.
                EnsureLoggerImpl();

                // The lock wait is bounded at 2000 ms; on timeout Start throws instead of applying
                // state, so no state change happens without the lock.
                lockTaken = this.SimpleLock.TryEnter(2000); // 2 seconds to Start
                if (!lockTaken)
                {
                    throw new Exception(Strings.Device_StartFailTimeout);
                }

                ApplyState();
            }
            finally
            {
                if (lockTaken)
                {
                    this.SimpleLock.Leave();
                }
            }
        }

        /// <summary>
        /// Callers hold SimpleLock, except UpdateProperties when Update could not take it. Order
        /// matters: stop a running device, load settings once, then skip, pause or start.
        /// </summary>
        private void ApplyState()
        {
            try
            {
                // a running device is stopped first so that it starts again with the current settings
                if (_running)
                {
                    this.ApplyStopState();
                }

                if (!_loaded)
                {
                    // Load runs at most once per _loaded cycle; UpdateProperties clears _loaded so
                    // changed settings are passed to Device.Load again.
                    this.LoadConfiguration();
                }

                // a deleted device or a stopped/stopping channel is left as it is
                if (DeviceEntity.IsDeleted ||
                    Status == ChannelState.Stopping ||
                    Status == ChannelState.Stopped)
                {
                    return;
                }

                // A paused device gets Pause instead of Start and _running stays false, so
                // IsRunning reports false and SleepAsync returns at once.
                if (DeviceEntity.IsPaused)
                {
                    this.Device.Pause();
                    return;
                }

                this.Device.Start();
                // _running is set only after Device.Start returns, so a throwing Start leaves the
                // device marked not running.
                _running = true;
            }
            catch (Exception ex)
            {
                // Any failure while loading, pausing or starting leaves the inner device stopped;
                // a failing Stop is swallowed so the original exception is the one rethrown.
                try
                {
                    //Ensure Device is stopped
                    this.Device.Stop();
                }
                catch { }

                _running = false;
                ILogger.ErrorFormat(5270, Strings.Device_StartException, ex.GetExceptionChain());
                throw;
            }
        }

        /// <summary>
        /// Stops this instance. This performs an orderly shutdown and waits for threads to exit.
        /// </summary>
        public void Stop()
        {
            var lockTaken = false;
            try
            {
                // On timeout only a debug entry is written and the stop still goes ahead without
                // the lock, so a Stop is never skipped because of a held lock.
                lockTaken = this.SimpleLock.TryEnter(2000); // 2 seconds to Stop
                if (!lockTaken)
                {
                    ILogger.DebugFormat(Strings.Device_StopFail);
                }

                ApplyStopState();
            }
            finally
            {
                if (lockTaken)
                {
                    this.SimpleLock.Leave();
                }
            }
        }

        /// <summary>
        /// Called to update the state of the device. Any inner device are responsible for honoring the CancellationToken.
        /// </summary>
        /// <param name="dbDevice"></param>
        public void Update(Device dbDevice)
        {
            var lockTaken = false;
            try
            {
                // If the lock cannot be taken, the device is stopped without the lock and the lock
                // is tried once more. If that also fails, a warning is logged and the properties
                // are updated without the lock.
                lockTaken = this.SimpleLock.TryEnter(2000);
                if (!lockTaken)
                {
                    this.ApplyStopState();

                    lockTaken = this.SimpleLock.TryEnter(2000);
                    if (!lockTaken)
                    {
                        ILogger.WarnFormat(5762,
                            Strings.Device_DisposeFail);
                    }
                }

                UpdateProperties(dbDevice);
            }
            finally
            {
                if (lockTaken)
                {
                    this.SimpleLock.Leave();
                }
            }
        }

        /// <summary>
        /// Clears _running first so IsRunning turns false and sleeping callers return before the
        /// inner device is asked to stop.
        /// </summary>
        private void ApplyStopState()
        {
            _running = false;

            try
            {
                // A paused device in a running or starting channel is paused instead of stopped,
                // so it stays ready to resume when unpaused. In any other channel state it is
                // stopped.
                if (DeviceEntity.IsPaused &&
                    (this.MessageChannel.Status == ChannelState.Running ||
                    this.MessageChannel.Status == ChannelState.Starting))
                {
                    this.Device.Pause();
                    return;
                }

                this.Device.Stop();
            }
            catch (Exception ex)
            {
                ILogger.ErrorFormat(5031, Strings.Device_StopException,
                    ex.GetExceptionChain());
                throw;
            }
        }

        /// <summary>
        /// Should not be directly called - used by the coordinator to update the associated database-specific device entity.
        /// </summary>
        /// <param name="value"></param>
        internal void UpdateProperties(Device value)
        {
            // Cannot change device
            if (value.DeviceKey != DeviceEntity.DeviceKey)
            {
                throw new Exception(Strings.Device_UpdateFailProp);
            }

            // Cannot change plugin
            if (value.PluginKey != DeviceEntity.PluginKey)
            {
                throw new Exception(Strings.Device_UpdateFailProp);
            }

            // Cannot change IsDeleted
            if (value.IsDeleted != DeviceEntity.IsDeleted)
            {
                throw new Exception(Strings.Device_UpdateFailProp);
            }

            // If configuration version changes then send an update to the inner device
            if (DeviceEntity.ConfigurationVersion != value.ConfigurationVersion ||
                !Compression.CompareGzipBytes(DeviceEntity.ConfigurationBytes, value.ConfigurationBytes))
            {
                DeviceEntity.ConfigurationVersion = value.ConfigurationVersion;
                DeviceEntity.ModifiedDateTime = value.ModifiedDateTime;
                DeviceEntity.ConfigurationBytes = value.ConfigurationBytes;
                DeviceEntity.IsPaused = value.IsPaused; // Configure sets pause state, so we don't need Start/Stop further below

                try
                {
                    // _changing makes SleepAsync return true at once while the device is being
                    // reconfigured, so device loops exit and do not block the restart.
                    this._changing = true;
                    this._loaded = false; // Even if loaded call Configure again
                    ApplyState();
                }
                finally
                {
                    this._changing = false;
                }

                // The pause flag was already copied and applied by ApplyState, so the pause and
                // resume handling below is skipped.
                return;
            }

            // Did the pause flag change?
            DeviceEntity.IsPaused = value.IsPaused;

            // Only the pause or resume transition acts here. A paused and stopped device, or an
            // unpaused and running one, is left alone.
            if (DeviceEntity.IsPaused && this._running)
            {
                this.ApplyStopState();
            }
            else if (!DeviceEntity.IsPaused && !this._running)
            {
                // Resuming starts the device only while the channel is running or starting. In a
                // stopped channel it stays idle until Start.
                if (this.Status == ChannelState.Running || this.Status == ChannelState.Starting)
                {
                    this.ApplyState();
                }
            }
        }

        /// <summary>
        /// Gets the name of the channel.
        /// </summary>
        public string ChannelName => MessageChannel.ChannelEntity.Name;

        /// <summary>
        /// True if the Channel should be a client
        /// </summary>
        public virtual bool IsClientChannel { get { return _isStubChannelDevice; } }

        /// <summary>
        /// Returns the logger associated with this object.
        /// </summary>
        public ILog Logger => logger ?? EnsureLogger();

        /// <summary>
        /// Returns the ILogger interface associated with this object.
        /// </summary>
        public ILogger ILogger => logger ?? EnsureLogger();

        /// <summary>
        /// The number of messages currently being processed by this device.
        /// If the device is not processing a message from a previous Device in the Channel,
        /// the count is zero (0). 
        /// Monitoring this property is useful for detecting a hung or malfunctioning device.
        /// </summary>
        public int InProcessMessageCount => MessageChannel.InProcessMessageCount;

        /// <summary>
        /// Indicates the current state of the channel.
        /// </summary>
        public ChannelState Status => MessageChannel.Status;

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                // The device must be marked running and the channel must be running or starting.
                // Pausing or a stopping channel makes this false.
                if (!_running) return false;
                if (Status == ChannelState.Running) return true;
                return Status == ChannelState.Starting;
            }
        }

        /// <summary>
        /// Sleeps for <paramref name="millisecondsTimeout"/> or until shutdown begins on the channel.
        /// </summary>
        /// <param name="millisecondsTimeout"></param>
        /// <returns>True if the device is not running (or is being reconfigured), false if the sleep was aborted or the device is still running afterwards.</returns>
        [Obsolete("This function will be removed in future versions of Alrora. Please use Sleep(int millisecondsTimeout, CancellationToken cancellationToken) instead.")]
        public bool Sleep(int millisecondsTimeout)
        {
            // Blocks on the task's Result; a canceled token is caught inside SleepAsync, so this
            // returns false and does not throw.
            return SleepAsync(millisecondsTimeout, CancellationToken).Result;
        }

        /// <summary>
        /// Sleeps for <paramref name="millisecondsTimeout"/> or until shutdown begins on the channel.
        /// </summary>
        /// <param name="millisecondsTimeout">The maximum amount of time (in milliseconds) to sleep, or <see cref="Timeout.Infinite"/>.</param>
        /// <param name="cancellationToken">A CancellationToken that will signal when sleeping should be aborted. Ensure that cancellationToken is in a non-canceled state when calling this.</param>
        /// <returns>True if the device is not running (or is being reconfigured), false if the sleep was aborted or the device is still running afterwards.</returns>
        /// <exception cref="ObjectDisposedException">cancellationToken has been disposed. Coordinator may have shut down.</exception>
        /// <remarks>
        /// The MessageChannelDevice.CancellationToken will signal when the channel is stopped/ending.
        /// </remarks>
        public bool Sleep(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            return SleepAsync(millisecondsTimeout, cancellationToken).Result;
        }

        /// <summary>
        /// Sleeps for <paramref name="millisecondsTimeout"/> or until shutdown begins on the channel.
        /// </summary>
        /// <param name="millisecondsTimeout">The maximum amount of time (in milliseconds) to sleep, or <see cref="Timeout.Infinite"/> to sleep indefinately.</param>
        /// <param name="cancellationToken">A CancelationToken that can be used to send a cancellation signal to this function. Use <see cref="CancellationToken.None"/> to disable.</param>
        /// <returns>True if the device is not running (or is being reconfigured), false if the sleep was aborted or the device is still running afterwards.</returns>
        /// <exception cref="ObjectDisposedException">cancellationToken has been disposed. Coordinator may have shut down.</exception>
        /// <remarks>
        /// The MessageChannelDevice.CancellationToken will signal when the channel is stopped/ending.
        /// </remarks>
        public async Task<bool> SleepAsync(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            // Returns true without waiting when the device is already not running or is being
            // reconfigured, so callers can leave their loops.
            if (!IsRunning || _changing)
            {
                return true;
            }

            try
            {
                // With Timeout.Infinite (-1) this waits until the token is canceled.
                await Task.Delay(millisecondsTimeout, cancellationToken);
            }
            catch (Exception) // don't catch non-"Exception" errors
            {
                // A canceled or disposed token, or an invalid timeout, ends the wait with false
                // rather than an exception.
                return false;
            }

            // True if the device stopped while sleeping, for example after 5000 ms with a channel
            // that went to Stopping in the meantime.
            return !IsRunning;
        }

        /// <summary>
        /// Posts/Sends a message to the Alrora manager device channel for processing.
        /// </summary>
        /// <param name="message">The message payload to be processed by the channel.</param>
        /// <remarks>
        /// <para>
        /// The PostMessageOnChannel creates an internal MessageContext object and expects the payload to be in string format.
        /// Use this method when sending an internal message to a Device. If an external message needs to be sent the
        /// payload needs to reference a MessageContext object.
        /// </para>
        /// </remarks>
        public IMessageContext PostMessageOnChannel(object message)
        {
            // Internalize the messageContext
            var messageContext = message as IMessageContext;
            var mcIntl = (MessageContext)this.MessageChannel.CreateMessageContext(messageContext?.Message ?? message);
            // Blocks until the channel has accepted the message; an exception from posting comes
            // out wrapped in an AggregateException.
            this.MessageChannel.PostOnChannelAsync(this, mcIntl).Wait();

            return mcIntl;
        }

        /// <summary>
        /// Creates a MessageContext object using the MessageChannel's MessageContextFactory.
        /// </summary>
        /// <param name="message">The message payload to be associated with the MessageContext object.</param>
        /// <returns>A MessageContext object type</returns>
        /// <remarks>
        /// <para>
        /// A MessagContext is created for every message that enters the Channel. A reference to the MessageContext
        /// is passed to every Device that the message passes through. The MessageContext contains device and plugin
        /// specified Tokens that can be used to store and share device and plugin specified data such as session state.
        /// </para>
        /// <para>
        /// More information about message tokens and session state and the the difference between Device and Plugin Tokens
        /// can be found in the Overview Guide and tutorial.
        /// </para>
        /// <para>
        /// This method is typically used by a Device when a specified configuration option setting for the device instructs
        /// the device to post a keep-alive or other device type message to other Devices in the Channel. The <paramref name="message"/> parameter
        /// can accept either a string or a MessageContext object. This is useful if the caller wants to
        /// inherit some MessageContext attributes and instance familly from a previous message when a new
        /// message is created to be sent out through the channel.
        /// </para>
        /// <para>
        /// This is the recommended way for creating a MessageContext object when sending a message through the Channel
        /// instead of using the MessageContext constructor.
        /// </para>
        /// <note type="note">
        /// This method will internalize a MessageContext if present.
        /// </note>
        /// </remarks>
        public IMessageContext CreateMessageContext(object message = null)
        {
            // Internalize the IMessageContext
            var iPassed = message as IMessageContext;
            var mcIntl = (MessageContext)this.MessageChannel.CreateMessageContext((iPassed != null) ? iPassed.Message : message );
           
            // The new context records this device's key in its device history.
            mcIntl.DeviceHistory.DeviceKey = this.DeviceEntity.DeviceKey;

            return mcIntl;
        }

        /// <summary>
        /// Posts a message on the channel at the location of this device.
        /// </summary>        
        /// <param name="messageContext">Reference to a MessageContext object containing the message to be sent on the Channel. Cannot be null.</param>
        /// <remarks>
        /// <para>
        /// If a message needs to be sent out to a remote device, the EndPoint of the MessageContext must be specified by the caller.
        /// </para>
        /// </remarks>
        public void PostOnChannel(IMessageContext messageContext)
        {
            // The context is cast to MessageContext, so a different IMessageContext implementation
            // throws InvalidCastException.
            this.MessageChannel.PostOnChannelAsync(this, (MessageContext)messageContext).Wait();
        }

        /// <summary>
        /// Obsolete: Consider using the CancellationToken parameter passed to the device's ProcessMessage method instead.
        /// </summary>
        [Obsolete("This is obsolete and will be removed in future versions of Alrora. Please use the CancellationToken passed into the ProcessMessage method.", false)]
        public CancellationToken CancellationToken => MessageChannel.CancellationToken;


        /// <summary>
        /// Posts a message on the channel at the location of this device.
        /// </summary>        
        /// <param name="messageContext">Reference to a MessageContext object containing the message to be sent on the Channel. Cannot be null.</param>
        /// <remarks>
        /// <para>
        /// If a message needs to be sent out to a remote device, the EndPoint of the MessageContext must be specified by the caller.
        /// </para>
        /// </remarks>
        public async Task PostOnChannelAsync(IMessageContext messageContext)
        {
            await this.MessageChannel.PostOnChannelAsync(this, (MessageContext)messageContext);
        }

        /// <summary>
        /// Gets the message factory provider.
        /// </summary>
        public IMessageFactoryProvider MessageFactory => MessageChannel.MessageFactory;

        /// <summary>
        /// This method is called by the MessageChannel when an error occurs relating to one of the messages
        /// </summary>
        /// <param name="context"></param>
        /// <param name="args"></param>
        public void OnError(IMessageContext context, ErrorEventArgs args)
        {
            Device.OnError(context, args);
        }

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        public string Name => DeviceEntity.Name;

        /// <summary>
        /// Return the ToString() of the inner device.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Falls back to the inner device's type name when the entity has no name, for example
            // "Orders[NullDevice]". This string is also the logger name.
            return $"{this.MessageChannel.Name}[{(!string.IsNullOrEmpty(DeviceEntity.Name) ? DeviceEntity.Name : Device.GetType().Name)}]";
        }

        private void EnsureLoggerImpl()
        {
            lock (loggerLock)
            {
                if (logger != null)
                {
                    string name = ToString();
                    if (name != logger.Name)
                    {
                        logger.LogDelegate -= LoggerLogged;
                        logger = null;
                    }
                }
            }
        }

        /// <summary>
        /// Make sure we're using the correct logger.
        /// </summary>
        private Share.Logger.Logger EnsureLogger()
        {
            lock (loggerLock)
            {
                if (logger == null)
                {
                    // The logger is named after ToString(), so EnsureLoggerImpl can tell when the
                    // name has gone stale.
                    Share.Logger.Logger NLogInternalLogger = LogManager.GetLogger(ToString());
                    // Subscribes once per logger instance; EnsureLoggerImpl unsubscribes before
                    // dropping it, so handlers do not pile up across renames.
                    NLogInternalLogger.LogDelegate += LoggerLogged;
                    logger = NLogInternalLogger;
                }

                return logger;
            }
        }

        /// <summary>
        /// Decorate the events we send out with the ILogger
        /// </summary>
        private void LoggerLogged(object sender, NLog.LogEventInfo logInfo)
        {
            // Each log entry carries this device as a property, and the channel then adds its own
            // fields.
            logInfo.Properties[Strings.EventProperty_Dev] = this;
            this.MessageChannel.MapLogInfo(logInfo);
        }
    }
}
