using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Alrora.Core
{
    /// <summary>
    /// Base of every device plug-in. The channel sets DeviceKey and MessageChannel, calls Load with
    /// the stored configuration, then Start; each message goes through ProcessMessageAsync (which,
    /// unless overridden, runs ProcessMessage) and failures through OnError; Stop ends the run.
    /// </summary>
    public abstract class BaseDevice : IDevice
    {
        [ThreadStatic]
        private static bool s_InDefaultProcessMessage;

        private RealtimeDeviceDisplayStatus m_RealtimeDeviceDisplayStatus;

        protected BaseDevice()
        {
        }

        public Guid DeviceKey { get; set; }

        public IMessageChannelDevice MessageChannel { get; set; }

        public virtual void Load(string configuration)
        {
        }

        public virtual void ChannelStarting()
        {
        }

        public virtual void ChannelStopping()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        public virtual void Pause()
        {
        }

        public virtual bool IsAlive()
        {
            return true;
        }

        /// <summary>
        /// Unless overridden, runs ProcessMessageAsync to its end.
        /// </summary>
        public virtual void ProcessMessage(IMessageContext context)
        {
            // A device overriding neither form would otherwise bounce between the two defaults.
            if (s_InDefaultProcessMessage) return;
            s_InDefaultProcessMessage = true;
            try
            {
                var token = MessageChannel?.CancellationToken ?? CancellationToken.None;
                ProcessMessageAsync(context, token).GetAwaiter().GetResult();
            }
            finally
            {
                s_InDefaultProcessMessage = false;
            }
        }

        /// <summary>
        /// Unless overridden, runs ProcessMessage.
        /// </summary>
        public virtual Task ProcessMessageAsync(IMessageContext context, CancellationToken cancellationToken)
        {
            ProcessMessage(context);
            return Task.FromResult(true);
        }

        public virtual void OnError(IMessageContext context, ErrorEventArgs args)
        {
        }

        /// <summary>
        /// Called when the client tries a channel out. Devices do not run on the client unless they
        /// override this, usually by calling ClientProcessMessageInternal.
        /// </summary>
        public virtual void ClientProcessMessage(IMessageContext context)
        {
        }

        /// <summary>
        /// Runs the device's message processing for a client-side test run.
        /// </summary>
        protected void ClientProcessMessageInternal(IMessageContext context)
        {
            var token = MessageChannel?.CancellationToken ?? CancellationToken.None;
            ProcessMessageAsync(context, token).GetAwaiter().GetResult();
        }

        [Obsolete("This will be removed in a future release. Please use DeviceChangesMessage instead.")]
        public bool UpdatesMessage
        {
            get { return DeviceChangesMessage; }
            set { }
        }

        /// <summary>
        /// Whether the device may change the message it is given; the channel keeps the changed
        /// message when it does.
        /// </summary>
        public virtual bool DeviceChangesMessage => true;

        public RealtimeDeviceDisplayStatus RealtimeDeviceDisplayStatus
        {
            get { return m_RealtimeDeviceDisplayStatus ?? (m_RealtimeDeviceDisplayStatus = new RealtimeDeviceDisplayStatus()); }
        }
    }

    /// <summary>
    /// A device with a typed configuration: Load turns the stored configuration text into
    /// Configuration, through the registered ISerializationProvider when there is one.
    /// </summary>
    public abstract class BaseDevice<T> : BaseDevice where T : class
    {
        public T Configuration { get; set; }

        public override void Load(string configuration)
        {
            if (String.IsNullOrWhiteSpace(configuration))
            {
                Configuration = Activator.CreateInstance<T>();
                return;
            }

            var serializer = ServiceProvider.GetInstance<ISerializationProvider>();
            Configuration = serializer != null
                ? serializer.Deserialize<T>(configuration)
                : JsonConvert.DeserializeObject<T>(configuration, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
        }
    }
}
