using System;
using System.IO;
using System.Linq;
using System.Threading;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device.FileWriter;
using Alrora.Device.HL7TransformDevice;
using Alrora.Device.MessageReader;
using Alrora.Share;
using Alrora.Share.Entity;
using Xunit;

namespace Alrora.Channel.Tests
{
    public class ChannelTests
    {
        private const string Adt = "MSH|^~\\&|SENDER|FAC|RECEIVER|RFAC|20240101120000||ADT^A01|MSG00001|P|2.3\rEVN|A01|20240101120000\rPID|1||12345^^^MRN||DOE^JOHN||19700101|M\rPV1|1|I|W^101^1\r";

        static ChannelTests()
        {
            // As a host does at start: the engine root, the resolver's folders and the common services.
            if (AssemblyResolver.RootDirectory == null)
                AssemblyResolver.RootDirectory = Path.Combine(Path.GetTempPath(), "alrora-channel-tests-" + Guid.NewGuid().ToString("N"));
            AssemblyResolver.Initialize();
            Initializer.Initialize();
        }

        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(AssemblyResolver.RootDirectory, Guid.NewGuid().ToString("N"))).FullName;
        }

        private static void AddDevice(Alrora.Share.Entity.Channel channel, Type deviceType, object configuration)
        {
            // The plug-in record as the plug-in scan makes it from the [DevicePlugin] class.
            var plugin = DeviceDefinition.GetDefinition(deviceType);
            channel.Devices.Add(new Alrora.Share.Entity.Device { DeviceKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey, Sequence = channel.Devices.Count,
                Plugin = plugin, PluginKey = plugin.PluginKey, Name = plugin.DisplayName, Configuration = Serialization.Serialize(configuration) });
        }

        /// <summary>File reader -> HL7 transform (PID-5.1 := 'SMITH') -> file writer (one message per file).</summary>
        private static MessageChannel CreateChannel(string input, string output)
        {
            // FileAge 1: the reader's first scan then comes after the channel has marked it running
            // (a scan before that would not schedule the next one).
            var channel = new Alrora.Share.Entity.Channel { ChannelKey = Guid.NewGuid(), Name = "ADT to file", ConfigurationVersion = 1 };
            AddDevice(channel, typeof(MessageReaderDevice), new MessageReaderConfiguration { SourcePath = input, FileAge = 1, PollingInterval = 1, ReaderType = ReaderTypes.File_Reader });
            var transform = new HL7TransformDeviceConfiguration();
            transform.HL7Transformers.Add(new HL7Transformer { Index = 0, Path = new HL7Path("PID-5.1"), TransformType = TransformType.Expression, TransformString = "'SMITH'" });
            AddDevice(channel, typeof(HL7TransformDevice), transform);
            var writer = new FileWriterConfiguration { FileDestination = output, TempDestination = NewFolder(), IsSynchronous = true };
            writer.HighLimitConditions.Add(new MessageCountCondition { MaxMessageCount = 1 });
            writer.SerializeHighLimitConditions();
            AddDevice(channel, typeof(FileWriterDevice), writer);

            var engine = new MessageChannel(channel);
            engine.UpdateChannel(channel);
            return engine;
        }

        [Fact]
        public void InputFileIsReadTransformedAndWrittenToTheOutputFile()
        {
            string input = NewFolder(), output = NewFolder();
            var engine = CreateChannel(input, output);
            engine.Start();
            try
            {
                Assert.Equal(ChannelState.Running, engine.Status);
                File.WriteAllText(Path.Combine(input, "adt.txt"), Adt);
                for (var i = 0; i < 200 && !Directory.GetFiles(output).Any(); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                engine.Stop();
            }

            var written = Assert.Single(Directory.GetFiles(output));
            var message = new HL7Message(File.ReadAllText(written));
            Assert.Equal("SMITH", message["PID-5.1"]);
            Assert.Equal("MSG00001", message["MSH-10"]);
            Assert.Empty(Directory.GetFiles(input));
        }

        [Fact]
        public void DeviceThatThrowsSendsTheMessageToTheErrorPath()
        {
            string input = NewFolder(), output = NewFolder();
            var engine = CreateChannel(input, output);
            engine.Start();
            IMessageContext context;
            try
            {
                // The transform cannot read this as HL7 and throws; the writer must not get it.
                var source = engine.Devices.First();
                context = source.CreateMessageContext(new Uri("http://localhost/"));
                source.PostOnChannel(context);
            }
            finally
            {
                engine.Stop();
            }

            Assert.Equal(QueueType.Error, context.QueueType);
            Assert.Empty(Directory.GetFiles(output));
        }
    }
}
