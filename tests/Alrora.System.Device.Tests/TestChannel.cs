using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Alrora.SystemDevice.Tests
{
    /// <summary>The channel a device runs in: running, not a client channel, logging through the product's logger.</summary>
    internal sealed class TestChannel : IMessageChannelDevice
    {
        public bool IsClientChannel { get; set; }
        public ChannelState Status { get; set; } = ChannelState.Running;
        public bool IsRunning => Status == ChannelState.Running;
        public string Name => "Test Channel";
        public string ChannelName => Name;
        public ILog Logger => null;
        public int InProcessMessageCount => 0;
        public CancellationToken CancellationToken => CancellationToken.None;
        public IMessageFactoryProvider MessageFactory => null;
        public bool Sleep(int millisecondsTimeout) => Sleep(millisecondsTimeout, CancellationToken.None);
        public bool Sleep(int millisecondsTimeout, CancellationToken cancellationToken) => !cancellationToken.WaitHandle.WaitOne(millisecondsTimeout);
        public Task<bool> SleepAsync(int millisecondsTimeout, CancellationToken cancellationToken) => Task.FromResult(Sleep(millisecondsTimeout, cancellationToken));
        public IMessageContext PostMessageOnChannel(object message) => throw new NotSupportedException();
        public IMessageContext CreateMessageContext(object message = null) => new TestMessageContext(message);
        public void PostOnChannel(IMessageContext messageContext) => throw new NotSupportedException();
        public Task PostOnChannelAsync(IMessageContext messageContext) => throw new NotSupportedException();
        public List<T> GetDevices<T>() where T : IDevice => new List<T>();

        /// <summary>
        /// A started channel built as ChannelLoader builds one from its device records: a Null Device (the source
        /// the test posts from), the device with its configuration, and a last Null Device that calls atEnd.
        /// </summary>
        public static MessageChannel Start(Type deviceType, object configuration, Action<NullDevice, IMessageContext> atEnd)
        {
            var channel = new Alrora.Share.Entity.Channel { ChannelKey = Guid.NewGuid(), Name = "Test Channel", ConfigurationVersion = 1 };
            foreach (var type in new[] { typeof(NullDevice), deviceType, typeof(NullDevice) })
            {
                var plugin = DeviceDefinition.GetDefinition(type);
                channel.Devices.Add(new Alrora.Share.Entity.Device { DeviceKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey, Sequence = channel.Devices.Count, Plugin = plugin,
                    PluginKey = plugin.PluginKey, Name = plugin.DisplayName, Configuration = type == deviceType ? Serialization.Serialize(configuration) : null });
            }
            var engine = new MessageChannel(channel);
            engine.UpdateChannel(channel);
            ((NullDevice)engine.Devices.Last().Device).PostProcessingAction = atEnd;
            engine.Start();
            return engine;
        }
    }

    /// <summary>Collects what the product logs (NLog), as "level|message".</summary>
    internal static class LogCapture
    {
        private static readonly object Sync = new object();
        private static MemoryTarget s_target;

        public static IList<string> Start()
        {
            lock (Sync)
            {
                if (s_target == null)
                {
                    s_target = new MemoryTarget { Layout = "${level}|${message}" };
                    var config = LogManager.Configuration ?? new LoggingConfiguration();
                    config.AddRuleForAllLevels(s_target);
                    LogManager.Configuration = config;
                }
                s_target.Logs.Clear();
                return s_target.Logs;
            }
        }
    }
}
