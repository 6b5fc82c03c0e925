using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share;
using Alrora.Device.DatabasePoller;
using Alrora.Device.FileWriter;
using Alrora.Device.HL7TransformDevice;
using Alrora.Device.InboundHL7Device;
using Alrora.Device.MessageReader;
using Alrora.Device.OutboundHL7Device;
using Alrora.Device.XSLTransformDevice;
using Xunit;

namespace Alrora.Device.Tests
{
    public class DeviceTests
    {
        private const string Msg2 = "MSH|^~\\&|SENDER|FAC|RECEIVER|RFAC|20240101120500||ADT^A08|MSG00002|P|2.3\rPID|1||67890^^^MRN||ROE^JANE||19800202|F\r";

        [Fact]
        public void FileWriter_FramesMessages_AndStartsANewFileAtTheMessageLimit()
        {
            var output = TestEnvironment.NewFolder();
            var config = new FileWriterConfiguration { FileDestination = output, TempDestination = TestEnvironment.NewFolder(), IsSynchronous = true };
            config.FrameMessages = true;
            config.HighLimitConditions.Add(new MessageCountCondition { MaxMessageCount = 2 });
            config.SerializeHighLimitConditions();
            var channel = new TestChannel();
            var device = TestEnvironment.Load(() => new FileWriterDevice(), config, channel);
            device.Start();
            try
            {
                device.ProcessMessage(channel.CreateMessageContext(TestEnvironment.Adt));
                device.ProcessMessage(channel.CreateMessageContext(Msg2));
                device.ProcessMessage(channel.CreateMessageContext(TestEnvironment.Adt));
            }
            finally
            {
                device.Stop();
            }

            var written = Directory.GetFiles(output);
            Assert.Single(written);
            var text = File.ReadAllText(written[0], Encoding.GetEncoding(28591));
            Assert.Equal("\x0b" + TestEnvironment.Adt + "\x1c\r\x0b" + Msg2 + "\x1c\r", text);
        }

        [Fact]
        public void FileWriter_DestinationWithAUserContextCode_DeliversTheFile()
        {
            var output = TestEnvironment.NewFolder();
            var config = new FileWriterConfiguration { FileDestination = Path.Combine(output, "{usercontext.Dept}"), TempDestination = TestEnvironment.NewFolder(), IsSynchronous = true };
            config.HighLimitConditions.Add(new MessageCountCondition { MaxMessageCount = 1 });
            config.SerializeHighLimitConditions();
            var channel = new TestChannel();
            var device = TestEnvironment.Load(() => new FileWriterDevice(), config, channel);
            Exception error = null;
            device.ProcessFileError += (s, e) => { error = e.Exception; e.SkipFile = true; };
            device.Start();
            try
            {
                var context = channel.CreateMessageContext(TestEnvironment.Adt);
                context.UserContext["Dept"] = "ER";
                device.ProcessMessage(context);
            }
            finally
            {
                device.Stop();
            }

            Assert.Null(error);
            Assert.Single(Directory.GetFiles(output, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void FileWriter_PurgeTickWithTheDestinationFolderMissing_DoesNotThrowOutOfTheTimerCallback()
        {
            // The destination is created only by the first delivery, so the first purge tick finds no folder.
            var config = new FileWriterConfiguration { FileDestination = Path.Combine(TestEnvironment.NewFolder(), "out"), TempDestination = TestEnvironment.NewFolder(),
                FilePurgeAction = FilePurgeAction.RemoveWhenOlderThanDays, FilePurgingTimerIntervalInHours = 1, OverridePurgeIntervalToMinutes = true };
            config.HighLimitConditions.Add(new MessageCountCondition { MaxMessageCount = 1 });
            config.SerializeHighLimitConditions();
            var device = TestEnvironment.Load(() => new FileWriterDevice(), config);
            // The purge timer's callback, as the timer calls it (its earliest tick is a minute away);
            // an exception out of a timer callback ends the process.
            var onPurgeTimer = (TimerCallback)Delegate.CreateDelegate(typeof(TimerCallback), device, "OnPurgeTimer");
            device.Start();
            try
            {
                onPurgeTimer(null);
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void FileWriter_WithoutConditions_RefusesToStart()
        {
            var config = new FileWriterConfiguration { FileDestination = TestEnvironment.NewFolder(), TempDestination = TestEnvironment.NewFolder() };
            var device = TestEnvironment.Load(() => new FileWriterDevice(), config);
            var error = Assert.Throws<Exception>(() => device.Start());
            Assert.Contains("at least 1 condition", error.Message);
        }

        private static TestChannel RunReader(MessageReaderConfiguration config, string fileContent, int expected, out IMessageContext[] posted)
        {
            File.WriteAllText(Path.Combine(config.SourcePath, "input.txt"), fileContent);
            Thread.Sleep(50);
            var channel = new TestChannel();
            var device = TestEnvironment.Load(() => new MessageReaderDevice(), config, channel);
            device.Start();
            try
            {
                posted = Enumerable.Range(0, expected).Select(i => channel.Take()).ToArray();
            }
            finally
            {
                device.Stop();
            }
            return channel;
        }

        private static MessageReaderConfiguration ReaderConfig(ReaderTypes type)
        {
            return new MessageReaderConfiguration { SourcePath = TestEnvironment.NewFolder(), FileAge = 0, PollingInterval = 1, ReaderType = type };
        }

        [Fact]
        public void FileReader_WholeFile_PostsEachHL7MessageAndDeletesTheFile()
        {
            var config = ReaderConfig(ReaderTypes.File_Reader);
            IMessageContext[] posted;
            RunReader(config, TestEnvironment.Adt + Msg2, 2, out posted);
            Assert.Equal("MSG00001", ((HL7Message)posted[0].Message)["MSH-10"]);
            Assert.Equal("MSG00002", ((HL7Message)posted[1].Message)["MSH-10"]);
            for (int i = 0; i < 50 && Directory.GetFiles(config.SourcePath, "*.txt").Any(); i++) Thread.Sleep(100);
            Assert.Empty(Directory.GetFiles(config.SourcePath, "*.txt"));
        }

        [Fact]
        public void FileReader_MoveFolderHoldingEveryFreeName_DeletesTheReadFileInsteadOfReadingItAgain()
        {
            var config = ReaderConfig(ReaderTypes.File_Reader);
            config.MoveToPath = TestEnvironment.NewFolder();
            for (int i = 0; i < 10; i++) File.WriteAllText(Path.Combine(config.MoveToPath, i == 0 ? "input.txt" : "input_" + i + ".txt"), "");
            IMessageContext[] posted;
            RunReader(config, TestEnvironment.Adt, 1, out posted);
            for (int i = 0; i < 50 && Directory.GetFiles(config.SourcePath, "*.txt").Any(); i++) Thread.Sleep(100);
            Assert.Empty(Directory.GetFiles(config.SourcePath, "*.txt"));
        }

        [Fact]
        public void FileReader_FixedWidth_CutsRecordsIntoFields()
        {
            var config = ReaderConfig(ReaderTypes.Fixed_Width_Reader);
            config.UpdateFromOld();
            config.DelimitedConfiguration.Fields.Add(new DelimitedField { FieldName = "Id", Sequence = 0, Width = 5 });
            config.DelimitedConfiguration.Fields.Add(new DelimitedField { FieldName = "Name", Sequence = 1, Width = 10 });
            IMessageContext[] posted;
            RunReader(config, "00001Doe       \r\n00002Roe       \r\n", 2, out posted);
            Assert.Equal("<Record><Id>00001</Id><Name>Doe</Name></Record>", posted[0].Message);
            Assert.Equal("<Record><Id>00002</Id><Name>Roe</Name></Record>", posted[1].Message);
        }

        [Fact]
        public void FileReader_Delimited_UsesTheHeaderRowAndQuotes()
        {
            var config = ReaderConfig(ReaderTypes.Delimited_Reader);
            config.UpdateFromOld();
            config.DelimitedConfiguration.FirstRowIsHeader = true;
            IMessageContext[] posted;
            RunReader(config, "Id,Name\r\n1,\"Doe, John\"\r\n", 1, out posted);
            Assert.Equal("<Record><Id>1</Id><Name>Doe, John</Name></Record>", posted[0].Message);
        }

        [Fact]
        public void FileReader_WithoutSourcePath_RefusesToStart()
        {
            TestEnvironment.NewFolder();
            var device = TestEnvironment.Load(() => new MessageReaderDevice(), new MessageReaderConfiguration());
            var error = Assert.Throws<Exception>(() => device.Start());
            Assert.Contains("Source Path", error.Message);
        }

        [Fact]
        public void XslTransform_TransformsTheXmlMessage()
        {
            var config = new XSLTransformDeviceConfiguration();
            config.Transforms.Add(new XSLTransform
            {
                Name = "Names",
                IsActiveTransform = true,
                Transform = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/><xsl:template match=\"/\"><xsl:for-each select=\"//name\"><xsl:value-of select=\".\"/>;</xsl:for-each></xsl:template></xsl:stylesheet>"
            });
            var channel = new TestChannel();
            var device = TestEnvironment.Load(() => new XSLTransformDevice.XSLTransformDevice(), config, channel);
            device.Start();
            var context = channel.CreateMessageContext("<people><name>Ann</name><name>Bob</name></people>");
            device.ProcessMessage(context);
            Assert.Equal("Ann;Bob;", context.Message);
        }

        [Fact]
        public void XslTransform_WithoutAnActiveStylesheet_RefusesToStart()
        {
            var config = new XSLTransformDeviceConfiguration();
            config.Transforms.Add(new XSLTransform { Name = "Draft", IsActiveTransform = false, Transform = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"/>" });
            var device = TestEnvironment.Load(() => new XSLTransformDevice.XSLTransformDevice(), config);
            var error = Assert.Throws<Exception>(() => device.Start());
            Assert.Contains("No active XSLT", error.Message);
        }

        [Fact]
        public void HL7ToXml_SchemaKeyThatIsNotInTheList_RefusesToStart()
        {
            var config = new HL7XmlConfiguration { ActiveSchemaKey = Guid.NewGuid() };
            var device = TestEnvironment.Load(() => new HL7XmlDevice(), config);
            var error = Assert.Throws<Exception>(() => device.Start());
            Assert.Contains("No schema found", error.Message);
        }

        [Fact]
        public void HL7ToXml_MirthConverter_NamesElementsByPosition()
        {
            var config = new HL7XmlConfiguration { ActiveSchemaKey = HL7XmlConfiguration.MirthConverter };
            var channel = new TestChannel();
            var device = TestEnvironment.Load(() => new HL7XmlDevice(), config, channel);
            device.Start();
            var context = channel.CreateMessageContext(new HL7Message(TestEnvironment.Adt));
            device.ProcessMessage(context);
            var xml = Assert.IsType<XmlDocument>(context.Message);
            Assert.Equal("DOE", xml.SelectSingleNode("/HL7Message/PID/PID.5/PID.5.1").InnerText);
            Assert.Equal("MSG00001", xml.SelectSingleNode("/HL7Message/MSH/MSH.10").InnerText);
        }

        [Fact]
        public void HL7TransformV1_RunsATableStepAndAnExpressionStep()
        {
            var config = new HL7TransformDeviceConfiguration();
            var table = new HL7TableMapping { Key = Guid.NewGuid(), Name = "Sex", Mappings = new Tracker<HL7TableMappingItem>() };
            table.Mappings.Add(new HL7TableMappingItem { InValue = "M", OutValue = "Male" });
            config.TableMappings.Add(table);
            config.HL7Transformers.Add(new HL7Transformer { Index = 0, Path = new HL7Path("PID-8"), TransformType = TransformType.Table, TransformString = "PID-8," + table.Key });
            config.HL7Transformers.Add(new HL7Transformer { Index = 1, Path = new HL7Path("PID-5.1"), TransformType = TransformType.Expression, TransformString = "'SMITH'" });
            var channel = new TestChannel();
            var device = TestEnvironment.Load(() => new HL7TransformDevice.HL7TransformDevice(), config, channel);
            device.Start();
            var context = channel.CreateMessageContext(new HL7Message(TestEnvironment.Adt));
            device.ProcessMessage(context);
            var message = (HL7Message)context.Message;
            Assert.Equal("Male", message["PID-8"]);
            Assert.Equal("SMITH", message["PID-5.1"]);
        }

        [Fact]
        public void HL7TransformV1_CustomFunctionStepRunsTheCompiledFunction()
        {
            var config = new HL7TransformDeviceConfiguration();
            var function = new CustomFunction { FunctionKey = Guid.NewGuid(), Name = "Shout", Code = "return ((HL7Message)context.Message)[\"PID-5.1\"] + \"!\";" };
            config.CustomFunctions.Add(function);
            config.HL7Transformers.Add(new HL7Transformer { Index = 0, Path = new HL7Path("PID-5.1"), TransformType = TransformType.Code, TransformString = function.FunctionKey.ToString() });
            var engine = TestEnvironment.StartChannel(out _, (typeof(HL7TransformDevice.HL7TransformDevice), config));
            try
            {
                Assert.Equal("DOE!", ((HL7Message)TestEnvironment.Post(engine, new HL7Message(TestEnvironment.Adt)).Message)["PID-5.1"]);
            }
            finally
            {
                engine.Stop();
            }
        }

        [Fact]
        public void TemplateDevice_RendersOurTemplateForEachMessage()
        {
            var config = new HL7CDAConfiguration();
            config.BaseClassCode.Templates.Add(new CodeFile { CodeFileName = "Patient", IsTemplate = true, Code = "<patient>@Model.HL7[\"PID-5.2\"] @Model.HL7[\"PID-5.1\"]</patient>" });
            config.Transforms.Add(new TransformDevice.Transform { TransformId = "Render", Index = 0, IsEnabled = true,
                Expression = "RunTemplate(TemplateFiles.Patient)" });
            MessageChannel engine = null;
            var error = Record.Exception(() => engine = TestEnvironment.StartChannel(out _, (typeof(HL7CDADevice), config)));
            if (error != null)
            {
                // Share's RazorEngine takes the template controls' assembly through Core's WPF controls: without
                // PresentationFramework (Mono) Start stops there, after the device's code has compiled.
                Assert.Contains("PresentationFramework", error.Message);
                return;
            }
            try
            {
                Assert.Equal("<patient>JOHN DOE</patient>", TestEnvironment.Post(engine, new HL7Message(TestEnvironment.Adt)).Message);
                engine.Stop();
                engine.Start();
                Assert.Equal("<patient>JANE ROE</patient>", TestEnvironment.Post(engine, new HL7Message(Msg2)).Message);
            }
            finally
            {
                engine.Stop();
            }
        }

        private static TransformDevice.TransformDeviceConfiguration SnippetConfig(string expression)
        {
            var config = new TransformDevice.TransformDeviceConfiguration();
            config.BaseClassCode.CodeFiles.Add(new CodeFile { CodeFileName = TransformDevice.TransformDeviceConfiguration.UserCodeFileName, Code = config.BaseClassDefaultUserCode, IsPrimaryCode = true });
            config.Transforms.Add(new TransformDevice.Transform { TransformId = "Step1", Index = 0, IsEnabled = true, Condition = "HL7 != null", Expression = expression });
            return config;
        }

        [Fact]
        public void TransformSnippet_CompilesTheStepAndReplacesTheMessage()
        {
            TransformDevice.TransformDevice device;
            var channel = TestEnvironment.LoadInShareChannel(() => new TransformDevice.TransformDevice(), SnippetConfig("HL7.ToString().Replace(\"DOE\", \"ROE\")"), out device);
            device.Start();
            try
            {
                var context = channel.CreateMessageContext(new HL7Message(TestEnvironment.Adt));
                device.ProcessMessage(context);
                Assert.Contains("ROE^JOHN", context.Message.ToString());
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void TransformSnippet_CodeThatDoesNotCompile_RefusesToStart()
        {
            TransformDevice.TransformDevice device;
            TestEnvironment.LoadInShareChannel(() => new TransformDevice.TransformDevice(), SnippetConfig("HL7.NoSuchMember"), out device);
            var error = Assert.Throws<CodeCompilationException>(() => device.Start());
            Assert.Contains("NoSuchMember", error.Message);
        }

        private static TransformBaseConfiguration V2Config(string path, string expression)
        {
            var config = new TransformBaseConfiguration();
            config.CustomCodeConfiguration.CodeFiles.Add(new CodeFile { CodeFileName = "CustomFunctions", Code = "namespace Alrora.Device { public partial class CustomFunctions : Alrora.Core.BaseCustomFunctions { } }", IsPrimaryCode = true });
            var step = new Transform { Index = 0, IsEnabled = true, TargetPath = new HL7Path(path) };
            step.ConditionFunction = new HL7ExpressionFunction(step) { DefaultExpression = "ALWAYS" };
            step.TransformFunction = new HL7ExpressionFunction(step) { Source = expression };
            step.SaveFunctions();
            config.Transforms.Add(step);
            return config;
        }

        [Fact]
        public void HL7TransformV2_RunsAnExpressionStepOnThePath()
        {
            HL7TransformDeviceV2 device;
            var channel = TestEnvironment.LoadInShareChannel(() => new HL7TransformDeviceV2(), V2Config("PID-5.1", "'SMITH'"), out device);
            device.Start();
            try
            {
                var context = channel.CreateMessageContext(new HL7Message(TestEnvironment.Adt));
                device.ProcessMessage(context);
                Assert.Equal("SMITH", ((HL7Message)context.Message)["PID-5.1"]);
            }
            finally
            {
                device.Stop();
            }

            // Every field repeat of every segment repeat is set, each segment counted on its own.
            channel = TestEnvironment.LoadInShareChannel(() => new HL7TransformDeviceV2(), V2Config("OBX[x]-5[x]", "'Z'"), out device);
            device.Start();
            try
            {
                var context = channel.CreateMessageContext(new HL7Message(TestEnvironment.Adt + "OBX|1|TX|||a\rOBX|2|TX|||b~c\r"));
                device.ProcessMessage(context);
                Assert.Equal("Z", ((HL7Message)context.Message)["OBX[2]-5[2]"]);
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void HL7TransformV2_CustomCodeThatDoesNotCompile_RefusesToStart()
        {
            var config = V2Config("PID-5.1", "'SMITH'");
            config.CustomCodeConfiguration.CodeFiles[0].Code = "namespace Alrora.Device { public partial class CustomFunctions : Alrora.Core.BaseCustomFunctions { int Broken() { return \"x\"; } } }";
            HL7TransformDeviceV2 device;
            TestEnvironment.LoadInShareChannel(() => new HL7TransformDeviceV2(), config, out device);
            Assert.Throws<CodeCompilationException>(() => device.Start());
        }

        // PostgreSQL on this machine (.ci/run starts it; ALRORA_TEST_POSTGRES overrides the connection string),
        // through the provider the configuration names, registered in App.config.
        private static readonly string PostgresConnection = Environment.GetEnvironmentVariable("ALRORA_TEST_POSTGRES") ?? "Host=localhost;Username=postgres;Password=alrora;Database=postgres";

        private static object ExecuteSql(string sql)
        {
            var factory = System.Data.Common.DbProviderFactories.GetFactory("Npgsql");
            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = PostgresConnection;
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    return command.ExecuteScalar();
                }
            }
        }

        private static DatabasePollingDeviceConfiguration PollerConfig(out string table)
        {
            table = "patients_" + Guid.NewGuid().ToString("N");
            ExecuteSql("CREATE TABLE " + table + " (id INTEGER PRIMARY KEY, name TEXT); INSERT INTO " + table + " VALUES (1, 'DOE'), (2, 'ROE');");
            return new DatabasePollingDeviceConfiguration
            {
                Provider = "Npgsql", ConnectionString = PostgresConnection, QuerySql = "SELECT id, name FROM " + table + " ORDER BY id",
                PollingStrategy = PollingStrategies.Interval, PollingIntervalInSeconds = 1,
                OutputFormat = OutputFormats.XML, OutputMode = OutputModes.Message_Per_Row, ProcessingBehavior = ProcessingBehavior.Run_Once
            };
        }

        [Fact]
        public void DatabasePolling_PostsOneXmlMessagePerRow_AndALaterPollReadsARowAddedAfterTheFirst()
        {
            string table;
            BlockingCollection<IMessageContext> received;
            var engine = TestEnvironment.StartChannel(out received, (typeof(DatabasePollingDevice), PollerConfig(out table)));
            try
            {
                IMessageContext context;
                Assert.True(received.TryTake(out context, TimeSpan.FromSeconds(20)));
                Assert.Contains("<name>DOE</name>", ((XmlDocument)context.Message).OuterXml);
                Assert.True(received.TryTake(out context, TimeSpan.FromSeconds(20)));
                Assert.Contains("<name>ROE</name>", ((XmlDocument)context.Message).OuterXml);

                ExecuteSql("INSERT INTO " + table + " VALUES (3, 'POE')");
                var added = false;
                while (!added && received.TryTake(out context, TimeSpan.FromSeconds(20)))
                    added = ((XmlDocument)context.Message).OuterXml.Contains("<name>POE</name>");
                Assert.True(added);
            }
            finally
            {
                engine.Stop();
            }
        }

        [Fact]
        public void DatabasePolling_ConditionFieldWithoutStartValue_RefusesToStart_AndStartsFromTheValueTheScreenSets()
        {
            string table;
            var config = PollerConfig(out table);
            config.QuerySql = config.QuerySql.Replace("ORDER BY", "WHERE id > @id ORDER BY");
            config.QueryConditionField = "id";
            config.QueryConditionVariableName = "@id";
            var channel = new TestChannel();
            var device = TestEnvironment.Load(() => new DatabasePollingDevice(), config, channel);
            var error = Assert.Throws<Exception>(() => device.Start());
            Assert.Contains("No initial value", error.Message);
            device.Stop();   // as the channel does after a refused start

            // the start value the device's screen sets through the server
            device.SetDiscriminatorValueAsync("1").Wait();
            device.Start();
            try
            {
                Assert.Contains("<name>ROE</name>", ((XmlDocument)channel.Take(20).Message).OuterXml);
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void DatabasePolling_AfterBatch_UpdatesTheRowsFromFirstToLast()
        {
            string table;
            var config = PollerConfig(out table);
            config.QuerySql = config.QuerySql.Replace("ORDER BY", "WHERE id > @id ORDER BY");
            config.QueryConditionField = "id";
            config.QueryConditionVariableName = "@id";
            config.PostProcessFrequency = PostProcessFrequency.AfterBatch;
            config.UpdateSql = "UPDATE " + table + " SET name = 'SENT' WHERE id >= @first AND id <= @last";
            var channel = new TestChannel();
            var device = TestEnvironment.Load(() => new DatabasePollingDevice(), config, channel);
            device.SetDiscriminatorValueAsync("0").Wait();
            device.Start();
            try
            {
                channel.Take(20);
                channel.Take(20);
                for (var i = 0; i < 100 && Convert.ToInt32(ExecuteSql("SELECT COUNT(*) FROM " + table + " WHERE name = 'SENT'")) < 2; i++)
                    Thread.Sleep(100);
                Assert.Equal(2, Convert.ToInt32(ExecuteSql("SELECT COUNT(*) FROM " + table + " WHERE name = 'SENT'")));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void OutboundMllp_SendsTheMessageAndReadsTheAck()
        {
            using (var peer = new MllpListener())
            {
                var config = new OutboundHL7DeviceConfiguration();
                config.Destination.Host = "127.0.0.1";
                config.Destination.Port = peer.Port;
                var channel = new TestChannel();
                var device = TestEnvironment.Load(() => new OutboundHL7Device.OutboundHL7Device(), config, channel);
                device.Start();
                try
                {
                    device.ProcessMessageAsync(channel.CreateMessageContext(new HL7Message(TestEnvironment.Adt)), CancellationToken.None).Wait(TimeSpan.FromSeconds(20));
                    string received;
                    Assert.True(peer.Received.TryTake(out received, TimeSpan.FromSeconds(10)));
                    Assert.StartsWith("MSH|^~\\&|SENDER", received);
                }
                finally
                {
                    device.Stop();
                }
            }
        }

        [Fact]
        public void MultiOutbound_SendsToEveryPort()
        {
            using (var first = new MllpListener())
            using (var second = new MllpListener())
            {
                // a range takes in its last port
                var config = new MultiOutboundHL7DeviceConfiguration { Ports = first.Port + "-" + first.Port + "\n" + second.Port };
                config.Destination.Host = "127.0.0.1";
                var channel = new TestChannel();
                var device = TestEnvironment.Load(() => new MultiOutboundHL7Device(), config, channel);
                device.Start();
                try
                {
                    device.ProcessMessage(channel.CreateMessageContext(new HL7Message(TestEnvironment.Adt)));
                    string received;
                    Assert.True(first.Received.TryTake(out received, TimeSpan.FromSeconds(10)));
                    Assert.True(second.Received.TryTake(out received, TimeSpan.FromSeconds(10)));
                }
                finally
                {
                    device.Stop();
                }
            }
        }

        [Fact]
        public void MultiOutbound_BadPortLine_RefusesToStart()
        {
            var config = new MultiOutboundHL7DeviceConfiguration { Ports = "not-a-port" };
            var device = TestEnvironment.Load(() => new MultiOutboundHL7Device(), config);
            Assert.Throws<FormatException>(() => device.Start());
        }

        [Fact]
        public void InboundMllp_PostsTheMessageAndAnswersAnAck()
        {
            int port = TestEnvironment.FreePort();
            var config = new InboundHL7DeviceConfiguration();
            config.ListeningPorts.Add(port);
            var channel = new TestChannel();
            var device = TestEnvironment.Load(() => new InboundHL7Device.InboundHL7Device(), config, channel);
            device.Start();
            try
            {
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 10000;
                    Mllp.Write(stream, TestEnvironment.Adt);
                    var ack = Mllp.ReadMessages(stream).First();
                    Assert.Contains("MSA|AA|MSG00001", ack);
                }
                Assert.Equal("MSG00001", ((HL7Message)channel.Take().Message)["MSH-10"]);
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void InboundMllp_PortOutOfRange_RefusesToStart()
        {
            var config = new InboundHL7DeviceConfiguration();
            config.ListeningPorts.Add(70000);
            var device = TestEnvironment.Load(() => new InboundHL7Device.InboundHL7Device(), config);
            Assert.Throws<ArgumentOutOfRangeException>(() => device.Start());
        }
    
        [Fact]
        public void Email_SendsTheMailThroughSmtp()
        {
            using (var smtp = new SmtpListener())
            {
                var config = new EmailDevice.EmailDeviceConfiguration();
                config.EmailConfig.SMTPServer = "127.0.0.1";
                config.EmailConfig.Port = smtp.Port;
                config.EmailConfig.FromAddress = "alrora@localhost";
                var channel = new TestChannel();
                var device = TestEnvironment.Load(() => new EmailDevice.EmailDevice(), config, channel);
                device.Start();
                var mail = new SerializeableMailMessage(new System.Net.Mail.MailMessage("alrora@localhost", "admin@localhost", "Test subject", "Hello"));
                device.ProcessMessageAsync(channel.CreateMessageContext(mail), CancellationToken.None).Wait(TimeSpan.FromSeconds(30));
                string received;
                Assert.True(smtp.Mails.TryTake(out received, TimeSpan.FromSeconds(10)));
                Assert.Contains("Subject: Test subject", received);
            }
        }
}
}
