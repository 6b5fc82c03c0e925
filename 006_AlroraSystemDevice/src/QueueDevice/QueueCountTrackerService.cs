namespace Alrora.SystemDevice.QueueDevice
{
	using System;
	using System.Collections.Concurrent;
	using System.Threading;

	using Alrora.Core;
	using Alrora.Share.Logger;

	/// <summary>
	/// Service that tracks the messages queued in Queue devices - and generates alerts for Alrora services if queued messages are too old.
	/// </summary>
	public static class QueueCountTrackerService
	{
		#region Locals
		/// <summary>
		/// Re-armed from the callback's finally block, so a slow pass delays the next one rather
		/// than overlapping it.
		/// </summary>
		private const int CountTrackerInterval = 120 * 1000; // Once every 2 minutes
		private static readonly Timer CountTrackerTimer;
		#endregion Locals

		#region Constructors
		static QueueCountTrackerService()
		{
			// Created with no due time; the callback only runs once Change arms it.
			CountTrackerTimer = new Timer(_CountTrackerCallback);
			// First pass one minute after first use, then one-shot again; periodic behaviour comes
			// only from re-arming in the callback.
			CountTrackerTimer.Change(60 * 1000, Timeout.Infinite);
		}
		#endregion Constructors

		#region StartQueue
		/// <summary>
		/// Add a queue device to track.
		/// </summary>
		/// <param name="queueDevice">The queue device.</param>
		public static void StartQueue(QueueDevice queueDevice)
		{
			try
			{
				// Keyed by DeviceKey, so starting a device twice keeps one entry and the latest
				// instance replaces the earlier one.
				_MonitoredDevices.AddOrUpdate(queueDevice.DeviceKey, queueDevice, (e, c) => queueDevice);
			}
			catch (Exception exception)
			{
				Logger.WarnFormat(5438, "QueueCountTrackerService.Start failed: {0}", exception.GetExceptionChain(false));
			}
		}
		#endregion StartQueue

		#region StopQueue
		/// <summary>
		/// Remove a queue device to track.
		/// </summary>
		/// <param name="queueDevice">The queue device.</param>
		public static void StopQueue(QueueDevice queueDevice)
		{
			try
			{
				QueueDevice data;
				// Removing a key that is not present is not an error; the out value is discarded.
				_MonitoredDevices.TryRemove(queueDevice.DeviceKey, out data);
			}
			catch (Exception exception)
			{
				Logger.WarnFormat(5439, "QueueCountTrackerService.Stop failed: {0}", exception.GetExceptionChain(false));
			}
		}
		#endregion StopQueue

		#region _CountTrackerCallback
		/// <summary>
		/// The timer callback that processes the queues
		/// </summary>
		/// <param name="state"></param>
		/// <remarks>
		/// This is registered to run at a 2 minute intervals, so all the devices are processed periodically.
		/// </remarks>
		private static void _CountTrackerCallback(object state)
		{
			try
			{
				var now = DateTime.UtcNow;
				// Values is a snapshot, so removing a disabled device inside the loop does not
				// disturb enumeration.
				foreach (var queueDevice in _MonitoredDevices.Values)
				{
					if (queueDevice.MessageChannel.Status == ChannelState.Disabled)
					{
						StopQueue(queueDevice);
						continue;
					}

					// Only refreshes the oldest-message time once the last empty stamp is at least
					// the threshold old, then resets it, so the refresh runs at most once per
					// threshold period.
					if (queueDevice.LastEmptyQueueStamp > DateTime.MinValue)
					{
						if (now.Subtract(queueDevice.LastEmptyQueueStamp).TotalMinutes >=
							queueDevice.Configuration.GenerateErrorQueuedMessageOlderThanXMinutes)
						{
							queueDevice.GetOldestQueueMessageDateTime();
							queueDevice.LastEmptyQueueStamp = now;
						}
					}

					// If OldestQueuedMessageDateTime is MinValue this age is huge and may overflow
					// the cast; the MinValue check below keeps it out of the alert.
					var age = (int)now.Subtract(queueDevice.OldestQueuedMessageDateTime).TotalMinutes;

					// Alerts repeat no more often than the threshold, e.g. a 30 minute threshold
					// gives at most one error every 30 minutes per device.
					if ((queueDevice.OldestQueuedMessageDateTime > DateTime.MinValue) &&
						(age >= queueDevice.Configuration.GenerateErrorQueuedMessageOlderThanXMinutes) &&
						(now.Subtract(queueDevice.LastAlertStamp).TotalMinutes >=
						queueDevice.Configuration.GenerateErrorQueuedMessageOlderThanXMinutes))
					{
						// Up to 60 minutes show as minutes, beyond as hours with one decimal, e.g.
						// 150 minutes gives "2.5 hours".
						var timePassed = age <= 60 ? $"Actual age = {age} minutes" : $"Actual age = {(age / 60.0).ToString("0.0")} hours";
						queueDevice.Logger.ErrorFormat(
							5440,
							"Channel '{0}' has queued message(s) which are at least {1} minutes old. ({2}).",
							queueDevice.MessageChannel.ChannelName,
							queueDevice.Configuration.GenerateErrorQueuedMessageOlderThanXMinutes,
							timePassed);

						queueDevice.LastAlertStamp = now;
					}
				}
			}
			catch (Exception exception)
			{
				Logger.ErrorFormat(5441, "Failed to determine state when tracking the number of items in a queue: {0}", exception.GetExceptionChain(false));
			}
			finally
			{
				// Runs even after a failure so tracking never stops.
				CountTrackerTimer.Change(CountTrackerInterval, Timeout.Infinite);
			}
		}
		#endregion _CountTrackerCallback
		#region Data

		// The list of channel id's with queue devices to track the message counts from
		private static readonly ConcurrentDictionary<Guid, QueueDevice> _MonitoredDevices = new ConcurrentDictionary<Guid, QueueDevice>();
		private static readonly ILogger Logger = LogManager.GetLogger("QueueCountTrackerService");

		#endregion Data
	}
}
