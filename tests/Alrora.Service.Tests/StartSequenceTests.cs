using Alrora;
using Alrora.Share;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Alrora.Service.Tests
{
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
    }
}
