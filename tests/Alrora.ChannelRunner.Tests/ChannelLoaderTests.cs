using System;
using System.IO;
using System.Linq;
using Alrora.Core;
using Alrora.Integrator.ChannelRunner;
using Alrora.Share;
using Ionic.Zip;
using Xunit;
using Channel = Alrora.Integrator.Entity.Channel;
using ChannelConfiguration = Alrora.Integrator.Entity.ChannelConfiguration;

namespace Alrora.ChannelRunner.Tests
{
    public class ChannelLoaderTests
    {
        static ChannelLoaderTests()
        {
            if (AssemblyResolver.RootDirectory == null)
                AssemblyResolver.RootDirectory = Path.Combine(Path.GetTempPath(), "alrora-runner-tests-" + Guid.NewGuid().ToString("N"));
            AssemblyResolver.Initialize();
            Initializer.Initialize();
        }

        /// <summary>A channel of two NullDevices exported with Share's export code, as the hub sends it.</summary>
        private static Channel ExportedChannel(string name)
        {
            var plugin = Alrora.Share.Entity.DeviceDefinition.GetDefinition(typeof(NullDevice));
            var channel = new Alrora.Share.Entity.Channel { ChannelKey = Guid.NewGuid(), Name = name, ConfigurationVersion = 1 };
            for (var i = 0; i < 2; i++)
                channel.Devices.Add(new Alrora.Share.Entity.Device { DeviceKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey, Sequence = i, Plugin = plugin, PluginKey = plugin.PluginKey, Name = "Null" + i });
            using (var zip = new ZipFile())
            using (var stream = new MemoryStream())
            {
                ImportExport.ExportChannelToFile(null, channel, zip, null, 0).Wait();
                zip.Save(stream);
                var configuration = new ChannelConfiguration { ChannelConfigurationKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey, ChannelBytes = stream.ToArray() };
                return new Channel { ChannelKey = channel.ChannelKey, ChannelName = name, ChannelConfiguration = configuration,
                    ActiveChannelConfigurationKey = configuration.ChannelConfigurationKey, RequestedState = ChannelState.Running };
            }
        }

        [Fact]
        public void StateFileIsWrittenReadAndRunThroughTheChannelEngine()
        {
            var entity = ExportedChannel("Runner ADT");
            var loader = ChannelLoader.Instance;
            loader.UpdateChannelFile(entity);

            var file = Directory.GetFiles(ChannelLoader.ChannelDirectory, "*.eldetor.state").Single(f => f.Contains(entity.ChannelKey.ToString("N")));
            var state = loader.LoadStateFile(file);
            Assert.Equal(ChannelState.Running, state.RequestedState);
            Assert.Equal(entity.ChannelConfiguration.ChannelBytes, state.ChannelConfiguration.ChannelBytes);

            var channel = loader.LoadChannel(state.ChannelKey);
            channel.Start();
            try
            {
                Assert.Equal(ChannelState.Running, channel.Status);
                var devices = channel.GetDevices<NullDevice>();
                Assert.Equal(2, devices.Count);
                var source = channel.Devices.First();
                source.PostOnChannel(source.CreateMessageContext("payload"));
                Assert.Equal("payload", devices[1].LastMessageContext.Message);
            }
            finally
            {
                channel.Stop();
            }
        }

        [Fact]
        public void StateFileKeepsTheActualStateCode()
        {
            var entity = ExportedChannel("Not yet reported");
            ChannelLoader.Instance.UpdateChannelFile(entity);

            var file = Directory.GetFiles(ChannelLoader.ChannelDirectory, "*.eldetor.state").Single(f => f.Contains(entity.ChannelKey.ToString("N")));
            Assert.Null(ChannelLoader.Instance.LoadStateFile(file).ActualStateTypeCode);
        }

        [Fact]
        public void DeletedChannelIsNoLongerAStateFile()
        {
            var entity = ExportedChannel("Deleted");
            ChannelLoader.Instance.UpdateChannelFile(entity);
            entity.IsDeleted = true;
            ChannelLoader.Instance.UpdateChannelFile(entity);

            Assert.DoesNotContain(Directory.GetFiles(ChannelLoader.ChannelDirectory, "*.eldetor.state"), f => f.Contains(entity.ChannelKey.ToString("N")));
            Assert.ThrowsAny<Exception>(() => ChannelLoader.Instance.LoadChannel(entity.ChannelKey));
        }
    }
}
