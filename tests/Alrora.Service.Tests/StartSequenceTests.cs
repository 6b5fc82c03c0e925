using System.Linq;
using System.Threading;
using Alrora;
using Alrora.Share;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Alrora.Service.Tests
{
    // Beside the hub endpoint tests, not in parallel with them: each test points the process's logging at its own target.
    [Collection("Hub endpoints")]
    public class StartSequenceTests
    {
        [Fact]
        public void StartSetsUpTheDomainTakesTheLockAndGoesOnWhenTheDatabaseIsAbsent()
        {
            var memory = new MemoryTarget { Layout = "${level}|${message}" };
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(memory);
            LogManager.Configuration = configuration;

            AlroraService.InitializeDomain(false);
            try
            {
                // No licence key is configured: the validator's own fallback licence, already expired.
                Assert.True(Initializer.GetInstance<ILicenseInfoProvider>().LicenseInfo.HasExpired);

                Assert.True(AlroraApplication.Start());
                Assert.True(AlroraApplication.OwnsLock);
                // The start went to the database (none configured here), logged the failure and carried on.
                Assert.Contains(memory.Logs, l => l.StartsWith("Error|") && l.Contains("Failed resetting device statuses"));
            }
            finally
            {
                AlroraApplication.InitiateShutdown();
            }
            Assert.True(AlroraApplication.IsShuttingDown);
            Assert.False(AlroraApplication.TryAcquire());
        }

        [Fact]
        public void WorkerFormReturnsWhenTheServerHoldsNoMutexForItsGroup()
        {
            var memory = new MemoryTarget { Layout = "${level}|${message}" };
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(memory);
            LogManager.Configuration = configuration;
            var group = System.Guid.NewGuid();

            Alrora.WcfService.ChannelManager.StartExecutionGroup(System.Guid.NewGuid(), group);

            Assert.Contains(memory.Logs, l => l.StartsWith("Error|") && l.Contains("Mutex does not exist") && l.Contains(group.ToString()));
        }

        [Fact]
        public void AStartedWorkerTriesToRegisterWithTheProcessManagerOnItsHeartbeat()
        {
            var memory = new MemoryTarget { Layout = "${level}|${message}" };
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(memory);
            LogManager.Configuration = configuration;
            var manager = new Alrora.WcfService.ChannelManager(System.Guid.NewGuid(), System.Guid.NewGuid());

            manager.Start();
            try
            {
                // The first beat finds no process manager and reconnects to the server's pipe to register; no server is
                // listening here, so the attempt faults and the timer is re-armed.
                Assert.True(SpinWait.SpinUntil(() => Logs(memory).Any(l => l.StartsWith("Warn|HeartBeatRestart Faulted")), 30000));
                Assert.Contains(Logs(memory), l => l.StartsWith("Warn|HeartBeat Faulted"));
            }
            finally
            {
                manager.Stop();
            }
        }

        [Fact]
        public void TheInstallersScanFindsTheDevicePluginsAndFailsWithoutTheDatabase()
        {
            var memory = new MemoryTarget { Layout = "${level}|${message}" };
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(memory);
            LogManager.Configuration = configuration;

            // As the install wizard's "Scan Alrora Devices" task starts it; this folder holds the Alrora assemblies.
            Assert.NotEqual(0, Program.Main(new[] { "-scan", "-debuggerbreak" }));

            Assert.Contains(memory.Logs, l => l.StartsWith("Info|Scan found") && l.Contains("Alrora.SystemDevice.SystemSettings.SystemDevice"));
            Assert.Contains(memory.Logs, l => l.StartsWith("Error|Scan of the device assemblies failed"));
        }

        [Fact]
        public void AWorkerThatDoesNotExitIsKilledOnStopAndAtTheServersCleanup()
        {
            // A worker that ignores the released lock and its "<group> /gui" arguments.
            var worker = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hung-worker-" + System.Guid.NewGuid() + ".sh");
            System.IO.File.WriteAllText(worker, "#!/bin/sh\nexec sleep 120\n");
            System.Diagnostics.Process.Start("chmod", "+x " + worker).WaitForExit();
            var type = typeof(AlroraService).Assembly.GetType("Alrora.ProcessWrapper");
            var wrapper = System.Activator.CreateInstance(type, System.Guid.NewGuid(), worker);
            System.Func<string, object> call = name => type.GetMethod(name).Invoke(wrapper, null);
            System.Func<System.Diagnostics.Process> process = () => System.Diagnostics.Process.GetProcessById((int)type.GetProperty("ProcessId").GetValue(wrapper));
            try
            {
                Assert.True((bool)call("TryAcquireLock"));
                Assert.True((bool)call("StartProcess"));
                var first = process();

                // Stop waits 20 s for the worker to exit, kills it and starts a new one.
                call("Stop");
                Assert.True(first.WaitForExit(5000));
                var second = process();
                Assert.NotEqual(first.Id, second.Id);

                // As AppServerHost.CleanupProcessMap does at the server's stop.
                call("ReleaseLock");
                call("KillProcess");
                Assert.True(second.WaitForExit(5000));
            }
            finally
            {
                System.IO.File.Delete(worker);
            }
        }

        [Fact]
        public void AHealthProbeOfAServerThatRunsNoChannelsIsAnsweredNotFound()
        {
            AlroraService.InitializeDomain(false);
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The health check port set in the installer, which reserves http://+:<port>/AlroraV14 for it.
            Initializer.GetInstance<InstallConfiguration>().AlroraHealthCheckPort = port;
            // As the server's ServiceHost registers its AppServerHost, here one that holds no lock (a standby server).
            var serverType = typeof(AlroraService).Assembly.GetType("AppServerHost");
            typeof(Initializer).GetMethod("RegisterSingle").MakeGenericMethod(serverType).Invoke(null, new[] { System.Runtime.Serialization.FormatterServices.GetUninitializedObject(serverType) });

            // As the server's start opens it.
            var host = new Alrora.WcfService.HealthCheckHost();
            host.Start();
            try
            {
                var probe = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://localhost:" + port + "/AlroraV14/HealthCheck.svc/Check");
                probe.Timeout = 10000;
                var error = Assert.Throws<System.Net.WebException>(() => probe.GetResponse().Dispose());

                Assert.Equal(System.Net.HttpStatusCode.NotFound, Assert.IsType<System.Net.HttpWebResponse>(error.Response).StatusCode);
            }
            finally
            {
                host.Stop();
            }
        }

        // A copy without enumerating: the heartbeat and the channel refresh log from other threads meanwhile.
        internal static string[] Logs(MemoryTarget memory)
        {
            // The list grows while the heartbeat logs on its timer thread: copy again when a copy raced with a write.
            while (true)
            {
                try { return memory.Logs.ToArray().Where(l => l != null).ToArray(); }
                catch (System.ArgumentException) { }
            }
        }
    }
}
