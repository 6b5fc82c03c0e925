using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.Tests
{
    /// <summary>The channel a device runs in: it hands out message contexts and records what the device posts.</summary>
    internal class TestChannel : IMessageChannelDevice, IMessageChannel
    {
        public readonly BlockingCollection<IMessageContext> Posted = new BlockingCollection<IMessageContext>();

        public bool Sleep(int millisecondsTimeout) { Thread.Sleep(millisecondsTimeout); return true; }
        public bool Sleep(int millisecondsTimeout, CancellationToken cancellationToken) { return !cancellationToken.WaitHandle.WaitOne(millisecondsTimeout); }
        public Task<bool> SleepAsync(int millisecondsTimeout, CancellationToken cancellationToken) { return Task.FromResult(Sleep(millisecondsTimeout, cancellationToken)); }
        public IMessageContext PostMessageOnChannel(object message) { var c = CreateMessageContext(message); PostOnChannel(c); return c; }
        public IMessageContext CreateMessageContext(object message = null) { return new MessageContext(this, message); }
        public void PostOnChannel(IMessageContext messageContext) { Posted.Add(messageContext); }
        public Task PostOnChannelAsync(IMessageContext messageContext) { Posted.Add(messageContext); return Task.FromResult(0); }
        public List<T> GetDevices<T>() where T : IDevice { return new List<T>(); }
        public string Name => "Test";
        public string ChannelName => "Test";
        public bool IsClientChannel => false;
        public bool IsClientMessageChannel => false;
        public ILog Logger { get; } = Alrora.Share.Logger.LogManager.GetLogger("Alrora.Device.Tests");
        public int InProcessMessageCount => 0;
        public ChannelState Status => ChannelState.Running;
        public bool IsRunning => true;
        public CancellationToken CancellationToken => CancellationToken.None;
        public IMessageFactoryProvider MessageFactory => null;

        public IMessageContext Take(int timeoutSeconds = 10)
        {
            IMessageContext context;
            if (!Posted.TryTake(out context, TimeSpan.FromSeconds(timeoutSeconds))) throw new TimeoutException("Nothing was posted on the channel.");
            return context;
        }
    }

    internal static class TestEnvironment
    {
        /// <summary>The engine root (state, work and capture folders of the devices), set once as a host does.</summary>
        static TestEnvironment()
        {
            if (AssemblyResolver.RootDirectory == null)
            {
                var root = Path.Combine(Path.GetTempPath(), "alrora-device-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(root);
                AssemblyResolver.RootDirectory = root;
            }
            // As a host does at start: the resolver lays out its folders (temp folder of the compilers etc.).
            AssemblyResolver.Initialize();
            // ... and registers the common services (the configuration serializer among them).
            Initializer.Initialize();
            // The server's key/value store (devices keep small state in it, e.g. the database poller's last value).
            Initializer.RegisterOnce<IKeyValueStorageProvider>(new MemoryKeyValueStore());
        }

        /// <summary>A fresh folder under the engine root.</summary>
        public static string NewFolder()
        {
            var folder = Path.Combine(AssemblyResolver.RootDirectory, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static T Load<T>(Func<T> create, object configuration, TestChannel channel = null) where T : IDevice
        {
            var device = create();
            device.DeviceKey = Guid.NewGuid();
            device.MessageChannel = channel ?? new TestChannel();
            device.Load(Serialization.Serialize(configuration));
            return device;
        }

        /// <summary>Loads a device into Share's own test channel device (what compiled-code devices need: the device entity and the channel).</summary>
        public static MessageChannelDevice LoadInShareChannel<T>(Func<T> create, object configuration, out T device) where T : IDevice
        {
            device = create();
            device.DeviceKey = Guid.NewGuid();
            // A server-side channel device (Share's CreateTestMessageChannelDevice makes a client/editor one).
            var channelDevice = new MessageChannelDevice(new MessageChannel(), device, new Alrora.Share.Entity.Device { DeviceKey = device.DeviceKey });
            device.Load(Serialization.Serialize(configuration));
            return channelDevice;
        }

        /// <summary>
        /// A started channel built as ChannelLoader builds one from its device records: plug-in records as the
        /// plug-in scan makes them from the [DevicePlugin] classes, configurations as stored. A Null Device comes
        /// first (the messages a test posts start there) and last (Received gets what reaches the end).
        /// </summary>
        public static MessageChannel StartChannel(out BlockingCollection<IMessageContext> received, params (Type type, object configuration)[] devices)
        {
            var channel = new Alrora.Share.Entity.Channel { ChannelKey = Guid.NewGuid(), Name = "Test", ConfigurationVersion = 1 };
            foreach (var device in new[] { (typeof(NullDevice), (object)null) }.Concat(devices).Concat(new[] { (typeof(NullDevice), (object)null) }))
            {
                var plugin = Alrora.Share.Entity.DeviceDefinition.GetDefinition(device.Item1);
                channel.Devices.Add(new Alrora.Share.Entity.Device { DeviceKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey, Sequence = channel.Devices.Count, Plugin = plugin, PluginKey = plugin.PluginKey,
                    Name = plugin.DisplayName, Configuration = device.Item2 as string ?? (device.Item2 == null ? null : Serialization.Serialize(device.Item2)) });
            }
            var engine = new MessageChannel(channel);
            engine.UpdateChannel(channel);
            var end = new BlockingCollection<IMessageContext>();
            ((NullDevice)engine.Devices.Last().Device).PostProcessingAction = (d, c) => end.Add(c);
            received = end;
            engine.Start();
            return engine;
        }

        /// <summary>Posts the message at the start of the channel and runs it through the devices.</summary>
        public static IMessageContext Post(MessageChannel engine, object message)
        {
            return engine.Devices.First().PostMessageOnChannel(message);
        }

        public const string Adt = "MSH|^~\\&|SENDER|FAC|RECEIVER|RFAC|20240101120000||ADT^A01|MSG00001|P|2.3\rEVN|A01|20240101120000\rPID|1||12345^^^MRN||DOE^JOHN||19700101|M\rPV1|1|I|W^101^1\r";
    }

    internal class MemoryKeyValueStore : IKeyValueStorageProvider
    {
        private readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();
        public string GetConfiguration(Guid configurationKey, string nameSpace) { string v; return values.TryGetValue(configurationKey + "/" + nameSpace, out v) ? v : null; }
        public DateTime SaveConfiguration(Guid configurationKey, string nameSpace, string configuration) { values[configurationKey + "/" + nameSpace] = configuration; return DateTime.UtcNow; }
    }
}
