using System;
using System.Linq;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Xunit;

namespace Alrora.Share.Tests
{
    public class CountingDevice : BaseDevice
    {
        public int Processed;

        public override void ProcessMessage(IMessageContext context)
        {
            Processed++;
        }
    }

    public class FailingDevice : BaseDevice
    {
        public override void ProcessMessage(IMessageContext context)
        {
            throw new InvalidOperationException("device failure");
        }
    }

    public class ChannelEngineTests
    {
        private static Channel CreateChannel(params Type[] deviceTypes)
        {
            var channel = new Channel { ChannelKey = Guid.NewGuid(), Name = "Engine", ConfigurationVersion = 1 };
            for (var i = 0; i < deviceTypes.Length; i++)
            {
                var plugin = new Plugin { PluginKey = Guid.NewGuid(), PluginClassName = deviceTypes[i].FullName };
                channel.Devices.Add(new Device { DeviceKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey, Sequence = i, Plugin = plugin, PluginKey = plugin.PluginKey });
            }
            return channel;
        }

        [Fact]
        public void PostedMessageRunsThroughTheLaterDevicesInOrder()
        {
            var engine = new MessageChannel(CreateChannel(typeof(NullDevice), typeof(CountingDevice), typeof(CountingDevice)));
            Assert.True(engine.UpdateChannel(engine.ChannelEntity));
            engine.Start();
            Assert.Equal(ChannelState.Running, engine.Status);

            var source = engine.Devices.First();
            source.PostOnChannel(source.CreateMessageContext("payload"));

            Assert.Equal(new[] { 1, 1 }, engine.GetDevices<CountingDevice>().Select(d => d.Processed));
            engine.Stop();
            Assert.Equal(ChannelState.Stopped, engine.Status);
        }

        [Fact]
        public void FailingDeviceStopsTheMessageAsAnError()
        {
            var engine = new MessageChannel(CreateChannel(typeof(NullDevice), typeof(FailingDevice), typeof(CountingDevice)));
            engine.UpdateChannel(engine.ChannelEntity);
            engine.Start();

            var source = engine.Devices.First();
            var context = source.CreateMessageContext("payload");
            source.PostOnChannel(context);

            Assert.Equal(QueueType.Error, context.QueueType);
            Assert.Equal(0, engine.GetDevices<CountingDevice>().Single().Processed);
        }

        [Fact]
        public void UnknownPluginClassFailsToBuildTheChannel()
        {
            var channel = CreateChannel(typeof(NullDevice));
            channel.Devices[0].Plugin.PluginClassName = "No.Such.Device";

            Assert.Throws<TypeLoadException>(() => new MessageChannel(channel).UpdateChannel(channel));
        }
    }
}
