using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Queue.Entity;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Microsoft.Data.Extensions;

namespace Alrora.Queue
{
    /// <summary>
    /// The message queue of one repository (a queue database): queues, dequeues, forwards, moves
    /// and purges the messages of its queue devices and keeps their statistics. Each call opens
    /// its own connection.
    /// </summary>
    public class RepositoryProxy
    {
        public const string MessageRetentionInDaysKey = "MessageRetentionInDays";

        /// <summary>
        /// Days a message is kept when neither the device nor the repository says otherwise.
        /// </summary>
        public const int DefaultMessageRetentionInDays = 90;

        /// <summary>
        /// The folder under the application folder that holds the queue database scripts.
        /// </summary>
        public const string ScriptsFolderName = "Alrora.Queue";

        private const string QueueModelMetadata = "res://Alrora.Queue/QueueModel.csdl|res://Alrora.Queue/QueueModel.ssdl|res://Alrora.Queue/QueueModel.msl";

        // SQL Server takes at most 2100 parameters in one command.
        private const int MaxIdsPerCommand = 1000;

        private static readonly ILogger Logger = LogManager.GetLogger("RepositoryProxy");

        private static readonly Materializer<Message> m_DequeuedMessageMaterializer = Materializer.CreateMaterializer(r => new Message
        {
            MessageId = r.GetInt64(r.GetOrdinal("MessageId")),
            ExternalDeviceId = r.GetInt16(r.GetOrdinal("ExternalDeviceId")),
            MessageDataId = r.GetInt64(r.GetOrdinal("MessageDataId")),
            QueueTypeCode = r.GetString(r.GetOrdinal("QueueTypeCode")),
            CorrelationKey = r["CorrelationKey"] as Guid?,
            HasProcessingHistory = r.GetBoolean(r.GetOrdinal("HasProcessingHistory")),
            SourceUri = r["SourceUri"] as string,
            MessageType = r["MessageType"] as string,
            MessageIdentifier = r["MessageIdentifier"] as string,
            MessageDateTime = r["MessageDateTime"] as DateTime?,
            PatientId = r["PatientId"] as string,
            AccountNumber = r["AccountNumber"] as string,
            ExamId = r["ExamId"] as string,
            Keywords = r["Keywords"] as string,
            MessageSize = r.GetInt32(r.GetOrdinal("MessageSize")),
            AttachmentSize = r.GetInt32(r.GetOrdinal("AttachmentSize")),
            CreatedDateTime = r.GetDateTime(r.GetOrdinal("CreatedDateTime")),
            ModifiedDateTime = r.GetDateTime(r.GetOrdinal("ModifiedDateTime")),
            MessageData = new MessageData
            {
                MessageDataId = r.GetInt64(r.GetOrdinal("MessageDataId")),
                PluginClassName = r["PluginClassName"] as string,
                DataStorageFormat = r.GetByte(r.GetOrdinal("DataStorageFormat")),
                MessageDataBytes = r["MessageDataBytes"] as byte[],
                CreatedDateTime = r.GetDateTime(r.GetOrdinal("CreatedDateTime"))
            }
        });

        private static readonly Materializer<MessageStatisticHistory> m_StatisticHistoryMaterializer = Materializer.CreateMaterializer(r => new MessageStatisticHistory
        {
            MessageStatisticHistoryId = r.GetInt32(r.GetOrdinal("MessageStatisticHistoryId")),
            ExternalDeviceId = r.GetInt16(r.GetOrdinal("ExternalDeviceId")),
            Queued = r.GetInt64(r.GetOrdinal("Queued")),
            Processed = r.GetInt64(r.GetOrdinal("Processed")),
            Errors = r.GetInt64(r.GetOrdinal("Errors")),
            Filtered = r.GetInt64(r.GetOrdinal("Filtered")),
            QueuedDeleted = r.GetInt64(r.GetOrdinal("QueuedDeleted")),
            ErrorsDeleted = r.GetInt64(r.GetOrdinal("ErrorsDeleted")),
            FilteredDeleted = r.GetInt64(r.GetOrdinal("FilteredDeleted")),
            ProcessedDeleted = r.GetInt64(r.GetOrdinal("ProcessedDeleted")),
            MeasurementDateTime = r.GetDateTime(r.GetOrdinal("MeasurementDateTime")),
            DeviceKey = r.GetGuid(r.GetOrdinal("DeviceKey"))
        });

        private readonly ConcurrentDictionary<Guid, ExternalDevice> m_ExternalDevices = new ConcurrentDictionary<Guid, ExternalDevice>();
        private string m_SqlServerVersion;

        /// <summary>
        /// The repository names the server and the database; the account is the one of the given
        /// connection string.
        /// </summary>
        public RepositoryProxy(Repository repository, string connectionString)
        {
            Repository = repository ?? throw new ArgumentNullException(nameof(repository));
            var builder = new SqlConnectionStringBuilder(connectionString);
            if (!string.IsNullOrEmpty(repository.DataSource))
            {
                builder.DataSource = repository.DataSource;
            }
            builder.InitialCatalog = repository.Catalog ?? string.Empty;
            ProviderConnectionString = builder.ToString();
        }

        public Repository Repository { get; private set; }

        public string ProviderConnectionString { get; private set; }

        /// <summary>
        /// True on an edition with a size limit (Express); the version is asked once.
        /// </summary>
        public bool IsSpaceLimitedDatabase
        {
            get
            {
                if (m_SqlServerVersion == null)
                {
                    using (var connection = OpenConnection())
                    using (var command = new SqlCommand("SELECT @@VERSION", connection))
                    {
                        m_SqlServerVersion = (string)command.ExecuteScalar();
                    }
                }
                return DatabaseProvisioner.IsLimitedSizeDb(m_SqlServerVersion);
            }
        }

        #region Database

        public string GetDatabaseVersion()
        {
            return new DatabaseMigrator(ProviderConnectionString).GetDatabaseVersion();
        }

        /// <summary>
        /// Brings the queue database to the version of the scripts in the Alrora.Queue folder;
        /// with createDatabase false a missing database is not created.
        /// </summary>
        public void PerformMigration(bool createDatabase)
        {
            var scripts = GetScriptsFolder();
            var migrator = new DatabaseMigrator(ProviderConnectionString)
            {
                DataFilePath = Repository.DataFilePath,
                IndexFilePath = Repository.IndexFilePath,
                LogFilePath = Repository.LogFilePath
            };
            try
            {
                migrator.Run(scripts, AssemblyResolver.LogDirectory, Path.Combine(scripts, "Alrora.Database.Version.xml"), !createDatabase);
                Logger.InfoFormat("Queue database {0} on {1} migrated:\n{2}", Repository.Catalog, Repository.DataSource, migrator.LastRunLog);
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5532, "Migration of queue database {0} on {1} failed. {2}\n{3}", Repository.Catalog, Repository.DataSource, e.GetExceptionChain(false), migrator.LastRunLog);
                throw;
            }
        }

        public static string GetScriptsFolder()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ScriptsFolderName);
        }

        #endregion

        #region Devices

        /// <summary>
        /// The queue row of a device; created on first use with the device's channel.
        /// </summary>
        public ExternalDevice GetOrCreateExternalDeviceFromKey(Guid deviceKey)
        {
            ExternalDevice device;
            if (m_ExternalDevices.TryGetValue(deviceKey, out device))
            {
                return device;
            }
            using (var context = CreateContext())
            {
                device = context.ExternalDevices.FirstOrDefault(d => d.DeviceKey == deviceKey);
                if (device == null)
                {
                    var dbDevice = ChannelMethods.Instance.GetDevice(deviceKey);
                    var now = DateTime.UtcNow;
                    device = new ExternalDevice
                    {
                        DeviceKey = deviceKey,
                        ChannelKey = dbDevice == null ? Guid.Empty : dbDevice.ChannelKey,
                        CreatedDateTime = now,
                        ModifiedDateTime = now
                    };
                    context.ExternalDevices.Add(device);
                    context.SaveChanges();
                }
            }
            return m_ExternalDevices.GetOrAdd(deviceKey, device);
        }

        public void UpdateExternalDevice(ExternalDevice device)
        {
            using (var context = CreateContext())
            {
                device.ModifiedDateTime = DateTime.UtcNow;
                context.ExternalDevices.Attach(device);
                context.Entry(device).State = EntityState.Modified;
                context.SaveChanges();
            }
            m_ExternalDevices[device.DeviceKey] = device;
        }

        public int GetDeviceMessageRetentionInDays(Guid deviceKey, out bool isDefault)
        {
            var device = GetOrCreateExternalDeviceFromKey(deviceKey);
            isDefault = device.MessageRetentionInDays == null;
            if (!isDefault)
            {
                return device.MessageRetentionInDays.Value;
            }
            var configuration = GetQueueConfiguration(MessageRetentionInDaysKey);
            return configuration?.UserInt ?? DefaultMessageRetentionInDays;
        }

        public void UpdateDeviceMessageRetentionInDays(Guid deviceKey, int? numberOfDays)
        {
            var device = GetOrCreateExternalDeviceFromKey(deviceKey);
            device.MessageRetentionInDays = numberOfDays;
            UpdateExternalDevice(device);
        }

        /// <summary>
        /// Flags the device's queue as deleted; its messages stay until DeleteQueue.
        /// </summary>
        public void MarkForDeletion(Guid deviceKey)
        {
            ExecuteNonQuery("UPDATE ExternalDevice SET IsDeleted = 1, ModifiedDateTime = SYSUTCDATETIME() WHERE DeviceKey = @deviceKey",
                p => p.Add("@deviceKey", SqlDbType.UniqueIdentifier).Value = deviceKey);
            m_ExternalDevices.TryRemove(deviceKey, out _);
        }

        /// <summary>
        /// Removes the device's queue: its messages, their data and history, and its statistics.
        /// </summary>
        public void DeleteQueue(Guid deviceKey)
        {
            ExecuteNonQuery(@"DECLARE @id smallint = (SELECT ExternalDeviceId FROM ExternalDevice WHERE DeviceKey = @deviceKey)
IF @id IS NOT NULL
BEGIN
    DECLARE @data TABLE (MessageDataId bigint)
    DELETE m OUTPUT deleted.MessageDataId INTO @data FROM Message m WHERE m.ExternalDeviceId = @id
    DELETE d FROM MessageData d WHERE d.MessageDataId IN (SELECT MessageDataId FROM @data) AND NOT EXISTS (SELECT 1 FROM Message m WHERE m.MessageDataId = d.MessageDataId)
    DELETE FROM ExternalDevice WHERE ExternalDeviceId = @id
END", p => p.Add("@deviceKey", SqlDbType.UniqueIdentifier).Value = deviceKey);
            m_ExternalDevices.TryRemove(deviceKey, out _);
        }

        #endregion

        #region Queue configuration

        public QueueConfiguration GetQueueConfiguration(string name)
        {
            using (var context = CreateContext())
            {
                return context.QueueConfigurations.FirstOrDefault(c => c.Name == name);
            }
        }

        public void AddOrUpdateQueueConfiguration(QueueConfiguration configuration)
        {
            using (var context = CreateContext())
            {
                var now = DateTime.UtcNow;
                var dbConfiguration = context.QueueConfigurations.FirstOrDefault(c => c.Name == configuration.Name);
                if (dbConfiguration == null)
                {
                    dbConfiguration = new QueueConfiguration { Name = configuration.Name, CreatedDateTime = now };
                    context.QueueConfigurations.Add(dbConfiguration);
                }
                dbConfiguration.UserInt = configuration.UserInt;
                dbConfiguration.ConfigurationBytes = configuration.ConfigurationBytes;
                dbConfiguration.ModifiedDateTime = now;
                context.SaveChanges();
            }
        }

        #endregion

        #region Queue messages

        public void QueueMessage(Message message, Guid queueKey)
        {
            var device = GetOrCreateExternalDeviceFromKey(queueKey);
            // A message without a queue type of its own is queued for processing.
            var queueTypeCode = string.IsNullOrEmpty(message.QueueTypeCode) ? QueueTypeCode.Convert(QueueType.Queued) : message.QueueTypeCode;
            using (var connection = OpenConnection())
            {
                InsertMessage(connection, device, message, queueTypeCode, message.StorageFormat);
            }
        }

        public Task QueueMessageAsync(Message message, Guid queueKey)
        {
            return Task.Run(() => QueueMessage(message, queueKey));
        }

        /// <summary>
        /// Queues the context's message entity as it is, with the fields the context holds.
        /// </summary>
        public Task QueueMessageAsync(IMessageContext icontext, Guid queueKey)
        {
            return Task.Run(() =>
            {
                var context = (MessageContext)icontext;
                context.UpdateMessageEntityFromContext(context.MessageEntity);
                QueueMessage(context.MessageEntity, queueKey);
            });
        }

        /// <summary>
        /// Saves the context's message and queues it on the device: as processed when the
        /// channel already completed it, otherwise for processing.
        /// </summary>
        public Task QueueMessageAsync(IMessageContext icontext, Guid deviceKey, bool processingCompleted, DataFormatType compressionType, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var context = (MessageContext)icontext;
                var entity = context.MessageEntity;
                context.SaveMessage(compressionType);
                context.UpdateMessageEntityFromContext(entity);
                entity.CorrelationKey = context.CorrelationKey;
                var device = GetOrCreateExternalDeviceFromKey(deviceKey);
                var queueTypeCode = QueueTypeCode.Convert(processingCompleted ? QueueType.Processed : QueueType.Queued);
                using (var connection = OpenConnection())
                {
                    InsertMessage(connection, device, entity, queueTypeCode, compressionType);
                    if (processingCompleted)
                    {
                        AddStatistic(connection, device.ExternalDeviceId, "Processed", 1);
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Queues the context's message on every device it is sent to, each in the repository of
        /// that device.
        /// </summary>
        public void ForwardMessage(IMessageContext icontext, Guid fromDeviceKey, IList<Guid> devicesToSendTo, bool saveMessage, DataFormatType compressionType)
        {
            var context = (MessageContext)icontext;
            if (saveMessage)
            {
                context.SaveMessage(compressionType);
                context.UpdateMessageEntityFromContext(context.MessageEntity);
            }
            foreach (var deviceKey in devicesToSendTo)
            {
                var repository = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(deviceKey);
                var device = repository.GetOrCreateExternalDeviceFromKey(deviceKey);
                using (var connection = repository.OpenConnection())
                {
                    repository.InsertMessage(connection, device, context.MessageEntity, QueueTypeCode.Convert(QueueType.Queued), compressionType);
                }
            }
        }

        /// <summary>
        /// Writes the outcome of processing a dequeued message: its new queue type, the fields
        /// the channel changed, the statistics, and its processing history when asked for.
        /// </summary>
        public Task StoreResults(Guid deviceKey, IMessageContext icontext, bool hasProcessingHistory, DataFormatType compressionType, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var context = (MessageContext)icontext;
                var entity = context.MessageEntity;
                context.UpdateMessageEntityFromContext(entity);
                var device = GetOrCreateExternalDeviceFromKey(deviceKey);
                var queueTypeCode = QueueTypeCode.Convert(context.QueueType);
                using (var connection = OpenConnection())
                using (var transaction = connection.BeginTransaction())
                {
                    using (var command = new SqlCommand(@"UPDATE Message SET QueueTypeCode = @queueTypeCode, HasProcessingHistory = CASE WHEN @hasProcessingHistory = 1 THEN 1 ELSE HasProcessingHistory END,
 MessageIdentifier = @messageIdentifier, MessageType = @messageType, MessageDateTime = @messageDateTime, PatientId = @patientId, AccountNumber = @accountNumber,
 ExamId = @examId, Keywords = @keywords, SourceUri = @sourceUri, ModifiedDateTime = SYSUTCDATETIME()
WHERE MessageId = @messageId AND ExternalDeviceId = @deviceId", connection, transaction))
                    {
                        command.Parameters.Add("@queueTypeCode", SqlDbType.NVarChar, 16).Value = queueTypeCode;
                        command.Parameters.Add("@hasProcessingHistory", SqlDbType.Bit).Value = hasProcessingHistory;
                        command.Parameters.Add("@messageIdentifier", SqlDbType.NVarChar, 256).Value = (object)entity.MessageIdentifier ?? DBNull.Value;
                        command.Parameters.Add("@messageType", SqlDbType.NVarChar, 256).Value = (object)entity.MessageType ?? DBNull.Value;
                        command.Parameters.Add("@messageDateTime", SqlDbType.DateTime2).Value = (object)entity.MessageDateTime ?? DBNull.Value;
                        command.Parameters.Add("@patientId", SqlDbType.NVarChar, 256).Value = (object)entity.PatientId ?? DBNull.Value;
                        command.Parameters.Add("@accountNumber", SqlDbType.NVarChar, 256).Value = (object)entity.AccountNumber ?? DBNull.Value;
                        command.Parameters.Add("@examId", SqlDbType.NVarChar, 256).Value = (object)entity.ExamId ?? DBNull.Value;
                        command.Parameters.Add("@keywords", SqlDbType.NVarChar, -1).Value = (object)entity.Keywords ?? DBNull.Value;
                        command.Parameters.Add("@sourceUri", SqlDbType.NVarChar, 1024).Value = (object)entity.SourceUri ?? DBNull.Value;
                        command.Parameters.Add("@messageId", SqlDbType.BigInt).Value = entity.MessageId;
                        command.Parameters.Add("@deviceId", SqlDbType.SmallInt).Value = device.ExternalDeviceId;
                        command.ExecuteNonQuery();
                    }
                    if (hasProcessingHistory)
                    {
                        var history = ProcessingHistory.FromExecutionHistory(context.ExecutionHistory, compressionType);
                        using (var command = new SqlCommand(@"INSERT ProcessingHistory (MessageId, DataStorageFormat, MessageSize, MessageDataBytes, ProcessingTime, CreatedDateTime)
VALUES (@messageId, @dataStorageFormat, @messageSize, @messageDataBytes, @processingTime, SYSUTCDATETIME())", connection, transaction))
                        {
                            command.Parameters.Add("@messageId", SqlDbType.BigInt).Value = entity.MessageId;
                            command.Parameters.Add("@dataStorageFormat", SqlDbType.TinyInt).Value = (byte)history.StorageFormat;
                            command.Parameters.Add("@messageSize", SqlDbType.Int).Value = history.MessageSize;
                            command.Parameters.Add("@messageDataBytes", SqlDbType.VarBinary, -1).Value = (object)history.MessageDataBytes ?? DBNull.Value;
                            command.Parameters.Add("@processingTime", SqlDbType.Int).Value = history.ProcessingTime;
                            command.ExecuteNonQuery();
                        }
                    }
                    AddStatistic(connection, transaction, device.ExternalDeviceId, GetStatisticCounter(context.QueueType), 1);
                    transaction.Commit();
                }
            }, cancellationToken);
        }

        /// <summary>
        /// The next messages waiting for processing on the device, oldest first, with their data.
        /// </summary>
        public Task<List<Message>> DequeueMessages(Guid deviceKey, int count, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var device = GetOrCreateExternalDeviceFromKey(deviceKey);
                using (var connection = OpenConnection())
                using (var command = new SqlCommand("DequeueMessages", connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.Add("@count", SqlDbType.Int).Value = count;
                    command.Parameters.Add("@deviceId", SqlDbType.SmallInt).Value = device.ExternalDeviceId;
                    command.Parameters.Add("@queueTypeCode", SqlDbType.NVarChar, 16).Value = QueueTypeCode.Convert(QueueType.Queued);
                    return m_DequeuedMessageMaterializer.Materialize(command).ToList();
                }
            }, cancellationToken);
        }

        public DateTime? GetOldestQueueMessageDateTime(Guid deviceKey)
        {
            var device = GetOrCreateExternalDeviceFromKey(deviceKey);
            var queued = QueueTypeCode.Convert(QueueType.Queued);
            using (var context = CreateContext())
            {
                return context.Messages.Where(m => m.ExternalDeviceId == device.ExternalDeviceId && m.QueueTypeCode == queued)
                    .Select(m => (DateTime?)m.CreatedDateTime).Min();
            }
        }

        #endregion

        #region Query messages

        public MessageQueryResponse QueryMessages(MessageQueryRequest request)
        {
            var device = GetOrCreateExternalDeviceFromKey(request.DeviceKey);
            using (var context = CreateContext())
            {
                var messages = BuildQuery(context, request, device.ExternalDeviceId).ToList();
                var response = new MessageQueryResponse();
                response.Messages.AddRange(messages);
                response.TotalMatches = messages.Count;
                if (messages.Count > 0)
                {
                    response.PagingId = messages[messages.Count - 1].MessageId;
                    response.PagingDateTime = messages[messages.Count - 1].CreatedDateTime;
                }
                return response;
            }
        }

        /// <summary>
        /// The filters of the request as a query on the device's messages; paging continues after
        /// PagingId in the order asked for.
        /// </summary>
        private static IQueryable<Message> BuildQuery(QueueContext context, MessageQueryRequest request, short externalDeviceId)
        {
            IQueryable<Message> query = context.Messages.Where(m => m.ExternalDeviceId == externalDeviceId);
            if (request.MessageId.HasValue)
                query = query.Where(m => m.MessageId == request.MessageId.Value);
            if (request.MessageDataId.HasValue)
                query = query.Where(m => m.MessageDataId == request.MessageDataId.Value);
            if (request.CorrelationKey.HasValue)
                query = query.Where(m => m.CorrelationKey == request.CorrelationKey.Value);
            if (request.StartRange.HasValue)
                query = query.Where(m => m.CreatedDateTime >= request.StartRange.Value);
            if (request.EndRange.HasValue)
                query = query.Where(m => m.CreatedDateTime <= request.EndRange.Value);
            var queueTypeCode = !string.IsNullOrEmpty(request.QueueTypeCode)
                ? request.QueueTypeCode
                : request.QueueType.HasValue && request.QueueType.Value != QueueType.All ? QueueTypeCode.Convert(request.QueueType.Value) : null;
            if (queueTypeCode != null)
                query = query.Where(m => m.QueueTypeCode == queueTypeCode);
            if (!string.IsNullOrEmpty(request.MessageIdentifier))
                query = query.Where(m => m.MessageIdentifier == request.MessageIdentifier);
            if (!string.IsNullOrEmpty(request.MessageType))
                query = query.Where(m => m.MessageType == request.MessageType);
            if (!string.IsNullOrEmpty(request.PatientId))
                query = query.Where(m => m.PatientId == request.PatientId);
            if (!string.IsNullOrEmpty(request.AccountNumber))
                query = query.Where(m => m.AccountNumber == request.AccountNumber);
            if (!string.IsNullOrEmpty(request.ExamId))
                query = query.Where(m => m.ExamId == request.ExamId);
            if (!string.IsNullOrEmpty(request.Keywords))
                query = query.Where(m => m.Keywords.Contains(request.Keywords));
            if (!string.IsNullOrEmpty(request.FreeText))
                query = query.Where(m => m.Keywords.Contains(request.FreeText) || m.MessageIdentifier.Contains(request.FreeText) || m.PatientId.Contains(request.FreeText));

            var ascending = request.SortOrder == Alrora.Share.SortOrder.Ascending;
            if (request.PagingId.HasValue)
            {
                var pagingId = request.PagingId.Value;
                query = ascending ? query.Where(m => m.MessageId > pagingId) : query.Where(m => m.MessageId < pagingId);
            }
            query = ascending ? query.OrderBy(m => m.MessageId) : query.OrderByDescending(m => m.MessageId);
            return request.Count > 0 ? query.Take(request.Count) : query;
        }

        public Message GetMessageDetail(Guid deviceKey, long messageId)
        {
            var device = GetOrCreateExternalDeviceFromKey(deviceKey);
            using (var context = CreateContext())
            {
                return context.Messages.Include(m => m.MessageData).Include(m => m.ProcessingHistories)
                    .FirstOrDefault(m => m.MessageId == messageId && m.ExternalDeviceId == device.ExternalDeviceId);
            }
        }

        public Task<Message> GetMessageDetailAsync(Guid deviceKey, long messageId)
        {
            return Task.Run(() => GetMessageDetail(deviceKey, messageId));
        }

        public List<ProcessingHistory> GetProcessingHistories(List<long> messageIds)
        {
            using (var context = CreateContext())
            {
                return context.ProcessingHistories.Where(h => messageIds.Contains(h.MessageId)).OrderBy(h => h.ProcessingHistoryId).ToList();
            }
        }

        public Task<List<ProcessingHistory>> GetProcessingHistoriesAsync(List<long> messageIds)
        {
            return Task.Run(() => GetProcessingHistories(messageIds));
        }

        #endregion

        #region Change status, forward

        /// <summary>
        /// Moves the listed messages of the device to another queue type; returns how many moved.
        /// </summary>
        public int ChangeMessageStatus(Guid deviceKey, IList<long> messageIds, QueueType status)
        {
            var device = GetOrCreateExternalDeviceFromKey(deviceKey);
            var changed = 0;
            foreach (var ids in Chunk(messageIds))
            {
                changed += ExecuteNonQuery("UPDATE Message SET QueueTypeCode = @queueTypeCode, ModifiedDateTime = SYSUTCDATETIME() WHERE ExternalDeviceId = @deviceId AND MessageId IN (" + InList(ids.Count) + ")",
                    p =>
                    {
                        p.Add("@queueTypeCode", SqlDbType.NVarChar, 16).Value = QueueTypeCode.Convert(status);
                        p.Add("@deviceId", SqlDbType.SmallInt).Value = device.ExternalDeviceId;
                        AddIds(p, ids);
                    });
            }
            return changed;
        }

        public Task<int> ChangeMessageStatusAsync(Guid deviceKey, IList<long> messageIds, QueueType status)
        {
            return Task.Run(() => ChangeMessageStatus(deviceKey, messageIds, status));
        }

        /// <summary>
        /// Moves the device's messages of one queue type, created between the dates (either may be
        /// open), to another queue type.
        /// </summary>
        public int ChangeMessageStatus(Guid deviceKey, DateTime? startDate, DateTime? endDate, QueueType fromStatus, QueueType toStatus)
        {
            var device = GetOrCreateExternalDeviceFromKey(deviceKey);
            return ExecuteNonQuery(@"UPDATE Message SET QueueTypeCode = @toQueueTypeCode, ModifiedDateTime = SYSUTCDATETIME()
WHERE ExternalDeviceId = @deviceId AND QueueTypeCode = @fromQueueTypeCode AND (@startDate IS NULL OR CreatedDateTime >= @startDate) AND (@endDate IS NULL OR CreatedDateTime <= @endDate)",
                p =>
                {
                    p.Add("@toQueueTypeCode", SqlDbType.NVarChar, 16).Value = QueueTypeCode.Convert(toStatus);
                    p.Add("@fromQueueTypeCode", SqlDbType.NVarChar, 16).Value = QueueTypeCode.Convert(fromStatus);
                    p.Add("@deviceId", SqlDbType.SmallInt).Value = device.ExternalDeviceId;
                    p.Add("@startDate", SqlDbType.DateTime2).Value = (object)startDate ?? DBNull.Value;
                    p.Add("@endDate", SqlDbType.DateTime2).Value = (object)endDate ?? DBNull.Value;
                });
        }

        public Task<int> ChangeMessageStatusAsync(Guid deviceKey, DateTime? startDate, DateTime? endDate, QueueType fromStatus, QueueType toStatus)
        {
            return Task.Run(() => ChangeMessageStatus(deviceKey, startDate, endDate, fromStatus, toStatus));
        }

        /// <summary>
        /// Copies the messages the query finds on its device into this repository's queue of the
        /// destination device, queued for processing.
        /// </summary>
        public void ForwardMessages(MessageQueryRequest query, Guid destinationDeviceKey)
        {
            var source = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(query.DeviceKey);
            var sourceDevice = source.GetOrCreateExternalDeviceFromKey(query.DeviceKey);
            List<Message> messages;
            using (var context = source.CreateContext())
            {
                messages = BuildQuery(context, query, sourceDevice.ExternalDeviceId).Include(m => m.MessageData).ToList();
            }
            CopyMessages(messages, destinationDeviceKey);
        }

        public Task ForwardMessagesAsync(MessageQueryRequest query, Guid destinationDeviceKey)
        {
            return Task.Run(() => ForwardMessages(query, destinationDeviceKey));
        }

        public void ForwardMessages(Guid sourceDeviceKey, IList<long> messageIds, Guid destinationDeviceKey)
        {
            var source = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(sourceDeviceKey);
            var sourceDevice = source.GetOrCreateExternalDeviceFromKey(sourceDeviceKey);
            var messages = new List<Message>();
            using (var context = source.CreateContext())
            {
                foreach (var ids in Chunk(messageIds))
                {
                    messages.AddRange(context.Messages.Include(m => m.MessageData)
                        .Where(m => m.ExternalDeviceId == sourceDevice.ExternalDeviceId && ids.Contains(m.MessageId)).OrderBy(m => m.MessageId).ToList());
                }
            }
            CopyMessages(messages, destinationDeviceKey);
        }

        public Task ForwardMessagesAsync(Guid sourceDeviceKey, IList<long> messageIds, Guid destinationDeviceKey)
        {
            return Task.Run(() => ForwardMessages(sourceDeviceKey, messageIds, destinationDeviceKey));
        }

        private void CopyMessages(IEnumerable<Message> messages, Guid destinationDeviceKey)
        {
            var device = GetOrCreateExternalDeviceFromKey(destinationDeviceKey);
            var queued = QueueTypeCode.Convert(QueueType.Queued);
            using (var connection = OpenConnection())
            {
                foreach (var message in messages)
                {
                    InsertMessage(connection, device, message, queued, (DataFormatType)(message.MessageData?.DataStorageFormat ?? 0));
                }
            }
        }

        #endregion

        #region Purge

        /// <summary>
        /// Deletes the device's messages of the given queue types older than the given number of
        /// days (0: all of them).
        /// </summary>
        public void PurgeMessages(Guid deviceKey, IList<QueueType> statuses, int olderThanXDays)
        {
            var device = GetOrCreateExternalDeviceFromKey(deviceKey);
            using (var connection = OpenConnection())
            {
                foreach (var status in statuses)
                {
                    using (var command = new SqlCommand("PurgeMessages", connection) { CommandType = CommandType.StoredProcedure, CommandTimeout = 3600 })
                    {
                        command.Parameters.Add("@deviceId", SqlDbType.Int).Value = device.ExternalDeviceId;
                        command.Parameters.Add("@processingStatus", SqlDbType.NVarChar, 16).Value = QueueTypeCode.Convert(status);
                        command.Parameters.Add("@olderThanXDays", SqlDbType.Int).Value = olderThanXDays;
                        var deleted = Convert.ToInt32(command.ExecuteScalar());
                        if (deleted > 0)
                        {
                            AddStatistic(connection, device.ExternalDeviceId, GetStatisticCounter(status) + "Deleted", deleted);
                        }
                    }
                }
            }
        }

        public Task PurgeMessagesAsync(Guid deviceKey, IList<QueueType> statuses, int olderThanXDays)
        {
            return Task.Run(() => PurgeMessages(deviceKey, statuses, olderThanXDays));
        }

        public void PurgeMessages(Guid deviceKey, IList<long> messageIds)
        {
            var device = GetOrCreateExternalDeviceFromKey(deviceKey);
            using (var connection = OpenConnection())
            {
                foreach (var ids in Chunk(messageIds))
                {
                    var deleted = new List<KeyValuePair<string, int>>();
                    using (var command = new SqlCommand("PurgeMessageList", connection) { CommandType = CommandType.StoredProcedure })
                    {
                        command.Parameters.Add("@deviceId", SqlDbType.Int).Value = device.ExternalDeviceId;
                        command.Parameters.Add("@strList", SqlDbType.NVarChar, -1).Value = string.Join(",", ids);
                        using (var reader = command.ExecuteReader())
                        {
                            deleted.AddRange(reader.Materialize(r => new KeyValuePair<string, int>(r.GetString(0), r.GetInt32(1))).ToList());
                        }
                    }
                    foreach (var pair in deleted)
                    {
                        AddStatistic(connection, device.ExternalDeviceId, GetStatisticCounter(pair.Key) + "Deleted", pair.Value);
                    }
                }
            }
        }

        public Task PurgeMessagesAsync(Guid deviceKey, IList<long> messageIds)
        {
            return Task.Run(() => PurgeMessages(deviceKey, messageIds));
        }

        #endregion

        #region Statistics

        public MessageStatistic GetDeviceStatus(Guid deviceKey)
        {
            var device = GetOrCreateExternalDeviceFromKey(deviceKey);
            using (var context = CreateContext())
            {
                return context.MessageStatistics.FirstOrDefault(s => s.ExternalDeviceId == device.ExternalDeviceId)
                       ?? new MessageStatistic { ExternalDeviceId = device.ExternalDeviceId, MeasurementDateTime = DateTime.UtcNow };
            }
        }

        /// <summary>
        /// The totals of every device's statistics in this repository.
        /// </summary>
        public MessageStatistic SumQueues()
        {
            using (var context = CreateContext())
            {
                var totals = context.GetTotalMessageStatistics(null).FirstOrDefault() ?? new GetTotalMessageStatistics_Result();
                return new MessageStatistic
                {
                    Queued = totals.Queued ?? 0,
                    Processed = totals.Processed ?? 0,
                    Errors = totals.Errors ?? 0,
                    Filtered = totals.Filtered ?? 0,
                    QueuedDeleted = totals.QueuedDeleted ?? 0,
                    ProcessedDeleted = totals.ProcessedDeleted ?? 0,
                    ErrorsDeleted = totals.ErrorsDeleted ?? 0,
                    FilteredDeleted = totals.FilteredDeleted ?? 0,
                    MeasurementDateTime = DateTime.UtcNow
                };
            }
        }

        public Task TakeMessageStatisticsSnapShot(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                using (var connection = OpenConnection())
                using (var command = new SqlCommand("TakeMessageStatisticsSnapshot", connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.ExecuteNonQuery();
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Today's statistics of every device in this repository.
        /// </summary>
        public Task<List<DeviceStatistic>> GetTodaysStatistics(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                using (var context = CreateContext())
                {
                    return (from s in context.MessageStatistics
                            join d in context.ExternalDevices on s.ExternalDeviceId equals d.ExternalDeviceId
                            where !d.IsDeleted
                            select new { d.DeviceKey, d.ChannelKey, Statistic = s }).ToList()
                        .Select(x => new DeviceStatistic
                        {
                            DeviceKey = x.DeviceKey,
                            ChannelKey = x.ChannelKey,
                            Queued = x.Statistic.Queued,
                            QueuedDeleted = x.Statistic.QueuedDeleted,
                            ProcessedToday = x.Statistic.ProcessedToday,
                            ErrorsToday = x.Statistic.ErrorsToday,
                            FilteredToday = x.Statistic.FilteredToday,
                            LastQueuedDateTime = x.Statistic.LastQueuedDateTime,
                            LastProcessedDateTime = x.Statistic.LastProcessedDateTime,
                            LastErrorDateTime = x.Statistic.LastErrorDateTime,
                            MeasurementDateTime = x.Statistic.MeasurementDateTime
                        }).ToList();
                }
            }, cancellationToken);
        }

        /// <summary>
        /// The statistics snapshots of one device (or of every device) between the dates.
        /// </summary>
        public IList<MessageStatisticHistory> GetStatisticsSummary(DateTime startDate, DateTime endDate, Guid? statsForDeviceKey)
        {
            return GetStatisticHistory(statsForDeviceKey.HasValue ? new[] { statsForDeviceKey.Value } : null, startDate, endDate);
        }

        public IList<MessageStatisticHistory> GetStatistics(DateTime startDate, DateTime endDate, IList<Guid> statsForDeviceKeys)
        {
            return GetStatisticHistory(statsForDeviceKeys, startDate, endDate);
        }

        /// <summary>
        /// The statistics as a table: the totals per device, the snapshots, or the snapshots
        /// summed per day.
        /// </summary>
        public DataTable GetStatistics(Guid? deviceKey, DateTime? minDateTime, DateTime? maxDateTime, StatisticsType statisticsType)
        {
            return BuildStatisticsTable(GetStatisticHistory(deviceKey.HasValue ? new[] { deviceKey.Value } : null, minDateTime, maxDateTime), statisticsType);
        }

        internal static DataTable BuildStatisticsTable(IList<MessageStatisticHistory> history, StatisticsType statisticsType)
        {
            var table = new DataTable(statisticsType.ToString());
            table.Columns.Add("DeviceKey", typeof(Guid));
            if (statisticsType != StatisticsType.Message_Totals)
            {
                table.Columns.Add("MeasurementDateTime", typeof(DateTime));
            }
            foreach (var column in new[] { "Queued", "Processed", "Errors", "Filtered" })
            {
                table.Columns.Add(column, typeof(long));
            }
            IEnumerable<IGrouping<object, MessageStatisticHistory>> groups;
            switch (statisticsType)
            {
                case StatisticsType.Message_Totals:
                    // The newest snapshot of each device holds its totals.
                    groups = history.GroupBy(h => (object)h.DeviceKey);
                    foreach (var g in groups)
                    {
                        var last = g.OrderBy(h => h.MeasurementDateTime).Last();
                        table.Rows.Add(last.DeviceKey, last.Queued, last.Processed, last.Errors, last.Filtered);
                    }
                    break;
                case StatisticsType.Messages_PerDay:
                    // The counters are running totals, so a day's count is its last snapshot less
                    // the last one of the day before.
                    foreach (var device in history.GroupBy(h => h.DeviceKey))
                    {
                        MessageStatisticHistory previous = null;
                        foreach (var day in device.GroupBy(h => h.MeasurementDateTime.Date).OrderBy(d => d.Key))
                        {
                            var last = day.OrderBy(h => h.MeasurementDateTime).Last();
                            table.Rows.Add(device.Key, day.Key, last.Queued - (previous?.Queued ?? 0), last.Processed - (previous?.Processed ?? 0),
                                last.Errors - (previous?.Errors ?? 0), last.Filtered - (previous?.Filtered ?? 0));
                            previous = last;
                        }
                    }
                    break;
                default:
                    foreach (var h in history)
                    {
                        table.Rows.Add(h.DeviceKey, h.MeasurementDateTime, h.Queued, h.Processed, h.Errors, h.Filtered);
                    }
                    break;
            }
            return table;
        }

        private IList<MessageStatisticHistory> GetStatisticHistory(IEnumerable<Guid> deviceKeys, DateTime? startDate, DateTime? endDate)
        {
            string deviceIdList = null;
            if (deviceKeys != null)
            {
                deviceIdList = string.Join(",", deviceKeys.Select(k => GetOrCreateExternalDeviceFromKey(k).ExternalDeviceId));
            }
            using (var connection = OpenConnection())
            using (var command = new SqlCommand("GetMessageStatistics", connection) { CommandType = CommandType.StoredProcedure })
            {
                command.Parameters.Add("@deviceIdList", SqlDbType.NVarChar, -1).Value = (object)deviceIdList ?? DBNull.Value;
                command.Parameters.Add("@startDateRange", SqlDbType.DateTime2).Value = (object)startDate ?? DBNull.Value;
                command.Parameters.Add("@endDateRange", SqlDbType.DateTime2).Value = (object)endDate ?? DBNull.Value;
                return m_StatisticHistoryMaterializer.Materialize(command).ToList();
            }
        }

        /// <summary>
        /// The statistics counter a message of a queue type counts in: Errors, Filtered,
        /// Processed, or else Queued.
        /// </summary>
        public static string GetStatisticCounter(QueueType queueType)
        {
            switch (queueType)
            {
                case QueueType.Error:
                    return "Errors";
                case QueueType.Filtered:
                    return "Filtered";
                case QueueType.Processed:
                    return "Processed";
                default:
                    return "Queued";
            }
        }

        private static string GetStatisticCounter(string queueTypeCode)
        {
            foreach (var queueType in new[] { QueueType.Error, QueueType.Filtered, QueueType.Processed })
            {
                if (QueueTypeCode.Convert(queueType) == queueTypeCode)
                {
                    return GetStatisticCounter(queueType);
                }
            }
            return "Queued";
        }

        private static void AddStatistic(SqlConnection connection, short externalDeviceId, string counter, int count)
        {
            AddStatistic(connection, null, externalDeviceId, counter, count);
        }

        private static void AddStatistic(SqlConnection connection, SqlTransaction transaction, short externalDeviceId, string counter, int count)
        {
            using (var command = new SqlCommand("AddMessageStatistic", connection, transaction) { CommandType = CommandType.StoredProcedure })
            {
                command.Parameters.Add("@externalDeviceId", SqlDbType.SmallInt).Value = externalDeviceId;
                command.Parameters.Add("@counter", SqlDbType.NVarChar, 32).Value = counter;
                command.Parameters.Add("@count", SqlDbType.Int).Value = count;
                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Helpers

        internal QueueContext CreateContext()
        {
            return new QueueContext(GetEntityConnectionString(ProviderConnectionString));
        }

        public static string GetEntityConnectionString(string providerConnectionString)
        {
            return new EntityConnectionStringBuilder
            {
                Metadata = QueueModelMetadata,
                Provider = "System.Data.SqlClient",
                ProviderConnectionString = providerConnectionString
            }.ToString();
        }

        private SqlConnection OpenConnection()
        {
            var connection = new SqlConnection(ProviderConnectionString);
            connection.Open();
            return connection;
        }

        private int ExecuteNonQuery(string sql, Action<SqlParameterCollection> addParameters)
        {
            using (var connection = OpenConnection())
            using (var command = new SqlCommand(sql, connection))
            {
                addParameters(command.Parameters);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Stores one message with its data through the QueueMessage procedure and gives the
        /// entity its new ids.
        /// </summary>
        private void InsertMessage(SqlConnection connection, ExternalDevice device, Message message, string queueTypeCode, DataFormatType dataStorageFormat)
        {
            var data = message.MessageData;
            using (var command = new SqlCommand("QueueMessage", connection) { CommandType = CommandType.StoredProcedure })
            {
                command.Parameters.Add("@deviceId", SqlDbType.SmallInt).Value = device.ExternalDeviceId;
                command.Parameters.Add("@CorrelationKey", SqlDbType.UniqueIdentifier).Value = (object)message.CorrelationKey ?? DBNull.Value;
                command.Parameters.Add("@queueTypeCode", SqlDbType.NVarChar, 16).Value = queueTypeCode;
                command.Parameters.Add("@messageDataBytes", SqlDbType.VarBinary, -1).Value = (object)(data?.MessageDataBytes ?? message.MessageDataBytes) ?? DBNull.Value;
                command.Parameters.Add("@attachmentDataBytes", SqlDbType.VarBinary, -1).Value = (object)message.AttachmentDataBytes ?? DBNull.Value;
                command.Parameters.Add("@hasProcessingHistory", SqlDbType.Bit).Value = message.HasProcessingHistory;
                command.Parameters.Add("@messageIdentifier", SqlDbType.NVarChar, 256).Value = (object)message.MessageIdentifier ?? DBNull.Value;
                command.Parameters.Add("@messageType", SqlDbType.NVarChar, 256).Value = (object)message.MessageType ?? DBNull.Value;
                command.Parameters.Add("@messageDateTime", SqlDbType.DateTime2).Value = (object)message.MessageDateTime ?? DBNull.Value;
                command.Parameters.Add("@pluginClassName", SqlDbType.NVarChar, 512).Value = (object)(data?.PluginClassName ?? message.MessagePluginFullName) ?? DBNull.Value;
                command.Parameters.Add("@dataStorageFormat", SqlDbType.Int).Value = data != null ? data.DataStorageFormat : (int)dataStorageFormat;
                command.Parameters.Add("@patientId", SqlDbType.NVarChar, 256).Value = (object)message.PatientId ?? DBNull.Value;
                command.Parameters.Add("@accountNumber", SqlDbType.NVarChar, 256).Value = (object)message.AccountNumber ?? DBNull.Value;
                command.Parameters.Add("@examId", SqlDbType.NVarChar, 256).Value = (object)message.ExamId ?? DBNull.Value;
                command.Parameters.Add("@keywords", SqlDbType.NVarChar, -1).Value = (object)message.Keywords ?? DBNull.Value;
                command.Parameters.Add("@sourceURI", SqlDbType.NVarChar, 1024).Value = (object)message.SourceUri ?? DBNull.Value;
                command.Parameters.Add("@messageSize", SqlDbType.Int).Value = message.MessageSize;
                command.Parameters.Add("@attachmentSize", SqlDbType.Int).Value = message.AttachmentSize;
                using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (reader.Read())
                    {
                        message.MessageId = reader.GetInt64(0);
                        message.MessageDataId = reader.GetInt64(1);
                        message.CreatedDateTime = reader.GetDateTime(2);
                        message.ModifiedDateTime = message.CreatedDateTime;
                    }
                }
            }
            message.ExternalDeviceId = device.ExternalDeviceId;
            message.QueueTypeCode = queueTypeCode;
        }

        internal static IEnumerable<List<long>> Chunk(IList<long> ids)
        {
            for (var i = 0; i < ids.Count; i += MaxIdsPerCommand)
            {
                yield return ids.Skip(i).Take(MaxIdsPerCommand).ToList();
            }
        }

        private static string InList(int count)
        {
            return string.Join(",", Enumerable.Range(0, count).Select(i => "@id" + i));
        }

        private static void AddIds(SqlParameterCollection parameters, IList<long> ids)
        {
            for (var i = 0; i < ids.Count; i++)
            {
                parameters.Add("@id" + i, SqlDbType.BigInt).Value = ids[i];
            }
        }

        #endregion
    }
}
