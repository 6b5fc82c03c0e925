using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    /// <summary>
    /// The running form of a channel: its devices in sequence order, each wrapped in a
    /// MessageChannelDevice. A message a device posts goes through every later device in order
    /// until one stops or filters it. Start starts the devices, Stop stops them in reverse order.
    /// </summary>
    public class MessageChannel : IMessageChannel, IDisposable
    {
        private readonly object m_Sync = new object();
        private List<MessageChannelDevice> m_Devices = new List<MessageChannelDevice>();
        private CancellationTokenSource m_Cancellation = new CancellationTokenSource();
        private Logger.Logger m_Log;
        private int m_InProcessMessageCount;
        private int m_ConfiguredVersion = -1;
        private Broker.EventBroker m_EventBroker;

        public MessageChannel()
            : this(new Channel())
        {
        }

        public MessageChannel(string name)
            : this(new Channel { Name = name })
        {
        }

        public MessageChannel(Channel channel)
        {
            ChannelEntity = channel;
            MessageFactory = Share.MessageFactory.GlobalInstance;
            Status = ChannelState.Stopped;
        }

        /// <summary>Set by the client: channels built there only test devices and never send.</summary>
        public static bool IsClientChannel { get; set; }

        public Channel ChannelEntity { get; private set; }

        public Guid ChannelKey => ChannelEntity.ChannelKey;

        public string Name => ChannelEntity.Name;

        public string ChannelName => Name;

        public ChannelState Status { get; private set; }

        public string LastError { get; set; }

        /// <summary>True when building the devices failed; LastError tells why.</summary>
        public bool HasLoadError { get; private set; }

        public IMessageFactoryProvider MessageFactory { get; set; }

        public Logger.Logger Log => m_Log ?? (m_Log = Share.Logger.LogManager.GetLogger("MessageChannel." + Name));

        public ILog Logger => Log;

        public IEnumerable<MessageChannelDevice> Devices => m_Devices;

        public int DeviceCount => m_Devices.Count;

        public int InProcessMessageCount => m_InProcessMessageCount;

        public bool IsClientMessageChannel => IsClientChannel;

        public CancellationToken CancellationToken => m_Cancellation.Token;

        /// <summary>True when a device of the channel may change the message it processes.</summary>
        public bool HasDevicesThatModifyMessages => m_Devices.Any(d => d.Device.DeviceChangesMessage);

        /// <summary>The channel's own event broker, for the events of its devices' custom code.</summary>
        public Broker.EventBroker EventBroker => m_EventBroker ?? (m_EventBroker = new Broker.EventBroker());

        /// <summary>Subscribes the publications and subscriptions of compiled custom code.</summary>
        public void RegisterWithEventBroker(object customCode)
        {
            EventBroker.Register(customCode);
        }

        public void UnRegisterWithEventBroker(object customCode)
        {
            EventBroker.Unregister(customCode);
        }

        /// <summary>Runs a context taken from a queue device through the devices after it.</summary>
        public Task ProcessNextAsync(MessageChannelDevice device, MessageContext context)
        {
            return PostOnChannelAsync(device, context);
        }

        public List<T> GetDevices<T>() where T : IDevice
        {
            return m_Devices.Select(d => d.Device).OfType<T>().ToList();
        }

        public IMessageContext CreateMessageContext(object message = null)
        {
            return new MessageContext(this, message);
        }

        /// <summary>
        /// Takes the channel's configuration; the devices are built when it is new or its
        /// configuration version changed. Returns whether they were built.
        /// </summary>
        public bool UpdateChannel(Channel channel)
        {
            lock (m_Sync)
            {
                var changed = m_ConfiguredVersion != channel.ConfigurationVersion || ChannelEntity.ChannelKey != channel.ChannelKey || m_Devices.Count == 0;
                ChannelEntity = channel;
                if (!changed)
                    return false;
                LoadDevices();
                return true;
            }
        }

        /// <summary>Rebuilds the devices from the channel; a running channel is restarted around it.</summary>
        public void Reconfigure(Channel channel)
        {
            var wasRunning = Status == ChannelState.Running;
            if (wasRunning)
                Stop();
            lock (m_Sync)
            {
                ChannelEntity = channel;
                LoadDevices();
            }
            if (wasRunning)
                Start();
        }

        public void Start()
        {
            lock (m_Sync)
            {
                if (Status == ChannelState.Running)
                    return;
                m_Cancellation = new CancellationTokenSource();
                Status = ChannelState.Starting;
                try
                {
                    foreach (var device in m_Devices)
                        device.Device.ChannelStarting();
                    foreach (var device in m_Devices)
                        device.Start();
                    Status = ChannelState.Running;
                    LastError = null;
                }
                catch (Exception ex)
                {
                    LastError = ex.GetExceptionChain(false);
                    StopDevices();
                    Status = ChannelState.Stopped;
                    throw;
                }
            }
        }

        public void Stop()
        {
            lock (m_Sync)
            {
                if (Status == ChannelState.Stopped)
                    return;
                Status = ChannelState.Stopping;
                m_Cancellation.Cancel();
                StopDevices();
                Status = ChannelState.Stopped;
            }
        }

        /// <summary>
        /// Runs the message through the devices after the one that posted it, in sequence order,
        /// until a device stops or filters it. A failing device gets OnError and ends the run.
        /// </summary>
        public async Task PostOnChannelAsync(MessageChannelDevice source, MessageContext context)
        {
            Interlocked.Increment(ref m_InProcessMessageCount);
            try
            {
                var devices = m_Devices;
                var start = source == null ? 0 : devices.IndexOf(source) + 1;
                for (var i = start; i < devices.Count && !context.StopProcessing; i++)
                {
                    var device = devices[i];
                    if (device.DeviceEntity.IsDeleted || device.DeviceEntity.IsPaused)
                        continue;
                    // A failing device is told through OnError; when it asks for a retry, the same
                    // device gets the message again after the pause it chose, otherwise the message
                    // stops as an error.
                    for (var retries = 0; ; retries++)
                    {
                        Exception failure;
                        try
                        {
                            if (IsClientChannel || context.IsClientMessageContext)
                                device.Device.ClientProcessMessage(context);
                            else
                                await device.Device.ProcessMessageAsync(context, CancellationToken).ConfigureAwait(false);
                            break;
                        }
                        catch (Exception ex)
                        {
                            failure = ex;
                        }

                        var args = new ErrorEventArgs(retries, failure);
                        device.OnError(context, args);
                        if (args.ShouldRetry && !CancellationToken.IsCancellationRequested)
                        {
                            try
                            {
                                await Task.Delay(args.SleepTime, CancellationToken).ConfigureAwait(false);
                                continue;
                            }
                            catch (OperationCanceledException)
                            {
                            }
                        }
                        context.FilterMessage(true, failure.GetExceptionChain(false));
                        break;
                    }
                }
            }
            finally
            {
                Interlocked.Decrement(ref m_InProcessMessageCount);
            }
        }

        /// <summary>Adds the channel to a log entry written by one of its devices.</summary>
        public void MapLogInfo(NLog.LogEventInfo logInfo)
        {
            logInfo.Properties[Strings.EventProperty_Channel] = ChannelKey;
        }

        public void Dispose()
        {
            Stop();
            m_Cancellation.Dispose();
            if (m_EventBroker != null)
                m_EventBroker.Dispose();
        }

        public override string ToString()
        {
            return Name;
        }

        private void StopDevices()
        {
            foreach (var device in Enumerable.Reverse(m_Devices))
            {
                try
                {
                    device.Stop();
                    device.Device.ChannelStopping();
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(5031, "Stopping device {0} failed: {1}", device, ex.GetExceptionChain(false));
                }
            }
        }

        /// <summary>Builds the devices, recording (and rethrowing) a failure as a load error.</summary>
        private void LoadDevices()
        {
            try
            {
                BuildDevices();
                HasLoadError = false;
            }
            catch (Exception ex)
            {
                HasLoadError = true;
                LastError = ex.GetExceptionChain(false);
                throw;
            }
        }

        /// <summary>
        /// One MessageChannelDevice per device of the channel, in sequence order, each holding a new
        /// instance of its plug-in class (resolved through the plug-in assemblies).
        /// </summary>
        private void BuildDevices()
        {
            var devices = new List<MessageChannelDevice>();
            MessageChannelDevice previous = null;
            foreach (var entity in ChannelEntity.Devices.Where(d => !d.IsDeleted).OrderBy(d => d.Sequence))
            {
                var device = CreateDevice(entity);
                device.DeviceKey = entity.DeviceKey;
                var channelDevice = new MessageChannelDevice(this, device, entity) { Previous = previous };
                if (previous != null)
                    previous.Next = channelDevice;
                previous = channelDevice;
                devices.Add(channelDevice);
            }
            m_Devices = devices;
            m_ConfiguredVersion = ChannelEntity.ConfigurationVersion;
        }

        private IDevice CreateDevice(Device entity)
        {
            var className = entity.Plugin != null ? entity.Plugin.PluginClassName : null;
            if (string.IsNullOrEmpty(className))
                return new NullDevice();
            var type = Serialization.ResolveType(className);
            return (IDevice)Activator.CreateInstance(type);
        }
    }
}
