using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share;
using Alrora.Share.Expression;
using Alrora.Share.Entity;
using Alrora.Share.ServiceInterface;
using Microsoft.CSharp;
using Xunit;

namespace Alrora.Share.Tests
{
    /// <summary>A device's server-side interface, as a device screen asks a proxy for it.</summary>
    public interface IProxiedDevice
    {
        string Describe(string name, int count);
        void Reset();
        Task<string> GetLogLocationAsync();
        Task SetValueAsync(string value);
    }

    public class ShareJobsTests
    {
        static ShareJobsTests()
        {
            // The resolver's data folders (plugins, temp, ...) go under a test folder.
            if (AssemblyResolver.RootDirectory == null)
                AssemblyResolver.RootDirectory = Path.Combine(Path.GetTempPath(), "share-tests-root");
        }

        private const string AdtMessage =
            "MSH|^~\\&|SENDER|FAC|RECEIVER|FAC|20240101120000||ADT^A01|MSG0001|P|2.3\r" +
            "PID|1||12345^^^HOSP||DOE^JOHN||19800101|M\r";

        [Fact]
        public void ExpressionIsEvaluatedAgainstAnHl7Message()
        {
            var resolver = new HL7PathResolver { Resolver = new HL7Message(AdtMessage) };

            var condition = new ExpressionEvaluator("MSH-9.1 = 'ADT' AND PID-5.1 = 'doe' AND PID-8 NOT IN ('F','U')") { IsCondition = true };
            Assert.Null(condition.ValidationError);
            Assert.Equal(true, condition.Evaluate(resolver));

            var table = new ExpressionEvaluator("TABLE(PID-8, 'M'->'Male', 'F'->'Female', ?->'Unknown')");
            Assert.Equal("Male", table.Evaluate(resolver));

            var always = new ExpressionEvaluator { DefaultExpression = "ALWAYS", IsCondition = true };
            Assert.Equal(true, always.Evaluate(resolver));

            var functions = new ExpressionEvaluator("LEN(PID-5.1) = 3 AND IIF(PID-8 = 'M', 'Male', 'Female') = 'Male' AND TRIM(COALESCE(PID-30, ' x ')) = 'x'") { IsCondition = true };
            Assert.Null(functions.ValidationError);
            Assert.Equal(true, functions.Evaluate(resolver));
            Assert.Equal("DOE\\S\\JOHN", new ExpressionEvaluator("HL7ESCAPE(PID-5)").Evaluate(resolver));

            var like = new ExpressionEvaluator("PID-5.1 LIKE 'd_e' AND PID-3.1 LIKE '12%' AND PID-3.1 NOT LIKE '%4'") { IsCondition = true };
            Assert.Null(like.ValidationError);
            Assert.Equal(true, like.Evaluate(resolver));
        }

        [Fact]
        public void QueryRunsOverAMessageCollection()
        {
            var query = new HL7Query("SELECT PID-5.1 WHERE PID-8 = 'M'");
            query.Select = "SELECT PID-8 WHERE COALESCE(ZZZ-1, PID-8) = 'M' AND ZZZ-1 <> 'x'";
            query.MessageCollection = new MessageCollection(new IMessage[] { new Alrora.Core.Internal.ReadonlyMessage(AdtMessage) }, "query");

            var match = query.ExecuteQuery(false, null).Single();
            Assert.Equal("", query.Errors.ToString());
            Assert.Equal("M", match.Columns.Single().Value);
        }

        [Fact]
        public void FunctionNamesAndArgumentCountsAreCheckedAsTheEvaluatorReadsThem()
        {
            Assert.Null(new ExpressionEvaluator("NOW()").ValidationError);
            Assert.Null(new ExpressionEvaluator("now('yyyy')").ValidationError);
            Assert.Null(new ExpressionEvaluator("REMOVE(PID-5, '^', 'O', 'E')").ValidationError);
            Assert.Contains("does not exists", new ExpressionEvaluator("StartsWith(PID-5.1, 'D')").ValidationError.Message);
            Assert.NotNull(new ExpressionEvaluator("LEN(PID-5.1, 2)").ValidationError);
            Assert.NotNull(new ExpressionEvaluator("TRIM(PID-5.1, ' ', 'x')").ValidationError);
            Assert.NotNull(new ExpressionEvaluator("EXISTS(PID-8)").ValidationError);
            Assert.Equal("DJN", new ExpressionEvaluator("REMOVE(PID-5, '^', 'O', 'E', 'H')").Evaluate(new HL7Message(AdtMessage)));
        }

        [Fact]
        public void LikeMatchesTheWholeValueWithWildcardsAndOtherwiseContainsTheText()
        {
            var message = new HL7Message(AdtMessage);
            Func<string, object> like = pattern => new ExpressionEvaluator("PID-5 LIKE '" + pattern + "'").Evaluate(message);

            Assert.Equal(true, like("D_E^%"));
            Assert.Equal(false, like("_OE"));
            Assert.Equal(false, like("%DOE"));
            Assert.Equal(true, like("E^J"));
            Assert.Equal(false, like("D.E%"));
            Assert.Equal(false, like("D.E"));
        }

        [Fact]
        public void MalformedExpressionIsRejected()
        {
            var evaluator = new ExpressionEvaluator("PID-5.1 = ");

            Assert.NotNull(evaluator.ValidationError);
            Assert.Throws<EvaluationException>(() => evaluator.Evaluate(new HL7Message(AdtMessage)));
        }

        [Fact]
        public void ChannelIsExportedToAnEldetorFileAndImportedBack()
        {
            var plugin = DeviceDefinition.GetDefinition(typeof(NullDevice));
            var channel = new Channel { ChannelKey = Guid.NewGuid(), Name = "Inbound ADT", Sequence = 3, ConfigurationVersion = 2 };
            channel.Devices.Add(new Device { DeviceKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey, Sequence = 0, Plugin = plugin, PluginKey = plugin.PluginKey, Name = "Null" });
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eldetor");
            try
            {
                ImportExport.ExportChannelToFileForBackup(null, channel, file, null).Wait();

                var errors = new StringBuilder();
                var parsed = ImportExport.ParseZipFile(ref errors, file, null, new System.Collections.Generic.List<Plugin> { plugin }).ToList();
                using (var zip = Ionic.Zip.ZipFile.Read(file))
                    Assert.True(parsed.Count == 1, errors + " | " + string.Join(";", zip.EntryFileNames));
                var imported = parsed[0];

                Assert.Equal(channel.ChannelKey, imported.ChannelKey);
                Assert.Equal(3, imported.Sequence);
                var device = imported.Devices.Single();
                Assert.Equal(channel.Devices[0].DeviceKey, device.DeviceKey);
                Assert.Equal(typeof(NullDevice).FullName, device.Plugin.PluginClassName);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void StoredMessagesAreReadBackThroughMessageFactory()
        {
            var factory = MessageFactory.GlobalInstance;
            factory.RegisterType(typeof(HL7Message), new HL7MessageFactory());
            factory.RegisterType(typeof(string), new StringMessageFactory());

            // As the queue stores a message and a later device reads it back.
            var channel = new MessageChannel();
            var entity = new Alrora.Queue.Entity.Message();
            new MessageContext(channel, new HL7Message(AdtMessage)).SaveMessageTo(entity);
            Assert.Equal(AdtMessage, entity.OriginalSerializedMessage);
            Assert.Equal("MSG0001", new MessageContext(channel, entity).GetMessage<HL7Message>()[new HL7Path("MSH-10")]);
            Assert.Equal("MSG0001", ((HL7Message)new MessageContext(channel, entity).Message)[new HL7Path("MSH-10")]);

            var plain = new Alrora.Queue.Entity.Message();
            new MessageContext(channel, "hello").SaveMessageTo(plain);
            Assert.Equal("hello", new MessageContext(channel, plain).GetMessage<string>());

            // Processing steps are replayed in time order, across noon too, up to the step asked for.
            Func<int, string, DeviceHistory> step = (hour, text) =>
            {
                var history = new DeviceHistory { DateTime = new DateTime(2024, 1, 1, hour, 0, 0, DateTimeKind.Local).ToUniversalTime(), SourceMessage = plain };
                if (text != null) history.SetOutboundMessage(typeof(StringMessageFactory), text);
                return history;
            };
            var steps = new[] { step(10, "A"), step(11, null), step(12, "C"), step(13, null) };
            plain.ProcessingHistory.AddRange(steps);
            Assert.Equal("A", steps[1].OutboundObject);
            Assert.Equal("A", steps[1].ReconstructMessageText());
            Assert.Equal("C", steps[3].OutboundObject);
            // Asked for an interface of its payload, an unsaved context hands back that payload.
            var unsaved = new HL7Message(AdtMessage);
            Assert.Same(unsaved, new MessageContext(channel, unsaved).GetMessage<ICloneable>());
        }

        public class Subscriber
        {
            public int Received;

            [EventSubscription("topic://ShareTests/Fired")]
            public void OnFired(object sender, EventArgs e)
            {
                Received++;
            }
        }

        [Fact]
        public void EventIsFiredToARegisteredSubscriber()
        {
            using (var broker = new Broker.EventBroker())
            {
                var subscriber = new Subscriber();
                broker.Register(subscriber);

                broker.Fire("topic://ShareTests/Fired", this, EventArgs.Empty);
                broker.Fire("topic://ShareTests/Other", this, EventArgs.Empty);

                Assert.Equal(1, subscriber.Received);
            }
        }

        [Fact]
        public void PluginAssemblyIsLoadedFromAFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "share-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var assemblyPath = Path.Combine(folder, "SharePluginSample.dll");
            using (var provider = new CSharpCodeProvider())
            {
                var result = provider.CompileAssemblyFromSource(
                    new CompilerParameters { OutputAssembly = assemblyPath, GenerateInMemory = false },
                    "namespace SharePluginSample { public class Plugin { public string Name { get { return \"sample\"; } } } }");
                Assert.False(result.Errors.HasErrors);
            }

            AssemblyResolver.Instance.AddProbeDirectory(folder, false);
            var assembly = AssemblyResolver.Instance.Resolve(AssemblyName.GetAssemblyName(assemblyPath));

            Assert.NotNull(assembly);
            Assert.Equal(Path.GetFullPath(assemblyPath), Path.GetFullPath(assembly.Location));
            Assert.NotNull(assembly.GetType("SharePluginSample.Plugin"));
        }
        [Fact]
        public void StoredSecretRoundTripsAndIsNotPlainText()
        {
            var encrypted = Encryption.SymmetricEncryptData("s3cret password");

            Assert.NotEqual("s3cret password", encrypted);
            Assert.Equal("s3cret password", Encryption.SymmetricDecryptData(encrypted));
            Assert.Throws<FormatException>(() => Encryption.SymmetricDecryptData("not base64 !"));
        }

        [Fact]
        public void BrokenHl7PathInExpressionIsAValidationError()
        {
            var evaluator = new ExpressionEvaluator("PID[2-5 = 'x'");

            Assert.NotNull(evaluator.ValidationError);
        }
        [Fact]
        public void InitializerBindsTheSharedServices()
        {
            Initializer.Initialize();

            Assert.IsType<JsonConfigurationSerializer>(Initializer.GetInstance<ISerializationProvider>());
            Assert.Same(Initializer.GetInstance<ISerializationProvider>(), ServiceProvider.GetInstance<ISerializationProvider>());
            Assert.Same(MessageFactory.GlobalInstance, Initializer.GetInstance<IMessageFactoryProvider>());
            Assert.Null(Initializer.TryGetInstance<IZipService>());
        }
        [Fact]
        public void ChannelEntitiesRoundTripThroughSerialization()
        {
            var channel = new Channel { ChannelKey = Guid.NewGuid(), Name = "Entities" };
            channel.Devices.Add(new Device { DeviceKey = Guid.NewGuid(), Name = "Null", Plugin = new Plugin { PluginClassName = typeof(NullDevice).FullName }, Configuration = "{\"a\":1}" });

            var copy = Serialization.Deserialize<Channel>(Serialization.Serialize(channel));

            Assert.Equal(channel.ChannelKey, copy.ChannelKey);
            Assert.Equal("{\"a\":1}", copy.Devices.Single().Configuration);
            Assert.Equal(typeof(NullDevice).FullName, copy.Devices.Single().Plugin.PluginClassName);

            // A reload merges into the devices held; a cancelled edit reverts the device edits.
            channel.UpdateFrom(copy);
            channel.BeginEdit();
            channel.Devices.Single().Name = "Renamed";
            channel.CancelEdit();
            Assert.Equal("Null", channel.Devices.Single().Name);
        }

        [Fact]
        public void AgedLogIsCompressedBesideAnEarlierArchiveOfTheSameName()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "share-logs-" + Guid.NewGuid().ToString("N"))).FullName;
            using (var earlier = new Ionic.Zip.ZipFile())
            {
                earlier.AddEntry("service.log", "earlier day");
                earlier.Save(Path.Combine(folder, "service.zip"));
            }
            var log = Path.Combine(folder, "service.log");
            File.WriteAllText(log, "yesterday");
            File.SetLastWriteTimeUtc(log, DateTime.UtcNow.AddDays(-2));

            new Alrora.Share.Logger.LogFolderManager(folder).RunCleanup();

            Assert.False(File.Exists(log));
            var archive = Assert.Single(Directory.GetFiles(folder, "service-*.zip"));
            using (var zip = Ionic.Zip.ZipFile.Read(archive))
                Assert.Equal("service.log", Assert.Single(zip.EntryFileNames));
        }

        [ServiceContract]
        public interface IFailingService
        {
            [OperationContract]
            void Fail();
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class FailingService : IFailingService
        {
            public void Fail()
            {
                throw new InvalidOperationException("internal detail");
            }
        }

        [Fact]
        public void AFailedCallToAHostedServiceSendsTheCallerNoExceptionDetail()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var uri = new Uri("net.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/Failing");
            listener.Stop();

            // As the server's channel service hosts are opened.
            var host = new ServiceHost(new FailingService(), uri);
            host.AddServiceEndpoint(typeof(IFailingService), WcfHelpers.CreateNetTcpBinding(SecurityMode.None, MessageCredentialType.None), uri);
            WcfHelpers.TurnOnExceptionHandling(host);
            host.Open();
            try
            {
                var factory = new ChannelFactory<IFailingService>(WcfHelpers.CreateNetTcpBinding(SecurityMode.None, MessageCredentialType.None), new EndpointAddress(uri));
                var fault = Assert.ThrowsAny<FaultException>(() => factory.CreateChannel().Fail());
                factory.Abort();

                Assert.IsNotType<FaultException<ExceptionDetail>>(fault);
                Assert.DoesNotContain("internal detail", fault.Message);
            }
            finally
            {
                host.Abort();
            }
        }

        /// <summary>
        /// The server side of a device screen's host (the IDeviceProxyFactory half of the client's
        /// DeviceVm): records each call sent to the server copy of the device and answers it.
        /// </summary>
        private class DeviceScreenHost : IDeviceProxyFactory
        {
            public readonly List<string> Calls = new List<string>();

            public object InvokeMethod(string methodName, object[] parameters)
            {
                Calls.Add(methodName + "(" + string.Join(",", parameters) + ")");
                return methodName == "GetDiagnostics" ? "server-host" : methodName == "Describe" ? "described" : null;
            }

            public Task<object> InvokeAsyncMethod(string methodName, object[] parameters)
            {
                Calls.Add(methodName + "(" + string.Join(",", parameters) + ")");
                return Task.FromResult(methodName == "GetLogLocationAsync" ? (object)"/var/log/hl7" : null);
            }
        }

        private static T GetServerDeviceProxy<T>(IDeviceProxyFactory host) where T : class
        {
            // A DeviceVm (IDeviceUIParams, WPF) can't load under Mono: GetInstance gets none and the
            // proxy is handed the host's IDeviceProxyFactory half as LoadInstance hands it.
            var proxy = DeviceProxyFactory.GetInstance<T>(null);
            Assert.NotNull(proxy);
            proxy.GetType().GetProperty("FactoryParameter").SetValue(proxy, host);
            return proxy;
        }

        [Fact]
        public async Task ServerDeviceProxyForwardsEachCallThroughTheScreensHost()
        {
            var host = new DeviceScreenHost();

            // As the proxy sample's screen asks for its device's interface (its assembly references only Alrora.Core).
            Assert.Equal("server-host", GetServerDeviceProxy<ProxySample1.IDiagnostics>(host).GetDiagnostics());

            var device = GetServerDeviceProxy<IProxiedDevice>(host);
            Assert.Equal("described", device.Describe("adt", 2));
            device.Reset();
            Assert.Equal("/var/log/hl7", await device.GetLogLocationAsync());
            await device.SetValueAsync("42");

            Assert.Equal(new[] { "GetDiagnostics()", "Describe(adt,2)", "Reset()", "GetLogLocationAsync()", "SetValueAsync(42)" }, host.Calls);
        }
    }
}
