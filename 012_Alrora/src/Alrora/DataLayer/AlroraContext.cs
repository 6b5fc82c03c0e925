/*
 * Entity Framework 6 context over a database-first model whose mapping comes from embedded
 * metadata resources; it exposes entity sets and wraps stored procedures through the underlying
 * ObjectContext. Two static fields hold the default entity and provider connection strings. The
 * static constructor fills them from InstallConfiguration through the
 * DefaultProviderConnectionString setter, and the parameterless constructor reads the entity one.
 * If that setup fails, the error is logged and the defaults stay unset until the setter runs
 * again. The string constructor uses its own provider string instead.
 */
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using System;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;

namespace Alrora.DataLayer
{
    /// <summary>
    /// Ties this context to AlroraContextConfiguration so its provider services, retry
    /// strategies and log formatter apply whenever the context is built.
    /// </summary>
    [DbConfigurationType(typeof(AlroraContextConfiguration))]
    public class AlroraContext : DbContext
    {
        private static readonly ILogger Logger = LogManager.GetLogger(nameof(AlroraContext));
        /// <summary>
        /// Process-wide defaults, written together only by the DefaultProviderConnectionString
        /// setter so the entity string always wraps the stored provider string; shared by every
        /// context built with the parameterless constructor.
        /// </summary>
        private static string m_DefaultEntityConnectionString;
        private static string m_DefaultProviderConnectionString;
        /// <summary>
        /// Set only by the string constructor and null for contexts built from the defaults, which
        /// ProviderConnectionString relies on to fall back.
        /// </summary>
        private readonly string m_ProviderConnectionString;
        private ObjectContext m_ObjectContext;

        /// <summary>
        /// The model comes from the embedded csdl, ssdl and msl resources named in
        /// GetEntityConnectionStringBuilder, so EF calls this only when a context would otherwise
        /// fall back to Code First; throwing stops a model from being inferred from the DbSet
        /// types.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<ApplicationServer> ApplicationServers { get; set; }
        public virtual DbSet<AssemblyFile> AssemblyFiles { get; set; }
        public virtual DbSet<Attachment> Attachments { get; set; }
        public virtual DbSet<ChangeTracking> ChangeTrackings { get; set; }
        public virtual DbSet<Channel> Channels { get; set; }
        public virtual DbSet<ChannelGroup> ChannelGroups { get; set; }
        public virtual DbSet<ChannelStateTypeCode> ChannelStateTypeCodes { get; set; }
        public virtual DbSet<CompressionTypeCode> CompressionTypeCodes { get; set; }
        public virtual DbSet<Configuration> Configurations { get; set; }
        public virtual DbSet<Device> Devices { get; set; }
        public virtual DbSet<EventHistory> EventHistories { get; set; }
        public virtual DbSet<EventSeverityType> EventSeverityTypes { get; set; }
        public virtual DbSet<Note> Notes { get; set; }
        public virtual DbSet<NugetRepository> NugetRepositories { get; set; }
        public virtual DbSet<Repository> Repositories { get; set; }

        public virtual DbSet<ChannelEventView> ChannelEventViews { get; set; }

        public virtual DbSet<ChannelStateView> ChannelStateViews { get; set; }

        public virtual DbSet<DeviceStateView> DeviceStateViews { get; set; }

        public virtual DbSet<ErrorsLast30Minutes> ErrorsLast30Minutes { get; set; }

        public virtual DbSet<Plugin> Plugins { get; set; }

        /// <summary>
        /// The untyped ExecuteFunction overload returns the affected-row count the command reports,
        /// not any rows the procedure selects.
        /// </summary>
        public virtual int DequeueMessages(Nullable<int> count, Nullable<short> deviceId)
        {
            // A null argument still yields a parameter, declared only by its CLR type, so the
            // procedure receives a typed database null rather than a missing parameter; every
            // wrapper below repeats this pattern.
            ObjectParameter countParameter = count.HasValue ?
                new ObjectParameter("count", count) :
                new ObjectParameter("count", typeof(int));

            ObjectParameter deviceIdParameter = deviceId.HasValue ?
                new ObjectParameter("deviceId", deviceId) :
                new ObjectParameter("deviceId", typeof(short));

            // The name must match a function import in the embedded conceptual model, or the call
            // fails at run time.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("DequeueMessages", countParameter, deviceIdParameter);
        }

        /// <summary>
        /// Returns one nullable int per row the procedure selects; the ObjectResult reads from an
        /// open data reader, so it can be enumerated only once and only while this context is
        /// alive.
        /// </summary>
        public virtual ObjectResult<Nullable<int>> PurgeMessages(Nullable<int> deviceId, string processingStatus, Nullable<int> olderThanXDays)
        {
            ObjectParameter deviceIdParameter = deviceId.HasValue ?
                new ObjectParameter("deviceId", deviceId) :
                new ObjectParameter("deviceId", typeof(int));

            ObjectParameter processingStatusParameter = processingStatus != null ?
                new ObjectParameter("processingStatus", processingStatus) :
                new ObjectParameter("processingStatus", typeof(string));

            ObjectParameter olderThanXDaysParameter = olderThanXDays.HasValue ?
                new ObjectParameter("olderThanXDays", olderThanXDays) :
                new ObjectParameter("olderThanXDays", typeof(int));

            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("PurgeMessages", deviceIdParameter, processingStatusParameter, olderThanXDaysParameter);
        }

        /// <summary>
        /// The list travels as one string parameter; how its items are split and matched is up to
        /// the procedure.
        /// </summary>
        public virtual ObjectResult<Nullable<int>> PurgeMessageList(Nullable<int> deviceId, string strList)
        {
            ObjectParameter deviceIdParameter = deviceId.HasValue ?
                new ObjectParameter("deviceId", deviceId) :
                new ObjectParameter("deviceId", typeof(int));

            ObjectParameter strListParameter = strList != null ?
                new ObjectParameter("strList", strList) :
                new ObjectParameter("strList", typeof(string));

            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("PurgeMessageList", deviceIdParameter, strListParameter);
        }

        /// <summary>
        /// Uses the untyped overload like DequeueMessages, so the result is an affected-row count;
        /// a null list or date bound is sent as a typed null.
        /// </summary>
        public virtual int GetMessageStatistics(string deviceIdList, Nullable<System.DateTime> startDateRange, Nullable<System.DateTime> endDateRange)
        {
            ObjectParameter deviceIdListParameter = deviceIdList != null ?
                new ObjectParameter("deviceIdList", deviceIdList) :
                new ObjectParameter("deviceIdList", typeof(string));

            ObjectParameter startDateRangeParameter = startDateRange.HasValue ?
                new ObjectParameter("startDateRange", startDateRange) :
                new ObjectParameter("startDateRange", typeof(System.DateTime));

            ObjectParameter endDateRangeParameter = endDateRange.HasValue ?
                new ObjectParameter("endDateRange", endDateRange) :
                new ObjectParameter("endDateRange", typeof(System.DateTime));

            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("GetMessageStatistics", deviceIdListParameter, startDateRangeParameter, endDateRangeParameter);
        }

        public virtual ObjectResult<Nullable<int>> TakeEntityStatisticsSnapshot(Nullable<bool> debug)
        {
            ObjectParameter debugParameter = debug.HasValue ?
                new ObjectParameter("debug", debug) :
                new ObjectParameter("debug", typeof(bool));

            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("TakeEntityStatisticsSnapshot", debugParameter);
        }

        public virtual ObjectResult<Nullable<int>> PurgeChannel(Nullable<System.Guid> channelKey)
        {
            ObjectParameter channelKeyParameter = channelKey.HasValue ?
                new ObjectParameter("channelKey", channelKey) :
                new ObjectParameter("channelKey", typeof(System.Guid));

            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("PurgeChannel", channelKeyParameter);
        }

        /// <summary>
        /// Builds seventeen parameters, one per argument, with the same null handling, and returns
        /// the affected-row count from the untyped overload.
        /// </summary>
        public virtual int QueueMessage(Nullable<short> deviceId, Nullable<System.Guid> correlationKey, string queueTypeCode, byte[] messageDataBytes,
            byte[] attachmentDataBytes, Nullable<bool> hasProcessingHistory, string messageIdentifier, string messageType, Nullable<System.DateTime> messageDateTime,
            string pluginClassName, Nullable<int> dataStorageFormat, string patientId, string examId, string keywords, string sourceURI, Nullable<int> messageSize,
            Nullable<int> attachmentSize)
        {
            ObjectParameter deviceIdParameter = deviceId.HasValue ?
                new ObjectParameter("deviceId", deviceId) :
                new ObjectParameter("deviceId", typeof(short));

            ObjectParameter correlationKeyParameter = correlationKey.HasValue ?
                new ObjectParameter("CorrelationKey", correlationKey) :
                new ObjectParameter("CorrelationKey", typeof(System.Guid));

            ObjectParameter queueTypeCodeParameter = queueTypeCode != null ?
                new ObjectParameter("queueTypeCode", queueTypeCode) :
                new ObjectParameter("queueTypeCode", typeof(string));

            ObjectParameter messageDataBytesParameter = messageDataBytes != null ?
                new ObjectParameter("messageDataBytes", messageDataBytes) :
                new ObjectParameter("messageDataBytes", typeof(byte[]));

            ObjectParameter attachmentDataBytesParameter = attachmentDataBytes != null ?
                new ObjectParameter("attachmentDataBytes", attachmentDataBytes) :
                new ObjectParameter("attachmentDataBytes", typeof(byte[]));

            ObjectParameter hasProcessingHistoryParameter = hasProcessingHistory.HasValue ?
                new ObjectParameter("hasProcessingHistory", hasProcessingHistory) :
                new ObjectParameter("hasProcessingHistory", typeof(bool));

            ObjectParameter messageIdentifierParameter = messageIdentifier != null ?
                new ObjectParameter("messageIdentifier", messageIdentifier) :
                new ObjectParameter("messageIdentifier", typeof(string));

            ObjectParameter messageTypeParameter = messageType != null ?
                new ObjectParameter("messageType", messageType) :
                new ObjectParameter("messageType", typeof(string));

            ObjectParameter messageDateTimeParameter = messageDateTime.HasValue ?
                new ObjectParameter("messageDateTime", messageDateTime) :
                new ObjectParameter("messageDateTime", typeof(System.DateTime));

            ObjectParameter pluginClassNameParameter = pluginClassName != null ?
                new ObjectParameter("pluginClassName", pluginClassName) :
                new ObjectParameter("pluginClassName", typeof(string));

            ObjectParameter dataStorageFormatParameter = dataStorageFormat.HasValue ?
                new ObjectParameter("dataStorageFormat", dataStorageFormat) :
                new ObjectParameter("dataStorageFormat", typeof(int));

            ObjectParameter patientIdParameter = patientId != null ?
                new ObjectParameter("patientId", patientId) :
                new ObjectParameter("patientId", typeof(string));

            ObjectParameter examIdParameter = examId != null ?
                new ObjectParameter("examId", examId) :
                new ObjectParameter("examId", typeof(string));

            ObjectParameter keywordsParameter = keywords != null ?
                new ObjectParameter("keywords", keywords) :
                new ObjectParameter("keywords", typeof(string));

            ObjectParameter sourceURIParameter = sourceURI != null ?
                new ObjectParameter("sourceURI", sourceURI) :
                new ObjectParameter("sourceURI", typeof(string));

            ObjectParameter messageSizeParameter = messageSize.HasValue ?
                new ObjectParameter("messageSize", messageSize) :
                new ObjectParameter("messageSize", typeof(int));

            ObjectParameter attachmentSizeParameter = attachmentSize.HasValue ?
                new ObjectParameter("attachmentSize", attachmentSize) :
                new ObjectParameter("attachmentSize", typeof(int));

            return ((IObjectContextAdapter) this).ObjectContext.ExecuteFunction("QueueMessage", deviceIdParameter, correlationKeyParameter, queueTypeCodeParameter, messageDataBytesParameter,
                attachmentDataBytesParameter, hasProcessingHistoryParameter, messageIdentifierParameter, messageTypeParameter, messageDateTimeParameter,
                pluginClassNameParameter, dataStorageFormatParameter, patientIdParameter, examIdParameter, keywordsParameter, sourceURIParameter, messageSizeParameter,
                attachmentSizeParameter);
        }

        /// <summary>
        /// Sends the history as a byte array parameter, or a byte[]-typed null, and returns the
        /// procedure's nullable int rows.
        /// </summary>
        public virtual ObjectResult<Nullable<int>> AddProcessingHistory(Nullable<int> messageId, byte[] processingHistoryBytes)
        {
            ObjectParameter messageIdParameter = messageId.HasValue ?
                new ObjectParameter("messageId", messageId) :
                new ObjectParameter("messageId", typeof(int));

            ObjectParameter processingHistoryBytesParameter = processingHistoryBytes != null ?
                new ObjectParameter("processingHistoryBytes", processingHistoryBytes) :
                new ObjectParameter("processingHistoryBytes", typeof(byte[]));

            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("AddProcessingHistory", messageIdParameter, processingHistoryBytesParameter);
        }

        /// <summary>
        /// Runs once, before the first use of the type. Catching matters here: an exception
        /// escaping a static constructor would make every later use of AlroraContext throw
        /// TypeInitializationException, whereas logging leaves the string constructor and a later
        /// reload usable.
        /// </summary>
        static AlroraContext()
        {
            try
            {
                SetConnectionStringFromInstallConfiguration();
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5122, "Could not obtain AlroraConnectionString from App.config. {0}", ex.GetExceptionChain(false));
            }
        }

        public static void SetConnectionStringFromInstallConfiguration()
        {
            // A missing InstallConfiguration instance and an account reporting itself unconfigured
            // are treated as the same failure.
            InstallConfiguration installConfig = Initializer.GetInstance<InstallConfiguration>();
            if (installConfig is null || !installConfig.AlroraDatabaseAccount.IsConfigured)
                throw new Exception("Alrora database account has not been properly configured. Please verify the username, password and DataSource have been configured properly.");

            // Assigning through the property setter updates both static defaults together. Any
            // Connect Timeout in the configured string is replaced, so Connect Timeout=15 becomes
            // Connect Timeout=60.
            DefaultProviderConnectionString = new SqlConnectionStringBuilder(installConfig.AlroraDatabaseAccount.ConnectionString)
            {
                // Override default connect timeout of 15 seconds with 60
                ConnectTimeout = 60
            }
            .ToString();
        }

        /// <summary>
        /// Caches the ObjectContext on first read; the stored-procedure wrappers cast through
        /// IObjectContextAdapter on each call instead.
        /// </summary>
        public ObjectContext ObjectContext => m_ObjectContext ?? (m_ObjectContext = ((IObjectContextAdapter)this).ObjectContext);

        /// <summary>
        /// Reads the static default entity string at construction, so a later change to the default
        /// affects only contexts created afterwards. With lazy loading and proxies off, entities
        /// are plain instances and related data loads only when a query asks for it.
        /// </summary>
        public AlroraContext() : base(m_DefaultEntityConnectionString)
        {
            Configuration.LazyLoadingEnabled = false;
            Configuration.ProxyCreationEnabled = false;

            // The log delegate is attached only when trace is enabled, so EF does no SQL logging
            // work otherwise; lines are formatted by the formatter AlroraContextConfiguration
            // registers.
            if (Logger.IsTraceEnabled)
                Database.Log = s => Logger.Trace(s);
        }

        /// <summary>
        /// Wraps the given provider string in the same embedded-metadata entity string and keeps
        /// the raw value for ProviderConnectionString; the static defaults are neither read nor
        /// changed.
        /// </summary>
        public AlroraContext(string providerConnectionString) : base(GetEntityConnectionStringBuilder(providerConnectionString).ToString())
        {
            m_ProviderConnectionString = providerConnectionString;
            Configuration.LazyLoadingEnabled = false;
            Configuration.ProxyCreationEnabled = false;

            if (Logger.IsTraceEnabled)
                Database.Log = s => Logger.Trace(s);
        }

        /// <summary>
        /// Combines the fixed metadata and SqlClient provider with the given string;
        /// Server=db;Database=app becomes metadata=...;provider=System.Data.SqlClient;provider
        /// connection string="Server=db;Database=app".
        /// </summary>
        internal static EntityConnectionStringBuilder GetEntityConnectionStringBuilder(string providerConnectionString)
        {
            return new EntityConnectionStringBuilder("metadata=res://Alrora.DataLayer/Model.csdl|res://Alrora.DataLayer/Model.ssdl|res://Alrora.DataLayer/Model.msl;provider=System.Data.SqlClient")
            {
                ProviderConnectionString = providerConnectionString
            };
        }

        /// <summary>
        /// The fallback is read on each call, so for a default-built context it can differ from the
        /// string the context opened with if the default has changed since.
        /// </summary>
        public string ProviderConnectionString => m_ProviderConnectionString ?? m_DefaultProviderConnectionString;

        public static string DefaultProviderConnectionString
        {
            get => m_DefaultProviderConnectionString;
            // One builder yields both stored values, so the provider string and the entity string
            // that embeds it stay in step.
            set
            {
                EntityConnectionStringBuilder entityConnectionStringBuilder = GetEntityConnectionStringBuilder(value);
                m_DefaultProviderConnectionString = entityConnectionStringBuilder.ProviderConnectionString;
                m_DefaultEntityConnectionString = entityConnectionStringBuilder.ToString();
            }
        }
    }
}
