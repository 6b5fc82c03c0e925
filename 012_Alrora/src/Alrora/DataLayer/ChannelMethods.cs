/*
 * Provides a single shared data-access object for channels, devices, channel groups, application
 * servers, notes, attachments, assembly files, change tracking, repositories and status polling,
 * using Entity Framework contexts plus raw SQL Server commands. Most methods open a short-lived
 * AlroraContext, query or save, and dispose it, so the returned entities outlive their context and
 * anything the caller needs is loaded up front with Include. Channel writes go through the private
 * AddChannel and UpdateChannel, which share one context when AddOrUpdateChannel chains them, and
 * an update queues a ChangeTracking row that holds the stored channel as it was before the edit.
 * Device status changes are buffered in memory under a lock and written in batches by a one-shot
 * timer that ShuttingDown stops from re-arming. Polling methods read state views filtered by
 * rowversion watermarks the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.License;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Provisioning;
using Alrora.Share.Statistics;
using Microsoft.Data.Extensions;

namespace Alrora.DataLayer
{
	/// <summary>
	/// Callers reach this class only through Instance, because the constructor is private; the
	/// device status buffer, the flush timer and the cached settings and SQL Server version are
	/// therefore shared by the whole process.
	/// </summary>
	public class ChannelMethods
	{
		/// <summary>
		/// Expression-bodied, so the provider is resolved again on every access instead of being
		/// cached; AddChannel checks it for null before reading LicenseInfo.
		/// </summary>
		private ILicenseInfoProvider m_LicenseInfoProvider => Initializer.TryGetInstance<ILicenseInfoProvider>();

		/// <summary>
		/// Selects every AssemblyFile column but puts null in place of CompressedFileBytes, so file
		/// lists can be read without pulling the file contents. GetDeviceAssemblyFilesNoData
		/// appends its joins and WHERE clause after the alias a, so the text must keep ending at
		/// the FROM clause.
		/// </summary>
		private const string m_AssemblyTableNullCompressedBytes = "SELECT a.AssemblyFileKey, a.Name, a.AssemblyVersion, a.AssemblyNameString, a.FileVersion, a.BuildDateTime, a.IsDevice, a.ProductName, a.CompanyName, a.Comments, a.CompressionTypeCode, null as CompressedFileBytes, a.CompressedSize, a.UncompressedSize, a.Rowversion, a.CreatedDateTime FROM AssemblyFile a";

		/// <summary>
		/// Used only by LockChannel, where it serializes lock attempts made through this process;
		/// it has no effect on other processes sharing the database.
		/// </summary>
		private readonly object m_Object = new object();

		/// <summary>
		/// NotSaved is an alias with Error's underlying value, so the two compare equal and a
		/// switch cannot give them separate cases.
		/// </summary>
		public enum AddOrUpdateChannelResult
		{
			Added,
			Updated,
			Error,
			NotSaved = Error,
			CanceledDueToExisting
		}

		#region ChannelAndDeviceEvents Class
		/// <summary>
		/// Holds the six result sets read by GetChannelAndDeviceStatistics, one list per SELECT in
		/// const_ChannelEventQuery; the setters are internal so only this assembly fills it.
		/// </summary>
		public class ChannelAndDeviceEvents
		{
			public List<ChannelStatistic> ChannelStatistics { get; internal set; }
			public List<DeviceStateInfo> DeviceOperationalStates { get; internal set; }
			public List<ChannelGroupState> ChannelGroupStates { get; internal set; }
			public List<ErrorsLast30Minutes> ErrorSummary { get; internal set; }
			public List<Guid> Repositories { get; internal set; }
			public List<ApplicationServerStatus> ApplicationServerStatuses { get; internal set; }
		}
		#endregion

		#region Instance Management

		/// <summary>
		/// The logger is named after the declaring type, found through reflection while the static
		/// fields are initialized.
		/// </summary>
		private static readonly ILogger Logger = Alrora.Share.Logger.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The single instance; every caller shares its buffers, timer and caches.
		/// </summary>
		public static readonly ChannelMethods Instance = new ChannelMethods();

		private ChannelMethods()
		{
			// Created disarmed, with due time and period both Infinite; UpdateDeviceStatus arms it
			// for one 2500 ms shot when a status changes, and each flush decides whether to arm it
			// again.
			m_UpdateDeviceStatusTimer = new Timer(OnUpdateDeviceStatusTimeout, null, Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Reads the static default held by AlroraContext, so a value set through
		/// SetDefaultProviderConnectionString is seen by every raw SqlConnection in this class that
		/// reads it afterwards.
		/// </summary>
		public string ProviderConnectionString { get { return AlroraContext.DefaultProviderConnectionString; } }

		public void SetDefaultProviderConnectionString(string providerString) 
		{
			AlroraContext.DefaultProviderConnectionString = providerString;
		}

		/// <summary>
		/// Loaded on first use by the EnterpriseSettings getter and kept for the life of the
		/// process; SaveEnterpriseSettings writes back this same object, so edits to its Item are
		/// what get saved.
		/// </summary>
		private Configuration<EnterpriseSettings> m_EnterpriseSettings;
		
		/// <summary>
		/// The first read loads the configuration and caches it; later reads return the cached Item
		/// without going back to the database.
		/// </summary>
		public EnterpriseSettings EnterpriseSettings
		{
			get
			{
				if (m_EnterpriseSettings == null)
				{
					m_EnterpriseSettings = GetEnterpriseSettings();
				}
				return m_EnterpriseSettings.Item;
			}
		}

		/// <summary>
		/// The factory lambda builds a new EnterpriseSettings whose GlobalDatabaseUserAccount is a
		/// non-null DatabaseAccountInfo; GetRepositoryInfo reads ConnectionString from that
		/// account.
		/// </summary>
		public Configuration<EnterpriseSettings> GetEnterpriseSettings()
		{
			return ConfigurationMethods.GetConfiguration(EnterpriseSettings.EnterpriseSettingsKey, "ELDETOR",
				() => new EnterpriseSettings { GlobalDatabaseUserAccount = new DatabaseAccountInfo() });
		}

		public void SaveEnterpriseSettings()
		{
			// Nothing has been loaded, and so nothing can have been edited, until the getter has
			// run at least once.
			if (m_EnterpriseSettings == null)
			{
				return;
			}
			ConfigurationMethods.SaveConfiguration(m_EnterpriseSettings);
		}

		/// <summary>
		/// Asks Entity Framework whether the database named by the context's connection exists,
		/// without creating it.
		/// </summary>
		public bool DatabaseExists()
		{
			using (var context = new AlroraContext())
			{
				return context.Database.Exists();
			}
		}

		/// <summary>
		/// Prepares a device for insertion under its channel: an unset ChannelKey inherits the
		/// channel's key, a key that names another channel throws, and both timestamps get the same
		/// instant. Example: device key empty and channel key K gives device key K; device key J
		/// with channel key K throws before anything is added to the context.
		/// </summary>
		private void InitDevice(Channel channel, Device device, DateTime dt)
		{
			if (device.ChannelKey == Guid.Empty && channel.ChannelKey != Guid.Empty) device.ChannelKey = channel.ChannelKey;
			if (device.ChannelKey != channel.ChannelKey)
			{
				throw new Exception(string.Format("Invalid ChannelKey {0}. It must be the same as the Channel the device belongs to ({1})", device.ChannelKey, channel.ChannelKey));
			}
			// Clearing the navigation means adding the channel does not also add a Plugin object
			// hanging off the device to the context as a new entity; PluginKey alone links the
			// device to its plugin.
			device.Plugin = null;
			device.ModifiedDateTime = dt;
			device.CreatedDateTime = dt;
		}
		#endregion

		#region GetChannel Methods

		/// <summary>
		/// Devices, their plugins, the group and the group's parent are loaded so the caller can
		/// walk them after the context is disposed. Deleted channels are filtered out, but deleted
		/// devices are kept in each channel's list.
		/// </summary>
		public List<Channel> GetChannelsWithGroupsAndTabs()
		{
			using (var context = new AlroraContext())
			{
				var channels = context.Channels
					.Include("Devices")
					.Include("Devices.Plugin")
					.Include(c => c.ChannelGroup)
					.Include(c => c.ChannelGroup.Parent)
					.Where(c => !c.IsDeleted).ToList();

				return channels;
			}
		}

		/// <summary>
		/// Counts rows of ChannelEventViews, not of Channels, matching both the application server
		/// key and the execution group key; deleted and disabled channels are excluded.
		/// </summary>
		public int GetChannelCount(Guid applicationServerKey, Guid executionGroupKey)
		{
			using (var context = new AlroraContext())
			{
				var enabledChannels = context.ChannelEventViews
					.Count(c => !c.IsDeleted && !c.IsDisabled && c.ApplicationServerKey == applicationServerKey
								&& c.ExecutionGroupKey == executionGroupKey);
				return enabledChannels;
			}
		}

		/// <summary>
		/// Null when no group has this execution group key. When several groups share it, the
		/// server of whichever matching group the database returns first is used, since the query
		/// has no ordering.
		/// </summary>
		public ApplicationServer GetAppServerByExecutionGroupKey(Guid executionGroupKey)
		{
			using (var context = new AlroraContext())
			{
				return context.ChannelGroups.Where(c => c.ExecutionGroupKey == executionGroupKey)
					.Select(c => c.ApplicationServer).FirstOrDefault();
			}
		}

		/// <summary>
		/// Null when the group key is unknown or the group has no server.
		/// </summary>
		public ApplicationServer GetAppServerByChannelGroupKey(Guid channelGroupKey)
		{
			using (var context = new AlroraContext())
			{
				return context.ChannelGroups.Where(c => c.ChannelGroupKey == channelGroupKey)
					.Select(c => c.ApplicationServer).FirstOrDefault();
			}
		}

		public ChannelGroup GetChannelGroupByChannelGroupKey(Guid channelGroupKey)
		{
			using (var context = new AlroraContext())
			{
				return context.ChannelGroups.FirstOrDefault(g => g.ChannelGroupKey == channelGroupKey);
			}
		}

		/// <summary>
		/// A row whose ChannelKey is Guid.Empty passes the filter whatever its requested state or
		/// its deleted and disabled flags, so BuildSystemChannel's channel is returned with the
		/// running channels of the matching server and execution group. Results come in Sequence
		/// order.
		/// </summary>
		public List<ChannelEventView> GetRunningChannels(Guid applicationServerKey, Guid executionGroupKey)
		{
			using (var context = new AlroraContext())
			{
				var runningChannels =
					context.ChannelEventViews.Where(c => (c.ChannelKey == Guid.Empty || (c.RequestedStateTypeCode == "Running" && !c.IsDeleted && !c.IsDisabled)) &&
					c.ApplicationServerKey == applicationServerKey && c.ExecutionGroupKey == executionGroupKey)
						   .OrderBy(c => c.Sequence)
						   .ToList();

				return runningChannels;
			}
		}

		/// <summary>
		/// Filters on the requested state, not the actual one, so a channel that was asked to stop
		/// but is still shutting down is included. The server and execution group keys are reached
		/// through the ChannelGroup navigation.
		/// </summary>
		public List<Channel> GetStoppedChannels(Guid applicationServerKey, Guid executionGroupKey)
		{
			using (var context = new AlroraContext())
			{
				var stoppedChannels =
					context.Channels.Include("Devices.Plugin").Include(c => c.Devices).Include(c => c.ChannelGroup)
						   .Where(c => c.RequestedStateTypeCode == "Stopped" && !c.IsDeleted && !c.IsDisabled &&
									   c.ChannelGroup.ApplicationServerKey == applicationServerKey && c.ChannelGroup.ExecutionGroupKey == executionGroupKey)
						   .OrderBy(c => c.Sequence)
						   .ToList();

				return stoppedChannels;
			}
		}

		/// <summary>
		/// Rewrites the channel's own device list in place: deleted devices are dropped and the
		/// rest sorted by Sequence. Null channels and null lists are ignored. Example: sequences 2,
		/// 0 (deleted) and 1 become 1, 2.
		/// </summary>
		public void OrderDevices(Channel channel)
		{
			if (channel == null || channel.Devices == null) return;

			// ToList copies the result first, because the query reads the same collection that is
			// cleared on the next line.
			var devices = (from d in channel.Devices
						   where !d.IsDeleted
						   orderby d.Sequence
						   select d).ToList();

			channel.Devices.Clear();
			channel.Devices.AddRange(devices);
		}

		/// <summary>
		/// Returns null for an unknown key and returns deleted channels as well; only their deleted
		/// devices are removed, by OrderDevices. includeAllRelationships decides just whether each
		/// device's Plugin is loaded.
		/// </summary>
		public Channel GetChannelAndDevices(Guid channelKey, bool includeAllRelationships = true)
		{
			using (var context = new AlroraContext())
			{
				var channel = includeAllRelationships
								  ? context.Channels.Include("ChannelGroup").Include("Devices")
										.Include("Devices.Plugin").FirstOrDefault(c => c.ChannelKey == channelKey)
								  : context.Channels.Include("ChannelGroup").Include("Devices")
										.FirstOrDefault(c => c.ChannelKey == channelKey);

				OrderDevices(channel);
				return channel;
			}
		}

		/// <summary>
		/// Unlike the single-channel lookups, this returns deleted channels and leaves each device
		/// list unfiltered and unordered.
		/// </summary>
		public List<Channel> GetAllChannelsAndDevices(bool includeAllRelationships = true)
		{
			using (var context = new AlroraContext())
			{
				return includeAllRelationships
							 ? context.Channels
								   .Include("Devices.Plugin")
								   .Include(c => c.ChannelGroup)
								   .Include(c => c.ChannelGroup.Parent)
								   .Include(c => c.Devices)
								   .ToList()
							 : context.Channels
								   .Include(c => c.ChannelGroup)
								   .Include(c => c.ChannelGroup.Parent)
								   .Include(c => c.Devices)
								   .ToList();
			}
		}

		/// <summary>
		/// Contains becomes a substring match on Name in the generated SQL; deleted channels are
		/// included and the group's Parent is not loaded.
		/// </summary>
		public List<Channel> GetAllChannelsAndDevices(string channelNameFilter)
		{
			using (var context = new AlroraContext())
			{
				return context.Channels
					.Include("Devices.Plugin")
					.Include(c => c.ChannelGroup)
					.Include(c => c.Devices)
					.Where(c => c.Name.Contains(channelNameFilter))
					.ToList();
			}
		}

		/// <summary>
		/// Finds the channel that owns the device, whether the channel is deleted or not; if the
		/// device itself is flagged deleted, OrderDevices removes it from the returned list.
		/// </summary>
		public Channel GetChannelAndDevicesByDeviceKey(Guid deviceKey, bool includeAllRelationships = true)
		{
			using (var context = new AlroraContext())
			{
				var channel = includeAllRelationships
								  ? context.Channels.Include("ChannelGroup").Include("Devices").Include("Devices.Plugin").FirstOrDefault(
									  c => c.Devices.Any(d => d.DeviceKey == deviceKey))
								  : context.Channels.Include("ChannelGroup").Include("Devices").FirstOrDefault(
									  c => c.Devices.Any(d => d.DeviceKey == deviceKey));
				OrderDevices(channel);
				return channel;
			}
		}

		/// <summary>
		/// Get-or-create: an existing channel with the key is returned as it is, whatever name and
		/// device types are passed. Otherwise one device is built per type, its Sequence equal to
		/// the type's index in deviceTypes, and the channel is inserted through the private
		/// AddChannel.
		/// </summary>
		public Channel CreateChannel(Guid key, string name, params Type[] deviceTypes)
		{
			var channel = GetChannelAndDevices(key);
			if (channel == null)
			{
				channel = new Channel { ChannelKey = key, Name = name };
				for (var i = 0; i < deviceTypes.Length; i++)
				{
					// Builds the plugin description from the type, then GetOrCreatePlugin supplies
					// the stored plugin whose PluginKey the device references.
					var plugin = Plugin.GetPlugin(deviceTypes[i]);
					plugin = PluginMethods.Instance.GetOrCreatePlugin(plugin);
					// Example: types T0 and T1 give devices with Sequence 0 and 1, each with a
					// fresh DeviceKey; ChannelKey is filled by InitDevice during the add.
					var device = new Device { DeviceKey = Guid.NewGuid(), Sequence = i, PluginKey = plugin.PluginKey };
					channel.Devices.Add(device);
				}
				using (var context = new AlroraContext())
				{
					AddChannel(context, channel);
				}
				// Reloads from the database so the caller gets the stored channel with group,
				// plugins and ordered devices instead of the in-memory graph; if nothing was
				// stored, this returns null.
				channel = GetChannelAndDevices(key);
			}
			return channel;
		}
		#endregion GetChannel Methods

		#region AddChannel Methods

		/// <summary>
		/// Passes on the private overload's result: -1 when the Lite edition refuses the channel, 0
		/// when the key already exists, otherwise the number of rows SaveChanges wrote.
		/// </summary>
		public int AddChannel(Channel channel)
		{
			using (var context = new AlroraContext())
			{
				return AddChannel(context, channel);
			}
		}

		/// <summary>
		/// Inserts a new channel and its devices in the given context. Callers tell the outcomes
		/// apart by the return value, and on refusal LastError on the channel explains why.
		/// </summary>
		private int AddChannel(AlroraContext context, Channel channel)
		{
			// Enforce the channel limit on the Lite edition
			if (m_LicenseInfoProvider != null && m_LicenseInfoProvider.LicenseInfo.Product == ProductType.Lite)
			{
				// Counts the undeleted channels already stored, before this one is added; on
				// refusal the reason goes into channel.LastError and AddOrUpdateChannel maps the
				// -1 to Error.
				var enabledChannels = context.Channels.Count(c => !c.IsDeleted);
				if (enabledChannels > 5)
				{
					channel.LastError = "You can only have a maximum of 5 channels on Alrora Lite.";

					return -1;
				}
			}

			// One timestamp is shared by the channel and every one of its devices.
			var dt = DateTime.UtcNow;

			//check if this channel already exists
			if (context.Channels.Include(c => c.Devices).FirstOrDefault(c => c.ChannelKey == channel.ChannelKey) != null) return 0;

			// Reached only for a key not yet stored; an existing row, deleted or not, made the
			// method return 0 above. New channels start stopped in both requested and actual
			// state, whatever the caller set.
			channel.RequestedState = ChannelState.Stopped;
			channel.ActualState = ChannelState.Stopped;
			channel.CreatedDateTime = dt;
			channel.ModifiedDateTime = dt;

			//initialize devices
			channel.Devices.ForEach(d => InitDevice(channel, d, dt));

			// InitDevice has already run for every device, so a device whose ChannelKey names
			// another channel has thrown before the graph reaches the context.
			context.Channels.Add(channel);

			// The count covers the channel row plus each device row inserted, so it is at least
			// one when the insert succeeds.
			return context.SaveChanges();
		}
		#endregion AddChannel Methods

		#region DeleteChannel

		/// <summary>
		/// Soft delete: the row stays with IsDeleted set and ModifiedDateTime stamped. Returns null
		/// for an unknown key; a channel that is already deleted is flagged again and returned.
		/// </summary>
		public Channel DeleteChannel(Guid channelKey)
		{
			using (var context = new AlroraContext())
			{
				var channel = context.Channels.FirstOrDefault(c => c.ChannelKey == channelKey);
				if (channel == null)
				{
					return null;
				}

				// Only a channel that is requested to run and has not actually stopped is refused,
				// with an exception naming it.
				if (channel.RequestedState == ChannelState.Running && channel.ActualState != ChannelState.Stopped)
				{
					throw new Exception(string.Format(
						"Channel {0} cannot be purged because it is running. Please stop the channel and try the operation again.", channel.Name));
				}

				//give the channel a second to really stop
				if (channel.ActualState != ChannelState.Stopped)
				{
					// Blocks the calling thread for that second; this branch runs when the channel
					// is requested to stop but its stored actual state is not yet Stopped.
					Thread.Sleep(1000);
				}

				channel.ModifiedDateTime = DateTime.UtcNow;
				channel.IsDeleted = true;

				context.SaveChanges();

				return channel;
			}
		}
		#endregion DeleteChannel

		#region UpdateChannel
		/// <summary>
		/// Tries an insert first and, when the key already exists and canUpdate allows it, updates
		/// in the same context. Example: AddChannel returning 0 with canUpdate false sets LastError
		/// and returns Error; 0 with canUpdate true updates and returns Updated; any positive count
		/// returns Added. dbChannel is the passed channel except after an update, when it is the
		/// database copy tracked by the now disposed context.
		/// </summary>
		public AddOrUpdateChannelResult AddOrUpdateChannel(Channel channel, string user, bool canUpdate, HashSet<Guid> devicesToSkipDuringUpdate, out Channel dbChannel)
		{
			using (var context = new AlroraContext())
			{
				dbChannel = channel;
				var result = AddChannel(context, channel);
				if (result == -1)
				{
					// The Lite-edition refusal has already written its reason to LastError in
					// AddChannel.
					return AddOrUpdateChannelResult.Error;
				}

				if (result == 0 && !canUpdate)
				{
					dbChannel.LastError = string.Format("Cannot add channel. Channel with key {0} already exists", dbChannel.ChannelKey);
					return AddOrUpdateChannelResult.Error;
				}

				if (result > 0)
				{
					dbChannel = channel;
					return AddOrUpdateChannelResult.Added;
				}

				// Runs in the same context that AddChannel queried, so the stored channel it read
				// is already tracked and the update query resolves to that same instance.
				UpdateChannel(context, channel, user, devicesToSkipDuringUpdate, out dbChannel);
				return AddOrUpdateChannelResult.Updated;
			}
		}

		/// <summary>
		/// Convenience overload that throws away the database copy returned through dbChannel.
		/// </summary>
		public int UpdateChannel(Channel channel, string user, HashSet<Guid> devicesToSkipDuringUpdate = null)
		{
			Channel dbChannel;
			return UpdateChannel(channel, user, devicesToSkipDuringUpdate, out dbChannel);
		}

		/// <summary>
		/// Opens its own context; the dbChannel handed back belongs to that context, which is
		/// disposed before the caller sees it.
		/// </summary>
		public int UpdateChannel(Channel channel, string user, HashSet<Guid> devicesToSkipDuringUpdate, out Channel dbChannel)
		{
			using (var context = new AlroraContext())
			{
				return UpdateChannel(context, channel, user, devicesToSkipDuringUpdate, out dbChannel);
			}
		}

		/// <summary>
		/// Copies an edited channel onto its stored row. Stored devices absent from the edit are
		/// soft-deleted, new or changed devices are merged through Device.UpdateFrom, and when
		/// device configuration changed ConfigurationVersion is bumped and a ChangeTracking record
		/// is queued. Devices whose keys are in devicesToSkipDuringUpdate are neither deleted nor
		/// updated. The returned count leaves out the ChangeTracking row.
		/// </summary>
		private int UpdateChannel(AlroraContext context, Channel channel, string user, HashSet<Guid> devicesToSkipDuringUpdate, out Channel dbChannel)
		{
			var dt = DateTime.UtcNow;
			// Devices and ChannelGroup are loaded so the device comparison below works on the full
			// stored list, not just the part already in the context.
			dbChannel = context.Channels.Include(c => c.Devices).Include(c => c.ChannelGroup).FirstOrDefault(c => c.ChannelKey == channel.ChannelKey);
			if (dbChannel == null)
			{
				throw new Exception(string.Format("Cannot update channel {0} because it cannot be found in the database.", channel));
			}

			// An edit may not move a channel from live to deleted; DeleteChannel does that.
			// Restoring a deleted channel, stored deleted and edit not, passes this check.
			if (channel.IsDeleted && !dbChannel.IsDeleted)
			{
				throw new Exception(string.Format("Channel '{0}' cannot delete a channel using the UpdateChannel method. Please use DeleteChannel instead.", channel));
			}

			// The snapshot is taken before any field is copied, so the record holds the
			// configuration as it was. It is null if building it failed, and then no record is
			// written.
			var configChange = GetChannelToChangeTracking(context, dbChannel, channel, user);
			
			var configChanged = !dbChannel.IsDeleted && channel.IsDeleted;

			//delete devices
			foreach (var d in (from d in dbChannel.Devices where !d.IsDeleted select d).Except(channel.Devices, new DeviceComparer()).ToList())
			{
				// Except with DeviceComparer compares DeviceKey only, so every stored, undeleted
				// device whose key is missing from the edit lands here. Example: stored A, B, C
				// and edit A, C soft-deletes B unless B's key is in the skip set.
				if (devicesToSkipDuringUpdate == null || !devicesToSkipDuringUpdate.Contains(d.DeviceKey))
				{
					d.IsDeleted = true;
					configChanged = true;
				}
			}

			//update devices
			foreach (var device in devicesToSkipDuringUpdate == null
									   ? channel.Devices.ToList()
									   : channel.Devices.Where(d => !devicesToSkipDuringUpdate.Contains(d.DeviceKey)).ToList())
			{
				// Skipped devices were filtered out of the edit just above, so their stored rows
				// are left exactly as they are; each remaining device is matched to its stored row
				// by key.
				var dbDevice = dbChannel.Devices.FirstOrDefault(d => d.DeviceKey == device.DeviceKey);
				// An edited device without a stored row is created, unless it is itself deleted or
				// the whole channel is being deleted, in which case it is simply ignored.
				if (dbDevice == null)
				{
					if (device.IsDeleted || channel.IsDeleted)
					{
						continue;
					}

					// Only the key is set here; UpdateFrom below copies the remaining values from
					// the edited device.
					dbDevice = new Device { DeviceKey = device.DeviceKey };
					dbChannel.Devices.Add(dbDevice);
					configChanged = true;
				}

				// UpdateFrom reports whether anything differed; a changed device also has its
				// Status reset to null and ModifiedDateTime stamped.
				if (dbDevice.UpdateFrom(device, dt))
				{
					dbDevice.Status = null;
					dbDevice.ModifiedDateTime = dt;
					configChanged = true;
				}
			}

			// Renaming, re-describing, disabling or regrouping alone neither bumps
			// ConfigurationVersion nor writes a change record; device deletions, additions and
			// device changes do.
			if (configChanged)
			{
				dbChannel.ConfigurationVersion++;
				dbChannel.ConfigurationModifiedDateTime = dt;
				if (configChange != null)
				{
					context.ChangeTrackings.Add(configChange);
				}
			}

			// Channel-level fields are copied unconditionally after the device pass, whether or
			// not the configuration changed.
			dbChannel.Name = channel.Name;
			dbChannel.Description = channel.Description;
			dbChannel.Flags = channel.Flags;
			dbChannel.IsDisabled = channel.IsDisabled;
			if (dbChannel.IsDeleted && dbChannel.ChannelGroupKey != channel.ChannelGroupKey)
			{
				dbChannel.ChannelGroupKey = channel.ChannelGroupKey;
				context.Entry(dbChannel).Reference(c => c.ChannelGroup).Load();
			}
			dbChannel.IsDeleted = channel.IsDeleted;
			// Saving through this method always releases the edit lock taken by LockChannel.
			dbChannel.LockUser = string.Empty;
			dbChannel.LockDateTime = null;
			dbChannel.ModifiedDateTime = dt;

			// DetectChanges computes the pending state now, so any Plugin entity pulled in through
			// a device navigation shows as Added, Modified or Deleted and can be detached; without
			// this step SaveChanges would also write plugin rows.
			context.ObjectContext.DetectChanges();
			foreach (var plugin in context.ObjectContext.ObjectStateManager
									  .GetObjectStateEntries(EntityState.Added | EntityState.Modified | EntityState.Deleted).Where(e => e.Entity is Plugin))
			{
				plugin.ChangeState(EntityState.Detached);
			}

			// The summary is built before saving, while entries still carry their pending states;
			// after a successful SaveChanges they would all be Unchanged.
			if(Logger.IsDebugEnabled)
			{
				LogChanges(user, context, channel);
			}

			try
			{
				var nRows = context.SaveChanges();
				// ChangeTrackings.Local holds the queued record, which SaveChanges has just
				// inserted and counted. Example: one channel row and two device rows changed plus
				// the record gives 4, reported as 3.
				if (context.ChangeTrackings.Local.Any() && nRows > 0)
				{
					// Subtraction because the configuration changes don't need to be row changes
					nRows--;
				}
				return nRows;
			}
			catch (Exception)
			{
				// On failure the summary is written whatever the debug setting, before the
				// exception is rethrown; the entries still hold their pending states because the
				// save did not complete.
				LogChanges(user, context, channel);
				throw;
			}
		}

		/// <summary>
		/// Summarizes every pending entry except ChangeTracking rows, then writes the summary to
		/// the debug log and as an audit event for the user. Any error while summarizing is logged
		/// under its own event id and swallowed, so logging never aborts the update that called it.
		/// </summary>
		private void LogChanges(string user, AlroraContext context, Channel channel)
		{
			try
			{
				// GetObjectType maps proxy types back to their entity type, so ChangeTracking
				// proxies are excluded as well.
				var changes = context.ObjectContext.ObjectStateManager.GetObjectStateEntries(EntityState.Added | EntityState.Modified | EntityState.Deleted)
					.Where(i => i.Entity != null && ObjectContext.GetObjectType(i.Entity.GetType()) != typeof(ChangeTracking))
					.ToList();

				var summary = string.Format("Channel {0} Updated {1}", channel.Name, changes.SummarizeChanges(false, "Name"));
				
				Logger.Debug(string.Format("{0} - {1}", user, summary));
				Logger.Audit(user, string.Empty, EventSeverity.Info, summary);
			}
			catch (Exception e)
			{
				Logger.ErrorFormat((int)EventId.ChannelChangeSummaryFailed, "Error summarizing Update Channel Changes {0}", e.GetExceptionChain(false));
			}			
		}
		#endregion UpdateChannel

		#region ApplicationServer

		public ApplicationServer GetApplicationServer(Guid appServerKey)
		{
			using (var context = new AlroraContext())
			{
				return context.ApplicationServers.FirstOrDefault(a => a.ApplicationServerKey == appServerKey);
			}
		}

		public List<ApplicationServer> GetApplicationServers()
		{
			using (var context = new AlroraContext())
			{
				return context.ApplicationServers.ToList();
			}
		}

		/// <summary>
		/// Projects only the listed scalar columns, so wide columns such as MachineStatistics are
		/// never read, then copies them into new ApplicationServer objects that no context tracks;
		/// all other properties keep their defaults.
		/// </summary>
		public List<ApplicationServer> GetApplicationServersForInstaller()
		{
			using (var context = new AlroraContext())
			{
				var result = new List<ApplicationServer>();
				foreach (var server in context.ApplicationServers
					.Select(a => new {a.ApplicationServerKey, a.AlroraVersion, a.MachineName, a.Description, a.ClusterKey, a.IsDisabled, a.ModifiedDateTime, a.CreatedDateTime }))
				{
					result.Add(new ApplicationServer {ApplicationServerKey = server.ApplicationServerKey, AlroraVersion = server.AlroraVersion, MachineName = server.MachineName, Description = server.Description, ClusterKey = server.ClusterKey, IsDisabled = server.IsDisabled, ModifiedDateTime = server.ModifiedDateTime, CreatedDateTime = server.CreatedDateTime});
				}
				return result;
			}
		}

		/// <summary>
		/// Rejects an empty key before touching the database. The passed object itself is inserted
		/// and returned with CreatedDateTime set; ModifiedDateTime keeps whatever the caller gave
		/// it.
		/// </summary>
		public ApplicationServer AddApplicationServer(ApplicationServer node)
		{
			if (node.ApplicationServerKey == Guid.Empty)
				throw new Exception(string.Format("Cannot add an ApplicationServer. ApplicationServerKey is set to Guid.Empty."));

			using (var context = new AlroraContext())
			{
				node.CreatedDateTime = DateTime.UtcNow;
				context.ApplicationServers.Add(node);
				context.SaveChanges();
			}
			return node;
		}

		public void UpdateClusterHeartBeat(Guid applicationServerKey)
		{
			using (var context = new AlroraContext())
			{
				// SYSUTCDATETIME uses the database server's clock, so heartbeats written from
				// different machines are compared on one clock.
				context.Database.ExecuteSqlCommand("UPDATE ApplicationServer set LastHeartBeatDateTime = SYSUTCDATETIME() where ApplicationServerKey={0}", applicationServerKey);
			}
		}

		/// <summary>
		/// Hard delete, unlike channels and groups. Returns null for an unknown key and throws for
		/// an empty one.
		/// </summary>
		public ApplicationServer DeleteApplicationServer(Guid applicationServerKey)
		{
			if(applicationServerKey == Guid.Empty)
			{
				throw new Exception("Cannot delete ApplicationServer with ApplicationServerKey = Guid.Empty.");
			}
			using (var context = new AlroraContext())
			{
				var result = context.ApplicationServers.FirstOrDefault(n => n.ApplicationServerKey == applicationServerKey);

				if (result != null)
				{				
					context.ApplicationServers.Remove(result);
					context.SaveChanges();
				}
				return result;
			}
		}

		/// <summary>
		/// Returns true only when a row with the key exists; ServiceUser and both time columns are
		/// written in one statement.
		/// </summary>
		public bool UpdateApplicationServerLastStartedDateTime(Guid applicationServerKey, string serviceUser)
		{
			using (var context = new AlroraContext())
			{
				return context.Database.ExecuteSqlCommand(
					"UPDATE ApplicationServer SET ServiceUser={0}, LastHeartBeatDateTime = SYSUTCDATETIME(), LastStartedDateTime = SYSUTCDATETIME() where ApplicationServerKey = {1}",
					serviceUser, applicationServerKey) > 0;
			}
		}

		public void UpdateApplicationServerLastHeartBeatDateTime(Guid applicationServerKey, byte[] statisticsInformation)
		{
			// The SQL text depends on whether statistics were supplied, so an existing
			// MachineStatistics value is kept when none is. Both arguments are passed either way,
			// keeping {0} for the key in both texts.
			var sql = statisticsInformation != null
						? "UPDATE ApplicationServer SET LastHeartBeatDateTime = SYSUTCDATETIME(), MachineStatistics = {1} where ApplicationServerKey = {0}"
						: "UPDATE ApplicationServer SET LastHeartBeatDateTime = SYSUTCDATETIME() where ApplicationServerKey = {0}";
			using (var context = new AlroraContext())
			{
				context.Database.ExecuteSqlCommand(sql, applicationServerKey, statisticsInformation);
			}
		}

		/// <summary>
		/// This method does 3 things.
		/// 1. gets the application server that is passed in.
		/// 2. updates the app server short name, port and version if they have changed.
		/// 3. if the appserver passed in doesn't exist, it will create one and return it
		/// </summary>
		/// <param name="servicePort">The port the service listens on</param>
		public ApplicationServer RegisterApplicationServer(Guid applicationServerKey, int servicePort, bool isStarting)
		{
			// One timestamp for the new row's CreatedDateTime and for ModifiedDateTime when
			// anything changes.
			var dt = DateTime.UtcNow;
			// The physical NetBIOS name of this machine, compared case-insensitively with the
			// stored MachineName below.
			var machineName = License.UnsafeNativeMethods.GetComputerName(License.UnsafeNativeMethods.ComputerNameFormat.ComputerNamePhysicalNetBIOS);
			using (var context = new AlroraContext())
			{
				// Only done while starting, before the lookups below, so the row can then be found
				// under the real key.
				if (isStarting)
				{
					// If this is the first time the service has been run, the application server key will be set to
					// Guid.Empty because the installer was transactional and didn't know which Appserver it would be working with.
					context.Database.ExecuteSqlCommand("UPDATE ApplicationServer SET ApplicationServerKey = {0} WHERE ApplicationServerKey = CAST(0x0 as uniqueidentifier)",
						applicationServerKey);
				}
				// Read before any new row is added, so a new server joins the cluster of an
				// existing one, while the very first server becomes its own cluster, with
				// ClusterKey equal to its own key. FirstOrDefault has no ordering, so with several
				// clusters the database decides which one a new server joins.
				var firstAppServer = context.ApplicationServers.FirstOrDefault();
				// Set when a row is created or when the machine name, port or version changes;
				// only then are ModifiedDateTime stamped and the context saved.
				var isNew = false;
				var appServer = context.ApplicationServers.FirstOrDefault(a => a.ApplicationServerKey == applicationServerKey);
				if (appServer == null)
				{
					Logger.WarnFormat((int)EventId.ApplicationServerCreated, "Creating record for ApplicationServer {0}, {1}.", applicationServerKey, machineName);
					// ServiceUser records the domain and user this process runs as; MachineName,
					// ServicePort and AlroraVersion are left unset, so the comparisons below fill
					// them and mark the row for saving.
					appServer = new ApplicationServer
									  {
										  ApplicationServerKey = applicationServerKey,
										  ClusterKey = firstAppServer == null ? applicationServerKey : firstAppServer.ClusterKey,
										  Description = "Auto-created during server startup",
										  CreatedDateTime = dt,
										  ServiceUser = Environment.UserDomainName + @"\" + Environment.UserName
									  };
					context.ApplicationServers.Add(appServer);
					isNew = true;
				}

				// Example: stored name host01 against current HOST01 compares equal and nothing is
				// written; a different name is logged and replaced.
				if (string.Compare(appServer.MachineName, machineName, StringComparison.OrdinalIgnoreCase) != 0)
				{
					Logger.WarnFormat((int)EventId.ApplicationServerMachineNameChanged, "MachineName for ApplicationServer {0} changing from '{1}' to '{2}'.", applicationServerKey, appServer.MachineName, machineName);
					appServer.MachineName = machineName;
					isNew = true;
				}

				if (appServer.ServicePort != servicePort)
				{
					appServer.ServicePort = servicePort;
					isNew = true;
				}

				if (appServer.AlroraVersion != SystemInformation.AlroraVersion)
				{
					appServer.AlroraVersion = SystemInformation.AlroraVersion;
					isNew = true;
				}

				// An unchanged existing server is returned without any write.
				if (isNew)
				{
					appServer.ModifiedDateTime = dt;
					context.SaveChanges();
				}
				return appServer;
			}
		}
		#endregion

		#region Cluster Methods

		/// <summary>
		/// Returns the distinct execution group keys of all undeleted groups whose server belongs
		/// to this server's cluster, so every member of a cluster sees the same set. With
		/// takeOwnership the server is first marked as owner, which throws if it is missing or
		/// disabled.
		/// </summary>
		public List<Guid> GetManagedExecutionGroups(ApplicationServer appServer, bool takeOwnership)
		{
			using (var context = new AlroraContext())
			{
				if (takeOwnership)
				{
					SetActiveApplicationServer(context, appServer.ApplicationServerKey);
				}

				return
					context.ChannelGroups.Where(c => c.ApplicationServer.ClusterKey == appServer.ClusterKey && !c.IsDeleted)
					   .Select(c => c.ExecutionGroupKey).Distinct().ToList();
			}
		}

		/// <summary>
		/// Resets only the actual state, never the requested one, of channels in groups assigned to
		/// the server; with an execution group key the reset is limited to that group. Rows already
		/// Stopped are not written.
		/// </summary>
		public void SetChannelStateToStopped(Guid applicationServerKey, Guid? executionGroupKey)
		{
			using (var context = new AlroraContext())
			{
				if(executionGroupKey.HasValue)
				{
					context.Database.ExecuteSqlCommand(
						@"UPDATE c SET c.ActualStateTypeCode = 'Stopped' FROM Channel c JOIN ChannelGroup g on g.ChannelGroupKey = c.ChannelGroupKey
WHERE c.ActualStateTypeCode != 'Stopped' AND g.ApplicationServerKey = {0} AND g.ExecutionGroupKey = {1}",
						applicationServerKey, executionGroupKey.Value);
				}
				else
				{
                    context.Database.ExecuteSqlCommand(
						@"UPDATE c SET c.ActualStateTypeCode = 'Stopped' FROM Channel c JOIN ChannelGroup g on g.ChannelGroupKey = c.ChannelGroupKey
WHERE c.ActualStateTypeCode != 'Stopped' AND g.ApplicationServerKey = {0}",
						applicationServerKey);
				}
			}
		}

		/// <summary>
		/// Every group sharing the execution group key receives the same text.
		/// </summary>
		public void UpdateProcessInfo(Guid executionGroupKey, string text)
		{
			using (var context = new AlroraContext())
			{
                context.Database.ExecuteSqlCommand("UPDATE ChannelGroup SET ProcessInfo = {0} where ExecutionGroupKey = {1}", text, executionGroupKey);
			}
		}

		/// <summary>
		/// Marks the server as cluster owner and stamps the time, saving through the caller's
		/// context. A server already marked as owner is left untouched, so LastTimeOwnershipTaken
		/// keeps the time of the first take-over.
		/// </summary>
		private void SetActiveApplicationServer(AlroraContext context, Guid applicationServerKey)
		{
			var server = context.ApplicationServers.FirstOrDefault(a => a.ApplicationServerKey == applicationServerKey);
			if (server == null)
			{
				throw new Exception(string.Format("Application Server '{0}' does not exist.", applicationServerKey));
			}
			if (server.IsDisabled)
			{
				throw new Exception(string.Format("Application Server '{0}' cannot take ownership of cluster because it is disabled.", 
					applicationServerKey));
			}

			if (server.IsOwner) return;

			server.IsOwner = true;
			server.LastTimeOwnershipTaken = DateTime.UtcNow;
			context.SaveChanges();
		}

		public ApplicationServer UpdateApplicationServer(ApplicationServer node)
		{
			using (var context = new AlroraContext())
			{
				var dbServer = context.ApplicationServers.FirstOrDefault(n => n.ApplicationServerKey == node.ApplicationServerKey);
				if(dbServer == null)
				{
					throw new Exception(string.Format("Could not update ApplicationServer {0} because it does not exist.", node.ApplicationServerKey));
				}
				// Moving a server to another cluster clears its ownership flag; it must take
				// ownership again through GetManagedExecutionGroups.
				if(dbServer.ClusterKey != node.ClusterKey)
				{
					dbServer.IsOwner = false;
					dbServer.ClusterKey = node.ClusterKey;
				}
				dbServer.MachineName = node.MachineName;
				dbServer.Description = node.Description;
				dbServer.Note = node.Note;
				dbServer.IsDisabled = node.IsDisabled;
				// Entries runs change detection; dbServer is the only tracked ApplicationServer,
				// so this is true when none of the copied values differed, and null is returned
				// without saving or stamping ModifiedDateTime.
				if (context.ChangeTracker.Entries<ApplicationServer>().Any(a => a.State != EntityState.Modified))
				{
					return null;
				}
				dbServer.ModifiedDateTime = DateTime.UtcNow;
				context.SaveChanges();
				return dbServer;
			}
		}
		#endregion // Cluster Methods

		#region System Device Methods
		/// <summary>
		/// True once a device with key Guid.Empty is stored; BuildSystemChannel adds that device
		/// when a NullDevice plugin is available.
		/// </summary>
		public bool SystemDevicesLoaded()
		{
			using (var context = new AlroraContext())
			{
				return context.Devices.Any(d => d.DeviceKey == Guid.Empty);
			}
		}
		#endregion System Device Methods

		#region Device Methods

		/// <summary>
		/// Deleted devices are returned too; Channel and Plugin are loaded for use after the
		/// context is disposed.
		/// </summary>
		public Device GetDevice(Guid deviceKey)
		{
			using (var context = new AlroraContext())
			{
				return context.Devices.Include(d => d.Channel).Include(d => d.Plugin).FirstOrDefault(d => d.DeviceKey == deviceKey);
			}
		}
		#endregion Device Methods

		#region Note methods
		/// <summary>
		/// Attachment is loaded with the note so its content is available after the context closes.
		/// </summary>
		public Note GetNote(Guid noteKey)
		{
			using (var context = new AlroraContext())
			{
				return context.Notes.Include("Attachment").FirstOrDefault(n => n.NoteKey == noteKey);
			}
		}

		/// <summary>
		/// Upsert by NoteKey. A new note is the passed object itself with both timestamps set; for
		/// an existing note only Data, AttachmentKey and ModifiedBy are copied, so CreatedDateTime
		/// and any other stored fields keep their values.
		/// </summary>
		public void SaveNote(Note note)
		{
			var dt = DateTime.UtcNow;
			using (var context = new AlroraContext())
			{
				var dbNote = context.Notes.FirstOrDefault(n => n.NoteKey == note.NoteKey);
				if(dbNote == null)
				{
					// DbSet.Add returns the instance it was given, so the timestamps land on the
					// caller's object.
					dbNote = context.Notes.Add(note);
					dbNote.CreatedDateTime = dbNote.ModifiedDateTime = dt;
				}
				else
				{
					dbNote.Data = note.Data;
					dbNote.AttachmentKey = note.AttachmentKey;
					dbNote.ModifiedBy = note.ModifiedBy;
					dbNote.ModifiedDateTime = dt;
				}
				context.SaveChanges();
			}
		}

		/// <summary>
		/// Throws for an unknown key. The note's attachment, when the note has one and it exists,
		/// is removed in the same SaveChanges, so both rows go together or neither does.
		/// </summary>
		public void DeleteNote(Guid noteKey)
		{
			using (var context = new AlroraContext())
			{
				var dbNote = context.Notes.FirstOrDefault(n => n.NoteKey == noteKey);
				if (dbNote == null)
				{
					throw new Exception(string.Format("Error deleting note {0}. Note not found", noteKey));
				}
				if (dbNote.AttachmentKey != null)
				{
					var attachment = context.Attachments.FirstOrDefault(a => a.AttachmentHashKey == dbNote.AttachmentKey.Value);
					if (attachment != null)
					{
						context.Attachments.Remove(attachment);
					}
				}
				context.Notes.Remove(dbNote);
				context.SaveChanges();
			}
		}
		#endregion Note Methods

		#region Attachment Methods

		public Attachment GetAttachment(Guid attachmentHashKey)
		{
			using (var context = new AlroraContext())
			{
				return context.Attachments.FirstOrDefault(a => a.AttachmentHashKey == attachmentHashKey);
			}
		}

		public bool HasAttachment(Guid attachmentHashKey)
		{
			using(var context = new AlroraContext())
			{
				return context.Attachments.Any(a => a.AttachmentHashKey == attachmentHashKey);
			}
		}

		/// <summary>
		/// Insert-if-absent keyed by AttachmentHashKey: a second save with a key already stored
		/// does nothing, and the stored bytes are never overwritten. Empty keys and missing bytes
		/// throw before any database work.
		/// </summary>
		public void SaveAttachment(Attachment attachment)
		{
			if(attachment.AttachmentHashKey == Guid.Empty)
			{
				throw new Exception("Cannot add an Attachment with an empty AttachmentHashKey");
			}
			if(attachment.CompressedFileBytes == null)
			{
				throw new Exception("Cannot add an Attachment without CompressedFileBytes");
			}
			using (var context = new AlroraContext())
			{
				if(!context.Attachments.Any(a => a.AttachmentHashKey == attachment.AttachmentHashKey))
				{
					attachment.CreatedDateTime = DateTime.UtcNow;
					context.Attachments.Add(attachment);
					context.SaveChanges();
				}
			}
		}
		#endregion Attachment Methods

		#region AssemblyFile Methods

		/// <summary>
		/// Returns only hash keys, so the attachment content is never loaded.
		/// </summary>
		public List<Guid> GetDeviceAttachments(Guid deviceKey)
		{
			using (var context = new AlroraContext())
			{
				return context.Devices.Where(d => d.DeviceKey == deviceKey).SelectMany(d => d.Attachments).Select(a => a.AttachmentHashKey).ToList();
			}
		}

		public List<AssemblyFile> GetDeviceAssemblyFiles(Guid deviceKey, bool includeFileBytes)
		{
			using (var context = new AlroraContext())
			{
				// With includeFileBytes false the rows come from raw SQL with CompressedFileBytes
				// null, not the stored content.
				return includeFileBytes ?
					context.Devices.Where(d => d.DeviceKey == deviceKey).SelectMany(d => d.AssemblyFiles).ToList() : GetDeviceAssemblyFilesNoData(context, deviceKey);

			}
		}

		/// <summary>
		/// The assemblies of the plugin held in the named assembly (its newest undeleted row);
		/// empty when no plugin comes from that assembly.
		/// </summary>
		public IList<AssemblyFile> GetPluginAssemblyFiles(string assemblyNameString, bool includeFileBytes)
		{
			Guid? pluginKey;
			using (var context = new AlroraContext())
			{
				pluginKey = context.Plugins.Where(p => p.AssemblyNameString == assemblyNameString && !p.IsDeleted)
					.OrderByDescending(p => p.CreatedDateTime).Select(p => (Guid?)p.PluginKey).FirstOrDefault();
			}
			// The plugin lookup context is closed before PluginMethods runs, which does its own
			// database work; an unknown assembly name yields an empty list.
			return pluginKey == null ? new List<AssemblyFile>() : PluginMethods.Instance.GetPluginAssemblyFiles(pluginKey.Value, includeFileBytes);
		}

		/// <summary>
		/// The device key is bound as parameter {0}, not written into the text. DbSet.SqlQuery
		/// tracks the returned entities in the given context, which SaveDeviceAssemblyFiles relies
		/// on when it changes their relationships.
		/// </summary>
		private List<AssemblyFile> GetDeviceAssemblyFilesNoData(AlroraContext context, Guid deviceKey)
		{
			return context.AssemblyFiles.SqlQuery(m_AssemblyTableNullCompressedBytes + @"
JOIN DeviceAssemblyFile da on da.AssemblyFileKey = a.AssemblyFileKey
JOIN Device d on d.DeviceKey = da.DeviceKey
WHERE d.DeviceKey = {0}", deviceKey).ToList();
		}

		/// <summary>
		/// Makes the device's assembly links match the given list, matching files by name, ignoring
		/// case, and AssemblyVersion. Links to stored files not in the list are removed; listed
		/// files are linked, reusing a stored file with the same name and version or inserting the
		/// new one. Only link rows are removed, never file rows, since files can be shared by
		/// devices.
		/// </summary>
		public void SaveDeviceAssemblyFiles(Guid deviceKey, IList<AssemblyFile> assemblyFiles)
		{
			using (var context = new AlroraContext())
			{
				var device = context.Devices.FirstOrDefault(d => d.DeviceKey == deviceKey);
				if (device == null)
				{
					throw new Exception(string.Format("Could not find the device associated with key '{0}'", deviceKey));
				}
				var changed = false;
				var dbAssemblies = GetDeviceAssemblyFilesNoData(context, deviceKey);
				// Example: stored links A 1.0 and B 1.0 with a list holding A 1.0 and B 2.0: B 1.0
				// is unlinked here, then B 2.0 is found or inserted and linked in the next loop.
				foreach (var file in dbAssemblies)
				{
					if (!assemblyFiles.Any(a => string.Compare(a.Name, file.Name, StringComparison.OrdinalIgnoreCase) == 0 &&
						a.AssemblyVersion == file.AssemblyVersion))
					{
						// Attach keeps the entity tracked before its link to the device is marked
						// deleted.
						context.AssemblyFiles.Attach(file);
						context.ObjectContext.ObjectStateManager.ChangeRelationshipState(device, file, p => p.AssemblyFiles, EntityState.Deleted);
						changed = true;
					}
				}

				// Entries are de-duplicated by Name before linking, so one name in the list gives
				// at most one link pass.
				foreach (var assemblyFile in assemblyFiles.Distinct(a => a.Name))
				{
					// Every entry must carry a name, both versions and the bytes; one incomplete
					// entry throws before SaveChanges, so none of the changes in this call are
					// saved.
					if (string.IsNullOrEmpty(assemblyFile.Name) || string.IsNullOrEmpty(assemblyFile.AssemblyVersion) ||
						string.IsNullOrEmpty(assemblyFile.FileVersion) || assemblyFile.CompressedFileBytes == null)
					{
						throw new Exception(string.Format("AssemblyFile not properly constructed Name = {0}, AssemblyVersion = {1}, FileVersion = {2}, BuildDate = {3}, Has CompressedFileBytes = {4}", assemblyFile.Name, assemblyFile.AssemblyVersion, assemblyFile.FileVersion, assemblyFile.BuildDateTime, assemblyFile.CompressedFileBytes != null));
					}

					var file = assemblyFile;

					//check if the assembly belongs to the device
					var dbAssemblyFile = dbAssemblies.FirstOrDefault(a =>
						string.Compare(a.Name, file.Name, StringComparison.OrdinalIgnoreCase) == 0 &&
							a.AssemblyVersion == file.AssemblyVersion);
					
					//if this assembly doesn't belong to the device, it may exist in the table, so try and find it
					if (dbAssemblyFile == null)
					{
						// Set even when the stored file already exists, because a new link row is
						// still needed.
						changed = true;
						//This is slow if Name or AssemblyVerison aren't indexed
						dbAssemblyFile = context.AssemblyFiles.FirstOrDefault(a => string.Compare(a.Name, assemblyFile.Name, StringComparison.OrdinalIgnoreCase) == 0 &&
							a.AssemblyVersion == assemblyFile.AssemblyVersion);
						if (dbAssemblyFile == null)
						{
							dbAssemblyFile = assemblyFile;
							context.AssemblyFiles.Add(dbAssemblyFile);
						}
						// The link is marked Added whether the file row was found or is new, so
						// the device gains exactly one link for it.
						context.ObjectContext.ObjectStateManager.ChangeRelationshipState(device, dbAssemblyFile, p => p.AssemblyFiles, EntityState.Added);
					}

					// Rowversion is set only on rows read from the database, so a file inserted in
					// this call is never overwritten. For a stored row that CollidesWith flags,
					// its file version, build date, bytes, compression type and creation time are
					// taken from the incoming file.
					if(dbAssemblyFile.Rowversion != null && dbAssemblyFile.CollidesWith(assemblyFile))
					{
						//update
						changed = true;
						dbAssemblyFile.FileVersion = assemblyFile.FileVersion;
						dbAssemblyFile.BuildDateTime = assemblyFile.BuildDateTime;
						dbAssemblyFile.CompressedFileBytes = assemblyFile.CompressedFileBytes;
						dbAssemblyFile.CompressionTypeCode = assemblyFile.CompressionTypeCode;
						dbAssemblyFile.CreatedDateTime = assemblyFile.CreatedDateTime;
					}
				}

				// ModifiedDateTime is stamped only when links or file rows changed, so a call with
				// nothing new leaves the device's timestamp alone.
				if (changed || context.ObjectContext.ObjectStateManager.GetObjectStateEntries(EntityState.Added | EntityState.Modified | EntityState.Deleted).Any())
				{
					device.ModifiedDateTime = DateTime.UtcNow;
				}
				context.SaveChanges();
			}
		}

		/// <summary>
		/// Reconciles the device's attachment links with raw SQL. Links not in attachmentKeys are
		/// deleted in one statement, and each new key is inserted only if an Attachment row with
		/// that hash exists, so unknown keys are dropped without error. Example: stored A and B,
		/// requested B and C: A is unlinked and C is linked if it exists.
		/// </summary>
		public void UpdateDeviceAttachment(Guid deviceKey, IList<Guid> attachmentKeys)
		{
			using (var context = new AlroraContext())
			{
				var device = context.Devices.FirstOrDefault(d => d.DeviceKey == deviceKey);
				if (device == null)
				{
					throw new Exception(string.Format("UpdateDevice: Device {0} does not exist", deviceKey));
				}

				//Get all DeviceAttachments that UpdateDevice knows about
				var deviceAttachments = context.Devices.Where(d => d.DeviceKey == deviceKey).SelectMany(d => d.Attachments).
																Select(a => a.AttachmentHashKey).ToList();

				//remove Attachment table entries that are in deviceAttachments, but not in attachmentKeys
				var idsToRemove = deviceAttachments.Except(attachmentKeys).ToList();
				// The keys go into the IN list as quoted literals built by AppendInKeys; only the
				// device key is a parameter. The guard keeps the list from being empty.
				if (idsToRemove.Count > 0)
				{
					var sql = new StringBuilder("DELETE FROM DeviceAttachment where DeviceKey={0} AND AttachmentHashKey IN ");
					AppendInKeys(sql, idsToRemove);
					context.Database.ExecuteSqlCommand(sql.ToString(), device.DeviceKey);
				}

				//Add Attachment table entries for ids in attachmentKeys, but not in deviceAttachments
				var idsToAdd = attachmentKeys.Except(deviceAttachments);
				// One statement per new key; each runs on its own, outside a shared transaction.
				foreach (var attachmentHashKey in idsToAdd)
				{
					context.Database.ExecuteSqlCommand(
						"IF(EXISTS(SELECT * FROM Attachment where AttachmentHashKey={1}))  INSERT DeviceAttachment(DeviceKey,AttachmentHashKey) VALUES({0},{1})",
						device.DeviceKey, attachmentHashKey);
				}
			}
		}

		/// <summary>
		/// Writes a parenthesised, comma-separated list of single-quoted GUIDs. A comma is added
		/// only when the builder has grown past the opening parenthesis, so none comes before the
		/// first key. Example: keys k1 and k2 append " ('k1','k2')"; an empty sequence appends "
		/// ()".
		/// </summary>
		private void AppendInKeys(StringBuilder builder, IEnumerable<Guid> keys)
		{
			builder.Append(" (");
			var start = builder.Length;
			foreach (var key in keys)
			{
				if (builder.Length > start)
				{
					builder.Append(',');
				}
				builder.Append('\'');
				builder.Append(key);
				builder.Append('\'');
			}
			builder.Append(')');
		}
		#endregion AssemblyFile Methods

		#region Start / Stop Device Methods

		public int CountChannelsInState(ChannelState? channelState)
		{
			// Converted before the query so the expression captures a plain string; null counts
			// every channel, deleted included, otherwise channels are matched on their requested
			// state's name.
			var state = channelState.ToString();
			using (var context = new AlroraContext())
			{
				return channelState == null
						   ? context.Channels.Count()
						   : context.Channels.Count(c => c.RequestedStateTypeCode == state);
			}
		}

		public Device StartDevice(Guid deviceKey)
		{
			return StartStopDevice(deviceKey, false);
		}

		public Device StopDevice(Guid deviceKey)
		{
			return StartStopDevice(deviceKey, true);
		}

		/// <summary>
		/// stopState true pauses the device and false resumes it; only IsPaused changes. Deleted
		/// devices and devices on deleted channels are reported as not existing.
		/// </summary>
		public Device StartStopDevice(Guid deviceKey, bool stopState)
		{
			using (var context = new AlroraContext())
			{
				// Channel and ChannelGroup are loaded so the returned device can be inspected
				// after the context is disposed.
				var device = context.Devices.Include(d => d.Channel).Include(d => d.Channel.ChannelGroup).FirstOrDefault(d => !d.IsDeleted && d.DeviceKey == deviceKey && !d.Channel.IsDeleted);

				if (device == null)
				{
					throw new Exception(string.Format("Device '{0}' does not exist", deviceKey));
				}

				device.IsPaused = stopState;

				context.SaveChanges();
				return device;
			}
		}
		#endregion //Start/Stop Device Methods

		#region Channel State Methods

		/// <summary>
		/// Writes only ActualStateTypeCode and LastError with a plain SqlCommand, outside Entity
		/// Framework; an unknown channel key updates no rows and does not throw.
		/// </summary>
		public void UpdateIsAliveStatus(Guid channelKey, ChannelState requestedState,
			ChannelState actualState, string error)
		{
			using (var connection = new SqlConnection(AlroraContext.DefaultProviderConnectionString))
			{
				using (var command = connection.CreateCommand())
				{
					command.CommandText = "UPDATE Channel SET ActualStateTypeCode = @actualStateTypeCode, LastError = @lastError WHERE ChannelKey = @channelKey";
					command.CommandType = CommandType.Text;
					command.Parameters.Add("@actualStateTypeCode", SqlDbType.VarChar, 16).Value = actualState.ToString();
					// The error text goes through Truncate with a limit of 1024, then null becomes
					// an empty string so the NVarChar parameter always has a value.
					error = error.Truncate(1024, true);
					command.Parameters.Add("@lastError", SqlDbType.NVarChar).Value = error ?? string.Empty;
					command.Parameters.Add("@channelKey", SqlDbType.UniqueIdentifier).Value = channelKey;
					connection.Open();
					command.ExecuteNonQuery();
				}
			}
		}



		#endregion

		#region Device Status
		/// <summary>
		/// The latest status per device. Entries are added and never removed, and HasChanged marks
		/// the ones the next flush must write. Locking this dictionary also guards the two timer
		/// flags and the timer changes.
		/// </summary>
		private readonly Dictionary<Guid, RealtimeDeviceDisplayStatus> m_DeviceStatusUpdates = new Dictionary<Guid, RealtimeDeviceDisplayStatus>();
		/// <summary>
		/// Built on the first flush and reused; the catch in UpdateDeviceStatusToDatabaseAsync
		/// discards it after any failure so the next flush rebuilds it.
		/// </summary>
		private SqlCommand m_UpdateDeviceStatusCommand;
		/// <summary>
		/// Same lifetime as the command; one row per changed device per flush.
		/// </summary>
		private DataTable m_UpdateDeviceTable;
		private readonly Timer m_UpdateDeviceStatusTimer;
		/// <summary>
		/// True from arming the timer until the flush's finally decides whether to re-arm; it stops
		/// UpdateDeviceStatus from rescheduling a flush that is already pending.
		/// </summary>
		private bool m_DeviceStatusUpdateTimerIsRunning;
		/// <summary>
		/// Set by every queued change and cleared when a flush takes its snapshot, so a change that
		/// arrives during the database write makes that flush re-arm the timer.
		/// </summary>
		private bool m_DeviceStatusEventsAdded;

		/// <summary>
		/// Copies the status into the cached entry through Set, marks it changed and makes sure a
		/// flush is scheduled. An identical status for a known device returns early without marking
		/// anything. Example: three updates for one device within 2.5 seconds produce a single row
		/// holding the cached state at flush time.
		/// </summary>
		public void UpdateDeviceStatus(Guid deviceKey, RealtimeDeviceDisplayStatus status)
		{
			lock (m_DeviceStatusUpdates)
			{
				RealtimeDeviceDisplayStatus existingStatus;
				if (!m_DeviceStatusUpdates.TryGetValue(deviceKey, out existingStatus))
				{
					// A device seen for the first time gets a fresh entry, which Set fills below;
					// the equality check is skipped for it.
					existingStatus = new RealtimeDeviceDisplayStatus();
					m_DeviceStatusUpdates.Add(deviceKey, existingStatus);
				}
				else if(Equals(existingStatus, status))
				{
					// Nothing to flush when the status matches what is already cached.
					return;
				}
				existingStatus.Set(status, true);
				existingStatus.HasChanged = true;
				m_DeviceStatusEventsAdded = true;
				if(!m_DeviceStatusUpdateTimerIsRunning)
				{
					// If Service is shutting down, do not start up another timer
					if(!m_ShuttingDown)
					{
						// After ShuttingDown no new timer is armed, so changes still reach the
						// cache but are no longer written.
						m_DeviceStatusUpdateTimerIsRunning = true;
						// Don't update the database immediately. Wait 2.5 seconds to collect more updates together into bulk database updates.
						m_UpdateDeviceStatusTimer.Change(2500, Timeout.Infinite);
					}
				}
			}
		}

		/// <summary>
		/// The timer callback. It is async void, so this catch is what keeps a failed flush from
		/// escaping as an unhandled exception on the thread pool; failures are only logged.
		/// </summary>
		private async void OnUpdateDeviceStatusTimeout(object state)
		{
			// It is desirable to update all device status to the databse within 10 seconds.
			// Using a single command with 10000 records takes around 440ms, while 10 commands of 1000 records take 540 milliseconds (200ms less)
			try
			{
				// Rescheduling is decided inside UpdateDeviceStatusToDatabaseAsync's finally, so
				// it happens on success and on failure alike.
				await UpdateDeviceStatusToDatabaseAsync();
			}
			catch (Exception e)
			{
				Logger.ErrorFormat((int)EventId.DeviceStatusUpdateFailed, "Error updating device statuses. {0}", e.GetExceptionChain(false));
			}
		}

		/// <summary>
		/// Takes a snapshot under the lock and writes outside it: changed entries are serialized
		/// into the DataTable and their flags cleared while locked, then the batch is sent without
		/// holding the lock, so callers can keep queueing during the write.
		/// </summary>
		private async Task UpdateDeviceStatusToDatabaseAsync()
		{
			try
			{
				lock (m_DeviceStatusUpdates)
				{
					if (m_UpdateDeviceStatusCommand == null)
					{
						m_UpdateDeviceStatusCommand = new SqlCommand(@"UPDATE Device SET Status = @Status WHERE DeviceKey = @DeviceKey;")
						{
							CommandType = CommandType.Text
						};
						// The source column names bind each parameter to the DataTable column of
						// the same name when the adapter runs.
						m_UpdateDeviceStatusCommand.Parameters.Add("@Status", SqlDbType.VarChar, 4000, "Status");
						m_UpdateDeviceStatusCommand.Parameters.Add("@DeviceKey", SqlDbType.UniqueIdentifier, 16, "DeviceKey");
						// No output is read back into the table rows after each update.
						m_UpdateDeviceStatusCommand.UpdatedRowSource = UpdateRowSource.None;
					}
					if (m_UpdateDeviceTable == null)
					{
						m_UpdateDeviceTable = new DataTable("Device");
						m_UpdateDeviceTable.Columns.Add("DeviceKey", typeof(Guid));
						m_UpdateDeviceTable.Columns.Add("Status", typeof(string));
					}

					// Cleared before the snapshot, so only changes queued after this point cause a
					// re-arm.
					m_DeviceStatusEventsAdded = false;
					m_UpdateDeviceTable.Rows.Clear();
					foreach (var deviceStatus in m_DeviceStatusUpdates.Where(s => s.Value.HasChanged))
					{
						deviceStatus.Value.HasChanged = false;
						// Each row is accepted and then flagged Modified, so the adapter sends it
						// through UpdateCommand instead of treating it as an insert.
						var row = m_UpdateDeviceTable.Rows.Add(deviceStatus.Key, Serialization.Serialize(deviceStatus.Value, false));
						row.AcceptChanges();
						row.SetModified();
					}
					// With nothing changed the method returns here; the finally still runs and
					// decides whether to re-arm.
					if (m_UpdateDeviceTable.Rows.Count == 0)
					{
						return;
					}
				}

				// UpdateBatchSize 0 lets the adapter put as many rows into each round trip as it
				// can, and ContinueUpdateOnError records a failed row's error on the row instead
				// of stopping, which the HasErrors check below reports.
				using (var connection = new SqlConnection(ProviderConnectionString))
				using (var adapter = new SqlDataAdapter { ContinueUpdateOnError = true, UpdateBatchSize = 0 })
				{
					await connection.OpenAsync();

					adapter.UpdateCommand = m_UpdateDeviceStatusCommand;
					adapter.UpdateCommand.Connection = connection;

					// Update itself runs synchronously; only opening the connection is awaited.
					adapter.Update(m_UpdateDeviceTable);
					if (m_UpdateDeviceTable.HasErrors)
					{
						// Collecting stops once the text reaches 4000 characters, so the last
						// message added can take it past that length.
						var errors = new StringBuilder(4000);
						errors.AppendLine("Unexpected error(s) updating device status:");
						foreach (var e in m_UpdateDeviceTable.GetErrors())
						{
							errors.AppendLine(e.RowError);
							if (errors.Length >= 4000)
							{
								break;
							}
						}
						Logger.Error((int)EventId.DeviceStatusUpdateRowErrors, errors.ToString());
					}

					// Clear rows on success only
					m_UpdateDeviceTable.Rows.Clear();
				}
			}
			catch
			{
				// On error throw out the instances we created so that we can start again, in case there were errors.
				m_UpdateDeviceStatusCommand = null;
				// The next flush recreates both from scratch.
				m_UpdateDeviceTable = null;
				throw;
			}
			finally
			{
				lock (m_DeviceStatusUpdates)
				{
					// Re-arms only when a change arrived after the snapshot; otherwise the flag
					// drops to false and the next UpdateDeviceStatus arms the timer. Example: a
					// change queued during the write leaves the flag true, so another flush runs
					// 2.5 seconds later.
					m_DeviceStatusUpdateTimerIsRunning = m_DeviceStatusEventsAdded;
					if (m_DeviceStatusUpdateTimerIsRunning && !m_ShuttingDown)
					{
						m_UpdateDeviceStatusTimer.Change(2500, Timeout.Infinite);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Clears the statuses devices left from an earlier run.
		/// </summary>
		public void ResetDeviceStatus()
		{
			// Only the database column is cleared; the in-memory cache in m_DeviceStatusUpdates is
			// left as it is.
			using (var context = new AlroraContext())
			{
				context.Database.ExecuteSqlCommand("UPDATE Device SET Status = NULL WHERE Status IS NOT NULL");
			}
		}

		#region LaunchStatus
		// Specifies that Service has been told to shutdown, so do not restart Device Update Timer

		private bool m_ShuttingDown;

		/// <summary>
		/// Sets the flag before taking the lock, then disarms the timer; a flush already running
		/// sees the flag in its finally and does not re-arm. There is no way back: the flag is
		/// never cleared.
		/// </summary>
		public void ShuttingDown()
		{
			m_ShuttingDown = true;
			lock (m_DeviceStatusUpdates)
			{
				m_UpdateDeviceStatusTimer.Change(Timeout.Infinite, Timeout.Infinite);
			}
		}

		#endregion LaunchStatus

		#region ClearLastError
		/// <summary>
		/// Clears the desginated or all Channel(s) LastError field(s) by setting it null in the database.
		/// </summary>
		/// <param name="channelKey">null if it should clear all channels.</param>
		public void ClearLastError(Guid? channelKey)
		{
			using (var context = new AlroraContext())
			{
				ClearLastError(context, channelKey);
			}
		}

		/// <summary>
		/// Clears the desginated or all Channel(s) LastError field(s) by setting it null in the database.
		/// </summary>
		/// <param name="dbContext">The context to use</param>
		/// <param name="channelKey">null if it should clear all channels.</param>
		public void ClearLastError(AlroraContext dbContext, Guid? channelKey)
		{
			// Clearing one key writes that channel even if it is deleted, while clearing all
			// touches only undeleted channels that have an error.
			if (channelKey != null)
			{
				dbContext.Database.ExecuteSqlCommand("UPDATE Channel set LastError = null WHERE ChannelKey = {0}", channelKey.Value);
			}
			else
			{
				dbContext.Database.ExecuteSqlCommand("UPDATE Channel set LastError = null WHERE IsDeleted = 0 AND LastError IS NOT NULL");
			}
		}
		#endregion

		#region SystemDeviceTemplate Methods
		/// <summary>
		/// Keeps the channel keyed by Guid.Empty in step with the given device types. When absent
		/// it is created, requested to run, together with a Guid.Empty device for the NullDevice
		/// plugin if one is installed; then each type with an installed plugin gets or reuses a
		/// device, devices are resequenced in argument order, and every device not matched is
		/// soft-deleted. All of it is saved in one SaveChanges.
		/// </summary>
		public void BuildSystemChannel(params Type[] devices)
		{
			using (var context = new AlroraContext())
			{
				var channel = context.Channels.Include(c => c.Devices).Include("Devices.Plugin").FirstOrDefault(c => c.ChannelKey == Guid.Empty);

				var dt = DateTime.UtcNow;
				if (channel == null)
				{
					channel = new Channel { ChannelKey = Guid.Empty, Name = "System", Description = "System Channel", Sequence = -1, ActualState = ChannelState.Stopped, RequestedState = ChannelState.Running, ConfigurationModifiedDateTime = dt, CreatedDateTime = dt, ModifiedDateTime = dt };
					context.Channels.Add(channel);

					//add in the null device
					var plugin = PluginMethods.Instance.GetLatestPlugin(context, typeof(NullDevice).FullName);
					// Without a NullDevice plugin the channel is created with no device of its
					// own.
					if (plugin != null)
					{
						var device = new Device
						{
							DeviceKey = Guid.Empty,
							PluginKey = plugin.PluginKey,
							Sequence = channel.Devices.Count + 1,
							ConfigurationModifiedDateTime = dt,
							CreatedDateTime = dt,
							ModifiedDateTime = dt
						};
						channel.Devices.Add(device);
					}
				}

				//build a temporary list of devices
				var tempDevices = new List<Device>();

				// Starts at -1 and is incremented before use, so the first type gets Sequence 0; a
				// type without an installed plugin still uses up a number. Example: types T0, T1
				// without a plugin, and T2 give sequences 0 and 2.
				var sequence = -1;

				//create the device templates for the ones passed
				foreach (var type in devices)
				{
					// Incremented for every type, installed or not, so sequences follow argument
					// positions.
					sequence++;
					var deviceType = type;
					var plugin = PluginMethods.Instance.GetLatestPlugin(context, deviceType.FullName);

					if (plugin != null)
					{
						// A device is matched by the latest plugin's key, so a device bound to an
						// older plugin record of the same type is not matched and is soft-deleted
						// below, while a new device is added for the latest one.
						var device = channel.Devices.FirstOrDefault(d => d.PluginKey == plugin.PluginKey);
						if (device == null)
						{
							device = new Device { DeviceKey = Guid.NewGuid(), PluginKey = plugin.PluginKey, CreatedDateTime = dt, ModifiedDateTime = dt };
							channel.Devices.Add(device);
						}

						device.Sequence = sequence;
						tempDevices.Add(device);
					}
				}

				//remove the devices that have been uninstalled
				foreach (var device in channel.Devices.Except(tempDevices))
				{
					// Soft delete only; the rows stay in the table.
					device.IsDeleted = true;
				}

				context.SaveChanges();
			}
		}
		#endregion SystemDeviceTemplate Methods

		#region Database Queries
		/// <summary>
		/// This method is used primarily for debugging purposes on the client.
		/// </summary>
		/// <returns>Returns the database name of the connection</returns>
		public string GetDatabaseInstance()
		{
			using(var context = new AlroraContext())
			{
				return context.Database.Connection.Database + "\\" + context.Database.Connection.Database;
			}
		}

		/// <summary>
		/// Cached after the first successful query for the life of the process; a null result
		/// leaves it unset, so the next call queries again.
		/// </summary>
		private string m_SqlServerVersion;

		public string GetSqlServerVersion()
		{
			if (m_SqlServerVersion == null)
			{
				using(var context = new AlroraContext())
				{
					m_SqlServerVersion = context.Database.SqlQuery<string>(@"SELECT @@VERSION").FirstOrDefault();
				}
			}
			return m_SqlServerVersion;
		}

		/// <summary>
		/// True when the version banner contains Express in any letter case; the first read
		/// triggers the version query.
		/// </summary>
		public bool IsSpaceLimitedDatabase
		{
			get { return GetSqlServerVersion().IndexOf("Express", StringComparison.OrdinalIgnoreCase) >= 0; }
		}

		/// <summary>
		/// This method is used primarily for debugging purposes on the client.
		/// </summary>
		/// <returns>Returns the latest revision to the database</returns>
		public string GetDatabaseVersion()
		{
			using (var context = new AlroraContext())
			{
				// The row with the highest id is taken as the latest revision.
				return context.Database.SqlQuery<string>("SELECT TOP 1 version FROM RoundhousE.Version ORDER BY id DESC").FirstOrDefault();
			}
		}

		#endregion

		#region ChangeTracking

		/// <summary>
		/// Pages newest first: pass the smallest ChangeTrackingId already shown as pageId to get
		/// the next older page. Example with count 50 and contiguous ids: the first call returns
		/// ids 1000 down to 951, and a call with pageId 951 returns 950 down to 901.
		/// ChangeTrackingBytes is selected as null so lists do not load snapshots;
		/// GetChangeTrackingBytes reads the full row.
		/// </summary>
		public List<ChangeTracking> GetChangeTrackingHistory(int count, Guid? groupKey, Guid? channelKey, int? pageId)
		{
			using (var context = new AlroraContext())
			{
				var sql = new StringBuilder(1024);
				// count is formatted into TOP as an integer literal; the {0} to {2} placeholders
				// in the fragments below are added with Append, so they survive for parameter
				// binding.
				sql.AppendFormat("SELECT Top {0} [ChangeTrackingId],ct.[ChannelKey],ct.[ChannelName],ct.[ConfigurationVersion], [User],[Comments],null as [ChangeTrackingBytes],ct.[CreatedDateTime],ct.[ModifiedDateTime] FROM [ChangeTracking] ct\n", count);
				if(groupKey != null)
				{
					// Matches channels whose group's parent is the given key, that is channels on
					// the tabs under that group.
					sql.Append(" JOIN Channel c on c.ChannelKey = ct.ChannelKey JOIN ChannelGroup cg on cg.ChannelGroupKey = c.ChannelGroupKey WHERE cg.ParentKey = {0}");
				}
				else
				{
					// WHERE 1=1 lets every later fragment start with AND.
					sql.Append(" WHERE 1=1");
				}
				if(channelKey != null)
				{
					sql.Append(" AND ct.ChannelKey={1}");
				}
				if (pageId != null)
				{
					sql.Append(" AND ct.ChangeTrackingId < {2}");
				}
				sql.Append(" ORDER BY ChangeTrackingId Desc");
				// All three filter values are always passed, with Guid.Empty or 0 filling the
				// unused ones, so each placeholder keeps its position whichever fragments were
				// appended.
				return context.Database.SqlQuery<ChangeTracking>(sql.ToString(), groupKey ?? Guid.Empty, channelKey ?? Guid.Empty, pageId ?? 0).ToList();
			}
		}

		public ChangeTracking GetChangeTrackingBytes(int channelChangeHistoryId)
		{
			using (var context = new AlroraContext())
			{
				return context.ChangeTrackings.FirstOrDefault(c => c.ChangeTrackingId == channelChangeHistoryId);
			}
		}

		/// <summary>
		/// Deletes records created at or before fromDate, optionally limited to the tabs under a
		/// group and to one channel. As in GetChangeTrackingHistory, all three values are always
		/// passed so placeholders {0} to {2} keep their positions.
		/// </summary>
		public void PurgeChangeTrackingHistory(Guid? groupKey, Guid? channelKey, DateTime fromDate)
		{
			using (var context = new AlroraContext())
			{
				var sql = new StringBuilder(1024);
				sql.AppendFormat("DELETE ct FROM [ChangeTracking] ct\n");
				if (groupKey != null)
				{
					sql.Append(" JOIN Channel c on c.ChannelKey = ct.ChannelKey JOIN ChannelGroup cg on cg.ChannelGroupKey = c.ChannelGroupKey");
				}
				sql.Append(" WHERE ct.[CreatedDateTime] <= {0}");
				if (groupKey != null)
				{
					sql.Append(" AND cg.ParentKey = {1}");
				}
				if (channelKey != null)
				{
					sql.Append(" AND ct.ChannelKey={2}");
				}
				context.Database.ExecuteSqlCommand(sql.ToString(), fromDate, groupKey ?? Guid.Empty, channelKey ?? Guid.Empty);
			}
		}

		/// <summary>
		/// Only Comments can be edited; ModifiedDateTime and the save happen only when the text
		/// actually differs.
		/// </summary>
		public void UpdateChangeTracking(ChangeTracking changeTracking)
		{
			using (var context = new AlroraContext())
			{
				var dbChangeTracking = context.ChangeTrackings.FirstOrDefault(c => c.ChangeTrackingId == changeTracking.ChangeTrackingId);
				if (dbChangeTracking == null)
				{
					throw new Exception(
						string.Format("Error calling UpdateChangeTracking. ChangTrackingId {0} not found",
							changeTracking.ChangeTrackingId));
				}

				if (dbChangeTracking.Comments != changeTracking.Comments)
				{
					dbChangeTracking.Comments = changeTracking.Comments;
					dbChangeTracking.ModifiedDateTime = DateTime.UtcNow;
					context.SaveChanges();
				}
			}			
		}

		/// <summary>
		/// Each neighbour is fetched only when asked for; a side not requested, or with no
		/// neighbour, comes back null in the tuple.
		/// </summary>
		public Tuple<ChangeTracking, ChangeTracking> GetPrevAndNextChangeTrackingHistory(int changeTrackingId, Guid channelKey, bool prev, bool next)
		{
			using (var context = new AlroraContext())
			{
				ChangeTracking prevResult = null;
				ChangeTracking nextResult = null;

				if (prev)
				{
					prevResult = GetBoundingChangeTracking(changeTrackingId, channelKey, context, true);
				}

				if (next)
				{
					nextResult = GetBoundingChangeTracking(changeTrackingId, channelKey, context, false);
				}

				return new Tuple<ChangeTracking, ChangeTracking>(prevResult, nextResult);
			}
		}

		/// <summary>
		/// Finds the nearest record of the same channel with a smaller id when prev is true, or a
		/// larger one otherwise, by ordering toward the given id and taking the first row. Example:
		/// ids 3, 7 and 9 with id 7 give 3 for prev and 9 for next. Any failure yields null instead
		/// of an exception.
		/// </summary>
		private ChangeTracking GetBoundingChangeTracking(int changeTrackingId, Guid channelKey, AlroraContext context, bool prev)
		{
			try
			{
				var sql = new StringBuilder("SELECT Top 1 [ChangeTrackingId],[ChannelKey],[ChannelName],[User],[Comments],[SummaryBytes],[SummaryBytesCompressionTypeCode],[ChangeTrackingBytes],[CreatedDateTime] FROM [ChangeTracking] WHERE 1=1 ");
				var parameters = new List<object>(2);
				sql.Append(" AND ChannelKey={0}");
				parameters.Add(channelKey);
				// The doubled braces come out of string.Format as a literal {1}, which then binds
				// to changeTrackingId.
				sql.Append(string.Format(" AND ChangeTrackingId {0} {{1}}", prev ? "<" : ">"));
				parameters.Add(changeTrackingId);
				sql.Append(string.Format(" ORDER BY ChangeTrackingId {0}", prev ? "Desc" : "Asc"));
				return context.Database.SqlQuery<ChangeTracking>(sql.ToString(), parameters.ToArray()).FirstOrDefault();
			}
			catch { return null; }
		}

		private ChangeTracking GetChannelToChangeTracking(AlroraContext context, Channel originalChannel, Channel updatedChannel, string user)
		{
			try
			{
				var dt = DateTime.UtcNow;

				// A null save note becomes an empty string so Truncate is never called on null.
				var saveNote = updatedChannel.SaveNote ?? string.Empty;
				
				// Built but not added to the context; UpdateChannel adds it only when device
				// configuration changed. The record holds the compressed, serialized stored
				// channel, with the name, version and save note taken from the edit and the user
				// passed through Truncate with a limit of 255.
				return new ChangeTracking
				{
					ChannelKey = updatedChannel.ChannelKey,
					ConfigurationVersion = updatedChannel.ConfigurationVersion,
					ChannelName = updatedChannel.Name,
					CreatedDateTime = dt,
					ModifiedDateTime = dt,
					User = user == null ? string.Empty : user.Truncate(255, true),
					ChangeTrackingBytes = Compression.Compress(Serialization.Serialize(originalChannel, true)),
					Comments = saveNote.Truncate(2048, true)
				};
			}
			catch(Exception e)
			{
				Logger.ErrorFormat((int)EventId.ChangeTrackingFailed, "Error updating ChannelChangeTracking. {0}", e.GetExceptionChain(false));
			}
			return null;
		}

		#endregion

		#region ChannelGroups

		public void SetChannelSequences(Dictionary<Guid, int> sequences)
		{
			using (var context = new AlroraContext())
			{
				// One UPDATE per pair, each committing on its own, so a failure partway leaves the
				// earlier pairs applied; the Sequence guard skips rows that already hold the
				// value.
				foreach (var pair in sequences)
				{
					context.Database.ExecuteSqlCommand(
						"UPDATE Channel SET Sequence = {0} where ChannelKey = {1} AND Sequence != {2}",
						pair.Value, pair.Key, pair.Value);
				}
			}
		}

		/// <summary>
		/// Top-level groups have no ParentKey; includeTabs adds their child groups, the tabs, to
		/// the same flat list.
		/// </summary>
		public List<ChannelGroup> GetGroups(bool includeTabs = false)
		{
			using (var context = new AlroraContext())
			{
				return includeTabs
						   ? context.ChannelGroups.Where(g => !g.IsDeleted).ToList()
						   : context.ChannelGroups.Where(g => !g.IsDeleted && g.ParentKey == null).ToList();

			}
		}

		public ChannelGroup GetGroup(Guid groupKey)
		{
			using (var context = new AlroraContext())
			{
				return context.ChannelGroups.FirstOrDefault(g => g.ChannelGroupKey == groupKey);
			}
		}

		/// <summary>
		/// The tabs of a group are its undeleted child groups.
		/// </summary>
		public List<ChannelGroup> GetGroupTabs(Guid groupKey)
		{
			using (var context = new AlroraContext())
			{
				return context.ChannelGroups.Where(g => g.ParentKey == groupKey && !g.IsDeleted).ToList();
			}
		}

		/// <summary>
		/// Throws only when no row changed at all, so a move in which some keys are unknown
		/// succeeds without error. The keys are written as quoted literals by AppendInKeys and the
		/// group key is a parameter.
		/// </summary>
		public void MoveChannelsToChannelGroup(Guid channelGroupKey, List<Guid> channelKeys)
		{
			using (var context = new AlroraContext())
			{
				var sql = new StringBuilder("UPDATE channel SET ChannelGroupKey={0} WHERE ChannelKey IN ");
				AppendInKeys(sql, channelKeys);

				if (context.Database.ExecuteSqlCommand(sql.ToString(), channelGroupKey) == 0)
				{
					throw new Exception(string.Format("MoveChannelsToChannelGroup failed. No Channels were added to ChannelGroup '{0}'.", channelGroupKey));
				}
			}
		}

		public void AddChannelGroup(ChannelGroup channelGroup)
		{
			using (var context = new AlroraContext())
			{
				if(channelGroup.RepositoryKey == Guid.Empty)
				{
					throw new Exception(string.Format("Cannot add ChannelGroup {0} with a RepositoryKey=Guid.Empty", channelGroup.Name));
				}

				// The navigation properties are cleared before Add, so Entity Framework inserts
				// only this group row and not a parent, repository, children or channels reachable
				// from it; relationships come from the key properties alone.
				if (channelGroup.Repository != null || channelGroup.Parent != null ||
					channelGroup.Children.Count > 0 || channelGroup.Channels.Count > 0)
				{
					Logger.Warn((int)EventId.AddChannelGroupWarning, "AddChannelGroup Warning. Properties Children, Channels, and Parent should not be set.");
					channelGroup.Children.Clear();
					channelGroup.Channels.Clear();
					channelGroup.Parent = null;
					channelGroup.Repository = null;
				}
				// Both timestamps get the same instant on insert.
				channelGroup.CreatedDateTime = channelGroup.ModifiedDateTime = DateTime.UtcNow;
				context.ChannelGroups.Add(channelGroup);
				context.SaveChanges();
			}
		}

		public ChannelGroup DeleteChannelGroup(Guid channelGroupKey)
		{
#region Business Rules
			/* Business Rules
			 * 1) No group can be deleted if another Group has this group as its parent.
			 * 2) No group if it has channels associated with it.
			 */
#endregion Business Rules

			using (var context = new AlroraContext())
			{
				var group = context.ChannelGroups.FirstOrDefault(g => g.ChannelGroupKey == channelGroupKey);
				// Unknown or already deleted groups return null instead of throwing.
				if (group == null || group.IsDeleted)
				{
					return null;
				}

				// The three groups fixed in VelreVanDefaults can never be deleted.
				if(group.ChannelGroupKey == VelreVanDefaults.SystemGroup)
				{
					throw new Exception("Cannot delete the System Group");
				}

				if (group.ChannelGroupKey == VelreVanDefaults.SystemTab)
				{
					throw new Exception("Cannot delete the System Tab");
				}
				if (group.ChannelGroupKey == VelreVanDefaults.DefaultGroup)
				{
					throw new Exception("Cannot delete the Default Group");
				}

				// Only undeleted child groups and channels block the delete.
				if (context.ChannelGroups.Any(g => !g.IsDeleted && g.ParentKey == channelGroupKey))
				{
					throw new Exception(string.Format("Cannot delete ChannelGroup {0} because it has child groups associated with it.",
														 channelGroupKey));
				}
				if (context.Channels.Any(c => !c.IsDeleted && c.ChannelGroupKey == channelGroupKey))
				{
					throw new Exception(string.Format("Cannot delete ChannelGroup {0} because it has channels associated with it.",
														 channelGroupKey));
				}
				// Soft delete; the row stays with IsDeleted set.
				group.ModifiedDateTime = DateTime.UtcNow;
				group.IsDeleted = true;
				context.SaveChanges();
				return group;
			}
		}

		public ChannelGroup UpdateChannelGroup(ChannelGroup channelGroup)
		{
			if (channelGroup.RepositoryKey == Guid.Empty)
			{
				throw new Exception(string.Format("Cannot change ChannelGroup {0} to Repository with RepositoryKey=Guid.Empty", channelGroup.Name));
			}

			// Unlike AddChannelGroup, these properties are only warned about and not cleared,
			// because the passed object is never attached; its scalar fields are copied onto the
			// stored row instead.
			if (channelGroup.Children.Count > 0 || channelGroup.Parent != null || channelGroup.Channels.Count > 0)
			{
				Logger.Warn((int)EventId.UpdateChannelGroupWarning, "UpdateChannelGroup Warning. Properties Children, Channels, and Parent should not be set.");
			}
			using (var context = new AlroraContext())
			{
				var dbGroup = context.ChannelGroups.FirstOrDefault(g => g.ChannelGroupKey == channelGroup.ChannelGroupKey);
				if (dbGroup == null)
				{
					throw new Exception(
						string.Format("UpdateChannelGroup failed. ChannelGroup '{0}' not found", channelGroup.ChannelGroupKey));
				}

				// Copy the existing ChannelGroup so that it can be returned in case something goes wrong.
				var restoreChannelGroup = new ChannelGroup();
				// The copy is taken before any field is overwritten, so it holds the stored values
				// as they were.
				restoreChannelGroup.UpdateFrom(dbGroup);

				// ExecutionGroupKey, ApplicationServerKey and ParentKey move with the edit, which
				// reassigns the group's channels to another server or parent.
				dbGroup.ExecutionGroupKey = channelGroup.ExecutionGroupKey;
				dbGroup.ApplicationServerKey = channelGroup.ApplicationServerKey;
				dbGroup.ParentKey = channelGroup.ParentKey;
				dbGroup.Sequence = channelGroup.Sequence;
				dbGroup.NoteKey = channelGroup.NoteKey;
				dbGroup.Description = channelGroup.Description;
				if (dbGroup.RepositoryKey != channelGroup.RepositoryKey)
				{
					// Ensure that this ChannelGroup does not have any child groups.
					if (context.ChannelGroups.Count(g => g.ParentKey == dbGroup.ChannelGroupKey) > 0)
					{
						// Raised when any group, deleted or not, has this group as its parent.
						throw new Exception(
							string.Format(
								"UpdateChannelGroup failed. Cannot change the repository key for '{0}' as it contains existing channels",
								channelGroup.Name));
					}
					dbGroup.RepositoryKey = channelGroup.RepositoryKey;
				}
				// The system tab and system group keep their stored Name whatever the edit says.
				if (dbGroup.ChannelGroupKey != VelreVanDefaults.SystemTab &&
					dbGroup.ChannelGroupKey != VelreVanDefaults.SystemGroup)
				{
					dbGroup.Name = channelGroup.Name;
					dbGroup.Description = channelGroup.Description;
				}
				dbGroup.Keywords = channelGroup.Keywords;
				dbGroup.ModifiedDateTime = DateTime.UtcNow;
				context.SaveChanges();

				// The caller receives the values from before this update, even when the save
				// succeeded.
				return restoreChannelGroup;
			}
		}

		#endregion

		#region NuGetRepository Methods
		public List<NugetRepository> GetNugetRepositories()
		{
			using (var context = new AlroraContext())
			{
				return context.NugetRepositories.ToList();
			}
		}

		/// <summary>
		/// Both timestamps get the same instant on insert; an empty key throws before the database
		/// is touched.
		/// </summary>
		public void AddNugetRepository(NugetRepository nugetRepository)
		{
			if(nugetRepository.NugetRepositoryKey == Guid.Empty)
			{
				throw new Exception("Cannot Add a Nuget Repository with an Empty NugetRepositoryKey");
			}
			using (var context = new AlroraContext())
			{
				nugetRepository.CreatedDateTime = nugetRepository.ModifiedDateTime = DateTime.UtcNow;
				context.NugetRepositories.Add(nugetRepository);
				context.SaveChanges();
			}
		}

		/// <summary>
		/// Replaces every editable field, credentials included, with the caller's values; a missing
		/// row throws.
		/// </summary>
		public void UpdateNugetRepository(NugetRepository nugetRepository)
		{
			if (nugetRepository.NugetRepositoryKey == Guid.Empty)
			{
				throw new Exception("Cannot Add a Nuget Repository with an Empty NugetRepositoryKey");
			}
			using (var context = new AlroraContext())
			{
				var dbNugetRepository = context.NugetRepositories.FirstOrDefault(r => r.NugetRepositoryKey == nugetRepository.NugetRepositoryKey);
				if(dbNugetRepository == null)
				{
					throw new Exception("Cannot Update Nuget Repository {0}. Repository not found.");
				}
				dbNugetRepository.Name = nugetRepository.Name;
				dbNugetRepository.Uri = nugetRepository.Uri;
				dbNugetRepository.User = nugetRepository.User;
				dbNugetRepository.Password = nugetRepository.Password;
				dbNugetRepository.UseIntegratedSecurity = nugetRepository.UseIntegratedSecurity;
				dbNugetRepository.IsDisabled = nugetRepository.IsDisabled;
				dbNugetRepository.ModifiedDateTime = DateTime.UtcNow;
				context.SaveChanges();
			}
		}

		/// <summary>
		/// Hard delete; an unknown key affects no rows and does not throw.
		/// </summary>
		public void DeleteNugetRepository(Guid nugetRepositoryKey)
		{
			using (var context = new AlroraContext())
			{
				context.Database.ExecuteSqlCommand("DELETE FROM NugetRepository where NugetRepositoryKey = {0}", nugetRepositoryKey);
			}
		}
		#endregion NuGetRespository Methods

		#region Database Methods

		/// <summary>
		/// Follows device, channel, group and repository in one query; the result is null when the
		/// device or any link along the way is missing.
		/// </summary>
		public Repository GetRepositoryByDeviceKey(Guid deviceKey)
		{
			using (var context = new AlroraContext())
			{
				return context.Devices.Where(d => d.DeviceKey == deviceKey).Select(d => d.Channel.ChannelGroup.Repository).FirstOrDefault();
			}
		}

		public Repository GetRepositoryByRepositoryKey(Guid repositoryKey)
		{
			using (var context = new AlroraContext())
			{
				return context.Repositories.FirstOrDefault(q => q.RepositoryKey == repositoryKey);
			}
		}

		/// <summary>
		/// Only queue repositories; GetDatabases returns every type.
		/// </summary>
		public List<Repository> GetRepositories()
		{
			using (var context = new AlroraContext())
			{
				return context.Repositories.Where(q => q.RepositoryTypeCode == "Queue").ToList();
			}			
		}

		public List<Repository> GetDatabases()
		{
			using (var context = new AlroraContext())
			{
				return
					context.Repositories.ToList();				
			}
		}

		/// <summary>
		/// Enabled repositories with at least one maintenance task switched on.
		/// </summary>
		public List<Repository> GetDatabasesToBackup()
		{
			using (var context = new AlroraContext())
			{
				return context.Repositories.Where(d => !d.IsDisabled &&
					(d.IsBackupEnabled || d.IsIndexMaintenanceEnabled || d.IsIntegrityCheckEnabled || d.IsNightlyCleanupScriptEnabled)).ToList();
			}
		}

		/// <summary>
		/// Builds the SET list from only the timestamps supplied while always passing all nine
		/// values, so placeholders {0} to {8} keep their positions. RecoveryModel is always
		/// written, and a log backup alone does not move LastMaintenanceDateTimeUTC. Example: only
		/// a full backup time gives SET RecoveryModel, LastFullBackupDateTime and
		/// LastMaintenanceDateTimeUTC, the last set to the current UTC time.
		/// </summary>
		public void UpdateDatabaseMaintenanceInfo(Guid repositoryKey, string recoveryModel, DateTime? updateLogBackupTimeStamp, DateTime? updateDiffBackupTimestamp,
			DateTime? updateFullBackupTimestamp, DateTime? updateIndexMaintenanceTimestamp, DateTime? updateInterityCheckTimestamp,
			DateTime? updateNightlyCleanupTimestamp)
		{
			using (var context = new AlroraContext())
			{
				var sql = new StringBuilder("UPDATE Repository SET [RecoveryModel]={0}");
				if (updateLogBackupTimeStamp != null)
				{
					sql.Append(",[LastLogBackupDateTime]={1}");
				}
				if (updateDiffBackupTimestamp != null)
				{
					sql.Append(",[LastDifferentialBackupDateTime]={2}");
				}
				if (updateFullBackupTimestamp != null)
				{
					sql.Append(",[LastFullBackupDateTime]={3}");
				}
				if (updateIndexMaintenanceTimestamp != null)
				{
					sql.Append(",[LastIndexMaintenanceDateTime]={4}");
				}
				if (updateInterityCheckTimestamp != null)
				{
					sql.Append(",[LastIntegrityCheckDateTime]={5}");
				}
				if (updateNightlyCleanupTimestamp != null)
				{
					sql.Append(",[LastNightlyCleanupDateTime]={6}");
				}
				if (updateDiffBackupTimestamp != null || updateFullBackupTimestamp != null || updateIndexMaintenanceTimestamp != null ||
					updateInterityCheckTimestamp != null || updateNightlyCleanupTimestamp != null)
				{
					// When any of the maintenance operations are executed, then the LastMaintenanceDateTimeUTC is updated
					// This allows the just completed maintenance operations to be used as basis as to when to run the next one of the maintenance tasks
					sql.Append(",[LastMaintenanceDateTimeUTC]={7}");
				}
				sql.Append(" WHERE RepositoryKey = {8}");
				context.Database.ExecuteSqlCommand(sql.ToString(), recoveryModel, updateLogBackupTimeStamp, updateDiffBackupTimestamp,
					updateFullBackupTimestamp, updateIndexMaintenanceTimestamp, updateInterityCheckTimestamp, updateNightlyCleanupTimestamp, DateTime.UtcNow,
					repositoryKey);
			}
		}

		/// <summary>
		/// IsDeleted on the argument means remove the stored row; otherwise the row is inserted or
		/// updated. RepositoryTypeCode and CreatedDateTime are set only on insert, so an existing
		/// repository's type never changes here.
		/// </summary>
		public void UpdateRepository(Repository repository)
		{
			using (var context = new AlroraContext())
			{
				var dbRepository = context.Repositories.FirstOrDefault(q => q.RepositoryKey == repository.RepositoryKey);
				if (repository.IsDeleted)
				{
					if (dbRepository != null)
					{
						try
						{
							// Runs on a separate context with no enclosing transaction; a failure
							// is logged and the repository row is still removed.
							using (AlroraContext cleanupContext = new AlroraContext())
							{
								cleanupContext.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "dbo.Cleanup_CNXN");
							}
						}
						catch (Exception e)
						{
							Logger.ErrorFormat((int)EventId.RepositoryCleanupFailed, "Failed to run Cleanup_CNXN on {0}. {1}", context.Database.Connection.Database, e.GetExceptionChain(false));
						}
						context.Repositories.Remove(dbRepository);
					}
				}
				else
				{
					var dt = DateTime.UtcNow;
					if (dbRepository == null)
					{
						dbRepository = new Repository
										   {
											   RepositoryKey = repository.RepositoryKey,
											   RepositoryTypeCode = repository.RepositoryTypeCode,
											   CreatedDateTime = dt
										   };
						context.Repositories.Add(dbRepository);
					}

					dbRepository.DataSource = repository.DataSource;
					dbRepository.Catalog = repository.Catalog;
					dbRepository.IsDisabled = repository.IsDisabled;

					dbRepository.BackupPath = repository.BackupPath;
					dbRepository.IsBackupEnabled = repository.IsBackupEnabled;
					dbRepository.IsIndexMaintenanceEnabled = repository.IsIndexMaintenanceEnabled;
					dbRepository.IsIntegrityCheckEnabled = repository.IsIntegrityCheckEnabled;
					dbRepository.MaintenanceTime = repository.MaintenanceTime;
					dbRepository.FullBackupDayOfWeek = repository.FullBackupDayOfWeek;
					dbRepository.IsNightlyCleanupScriptEnabled = repository.IsNightlyCleanupScriptEnabled;

					dbRepository.ModifiedDateTime = dt;
				}

				context.SaveChanges();
			}			
		}
		#endregion

		#region GetETLLast30Minutes
		public List<ErrorsLast30Minutes> GetErrorsLast30Minutes()
		{
			using (var context = new AlroraContext())
			{
				return GetErrorsLast30Minutes(context);
			}
		}
		/// <summary>
		/// Reads the ErrorsLast30Minutes view through the caller's context.
		/// </summary>
		public List<ErrorsLast30Minutes> GetErrorsLast30Minutes(AlroraContext context)
		{
			return context.Database.SqlQuery<ErrorsLast30Minutes>(@"SELECT * FROM ErrorsLast30Minutes").ToList();
		}
		#endregion

		#region ChannelGroupState, ChannelState and MessageStatistics materializers
		/// <summary>
		/// Maps one ChannelStateView row. Each counter read with as falls back to -1 when the value
		/// is DBNull or not boxed as exactly that type, while the keys, state, dates and iteration
		/// use typed getters and throw on NULL.
		/// </summary>
		readonly Materializer<ChannelStatistic> m_ChannelEventMaterializer = Materializer
					.CreateMaterializer<ChannelStatistic>(r => new ChannelStatistic
					{
						ChannelKey = r.GetGuid(r.GetOrdinal("ChannelKey")),
						ExecutionGroupKey = r.GetGuid(r.GetOrdinal("ExecutionGroupKey")),
						ActualStateTypeCode = r.GetString(r.GetOrdinal("ActualStateTypeCode")),
						MessageCount = r["MessageCount"] as long? ?? -1,
						InProcessCount = r["InProcessCount"] as long? ?? -1,
						CacheCountOverride = r["CacheCountOverride"] as int? ?? -1,
						MaximumLifetimeMessageCount = r["MaximumLifetimeMessageCount"] as long? ?? -1,
						CurrentLifetimeMessageCount = r["CurrentLifetimeMessageCount"] as long? ?? -1,
						OverheadCount = r["OverheadCount"] as int? ?? -1,
						InputValidationErrors = r["InputValidationErrors"] as int? ?? -1,
						InputRunTimeErrors = r["InputRunTimeErrors"] as int? ?? -1,
						OutputValidationErrors = r["OutputValidationErrors"] as int? ?? -1,
						OutputRunTimeErrors = r["OutputRunTimeErrors"] as int? ?? -1,
						MessagesReceived24Hour = r["MessagesReceived24Hour"] as long? ?? -1,
						MessagesSent24Hour = r["MessagesSent24Hour"] as long? ?? -1,
						CommandsReceived24Hour = r["CommandsReceived24Hour"] as long? ?? -1,
						CommandsSent24Hour = r["CommandsSent24Hour"] as long? ?? -1,
						InputRunTimeErrors24Hour = r["InputRunTimeErrors24Hour"] as int? ?? -1,
						InputValidationErrors24Hour = r["InputValidationErrors24Hour"] as int? ?? -1,
						OutputRunTimeErrors24Hour = r["OutputRunTimeErrors24Hour"] as int? ?? -1,
						OutputValidationErrors24Hour = r["OutputValidationErrors24Hour"] as int? ?? -1,
						LastUpdateDateTime = r.GetDateTime(r.GetOrdinal("LastUpdateDateTimeUTC")),
						StateIteration = r.GetInt32(r.GetOrdinal("StateIteration")),
						NumberOfBuffers = r.GetInt32(r.GetOrdinal("NumberOfBuffers"))
					});

		/// <summary>
		/// Maps one DeviceStateView row; all three columns are read with typed getters and must be
		/// non-null.
		/// </summary>
		readonly Materializer<DeviceStateInfo> m_DeviceStateEventMaterializer = Materializer
					.CreateMaterializer<DeviceStateInfo>(r => new DeviceStateInfo
					{
						DeviceKey = r.GetGuid(r.GetOrdinal("DeviceKey")),
						LastUpdateDateTime = r.GetDateTime(r.GetOrdinal("LastUpdateDateTimeUTC")),
						OperationalState = r.GetString(r.GetOrdinal("OperationalState"))
					});

		/// <summary>
		/// Maps one ChannelGroupStateView row; every column is read with a typed getter, so a NULL
		/// in any of them, ProcessInfo included, throws during materialization.
		/// </summary>
		readonly Materializer<ChannelGroupState> m_ChannelGroupStateMaterializer = Materializer
					.CreateMaterializer<ChannelGroupState>(r => new ChannelGroupState
					{
						ChannelCount = r.GetInt32(r.GetOrdinal("ChannelCount")),
						RunningChannels = r.GetInt32(r.GetOrdinal("RunningChannels")),
						ChangingStateChannels = r.GetInt32(r.GetOrdinal("ChangingStateChannels")),
						FailedChannels = r.GetInt32(r.GetOrdinal("FailedChannels")),
						StoppedChannels = r.GetInt32(r.GetOrdinal("StoppedChannels")),
						ChannelGroupKey = r.GetGuid(r.GetOrdinal("ChannelGroupKey")),
						ExecutionGroupKey = r.GetGuid(r.GetOrdinal("ExecutionGroupKey")),
						LastUpdateDateTime = r.GetDateTime(r.GetOrdinal("LastUpdateDateTimeUTC")),
						StateIteration = r.GetInt32(r.GetOrdinal("StateIteration")),
						ProcessId = r.GetInt32(r.GetOrdinal("ProcessId")),
						ProcessInfo = r.GetString(r.GetOrdinal("ProcessInfo")),
						DisabledChannels = r.GetInt32(r.GetOrdinal("DisabledChannels")),
						IsAlive = r.GetBoolean(r.GetOrdinal("IsAlive"))
					});

		/// <summary>
		/// Reads all four totals as 64-bit integers.
		/// </summary>
		readonly Materializer<ErrorsLast30Minutes> m_ErrorSummaryMaterializer = Materializer
					.CreateMaterializer<ErrorsLast30Minutes>(r => new ErrorsLast30Minutes
					{
						InputValidationErrors = r.GetInt64(r.GetOrdinal("InputValidationErrors")),
						InputRunTimeErrors = r.GetInt64(r.GetOrdinal("InputRunTimeErrors")),
						OutputValidationErrors = r.GetInt64(r.GetOrdinal("OutputValidationErrors")),
						OutputRunTimeErrors = r.GetInt64(r.GetOrdinal("OutputRunTimeErrors"))
					});
		#endregion

		#region Database Statistics

		/// <summary>
		/// Maps the single status row of GetRepositoryInfo's first query; MessageCount must be
		/// non-null for GetInt32.
		/// </summary>
		readonly static Materializer<RepositoryInfo> m_DatabaseStatusMaterializer = Materializer
					.CreateMaterializer<RepositoryInfo>(r => new RepositoryInfo
					{
						Catalog = r.GetString(r.GetOrdinal("Catalog")),
						DataSource = r.GetString(r.GetOrdinal("DataSource")),
						ProductVersion = r.GetString(r.GetOrdinal("ProductVersion")),
						Edition = r.GetString(r.GetOrdinal("Edition")),
						Status = r.GetString(r.GetOrdinal("Status")),
						Recovery = r.GetString(r.GetOrdinal("Recovery")),
						MessageCount = r.GetInt32(r.GetOrdinal("MessageCount"))
					});

		/// <summary>
		/// Sizes arrive already converted to megabytes by the query.
		/// </summary>
		readonly static Materializer<DatabaseFileInfo> m_DatabaseFileInfoMaterializer = Materializer
					.CreateMaterializer<DatabaseFileInfo>(r => new DatabaseFileInfo
					{
						LogicalName = r.GetString(r.GetOrdinal("LogicalName")),
						PhysicalName = r.GetString(r.GetOrdinal("PhysicalName")),
						SizeInMB = r.GetInt32(r.GetOrdinal("SizeInMB")),
						UsedSizeInMB = r.GetInt32(r.GetOrdinal("UsedSizeInMB"))
					});

		/// <summary>
		/// BackupSize is read as a decimal, matching the backup size column it is selected from.
		/// </summary>
		readonly static Materializer<DatabaseBackupHistory> m_DatabaseBackupHistoryMaterializer = Materializer
					.CreateMaterializer<DatabaseBackupHistory>(r => new DatabaseBackupHistory
					{
						BackupType = r.GetString(r.GetOrdinal("BackupType")),
						BackupStartDate = r.GetDateTime(r.GetOrdinal("BackupStartDate")),
						BackupFinishDate = r.GetDateTime(r.GetOrdinal("BackupFinishDate")),
						BackupSize = r.GetDecimal(r.GetOrdinal("BackupSize")),
						PhysicalDeviceName = r.GetString(r.GetOrdinal("PhysicalDeviceName"))
					});


		/// <summary>
		/// Connects straight to the repository's own server and catalog, using the rest of the
		/// global account's connection string and a 5-second connect timeout. The status row is
		/// required; file sizes and backup history are fetched on a best-effort basis, with their
		/// errors collected into Error instead of thrown.
		/// </summary>
		public async Task<RepositoryInfo> GetRepositoryInfo(Guid repositoryKey, CancellationToken cancellationToken)
		{
			// An unknown key returns null before any connection is tried.
			var repository = GetRepositoryByRepositoryKey(repositoryKey);
			if(repository == null)
			{
				return null;
			}
			var sqlBuilder = new SqlConnectionStringBuilder(EnterpriseSettings.GlobalDatabaseUserAccount.ConnectionString)
			{
				DataSource = repository.DataSource,
				InitialCatalog = repository.Catalog,
				ConnectTimeout = 5
			};
			using (var cn = new SqlConnection(sqlBuilder.ToString()))
			{
				await cn.OpenAsync(cancellationToken);
				// MessageCount comes from the row count of the clustered index of dbo.Message in
				// the partition statistics.
				using (var cmd = new SqlCommand("SELECT DB_NAME() Catalog, SERVERPROPERTY('MachineName') DataSource, SERVERPROPERTY('Edition') Edition, SERVERPROPERTY('ProductVersion') ProductVersion, DATABASEPROPERTYEX(DB_NAME(),'Status') Status, DATABASEPROPERTYEX(DB_NAME(),'Recovery') Recovery,(select st.row_count from sys.dm_db_partition_stats st where object_id = OBJECT_ID('dbo.Message', N'U') AND index_id = 1) as MessageCount")
				{
					CommandType = CommandType.Text,
					Connection = cn
				})
				using (var reader = await cmd.ExecuteReaderAsync(cancellationToken))
				{
					// There should only ever be one row here
					var ret = m_DatabaseStatusMaterializer.Materialize(reader).First();
					// The key is copied from the stored repository, since the query cannot return
					// it.
					ret.RepositoryKey = repository.RepositoryKey;
					try
					{
						// size and FILEPROPERTY SpaceUsed are counted in 8 KB pages, so dividing
						// by 128 gives megabytes. Example: 12800 pages give 100 MB.
						using (var filesCommand = new SqlCommand("SELECT name as LogicalName, physical_name as PhysicalName, size/128 SizeInMB, CAST(FILEPROPERTY(name, 'SpaceUsed') AS int)/128 AS UsedSizeInMB from sys.database_files")
						{
							CommandType = CommandType.Text,
							Connection = cn
						})
						using (var filesReader = await filesCommand.ExecuteReaderAsync(cancellationToken))
						{
							ret.DatabaseFiles.AddRange(m_DatabaseFileInfoMaterializer.Materialize(filesReader));
						}
					}
					catch (Exception x)
					{
						ret.Error = x.GetExceptionChain(false);
					}
					// Get backup history for full, incremental and log backups
					try
					{
						using (var backupCommand = new SqlCommand(@"select type as BackupType, backup_start_date as BackupStartDate, backup_finish_date as BackupFinishDate, backup_size as BackupSize, physical_device_name as PhysicalDeviceName from 
		        (select top 1 type, backup_start_date, backup_finish_date, backup_size, physical_device_name
			        from msdb.dbo.backupset b
			        join msdb.dbo.backupmediafamily m on m.media_set_id = b.media_set_id
			        where database_name = @databaseName AND type = 'D' -- Full Backup
			        order by backup_finish_date desc) as FullBackup
		        union
		        select type, backup_start_date, backup_finish_date, backup_size, physical_device_name from 
		            (select top 1 type, backup_start_date, backup_finish_date, backup_size, physical_device_name
			        from msdb.dbo.backupset b
			        join msdb.dbo.backupmediafamily m on m.media_set_id = b.media_set_id
			        where database_name = @databaseName AND type = 'I' -- Incremental Backup
			        order by backup_finish_date desc) as IncrementalBackup 
            union
		          select type, backup_start_date, backup_finish_date, backup_size, physical_device_name from 
		            (select top 1 type, backup_start_date, backup_finish_date, backup_size, physical_device_name
			        from msdb.dbo.backupset b
			        join msdb.dbo.backupmediafamily m on m.media_set_id = b.media_set_id
			        where database_name = @databaseName AND type = 'L' -- Log Backup
			        order by backup_finish_date desc) as LogBackup")
						{
							// The database name comes from the open connection, so it is the
							// catalog actually connected to.
							CommandType = CommandType.Text,
							Connection = cn,
							Parameters = { new SqlParameter("@databaseName", cn.Database) }
						})
						using (var backupReader = await backupCommand.ExecuteReaderAsync(cancellationToken))
						{
							ret.BackupHistory.AddRange(m_DatabaseBackupHistoryMaterializer.Materialize(backupReader));
						}
					}
					catch (Exception x)
					{
						// Errors from both optional parts are joined with a blank line between
						// them.
						ret.Error = ret.Error == null ? x.GetExceptionChain(false) : ret.Error + "\n\n" + x.GetExceptionChain(false);
					}
					return ret;
				}				
			}
		}
		#region GetDeviceStatus
		/// <summary>
		/// Reads the Status column written by the flush, not the in-memory cache, so it can lag a
		/// queued update until the next flush. An unknown device yields a new, empty status object.
		/// </summary>
		public async Task<RealtimeDeviceDisplayStatus> GetDeviceStatusAsync(Guid deviceKey)
		{
			using (var dbContext = new AlroraContext())
			{
				var statusCache = await dbContext.Devices.FirstOrDefaultAsync(d => d.DeviceKey == deviceKey);
				return statusCache == null
					? new RealtimeDeviceDisplayStatus()
					: Serialization.Deserialize<RealtimeDeviceDisplayStatus>(statusCache.Status);
			}
		}
		#endregion
		#endregion Database Statistics

		#region ChannelGroupState, Channel and Device Events (combined into one query for perf)
		/// <summary>
		/// Returns only groups whose rowversion is above the caller's watermark, in rowversion
		/// order, so the last row carries the highest version. WITH(NOLOCK) reads without shared
		/// locks, so rows may reflect uncommitted changes.
		/// </summary>
		readonly static string const_ChannelGroupStateQuery = @"SELECT * FROM ChannelGroupStateView WITH(NOLOCK) WHERE Rowversion > @channelGroupRowversion ORDER BY Rowversion
";
		public List<ChannelGroupState> GetChannelGroupStates(byte[] channelGroupRowVersion)
		{
			using (var connection = new SqlConnection(AlroraContext.DefaultProviderConnectionString))
			{
				using (var command = connection.CreateCommand())
				{
					connection.Open();
					command.CommandText = const_ChannelGroupStateQuery;
					command.CommandType = CommandType.Text;
					// A null watermark is replaced by a new eight-byte array, so the parameter
					// always has a value.
					command.Parameters.Add("@channelGroupRowVersion", SqlDbType.VarBinary, 8).Value = channelGroupRowVersion ?? new byte[8];
					return m_ChannelGroupStateMaterializer.Materialize(command, CommandBehavior.SingleResult).ToList();
				}
			}
		}

		/// <summary>
		/// Equality by DeviceKey alone; UpdateChannel's Except uses it to pair stored and edited
		/// devices, and the hash code matches on the same key.
		/// </summary>
		public class DeviceComparer : IEqualityComparer<Device>
		{
			public bool Equals(Device x, Device y)
			{
				return x.DeviceKey == y.DeviceKey;
			}

			public int GetHashCode(Device device)
			{
				return device.DeviceKey.GetHashCode();
			}
		}

		/// <summary>
		/// Six SELECTs sent as one batch and read in this order: channel, device and group state
		/// changes past their watermarks, the error summary, queue repository keys, and enabled
		/// servers offline for at least 60 seconds.
		/// </summary>
		readonly static string const_ChannelEventQuery = @"SELECT * FROM ChannelStateView WITH(NOLOCK) WHERE Rowversion > @channelRowversion ORDER BY Rowversion
SELECT * FROM DeviceStateView WITH(NOLOCK) WHERE Rowversion > @deviceRowversion ORDER BY Rowversion
SELECT * FROM ChannelGroupStateView WITH(NOLOCK) WHERE Rowversion > @channelGroupRowversion ORDER BY Rowversion
SELECT * FROM ErrorsLast30Minutes WITH(NOLOCK)
SELECT RepositoryKey FROM Repository WITH(NOLOCK) WHERE RepositoryTypeCode = 'Queue'
SELECT * FROM ApplicationServerStatusView WITH(NOLOCK) WHERE IsDisabled = 0 AND OfflineDurationInSeconds >= 60
";
		/// <summary>
		/// Fetches all polling data in one round trip; each null watermark is replaced as in
		/// GetChannelGroupStates. CloseConnection closes the connection when the reader is
		/// disposed.
		/// </summary>
		public async Task<ChannelAndDeviceEvents> GetChannelAndDeviceStatistics(byte[] channelRowversion, byte[] deviceRowversion, byte[] channelGroupRowVersion)
		{
			using (var connection = new SqlConnection(AlroraContext.DefaultProviderConnectionString))
			{				
				using (var command = connection.CreateCommand())
				{
					await connection.OpenAsync();
					var result = new ChannelAndDeviceEvents();
					command.CommandText = const_ChannelEventQuery;
					command.CommandType = System.Data.CommandType.Text;
					command.Parameters.Add("@channelRowversion", System.Data.SqlDbType.VarBinary, 8).Value = channelRowversion ?? new byte[8];
					command.Parameters.Add("@deviceRowversion", System.Data.SqlDbType.VarBinary, 8).Value = deviceRowversion ?? new byte[8];
					command.Parameters.Add("@channelGroupRowVersion", System.Data.SqlDbType.VarBinary, 8).Value = channelGroupRowVersion ?? new byte[8];
					using (var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.CloseConnection))
					{
						result.ChannelStatistics = m_ChannelEventMaterializer.Materialize(reader).ToList(); // Must Materialize in the current DataReader.NextResult
						// The order of these NextResultAsync calls must match the SELECT order in
						// const_ChannelEventQuery; reordering either side feeds rows to the wrong
						// materializer.
						await reader.NextResultAsync();
						result.DeviceOperationalStates = m_DeviceStateEventMaterializer.Materialize(reader).ToList(); // Must Materialize in the current DataReader.NextResult						
						await reader.NextResultAsync();
						result.ChannelGroupStates = m_ChannelGroupStateMaterializer.Materialize(reader).ToList(); // Must Materialize in the current DataReader.NextResult						
						await reader.NextResultAsync();
						result.ErrorSummary = m_ErrorSummaryMaterializer.Materialize(reader).ToList(); // Must Materialize in the current DataReader.NextResult						
						await reader.NextResultAsync();
						// Only the first column, RepositoryKey, is read.
						result.Repositories = reader.Materialize(r => r.GetGuid(0)).ToList();
						await reader.NextResultAsync();
						result.ApplicationServerStatuses = m_ApplicationServerStatusMaterializer.Materialize(reader).ToList();
						return result;
					}
				}				
			}
		}

		/// <summary>
		/// RowVersion, ClusterRowversion, LastTimeOwnershipTaken and LastStartedDateTime are read
		/// with as and may be null; every other column uses a typed getter and must be non-null.
		/// </summary>
		readonly Materializer<ApplicationServerStatus> m_ApplicationServerStatusMaterializer = Materializer
					.CreateMaterializer<ApplicationServerStatus>(r => new ApplicationServerStatus
					{
						ApplicationServerKey = r.GetGuid(r.GetOrdinal("ApplicationServerKey")),
						AlroraVersion = r.GetString(r.GetOrdinal("AlroraVersion")),
						MachineName = r.GetString(r.GetOrdinal("MachineName")),
						Description = r.GetString(r.GetOrdinal("Description")),
						ClusterKey = r.GetGuid(r.GetOrdinal("ClusterKey")),
						IsDisabled = r.GetBoolean(r.GetOrdinal("IsDisabled")),
						ModifiedDateTime = r.GetDateTime(r.GetOrdinal("ModifiedDateTime")),
						CreatedDateTime = r.GetDateTime(r.GetOrdinal("CreatedDateTime")),
						HeartBeatRowVersion = r["RowVersion"] as byte[],
						LastHeartBeatDateTime = r.GetDateTime(r.GetOrdinal("LastHeartBeatDateTime")),						
						IsOwner = r.GetBoolean(r.GetOrdinal("IsOwner")),
						IsClusterAlive = r.GetBoolean(r.GetOrdinal("IsClusterAlive")),
						ClusterHeartBeatRowVersion = r["ClusterRowversion"] as byte[],
						ClusterLastHeartBeatDateTime = r.GetDateTime(r.GetOrdinal("ClusterLastHeartBeatDateTime")),
						LastTimeOwnershipTaken = r["LastTimeOwnershipTaken"] as DateTime?,
						OfflineDurationInSeconds = r.GetInt32(r.GetOrdinal("OfflineDurationInSeconds")),
						LastStartedDateTime = r["LastStartedDateTime"] as DateTime?,
						ServicePort = r.GetInt32(r.GetOrdinal("ServicePort")),
						IsDevelopmentServer = r.GetBoolean(r.GetOrdinal("IsDevelopmentServer")),
						ServiceUser = r.GetString(r.GetOrdinal("ServiceUser")),
						Note = r.GetString(r.GetOrdinal("Note"))
					});
		#endregion

		#region ChannelExists/GetChannel Methods

		public bool ChannelNameExists(string name)
		{
			using (var context = new AlroraContext())
			{
				// Exact name match among undeleted channels.
				return context.Channels.Any(c => c.Name == name && !c.IsDeleted);
			}
		}

		public bool ChannelExists(Guid channelKey)
		{
			using (var context = new AlroraContext())
			{
				// Deleted channels count as existing.
				return context.Channels.Any(c => c.ChannelKey == channelKey);
			}
		}

		public Channel GetChannel(Guid channelKey)
		{
			using (var context = new AlroraContext())
			{
				// Devices and group are not loaded.
				return context.Channels.FirstOrDefault(c => c.ChannelKey == channelKey);
			}
		}

		#endregion

		/// <summary>
		/// Imports the channels from the given channel exchange file.
		/// </summary>
		public List<Channel> InstallChannelsFromFile(string eldetorZipFile, bool canUpdate)
		{
			// The service is resolved once and used for the whole import; without one the method
			// throws before reading the file.
			var service = Initializer.GetInstance<IChannelService>();
			if (service == null)
			{
				throw new Exception("InstallChannelsFromFile error. No IChannelService registered.");
			}
			var plugins = PluginMethods.Instance.GetPlugins();
			var defaultGroupKey = VelreVanDefaults.DefaultGroup;
			// Falls back to the first top-level group when the default group is missing; First
			// throws if there are none at all.
			var defaultGroup = GetGroup(defaultGroupKey) ?? GetGroups().First();
			var channelTabs = GetGroupTabs(defaultGroupKey);
			var log = new StringBuilder();
			var channels = ImportExport.ParseZipFile(ref log, eldetorZipFile, string.Empty, plugins).ToList();
			// Loops over a copy so channels can be removed from the list inside the loop.
			foreach (var channel in channels.ToList())
			{
				// Without canUpdate, a channel whose key already exists, deleted or not, is
				// dropped from the import and logged.
				if (!canUpdate && ChannelExists(channel.ChannelKey))
				{
					channels.Remove(channel);
					Logger.InfoFormat("Channel with name '{0}' already exists, and will not be re-imported", channel.Name);
				}
				else
				{
					if (string.IsNullOrWhiteSpace(channel.TabName))
					{
						channel.TabName = "Default";
					}
					// Tab names match ignoring case. A missing tab is created under the default
					// group with its server and repository, then added to channelTabs so later
					// channels naming it reuse it. Example: two channels with tab Lab create one
					// tab.
					var tab = channelTabs.FirstOrDefault(t => string.Compare(t.Name, channel.TabName, StringComparison.OrdinalIgnoreCase) == 0);
					if (tab == null)
					{
						tab = new ChannelGroup
						{
							ApplicationServerKey = defaultGroup.ApplicationServerKey,
							RepositoryKey = defaultGroup.RepositoryKey,
							ChannelGroupKey = Guid.NewGuid(),
							ParentKey = defaultGroup.ChannelGroupKey,
							Name = channel.TabName,
						};
						AddChannelGroup(tab);
						channelTabs.Add(tab);
					}
					channel.ChannelGroupKey = tab.ChannelGroupKey;
				}
			}

			if (channels.Count > 0)
			{
				// Wait blocks until the import finishes; a failure surfaces wrapped in an
				// AggregateException.
				ImportExport.ImportChannels(eldetorZipFile, string.Empty, channels, plugins, service, false, canUpdate, false).Wait();
				Logger.InfoFormat("Imported channels: {0}. {1}", channels.Select(c => c.Name).Stringify(", "), log);
			}
			// Only the channels kept for import are returned.
			return channels;
		}

		/// <summary>
		/// A group key matches channels in the group itself or in any of its tabs; results are
		/// ordered by Sequence, then by creation time.
		/// </summary>
		public List<Channel> GetChannels(Guid? channelGroupKey)
		{
			using (var context = new AlroraContext())
			{
				return channelGroupKey != null
						? context.Channels.Include("Devices").Where(c => !c.IsDeleted && (c.ChannelGroupKey == channelGroupKey || c.ChannelGroup.ParentKey == channelGroupKey))
							.OrderBy(c => c.Sequence).ThenBy(c => c.CreatedDateTime).ToList()
					  : context.Channels.Include("Devices").Where(c => !c.IsDeleted)
							.OrderBy(c => c.Sequence).ThenBy(c => c.CreatedDateTime).ToList();
			}
		}


		/// <summary>
		/// Start Channel
		/// </summary>
		/// <param name="channelKey">Channel Key to start</param>
		public Channel StartChannel(Guid channelKey)
		{
			// Only the requested state is set; the actual state is written elsewhere, for example
			// by UpdateIsAliveStatus or SetChannelStateToStopped.
			return ChangeRequestedChannelState(channelKey, ChannelState.Running);
		}

		/// <summary>
		/// Stop Channel
		/// </summary>
		/// <param name="channelKey">Channel Key to stop</param>
		public Channel StopChannel(Guid channelKey)
		{
			return ChangeRequestedChannelState(channelKey, ChannelState.Stopped);
		}

		/// <summary>
		/// Change the channel's requested state
		/// </summary>
		public Channel ChangeRequestedChannelState(Guid channelKey, ChannelState state)
		{
			// Deleted channels and unknown keys throw, and the channel keyed by Guid.Empty may
			// only be requested to run. ModifiedDateTime is stamped with the new requested state.
			using (var context = new AlroraContext())
			{
				if (channelKey == Guid.Empty && state != ChannelState.Running)
				{
					throw new Exception("ChangeRequestedChannelState: Cannot stop the System Device");
				}

				var channel = context.Channels.Include(c => c.ChannelGroup).FirstOrDefault(c => c.ChannelKey == channelKey);
				if (channel == null)
				{
					throw new Exception(string.Format("Channel '{0}' does not exist", channelKey));
				}
				if (channel.IsDeleted)
				{
					throw new Exception(string.Format("Cannot change '{0}' state to {1} because it has been deleted.", channel, state));
				}

				channel.RequestedState = state;

				channel.ModifiedDateTime = DateTime.UtcNow;
				context.SaveChanges();

				return channel;
			}
		}

		public void LockChannel(Guid channelKey, string user)
		{
			lock (m_Object)
			{
				using (var context = new AlroraContext())
				{
					// One batch claims the lock only when nobody holds it, then returns the
					// caller's own name or the current holder's. The condition in the UPDATE
					// decides between competing callers; m_Object only serializes calls inside
					// this process. A user already holding the lock passes again, compared
					// ignoring case, and the lock time is not refreshed. For an unknown key no row
					// is returned, lockedBy is null and no exception is thrown.
					var lockedBy =
						context.Database.SqlQuery<string>(@"UPDATE Channel SET LockUser = {0}, LockDateTime = SYSUTCDATETIME() WHERE ChannelKey = {1} AND (LockUser IS NULL OR LockUser = '')
IF @@ROWCOUNT=0  SELECT LockUser from Channel WHERE ChannelKey = {1} ELSE SELECT {0}
", user, channelKey).FirstOrDefault();

					if (!string.IsNullOrEmpty(lockedBy) && string.Compare(lockedBy, user, StringComparison.OrdinalIgnoreCase) != 0)
					{
						var index = lockedBy.LastIndexOf('\\');
						if (index > 0)
						{
							lockedBy = lockedBy.Substring(0, index);
						}
						throw new Exception(string.Format("Channel is already locked by {0}.", lockedBy));
					}
				}
			}
		}

		public void UnLockChannel(Guid channelKey)
		{
			using (var context = new AlroraContext())
			{
				// Clears the lock whoever holds it; saving through UpdateChannel clears it as
				// well.
				context.Database.ExecuteSqlCommand("UPDATE Channel SET LockUser = null, LockDateTime = null WHERE ChannelKey = {0}", channelKey);
			}
		}
	}
}
