/*
 * WCF duplex service contract. Only GetChannelsForRemoteAgentUiAsync lacks OperationContract;
 * every other method is a remote operation. CallbackContract lets the service call clients through
 * IClientCallback, so clients need a duplex-capable binding and an InstanceContext holding the
 * callback object. ServiceKnownType lets DataSet values be serialized wherever the contract
 * carries them. Because the interface inherits IExtensibleDataObject, implementers must also
 * supply its ExtensionData property. Operation names default to method names, so renaming a method
 * changes the wire contract that existing clients call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.License;
using Alrora.Queue.Entity;
using Alrora.Share.Entity;
using Alrora.Share.Statistics;

namespace Alrora.Share
{
	[ServiceContract(CallbackContract = typeof(IClientCallback))]
	[ServiceKnownType(typeof(DataSet))]
	public interface IChannelService : IExtensibleDataObject
	{
		#region Management Service

		//Security and Encryption
		[OperationContract]
		string GetEncryptionPublicKey();

		/// <summary>
		/// Channel save, list and get wrap their arguments in request and response types, so fields
		/// can be added to those types without changing these signatures.
		/// </summary>
		[OperationContract]
		SaveChannelResponse SaveChannel(SaveChannelRequest request);

		[OperationContract]
		GetChannelsResponse GetChannels(GetChannelsRequest request);

		[OperationContract]
		GetChannelResponse GetChannel(GetChannelRequest request);

		/// <summary>
		/// Restarts an application server of the cluster (routed to it).
		/// </summary>
		[OperationContract]
		void RestartApplicationServer(RestartAppServerRequest request);

		[OperationContract]
		ChannelDeleteResponse DeleteChannels(ChannelDeleteRequest request);

		[OperationContract]
		ChannelStartStopResponse StartStopChannels(ChannelStartStopRequest request);

		[OperationContract]
		ChannelLockResponse UpdateChannelLock(ChannelLockRequest request);

		/// <summary>
		/// Reuses StartStopDeviceRequest, the type IChannelManager.StartStopDevice takes, but
		/// returns nothing here.
		/// </summary>
		[OperationContract]
		void UpdateDevice(StartStopDeviceRequest request);

		[OperationContract]
		List<ApplicationServer> GetApplicationServers();

		[OperationContract]
		ApplicationServer AddApplicationServer(ApplicationServer node);

		[OperationContract]
		void DeleteApplicationServer(Guid applicationServerKey);

		[OperationContract]
		void UpdateApplicationServer(ApplicationServer node);

		[OperationContract]
		void SetActiveApplicationServer(Guid currentActiveAppServerKey, Guid newActiveAppServerKey);

		/// <summary>
		/// Takes a list of device keys to report on, while GetStatisticsSummary takes one nullable
		/// key; both are bounded by startDate and endDate.
		/// </summary>
		[OperationContract]
		IList<MessageStatisticHistory> GetStatistics(Guid deviceKey, DateTime startDate, DateTime endDate, IList<Guid> statsForDeviceKeys);

		[OperationContract]
		IList<MessageStatisticHistory> GetStatisticsSummary(Guid deviceKey, DateTime startDate, DateTime endDate, Guid? statsForDeviceKey);

		/// <summary>
		/// Returns a DataTable; the device key and both date bounds may each be passed as null.
		/// </summary>
		[OperationContract]
		DataTable GetStatistic(Guid repositoryKey, StatisticsType statisticsType, Guid? deviceKey, DateTime? minDateTime, DateTime? maxDateTime);

		#endregion Management Service

		#region Message Queue Service

		[OperationContract]
		void QueueMessage(Guid queueDeviceKey, Message message);

		[OperationContract]
		MessageQueryResponse QueryMessages(MessageQueryRequest query);

		[OperationContract]
		EventQueryResponse QueryEvents(EventQueryRequest query);

		[OperationContract]
		string GetEventData(int eventId);

		/// <summary>
		/// Fetches one message by device key and id. Message ids are long here and in every other
		/// message operation of this contract.
		/// </summary>
		[OperationContract]
		Message GetmessageDetail(Guid deviceKey, long messageId);

		[OperationContract]
		List<ProcessingHistory> GetProcessingHistories(Guid deviceKey, List<long> messageIds);

		[OperationContract]
		int ChangeMessageStatus(Guid deviceKey, IList<long> messages, QueueType status);

		/// <summary>
		/// Selects messages by their current status and a date window rather than by id, then moves
		/// them to toStatus. Either date may be null.
		/// </summary>
		[OperationContract]
		void BulkChangeMessageStatus(Guid deviceKey, QueueType fromStatus, DateTime? startDate, DateTime? endDate, QueueType toStatus);

		/// <summary>
		/// Purges by a list of statuses and an age in whole days, whereas PurgeMessageList removes
		/// explicit ids.
		/// </summary>
		[OperationContract]
		void PurgeMessages(Guid deviceKey, IList<QueueType> status, int olderThanXDays);

		[OperationContract]
		void PurgeMessageList(Guid deviceKey, IList<long> messageIds);

		/// <summary>
		/// Copies messages matched by a MessageQueryRequest, the same query type QueryMessages
		/// takes, into the destination queue.
		/// </summary>
		[OperationContract]
		void CopyQueueMessagesByQuery(Guid destinationQueueKey, MessageQueryRequest queryParameters);

		[OperationContract]
		void CopyQueueMessagesByMessageId(Guid sourceDeviceKey, IList<long> messageIds, Guid destinationDeviceKey);

		#endregion Message Queue Service

		#region Assembly Service

		[OperationContract]
		IList<Plugin> GetPlugins(string pluginNameOrNullForAll);

		[OperationContract]
		void ChangePluginVisibility(Guid pluginKey, bool visible);

		[OperationContract]
		void DeletePlugin(Guid pluginKey);

		/// <summary>
		/// The includeFileBytes flag recurs on GetAssemblyFiles and GetDeviceAssemblyFiles, so each
		/// of the three list calls can be asked for files with or without their bytes.
		/// </summary>
		[OperationContract]
		IList<AssemblyFile> GetPluginAssemblyFiles(Guid pluginKey, bool includeFileBytes);

		/// <summary>
		/// Takes AssemblyFile items, the same type the get calls return, and returns a list of
		/// Plugin.
		/// </summary>
		[OperationContract]
		IList<Plugin> ImportPlugins(IList<AssemblyFile> assemblies);

		[OperationContract]
		IList<AssemblyFile> GetAssemblyFiles(IList<string> assemblyNameStrings, bool includeFileBytes);

		[OperationContract]
		IList<Guid> GetDevicesReferencedByAssemblyName(string assemblyNameString);

		[OperationContract]
		IList<AssemblyFile> GetReferencedAssemblyFiles();

		//Notes
		[OperationContract]
		Note GetNote(Guid noteKey);

		[OperationContract]
		void SaveNote(Note note);

		[OperationContract]
		void DeleteNote(Guid noteKey);

		//Attachments
		[OperationContract]
		Attachment GetAttachment(Guid attachmentHashKey);

		/// <summary>
		/// Returns only a bool, so checking for an attachment transfers no Attachment data.
		/// </summary>
		[OperationContract]
		bool HasAttachment(Guid attachmentHashKey);

		[OperationContract]
		void SaveAttachment(Attachment attachment);

		//deviceattachments
		[OperationContract]
		void UpdateDeviceAttachments(Guid deviceKey, IList<Guid> attachmentKeys);

		[OperationContract]
		IList<Guid> GetDeviceAttachments(Guid deviceKey);

		[OperationContract]
		void SaveDeviceAssemblyFiles(Guid deviceKey, IList<AssemblyFile> assemblyFiles);

		[OperationContract]
		IList<AssemblyFile> GetDeviceAssemblyFiles(Guid deviceKey, bool includeFileBytes);

		#endregion Assembly Service

		//Database Connection Management
		[OperationContract]
		void TestDatabaseConnection(DatabaseConnectionParameters connectionParams);

		[OperationContract]
		void TestDatabaseConnectionWithAdminRole(DatabaseConnectionParameters connectionParams);

		//Database Query and Command Execution
		[Obsolete]
		[OperationContract]
		DataSet ExecuteQuerySQL(string sql, DatabaseConnectionParameters connectionParams);

		/// <summary>
		/// Both raw-SQL operations carry Obsolete, which only warns code compiling against this
		/// interface; OperationContract still exposes them to clients.
		/// </summary>
		[OperationContract]
		[Obsolete]
		int ExecuteNonQuerySQL(string sql, DatabaseConnectionParameters connectionParams);

		//Used to Download a Diagnostic dump for support staff to review
		[OperationContract]
		string GetDiagnosticInformation();

		/// <summary>
		/// Returns raw bytes, unlike GetDiagnosticInformation, which returns a string.
		/// </summary>
		[OperationContract]
		byte[] GetBugReportData();

		//Global Options
		[OperationContract]
		Configuration GetConfiguration(Guid configurationKey, string nameSpace);

		[OperationContract]
		void SaveConfiguration(Configuration configuration);

		//Mail Configuration and Sending E-mail
		[OperationContract]
		void SendEmail(EmailNotificationConfiguration emailConfig);

		/// <summary>
		/// Takes the same EventQueryRequest as QueryEvents, so the events cleared are selected by a
		/// query.
		/// </summary>
		[OperationContract]
		void ClearEvents(EventQueryRequest request);

		[OperationContract]
		void ClearLastError(Guid? channelKey);

		//Security and User Management
		[OperationContract]
		LoginInfo GetLoginInfo();

		//Channel Management
		[OperationContract]
		void RestartExecutionGroup(Guid executionGroupKey);

		[OperationContract]
		DatabaseOperationResponse RunDatabaseOperation(DatabaseOperationRequest request);

		[OperationContract]
		void LogClientEvents(IList<EventHistory> events);

		#region Database & Table Helpers

		/// <summary>
		/// Its filters are ContextItem values, the type GetDatabaseSchema returns. It takes an
		/// encrypted connection string where the next two calls take cn.
		/// </summary>
		[OperationContract]
		string GetDatabaseEDMX(string provider, string encryptedConnectionString, string modelName, IList<ContextItem> filters);

		[OperationContract]
		List<ContextItem> GetDatabaseSchema(string provider, string cn);

		[OperationContract]
		List<ColumnItem> GetTableColumns(string provider, string cn, string nameSpace, string itemName);

		#endregion Database & Table Helpers

		/// <summary>
		/// The whole file travels as one byte array in a single message, so the binding's message
		/// size limits bound it.
		/// </summary>
		[OperationContract]
		void SendFile(Guid deviceKey, string fileName, byte[] fileBytes, bool overwriteExisting);

		#region Change Tracking Methods

		[OperationContract]
		IList<ChangeTracking> GetChangeTrackingHistory(int count, Guid? groupKey, Guid? channelKey, int? pageId);

		/// <summary>
		/// Returns a pair of ChangeTracking values for changeTrackerId within one channel, with
		/// prev and next as separate flags.
		/// </summary>
		[OperationContract]
		Tuple<ChangeTracking, ChangeTracking> GetPrevAndNextChangeTrackingHistory(int changeTrackerId, Guid channelKey, bool prev, bool next);

		[OperationContract]
		ChangeTracking GetChangeTracking(int changeTrackingHistoryId);

		[OperationContract]
		void UpdateChangeTracking(ChangeTracking changeTracking);

		[OperationContract]
		void PurgeChangeTrackingHistory(Guid? groupKey, Guid? channelKey, DateTime fromDate);

		#endregion Change Tracking Methods

		#region Health Service Methods

		[OperationContract]
		LicenseInfo GetLicenseInfo();

		#endregion Health Service Methods

		[OperationContract]
		ClientRegisterResponse Register(ClientRegisterRequest request);

		#region Channel Sort Order Methods

		/// <summary>
		/// Maps each channel key to a sequence number. Dictionary keys are unique, so one call
		/// cannot give a channel two positions.
		/// </summary>
		[OperationContract]
		void SetChannelSequences(Dictionary<Guid, int> sequences);

		#endregion Channel Sort Order Methods

		#region Channel Group Methods

		[OperationContract]
		ChannelGroup GetGroup(Guid groupKey);

		[OperationContract]
		List<ChannelGroup> GetGroups();

		[OperationContract]
		List<ChannelGroup> GetGroupTabs(Guid groupKey);

		[OperationContract]
		MoveChannelsResponse AddChannelsToChannelGroup(MoveChannelsRequest request);

		[OperationContract]
		void AddChannelGroup(ChannelGroup channelGroup);

		[OperationContract]
		void DeleteChannelGroup(Guid channelGroupKey);

		[OperationContract]
		void UpdateChannelGroup(ChannelGroup channelGroup);

		#endregion Channel Group Methods

		#region Repository Methods

		[OperationContract]
		void UpdateRepository(Repository repository);

		#endregion Repository Methods

		#region Nuget Repository Methods

		[OperationContract]
		List<NugetRepository> GetNugetRepositories();

		[OperationContract]
		void AddNugetRepository(NugetRepository nugetRepository);

		[OperationContract]
		void DeleteNugetRepository(Guid nugetRepoKey);

		[OperationContract]
		void UpdateNugetRepository(NugetRepository nugetRepository);

		#endregion Nuget Repository Methods

		#region Repository Install Methods

		[OperationContract]
		byte[] GetOperationalStatus(long version);

		[OperationContract]
		List<Repository> GetDatabases();

		/// <summary>
		/// Takes a second connection string, elevatedCn, alongside the Repository.
		/// </summary>
		[OperationContract]
		void CreateOrAttachDatabase(Repository repository, string elevatedCn);

		[OperationContract]
		RepositoryInfo GetRepositoryInfo(Guid repositoryKey);

		[OperationContract]
		int GetRepositoryDefaultMessageRetentionInDays(Guid repositoryKey);

		[OperationContract]
		void UpdateRepositoryDefaultMessageRetentionInDays(Guid repositoryKey, int numberOfDays);

		/// <summary>
		/// The out parameter is returned to the caller in the same WCF reply as the day count.
		/// </summary>
		[OperationContract]
		int GetDeviceMessageRetentionInDays(Guid deviceKey, out bool isDefaultValue);

		/// <summary>
		/// Takes a nullable day count, unlike UpdateRepositoryDefaultMessageRetentionInDays, which
		/// requires one.
		/// </summary>
		[OperationContract]
		void UpdateDeviceMessageRetentionInDays(Guid deviceKey, int? numberOfDays);

		#endregion Repository Install Methods

		[OperationContract]
		string GetServiceUser();

		[OperationContract]
		EnterpriseOperationalStatus GetEnterpriseOperationalStatus();

		/// <summary>
		/// Same signatures as the two IChannelManager operations, so one DTO pair serves both
		/// contracts; the async variant is again a separately named operation.
		/// </summary>
		[OperationContract]
		InvokeMethodResponse InvokeDeviceMethod(InvokeMethodRequest request);

		[OperationContract]
		Task<InvokeMethodResponse> InvokeDeviceAsyncMethod(InvokeMethodRequest request);

		[OperationContract]
		string GetInstallConfiguration();

		/// <summary>
		/// For this Task-returning operation, WCF drops the Async suffix, so its wire name is
		/// GetAdoNetProviders.
		/// </summary>
		[OperationContract]
		Task<List<string>> GetAdoNetProvidersAsync();

		#region Remote Eldetor

		[OperationContract]
		List<RemoteEldetor> GetRemoteCxns();

		[OperationContract]
		void UpdateRemoteCxns(List<RemoteEldetor> remoteCxns);

		#endregion Remote Eldetor

		/// <summary>
		/// Non-generic Task, so the reply carries no data; its wire name is RouteMessage.
		/// </summary>
		[OperationContract]
		Task RouteMessageAsync(ExternalMessage message);

		/// <summary>
		/// Without OperationContract, WCF does not expose this method; it can only be called
		/// directly on an implementing object.
		/// </summary>
		Task<List<RemoteAgentChannelWrapper>> GetChannelsForRemoteAgentUiAsync();
	}
}
