using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrora.Core
{
  /// <summary>
  /// Dataset containing device statitics and caching.
  /// </summary>
  [DataContract]
  public class DeviceStat
  {
    /// <summary>
    /// Constructor for the data structure.
    /// </summary>
    /// <param name="deviceKey">Device's key</param>
    /// <param name="pluginName">Device's plugin name</param>
    /// <param name="isQueueDevice">Flag indicating if the device is a queue device</param>
    /// <param name="deviceName">Device's display name</param>
    /// <param name="errorsLast30min">Number of errors in the last 30 minutes</param>
    /// <param name="isDelete">Flag indicating if the device has been removed from the device list</param>
    /// <param name="isPaused">Flag indicating if the device is paused</param>
    /// <param name="status">Device status. For native device this was the ConnectionState enum. For the .NET device this is the FSM state.</param>
    /// <param name="queued">Queue count</param>
    /// <param name="processedToday">Number of messages processed since midnight</param>
    /// <param name="filteredToday">Number of messages filtered since midnight</param>
    /// <param name="errorsToday">Number of errors since midnight</param>
    /// <param name="queueSpeed">Queue speed</param>
    /// <param name="processSpeed">Process speed</param>
    /// <param name="filterSpeed">Filter speed</param>
    /// <param name="errorSpeed">Error speed</param>
    /// <param name="lastQueuedDateTime">Time of last message queued (ISO8601)</param>
    /// <param name="lastProcesseDateTime">Time of last message processed (ISO8601)</param>
    /// <param name="lastErrorDateTime">Time of last error (ISO8601)</param>
    /// <param name="measurementDateTime"></param>
    /// <param name="totalMessageCount"></param>
    /// <param name="oldestQueuedMessageDateTime">Oldest queued message (ISO8601)</param>
    /// <param name="oldestErroredMessageDateTime">Oldest error message (ISO8601)</param>
    /// <param name="version">Cache version </param>
    public DeviceStat(Guid deviceKey, string pluginName, bool isQueueDevice, string deviceName, int errorsLast30min, bool isDelete, bool isPaused, 
      string status, long queued, long processedToday, long filteredToday, long  errorsToday, int queueSpeed, int processSpeed, int filterSpeed, int errorSpeed,
      DateTime? lastQueuedDateTime, DateTime? lastProcesseDateTime, DateTime? lastErrorDateTime, DateTime measurementDateTime, long totalMessageCount, DateTime? oldestQueuedMessageDateTime,
      DateTime? oldestErroredMessageDateTime, long version)
    {
      // The constructor stores the DateTime values as they are, so each value's Kind decides the
      // offset of the DateTimeOffset. Utc gives +00:00, while Local or Unspecified gives the
      // machine's local offset. The counter Update overload instead forces every value to UTC.
      DeviceKey = deviceKey;
      PluginName = pluginName;
      IsQueueDevice = isQueueDevice;
      DeviceName = deviceName;
      ErrorCountLast30Min = errorsLast30min;
      IsDeleted = isDelete;
      IsPaused = isPaused;
      Status = status;
      Queued = queued;
      ProcessedToday = processedToday;
      FilteredToday = filteredToday;
      ErrorsToday = errorsToday;
      QueueSpeed = queueSpeed;
      ProcessSpeed = processSpeed;
      FilterSpeed = filterSpeed;
      ErrorSpeed = errorSpeed;
      // A null time stays null through the implicit conversion to DateTimeOffset, so "never
      // happened" is kept.
      LastQueuedDateTime = lastQueuedDateTime;
      LastProcessedDateTime = lastProcesseDateTime;
      LastErrorDateTime = lastErrorDateTime;
      // The measurement time cannot be null, so every stat always carries the time its values were
      // taken.
      MeasurementDateTime = measurementDateTime;
      TotalMessageCount = totalMessageCount;
      OldestQueuedMessageDateTime = oldestQueuedMessageDateTime;
      OldestErroredMessageDateTime = oldestErroredMessageDateTime;
      // The version set here links this stat to a cache version; both Update overloads overwrite
      // it.
      Version = version;
    }

    /// <summary>
    /// Device key
    /// </summary>
    [DataMember]
    public Guid DeviceKey { get; private set; }

    /// <summary>
    /// Device plugin name
    /// </summary>
    [DataMember]
    public string PluginName { get; private set; }

    /// <summary>
    /// Flag indicating if the device is a queue device.
    /// </summary>
    [DataMember]
    public bool IsQueueDevice { get; private set; }

    /// <summary>
    /// Device names
    /// </summary>
    [DataMember]
    public string DeviceName { get; private set; }

    /// <summary>
    /// Number of errors in the last 30 minutes
    /// </summary>
    [DataMember]
    public int ErrorCountLast30Min { get; private set; }

    /// <summary>
    /// Flag indicating if the device has been removed from the device list
    /// </summary>
    [DataMember]
    public bool IsDeleted { get; private set; }

    /// <summary>
    /// Flag indicating if the device has been paused
    /// </summary>
    [DataMember]
    public bool IsPaused { get; private set; }

    /// <summary>
    /// Status representing the status of the device. For native device this was the ConnectionState enum. For the .NET device this is the FSM state.
    /// </summary>
    [DataMember]
    public string Status { get; private set; }

    /// <summary>
    /// Queue count
    /// </summary>
    [DataMember]
    public long Queued { get; private set; }

    /// <summary>
    /// Processed since midnight
    /// </summary>
    [DataMember]
    public long ProcessedToday { get; private set; }

    /// <summary>
    /// Errors since midnight
    /// </summary>
    [DataMember]
    public long ErrorsToday { get; private set; }

    /// <summary>
    /// Filtered since midnight
    /// </summary>
    [DataMember]
    public long FilteredToday { get; private set; }

    /// <summary>
    /// Queue speed
    /// </summary>
    [DataMember]
    public int QueueSpeed { get; private set; }

    /// <summary>
    /// Process speed
    /// </summary>
    [DataMember]
    public int ProcessSpeed { get; private set; }

    /// <summary>
    /// Error speed
    /// </summary>
    [DataMember]
    public int ErrorSpeed { get; private set; }

    /// <summary>
    /// Filter speed
    /// </summary>
    [DataMember]
    public int FilterSpeed { get; private set; }

    /// <summary>
    /// Last queue operation
    /// </summary>
    [DataMember]
    public DateTimeOffset? LastQueuedDateTime { get; private set; }

    /// <summary>
    /// Last process operation
    /// </summary>
    [DataMember]
    public DateTimeOffset? LastProcessedDateTime { get; private set; }

    /// <summary>
    /// Last error
    /// </summary>
    [DataMember]
    public DateTimeOffset? LastErrorDateTime { get; private set; }

    /// <summary>
    /// Measurement date of the data
    /// </summary>
    [DataMember]
    public DateTimeOffset MeasurementDateTime { get; private set; }

    /// <summary>
    /// Total number of messages 
    /// </summary>
    [DataMember]
    public long TotalMessageCount { get; private set; }

    /// <summary>
    /// Oldeset queue message
    /// </summary>
    [DataMember]
    public DateTimeOffset? OldestQueuedMessageDateTime { get; private set; }

    /// <summary>
    /// Oldest error message
    /// </summary>
    [DataMember]
    public DateTimeOffset? OldestErroredMessageDateTime { get; private set; }

    /// <summary>
    /// Cache version
    /// </summary>
    [DataMember]
    public long Version { get; private set; }

    /// <summary>
    /// Update method call when fields change, or to set cached data.
    /// </summary>
    /// <param name="pluginName">Device's plugin name</param>
    /// <param name="isQueueDevice">Flag indicating if the device is a qeue plugin</param>
    /// <param name="deviceName">Device's display name</param>
    /// <param name="errorsLast30min">Number of errors in the last 30 minutes</param>
    /// <param name="isDelete">Flag indicating if the device has been removed from the device list</param>
    /// <param name="isPaused">Flag indicating if the device is paused</param>
    /// <param name="status">Device status. For native device this was the ConnectionState enum. For the .NET device this is the FSM state.</param>
    /// <param name="version">Cache version </param>
    public void Update(string pluginName, bool isQueueDevice, string deviceName, int errorsLast30min, bool isDelete, bool isPaused,
      string status,  long version)
    {
      // Changes only identity and state fields. Counters, speeds and times keep their earlier
      // values, so a cached counter set survives a rename or pause.
      PluginName = pluginName;
      IsQueueDevice = isQueueDevice;
      DeviceName = deviceName;
      ErrorCountLast30Min = errorsLast30min;
      IsDeleted = isDelete;
      IsPaused = isPaused;
      Status = status;
      // Both Update overloads set Version, so whichever of them runs last decides the version.
      Version = version;
    }

    /// <summary>
    /// Update method call when fields change, or to set cached data.
    /// </summary>
    /// <param name="queued">Queue count</param>
    /// <param name="processedToday">Number of messages processed since midnight</param>
    /// <param name="filteredToday">Number of messages filtered since midnight</param>
    /// <param name="errorsToday">Number of errors since midnight</param>
    /// <param name="queueSpeed">Queue speed</param>
    /// <param name="processSpeed">Process speed</param>
    /// <param name="filterSpeed">Filter speed</param>
    /// <param name="errorSpeed">Error speed</param>
    /// <param name="lastQueuedDateTime">Time of last message queued (ISO8601)</param>
    /// <param name="lastProcesseDateTime">Time of last message processed (ISO8601)</param>
    /// <param name="lastErrorDateTime">Time of last error (ISO8601)</param>
    /// <param name="measurementDateTime"></param>
    /// <param name="totalMessageCount"></param>
    /// <param name="oldestQueuedMessageDateTime">Oldest queued message (ISO8601)</param>
    /// <param name="oldestErroredMessageDateTime">Oldest error message (ISO8601)</param>
    /// <param name="version">Cache version </param>
    public void Update(long queued, long processedToday, long filteredToday, long errorsToday, int queueSpeed, int processSpeed, int filterSpeed, int errorSpeed,
      DateTime? lastQueuedDateTime, DateTime? lastProcesseDateTime, DateTime? lastErrorDateTime, DateTime measurementDateTime, long totalMessageCount, DateTime? oldestQueuedMessageDateTime,
      DateTime? oldestErroredMessageDateTime, long version)
    {
      // Counters and speeds are replaced, not added to. The "Today" values are totals since
      // midnight that the caller has already computed.
      Queued = queued;
      ProcessedToday = processedToday;
      FilteredToday = filteredToday;
      ErrorsToday = errorsToday;
      QueueSpeed = queueSpeed;
      ProcessSpeed = processSpeed;
      FilterSpeed = filterSpeed;
      ErrorSpeed = errorSpeed;
      // SpecifyKind relabels the value as UTC without shifting it, so the offset becomes +00:00.
      // For example, 10:00 with Kind Unspecified becomes 10:00 +00:00. Without this step, the
      // implicit conversion would apply the local offset to Local or Unspecified values.
      LastQueuedDateTime = lastQueuedDateTime.HasValue ? (DateTimeOffset?)DateTime.SpecifyKind(lastQueuedDateTime.Value, DateTimeKind.Utc) : null;
      LastProcessedDateTime = lastProcesseDateTime.HasValue ? (DateTimeOffset?)DateTime.SpecifyKind(lastProcesseDateTime.Value, DateTimeKind.Utc) : null;
      LastErrorDateTime = lastErrorDateTime.HasValue ? (DateTimeOffset?)DateTime.SpecifyKind(lastErrorDateTime.Value, DateTimeKind.Utc) : null;
      // MeasurementDateTime is not nullable, so it is converted directly with no null check.
      MeasurementDateTime = DateTime.SpecifyKind(measurementDateTime, DateTimeKind.Utc);
      // A null oldest-message time stays null, which means there is no queued or errored message
      // to date.
      OldestQueuedMessageDateTime = oldestQueuedMessageDateTime.HasValue ? (DateTimeOffset?)DateTime.SpecifyKind(oldestQueuedMessageDateTime.Value, DateTimeKind.Utc) : null;
      OldestErroredMessageDateTime = oldestErroredMessageDateTime.HasValue ? (DateTimeOffset?)DateTime.SpecifyKind(oldestErroredMessageDateTime.Value, DateTimeKind.Utc) : null;
      TotalMessageCount = totalMessageCount;
      // The version is written last, after all the values it stands for have been replaced.
      Version = version;
    }

  }
}
