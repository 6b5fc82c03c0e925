using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.License;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.SystemDevice.ChangeHistory;
using Alrora.SystemDevice.Documentation;
using Alrora.SystemDevice.HL7BranchDevice;
using Alrora.SystemDevice.QueueDevice;
using Alrora.SystemDevice.SystemSettings;
using Xunit;

namespace Alrora.SystemDevice.Tests
{
    public class SystemDeviceTests
    {
        private sealed class RecordingDataLayer : IDataLayer
        {
            public readonly List<Tuple<Guid, List<Guid>>> Forwarded = new List<Tuple<Guid, List<Guid>>>();
            public void ForwardMessage(IMessageContext messageContext, Guid fromDeviceKey, IList<Guid> devicesToSendTo) => Forwarded.Add(Tuple.Create(fromDeviceKey, devicesToSendTo.ToList()));
            public void QueueMessage(IMessageContext messageContext, Guid fromDeviceKey, IList<Guid> devicesToSendTo) => ForwardMessage(messageContext, fromDeviceKey, devicesToSendTo);
        }

        [Fact]
        public void Hl7_branch_device_routes_a_message_by_its_condition_table()
        {
            var labQueue = Guid.NewGuid();
            var resultQueue = Guid.NewGuid();
            var config = new HL7BranchDeviceConfiguration { NoMatchDestination = HL7BranchDeviceConfiguration.FILTERQUEUE };
            config.InTables.Add(new HL7ConditionTable { Name = "Lab Senders", MessagePath = new HL7Path("MSH-3"), FreeText = "LAB\r\nRAD" });
            config.HL7Branches.Add(new HL7Branch { IsEnabled = true, DestinationQueue = labQueue, BindingExpression = "InTable('Lab Senders')" });
            config.HL7Branches.Add(new HL7Branch { IsEnabled = true, DestinationQueue = resultQueue, BindingExpression = "MSH-9.1 = 'ORU'" });
            config.HL7Branches.Add(new HL7Branch { IsEnabled = false, DestinationQueue = Guid.NewGuid() });

            var dataLayer = new RecordingDataLayer();
            Initializer.RegisterSingle<IDataLayer>(dataLayer);
            // in a channel built from its device records, between a source and a last device
            var reachedTheEnd = 0;
            var engine = TestChannel.Start(typeof(HL7BranchDevice.HL7BranchDevice), config, (d, c) => Interlocked.Increment(ref reachedTheEnd));
            IMessageContext lab, other;
            try
            {
                var source = engine.Devices.First();
                lab = source.PostMessageOnChannel(new HL7Message("MSH|^~\\&|LAB|F|||20240101||ORM^O01|1|P|2.3\r"));
                source.PostMessageOnChannel(new HL7Message("MSH|^~\\&|RAD|F|||20240101||ORU^R01|2|P|2.3\r"));
                other = source.PostMessageOnChannel(new HL7Message("MSH|^~\\&|ADT|F|||20240101||ADT^A01|3|P|2.3\r"));
            }
            finally
            {
                engine.Stop();
            }

            var branchKey = engine.Devices.ElementAt(1).DeviceEntity.DeviceKey;
            Assert.Equal(2, dataLayer.Forwarded.Count);
            Assert.Equal(new[] { labQueue }, dataLayer.Forwarded[0].Item2);
            Assert.Equal(new[] { labQueue, resultQueue }, dataLayer.Forwarded[1].Item2);
            Assert.All(dataLayer.Forwarded, f => Assert.Equal(branchKey, f.Item1));
            Assert.True(lab.StopProcessing);
            Assert.Equal(QueueType.Filtered, other.QueueType);   // filtered: matched no branch, nothing sent, and it stops
            Assert.Equal(0, reachedTheEnd);
        }

        [Fact]
        public void Hl7_branch_without_a_match_goes_on_when_set_to_pass_through()
        {
            var config = new HL7BranchDeviceConfiguration { NoMatchDestination = HL7BranchDeviceConfiguration.PASSTHROUGHOPTION };
            config.HL7Branches.Add(new HL7Branch { IsEnabled = true, DestinationQueue = Guid.NewGuid(), BindingExpression = "MSH-9.1 = 'ORU'" });
            var dataLayer = new RecordingDataLayer();
            Initializer.RegisterSingle<IDataLayer>(dataLayer);
            var device = new HL7BranchDevice.HL7BranchDevice { DeviceKey = Guid.NewGuid(), MessageChannel = new TestChannel(), Configuration = config };

            var context = new TestMessageContext(new HL7Message("MSH|^~\\&|ADT|F|||20240101||ADT^A01|3|P|2.3\r"));
            device.ProcessMessage(context);

            Assert.Empty(dataLayer.Forwarded);
            Assert.False(context.StopProcessing);
        }

        [Fact]
        public void Hl7_branch_naming_a_missing_in_table_fails_the_message()
        {
            var config = new HL7BranchDeviceConfiguration();
            config.HL7Branches.Add(new HL7Branch { IsEnabled = true, DestinationQueue = Guid.NewGuid(), BindingExpression = "InTable('No Such Table')" });
            Initializer.RegisterSingle<IDataLayer>(new RecordingDataLayer());
            var device = new HL7BranchDevice.HL7BranchDevice { DeviceKey = Guid.NewGuid(), MessageChannel = new TestChannel(), Configuration = config };

            Assert.ThrowsAny<Exception>(() => device.ProcessMessage(new TestMessageContext(new HL7Message("MSH|^~\\&|LAB|F|||20240101||ORM^O01|1|P|2.3\r"))));
        }

        [Fact]
        public void Database_maintenance_without_a_database_reports_the_error()
        {
            var repository = new Repository { RepositoryKey = Guid.NewGuid(), RepositoryTypeCode = "CNXN", Catalog = "Alrora", DataSource = "127.0.0.1", IsBackupEnabled = true };
            var result = new DatabaseMaintenance.DatabaseMaintenanceJob().Execute(repository, null, true);

            Assert.True(result.HasError);
            Assert.False(result.WorkDone);
            Assert.NotNull(result.FirstError);
            Assert.StartsWith("Error executing Database Operation(s) on Alrora:", result.GenerateResultDescription());
        }

        [Fact]
        public void Documentation_device_keeps_its_notes()
        {
            var config = new DocumentationConfiguration();
            var note = new Documentation.Note { User = "admin", DateStamp = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), Description = "Interface to the lab", ChangeNote = "go-live", IsUserDescription = true };
            note.Attachments.Add(new Attachment { AttachmentHashKey = Guid.NewGuid(), Name = "spec.pdf" });
            config.Notes.Add(note);

            var device = new DocumentationDevice { MessageChannel = new TestChannel() };
            device.Load(Serialization.Serialize(config));

            var loaded = Assert.Single(device.Configuration.Notes);
            Assert.Equal("Interface to the lab", loaded.Description);
            Assert.Equal("admin", loaded.User);
            Assert.Equal(note.DateStamp, loaded.DateStamp.ToUniversalTime());
            Assert.Equal(config.GetAttachmentKeys(), device.Configuration.GetAttachmentKeys());
        }

        [Fact]
        public async Task Change_history_device_writes_its_backup_through_the_file_writer_configuration()
        {
            Initializer.RegisterSingle(new InstallConfiguration { SiteName = "Test Site_1" });
            var destination = Path.Combine(Path.GetTempPath(), "sysdev-backup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(destination);
            var config = new ChangeHistoryConfiguration { IsEnabled = true, BackupTime = DateTime.Now.AddHours(2) };
            config.FileWriterConfig.FileDestination = destination;

            var device = new ChangeHistoryDevice { DeviceKey = Guid.NewGuid(), MessageChannel = new TestChannel(), Configuration = config };
            device.Start();
            try
            {
                Assert.True(config.FileWriterConfig.IsSynchronous);
                var archive = Path.Combine(Path.GetTempPath(), "Test-Site-1." + DateTime.Now.ToString("yyyyMMddHHmmss") + ".eldetor");
                File.WriteAllText(archive, "channel export");
                var fileWriter = (Alrora.Device.FileWriter.FileWriterDevice)typeof(ChangeHistoryDevice).GetField("_fileWrite", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(device);
                await fileWriter.ProcessFile(archive, CancellationToken.None);

                var written = Directory.GetFiles(destination, "*", SearchOption.AllDirectories);
                Assert.Single(written);
                Assert.Equal("channel export", File.ReadAllText(written[0]));
            }
            finally
            {
                device.Stop();
                Directory.Delete(destination, true);
            }
        }

        [Fact]
        public void Queue_device_configuration_rules_and_load_defaults()
        {
            var config = new QueueDeviceConfiguration { EmptyQueueSleepTime = 500, IntraMessageDelayInMilliseconds = -5, BatchSize = 0, QueuePageSize = 0, GenerateErrorQueuedMessageOlderThanXMinutes = 3 };
            Assert.Equal("Empty Queue Sleep Time cannot be less 5000 milliseconds", config["EmptyQueueSleepTime"]);
            Assert.Equal("Throttle must be >=0", config["IntraMessageDelayInMilliseconds"]);
            Assert.Equal("Batch size must be between 1 and 1000", config["BatchSize"]);
            Assert.Equal("Queue Page Size: Must be at least 1 and at most 1000", config["QueuePageSize"]);
            Assert.Equal("Generate error by message age must be 0 (disabled) or >= 5", config["GenerateErrorQueuedMessageOlderThanXMinutes"]);
            config.GenerateErrorQueuedMessageOlderThanXMinutes = 0;
            Assert.Null(config["GenerateErrorQueuedMessageOlderThanXMinutes"]);

            // a client channel's queue device gets no repository; Load still puts the timing settings in range
            var device = new QueueDevice.QueueDevice { DeviceKey = Guid.NewGuid(), MessageChannel = new TestChannel { IsClientChannel = true } };
            device.Load(Serialization.Serialize(config));
            Assert.Equal(30000, device.Configuration.EmptyQueueSleepTime);
            Assert.Equal(0, device.Configuration.IntraMessageDelayInMilliseconds);
            Assert.Equal(10, device.Configuration.BatchSize);
            Assert.Null(device.RepositoryProxy);
        }

        [Fact]
        public void Queue_device_on_a_server_channel_needs_its_repository()
        {
            // no SQL Server here: finding the device's repository takes the data layer's own error path
            var device = new QueueDevice.QueueDevice { DeviceKey = Guid.NewGuid(), MessageChannel = new TestChannel() };
            Assert.ThrowsAny<Exception>(() => device.Load(Serialization.Serialize(new QueueDeviceConfiguration())));
        }

        private sealed class LicenseProvider : ILicenseInfoProvider
        {
            public LicenseInfo LicenseInfo { get; set; }
        }

        [Fact]
        public void System_device_alerting_decides_when_to_send_and_checks_the_licence()
        {
            var logs = LogCapture.Start();
            Initializer.RegisterSingle(new InstallConfiguration { SiteName = "Test Site" });
            Initializer.RegisterSingle<ILicenseInfoProvider>(new LicenseProvider
            {
                LicenseInfo = new LicenseInfo(LicenseInfo.CurrentLicenseInfoVersion, default(ProductType), default(LicenseType), default(FeatureType), DateTime.UtcNow.AddDays(-300), DateTime.UtcNow.AddDays(10))
            });

            var smtp = new TcpListener(IPAddress.Loopback, 0);
            smtp.Start();
            var connections = 0;
            smtp.BeginAcceptTcpClient(ar => { Interlocked.Increment(ref connections); }, null);
            try
            {
                var config = new SystemDeviceConfiguration { MinimumMinutesBetweenAlertEmails = 5, MinimumDiskSpaceInGBBeforeAlerting = 0 };
                config.EmailConfig.SMTPServer = "127.0.0.1";
                config.EmailConfig.Port = ((IPEndPoint)smtp.LocalEndpoint).Port;
                config.EmailConfig.FromAddress = "alrora@localhost";
                config.EmailConfig.AdministratorEmails = "admin@localhost";
                var device = new SystemSettings.SystemDevice { MessageChannel = new TestChannel(), Configuration = config };
                // the last event id read is kept in the configuration database; start from a fresh one
                typeof(SystemSettings.SystemDevice).GetField("alertingConfiguration", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(device, new Alrora.DataLayer.Configuration<AlertingConfiguration>(new Configuration()) { Item = new AlertingConfiguration() });

                var monitor = typeof(SystemSettings.SystemDevice).GetMethod("OnMonitorTimer", BindingFlags.Instance | BindingFlags.NonPublic);
                monitor.Invoke(device, new object[] { null });
                Thread.Sleep(3000);
                // the first pass checks the licence (10 days left) and tries to send the errors logged since the last id;
                // reading them needs the event history (SQL Server), so the send takes its error path
                Assert.Contains(logs, l => l.Contains("license will expire in 10 days"));
                Assert.Single(logs, l => l.StartsWith("Warn|Could not send email message to SMTP server 127.0.0.1"));

                // a second pass within the minimum gap between alert e-mails sends nothing and does not check the licence again
                monitor.Invoke(device, new object[] { null });
                Thread.Sleep(1000);
                Assert.Single(logs, l => l.StartsWith("Warn|Could not send email message"));
                Assert.Single(logs, l => l.Contains("license will expire"));
                Assert.Equal(0, connections);
                device.Stop();
            }
            finally
            {
                smtp.Stop();
            }
        }

        [Fact]
        public void System_device_reports_an_expired_licence()
        {
            var logs = LogCapture.Start();
            Initializer.RegisterSingle(new InstallConfiguration { SiteName = "Test Site" });
            Initializer.RegisterSingle<ILicenseInfoProvider>(new LicenseProvider
            {
                LicenseInfo = new LicenseInfo(LicenseInfo.CurrentLicenseInfoVersion, default(ProductType), default(LicenseType), default(FeatureType), DateTime.UtcNow.AddDays(-400), DateTime.UtcNow.AddDays(-1))
            });
            var config = new SystemDeviceConfiguration { MinimumDiskSpaceInGBBeforeAlerting = 0 };
            var device = new SystemSettings.SystemDevice { MessageChannel = new TestChannel(), Configuration = config };
            typeof(SystemSettings.SystemDevice).GetField("emailNotConfigured", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(device, true);

            typeof(SystemSettings.SystemDevice).GetMethod("OnMonitorTimer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(device, new object[] { null });
            Thread.Sleep(500);
            device.Stop();

            Assert.Contains(logs, l => l.StartsWith("Fatal|") && l.Contains("License Expired"));
        }
    }
}
