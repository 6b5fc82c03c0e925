using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Alrora.Core;
using Alrora.DataLayer.Tests;
using Alrora.Queue;
using Alrora.Queue.Entity;
using Alrora.Share;
using Alrora.Share.Entity;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Alrora.Queue.Tests
{
    public class QueueTests
    {
        // Nothing listens on port 1 of this machine: a connection is refused at once.
        private const string AbsentServer = "Data Source=127.0.0.1,1;User ID=alrora;Password=none;Connect Timeout=3";

        private static RepositoryProxy CreateProxy()
        {
            return new RepositoryProxy(new Repository { RepositoryKey = Guid.NewGuid(), DataSource = "127.0.0.1,1", Catalog = "Alrora_Default" }, "Data Source=elsewhere;User ID=alrora;Password=none;Connect Timeout=3");
        }

        [Fact]
        public void QueueModelLoadsAndMapsOntoTheQueueEntities()
        {
            ModelCheck.AssertModelMapsOntoContext(RepositoryProxy.GetEntityConnectionString(CreateProxy().ProviderConnectionString), typeof(QueueContext));
        }

        [Fact]
        public void ProxyTalksToTheRepositoryDatabaseWithTheGivenAccount()
        {
            var builder = new SqlConnectionStringBuilder(CreateProxy().ProviderConnectionString);
            Assert.Equal("127.0.0.1,1", builder.DataSource);
            Assert.Equal("Alrora_Default", builder.InitialCatalog);
            Assert.Equal("alrora", builder.UserID);
        }

        [Fact]
        public void MessagesCountInTheCounterOfTheirQueueType()
        {
            Assert.Equal("Errors", RepositoryProxy.GetStatisticCounter(QueueType.Error));
            Assert.Equal("Filtered", RepositoryProxy.GetStatisticCounter(QueueType.Filtered));
            Assert.Equal("Processed", RepositoryProxy.GetStatisticCounter(QueueType.Processed));
            Assert.Equal("Queued", RepositoryProxy.GetStatisticCounter(QueueType.Queued));
        }

        [Fact]
        public void PerDayStatisticsAreTheDifferencesOfTheRunningTotals()
        {
            var device = Guid.NewGuid();
            var history = new List<MessageStatisticHistory>
            {
                new MessageStatisticHistory { DeviceKey = device, MeasurementDateTime = new DateTime(2026, 1, 1, 10, 0, 0), Queued = 5, Processed = 2 },
                new MessageStatisticHistory { DeviceKey = device, MeasurementDateTime = new DateTime(2026, 1, 1, 23, 0, 0), Queued = 10, Processed = 8, Errors = 1 },
                new MessageStatisticHistory { DeviceKey = device, MeasurementDateTime = new DateTime(2026, 1, 2, 12, 0, 0), Queued = 25, Processed = 20, Errors = 1 },
            };
            var table = RepositoryProxy.BuildStatisticsTable(history, StatisticsType.Messages_PerDay);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(10L, table.Rows[0]["Queued"]);
            Assert.Equal(15L, table.Rows[1]["Queued"]);
            Assert.Equal(12L, table.Rows[1]["Processed"]);
            Assert.Equal(0L, table.Rows[1]["Errors"]);

            var totals = RepositoryProxy.BuildStatisticsTable(history, StatisticsType.Message_Totals);
            Assert.Equal(25L, Assert.Single(totals.Rows.Cast<DataRow>())["Queued"]);
        }

        [Fact]
        public void LongIdListsAreSentInCommandsOfAThousand()
        {
            var chunks = RepositoryProxy.Chunk(Enumerable.Range(1, 2500).Select(i => (long)i).ToList()).ToList();
            Assert.Equal(new[] { 1000, 1000, 500 }, chunks.Select(c => c.Count));
            Assert.Equal(2001L, chunks[2][0]);
        }

        [Fact]
        public void ProvisionerBuildsTheCreateStatementForTheNameAndPaths()
        {
            var sql = DatabaseProvisioner.BuildCreateDatabaseCommand("Alrora]Q'1", true, @"D:\Data", @"E:\Index", @"F:\Log");
            Assert.Contains("CREATE DATABASE [Alrora]]Q'1] ON PRIMARY", sql);
            Assert.Contains("WHERE name = N'Alrora]Q''1'", sql);
            Assert.Contains(@"FILENAME = 'D:\Data\Alrora]Q''1.mdf'", sql);
            Assert.Contains("FILEGROUP [INDEX]", sql);
            Assert.Contains(@"FILENAME = 'E:\Index\Alrora]Q''1_Index.ndf'", sql);
            Assert.Contains(@"FILENAME = 'F:\Log\Alrora]Q''1_log.ldf'", sql);
            Assert.DoesNotContain("FILEGROUP", DatabaseProvisioner.BuildCreateDatabaseCommand("Q", false, "/d", "/i", "/l"));
        }

        [Fact]
        public void MigratorFindsAndOrdersItsScriptsThenFailsOnTheAbsentServer()
        {
            var scripts = RepositoryProxy.GetScriptsFolder();
            var output = Path.Combine(Path.GetTempPath(), "alrora-migrator-" + Guid.NewGuid().ToString("N"));
            var migrator = new DatabaseMigrator("AlroraQueueTest", AbsentServer) { DataFilePath = output };

            Assert.ThrowsAny<SqlException>(() => migrator.Run(scripts, output, Path.Combine(scripts, "Alrora.Database.Version.xml"), false));

            var log = migrator.LastRunLog;
            var order = new[] { @"up\0001_CreateTables.sql", @"sprocs\AddMessageStatistic.sql", @"sprocs\DequeueMessages.sql", @"sprocs\QueueMessage.sql", @"sprocs\TakeMessageStatisticsSnapshot.sql" }
                .Select(s => log.IndexOf("Found " + s, StringComparison.Ordinal)).ToList();
            Assert.DoesNotContain(-1, order);
            Assert.Equal(order.OrderBy(i => i), order);
            Assert.Contains("Migration of AlroraQueueTest failed", log);
        }

        [Fact]
        public void QueueRepositoriesAreMigratedWhenCreatedOrUpdatedOtherTypesOnlyGetTheUserGrant()
        {
            var memory = new MemoryTarget { Layout = "${level}|${message}" };
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(memory);
            NLog.LogManager.Configuration = configuration;
            var account = new DatabaseAccountInfo { Account = "alrora" };

            // The install wizard's default queue and the client's Add Repository pass RepositoryType.Queue; with its file
            // folder given the migrator does not ask the server for its default one first.
            var queue = new Repository { RepositoryKey = Guid.NewGuid(), RepositoryType = RepositoryType.Queue, DataSource = "127.0.0.1,1", Catalog = "AlroraQueueTest", DataFilePath = Path.GetTempPath() };
            Assert.ThrowsAny<SqlException>(() => RepositoryProxyFactory.Instance.CreateOrUpdateDatabase(queue, AbsentServer, account));
            var error = Assert.Single(memory.Logs, l => l.StartsWith("Error|Migration of queue database AlroraQueueTest on 127.0.0.1,1 failed"));
            Assert.Contains(@"Found up\0001_CreateTables.sql", error);
            Assert.Contains(@"Found sprocs\QueueMessage.sql", error);

            memory.Logs.Clear();
            var external = new Repository { RepositoryKey = Guid.NewGuid(), RepositoryType = RepositoryType.External, DataSource = "127.0.0.1,1", Catalog = "AlroraExternalTest" };
            RepositoryProxyFactory.Instance.CreateOrUpdateDatabase(external, AbsentServer, account);
            Assert.DoesNotContain(memory.Logs, l => l.Contains("Migration of queue database"));
            Assert.Contains(memory.Logs, l => l.StartsWith("Error|Error assigning user alrora to database AlroraExternalTest"));
        }

        [Fact]
        public void MigratorRefusesAMissingScriptFolder()
        {
            var migrator = new DatabaseMigrator("AlroraQueueTest", AbsentServer);
            var e = Assert.Throws<Exception>(() => migrator.Run(Path.Combine(Path.GetTempPath(), "no-such-scripts"), Path.GetTempPath(), null, false, false));
            Assert.StartsWith("Could not locate directory", e.Message);
        }

        [Fact]
        public void DatabaseVersionIsUnknownWhenTheServerIsAbsent()
        {
            Assert.Null(CreateProxy().GetDatabaseVersion());
        }
    }
}
