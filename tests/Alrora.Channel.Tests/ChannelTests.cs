using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device.FileWriter;
using Alrora.Device.HL7TransformDevice;
using Alrora.Device.InboundHL7Device;
using Alrora.Device.MessageReader;
using Alrora.Share;
using Alrora.Share.Entity;
using Newtonsoft.Json.Linq;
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

        /// <summary>
        /// The server's attachment store (SQL Server, not here): keeps the attachments an import
        /// uploads; any other call is an error.
        /// </summary>
        private class AttachmentServer : RealProxy
        {
            public readonly List<Attachment> Attachments = new List<Attachment>();

            public AttachmentServer() : base(typeof(IChannelService)) { }

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = null;
                if (call.MethodName == "HasAttachment")
                    result = Attachments.Any(a => a.AttachmentHashKey == (Guid)call.Args[0]);
                else if (call.MethodName == "SaveAttachment")
                    Attachments.Add((Attachment)call.Args[0]);
                else
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void ChannelWithConfiguredDevicesAndAnAttachmentIsExportedAndImportedBack()
        {
            var channel = new Alrora.Share.Entity.Channel { ChannelKey = Guid.NewGuid(), Name = "ADT export", ConfigurationVersion = 1 };
            AddDevice(channel, typeof(InboundHL7Device), new InboundHL7DeviceConfiguration { ListeningPorts = new List<int> { 12001 }, AcceptedHostList = "127.0.0.1" });
            var transform = new HL7TransformDeviceConfiguration();
            transform.HL7Transformers.Add(new HL7Transformer { Index = 0, Path = new HL7Path("PID-5.1"), TransformType = TransformType.Expression, TransformString = "'SMITH'" });
            AddDevice(channel, typeof(HL7TransformDevice), transform);
            var table = new Attachment();
            table.SetFromStream("sex.csv", new MemoryStream(Encoding.UTF8.GetBytes("M,Male\nF,Female\n")));
            channel.Devices[1].Attachments.Add(table);
            var file = Path.Combine(NewFolder(), "ADT export.eldetor");
            string exportErrors;
            using (var zip = new Ionic.Zip.ZipFile())
            {
                exportErrors = ImportExport.ExportChannelToFile(null, channel, zip, null, 0).Result;
                zip.Save(file);
            }

            // Read back as the import does: the channel file, then each device's attachments uploaded to the server.
            var errors = new StringBuilder();
            var imported = Assert.Single(ImportExport.ParseZipFile(ref errors, file, null, channel.Devices.Select(d => d.Plugin).ToList()));
            var server = new AttachmentServer();
            var attachments = imported.Devices.Select(d => ImportExport.ImportDeviceAttachments(imported, d, file, null, (IChannelService)server.GetTransparentProxy()).Result).ToList();

            Assert.Equal(channel.Devices.Select(d => d.DeviceKey), imported.Devices.Select(d => d.DeviceKey));
            for (var i = 0; i < 2; i++)
            {
                Assert.Equal(channel.Devices[i].Name, imported.Devices[i].Name);
                // The configuration goes out through the device's configuration factory. Where WPF is
                // absent (Mono) no factory loads: the export then names the device and writes none.
                if (exportErrors.Contains(channel.Devices[i].Name))
                    Assert.Null(imported.Devices[i].Configuration);
                else
                    Assert.True(JToken.DeepEquals(JToken.Parse(channel.Devices[i].Configuration), JToken.Parse(imported.Devices[i].Configuration)), imported.Devices[i].Configuration);
            }
            Assert.Empty(attachments[0]);
            var attachment = Assert.Single(attachments[1]);
            Assert.Same(attachment, Assert.Single(server.Attachments));
            Assert.Equal("sex.csv", attachment.Name);
            Assert.Equal(table.AttachmentHashKey, attachment.AttachmentHashKey);
            Assert.Equal(table.GetFileBytes(), attachment.GetFileBytes());
        }
    }
}
