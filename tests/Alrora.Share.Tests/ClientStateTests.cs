using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Monitoring;
using Ionic.Zip;
using Xunit;

namespace Alrora.Share.Tests
{
    public class ClientStateTests
    {
        [Fact]
        public void ApplicationServerEditIsTrackedAndReverted()
        {
            var server = new ApplicationServer { ApplicationServerKey = Guid.NewGuid(), Description = "a" };
            server.BeginEdit();
            Assert.True(server.HasSnapshot);
            server.Description = "b";
            Assert.True(server.IsDirty);
            server.CancelEdit();
            Assert.Equal("a", server.Description);
            Assert.False(server.IsDirty);
        }

        [Fact]
        public void ChannelGroupEditIsRevertedWithItsIsolation()
        {
            var group = new ChannelGroup { ChannelGroupKey = Guid.NewGuid(), Name = "a" };
            group.CancelEdit();
            group.BeginEdit();
            group.Name = "b";
            group.IsolationType = IsolationType.x86;
            group.CancelEdit();
            group.CancelEdit();
            Assert.Equal("a", group.Name);
            Assert.Equal(IsolationType.DefaultProcess, group.IsolationType);
        }

        [Fact]
        public void ApplicationServerUpdateFromKeepsEditsWhenAsked()
        {
            var server = new ApplicationServer { Description = "mine", AlroraVersion = "1" };
            var reported = new ApplicationServer { Description = "theirs", AlroraVersion = "2" };
            Assert.True(server.UpdateFrom(reported, true));
            Assert.Equal("mine", server.Description);
            Assert.Equal("2", server.AlroraVersion);
            server.UpdateFrom(reported, false);
            Assert.Equal("theirs", server.Description);
        }

        [Fact]
        public void SetMachineStatsReadsTheHeartbeatStatistics()
        {
            var status = new SystemStatus { ProcessorPercentageUsed = 42, TotalMemoryMB = 1024 };
            var server = new ApplicationServer { MachineStatistics = Encoding.UTF8.GetBytes(Serialization.Serialize(status)) };
            server.SetMachineStats();
            Assert.Equal(42, server.MachineStats.ProcessorPercentageUsed);
            Assert.Equal(1024, server.MachineStats.TotalMemoryMB);
        }

        [Fact]
        public void AllApplicationServerIsRecognised()
        {
            Assert.True(new ApplicationServer { ApplicationServerKey = ApplicationServer.AllApplicationServerKey }.IsAllApplicationServer);
            Assert.False(new ApplicationServer { ApplicationServerKey = Guid.NewGuid() }.IsAllApplicationServer);
        }

        [Fact]
        public void ChannelStatisticUpdateNotifiesChangedValues()
        {
            var stat = new ChannelStatistic { ActualStateTypeCode = "Stopped", ChannelName = "c" };
            var changed = new List<string>();
            stat.PropertyChanged += (o, e) => changed.Add(e.PropertyName);
            stat.UpdateFrom(new ChannelStatistic { ActualStateTypeCode = "Running", ChannelName = "c" });
            Assert.Contains("ActualStateTypeCode", changed);
            Assert.DoesNotContain("ChannelName", changed);
        }

        [Fact]
        public void StateErroredFollowsLastErrorUntilSet()
        {
            var stat = new ChannelStatistic { LastError = "boom" };
            Assert.True(stat.StateErrored);
            stat.StateErrored = false;
            Assert.False(stat.StateErrored);
        }

        [Fact]
        public void DeviceTakesReportedState()
        {
            var device = new Device { Name = "d" };
            var state = new DeviceStateInfo { DeviceName = "d2", IsPaused = true, Status = "Paused" };
            Assert.True(device.UpdateFrom(state));
            Assert.Equal("d2", device.Name);
            Assert.True(device.IsPaused);
            Assert.Equal("Paused", device.Status);
        }

        [Fact]
        public void ZipPasswordProtectsEntries()
        {
            var stream = new MemoryStream();
            using (var zip = new ZipFile())
            {
                Encryption.SetZipPassword(zip, "pw");
                zip.AddEntry("a.txt", "hello");
                zip.Save(stream);
            }
            stream.Position = 0;
            using (var zip = ZipFile.Read(stream))
            {
                Assert.Equal(EncryptionAlgorithm.WinZipAes256, zip["a.txt"].Encryption);
                var output = new MemoryStream();
                zip["a.txt"].ExtractWithPassword(output, "pw");
                Assert.Equal("hello", Encoding.UTF8.GetString(output.ToArray()).TrimStart('\uFEFF'));
            }
        }
    }
}
