using System;
using System.Collections.Generic;
using System.Linq;
using Alrora.Integrator.ChannelRunner;
using Alrora.Integrator.Common;
using Alrora.Integrator.Entity;
using NLog;
using NLog.Config;
using Xunit;

namespace Alrora.ChannelRunner.Tests
{
    public class ChannelRunnerTests
    {
        public ChannelRunnerTests()
        {
            // The alert logger registers itself once, into the NLog configuration present then.
            if (LogManager.Configuration == null)
                LogManager.Configuration = new LoggingConfiguration();
        }

        [Fact]
        public void StatisticsReportOnlyChannelsChangedSinceTheLastStamp()
        {
            var manager = new ChannelRunnerStatisticsManager();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            var now = DateTime.UtcNow;
            manager.SetQueued(first, 1, now);
            manager.SetQueued(second, 1, now);

            var request = new PushStatusRequest();
            manager.GetStatistics(request, 0, out int stamp);
            Assert.Equal(2, request.GetStatistics().ChannelStatistics.Count);

            manager.SetProcessed(first, 1, now);
            manager.SetQueued(second, 1, now); // unchanged: keeps its old stamp
            manager.GetStatistics(request, stamp + 1, out stamp);
            var changed = request.GetStatistics().ChannelStatistics;
            Assert.Equal(first, Assert.Single(changed).ChannelKey);
            Assert.Equal(1, changed[0].Processed);

            manager.GetStatistics(request, stamp + 1, out stamp);
            Assert.Empty(request.GetStatistics().ChannelStatistics ?? new List<RemoteAgentChannelStatistic>());
        }

        [Fact]
        public void AlertLoggerKeepsOnlyTheNewestErrors()
        {
            var alertLogger = ChannelRunnerLogger.Instance;
            alertLogger.SwitchingBoardSize = 3;
            var alerts = new List<AlertDto>();
            alertLogger.GetAlerts(alerts);
            alerts.Clear();

            var logger = LogManager.GetLogger("AlertTest");
            logger.Info("not an alert");
            for (int i = 1; i <= 5; i++)
                logger.Error("error {0}", i);

            alertLogger.GetAlerts(alerts);
            Assert.Equal(new[] { "[AlertTest] - error 3", "[AlertTest] - error 4", "[AlertTest] - error 5" }, alerts.Select(a => a.AlertText));
            Assert.All(alerts, a => Assert.Equal((int)Alrora.Core.EventSeverity.Error, a.EventSeverity));
        }
    }
}
