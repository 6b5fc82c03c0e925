using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrora.Core
{
  /// <summary>
  /// Data structure containing all device Channel stat data.
  /// </summary>
  [DataContract]
  public class ChannelStat
  {
    /// <summary>
    /// Created on first access, because deserialization does not run constructors or field
    /// initializers.
    /// </summary>
    private Dictionary<Guid, DeviceStat> m_DeviceStatistics;

    /// <summary>
    /// Constructor for the Channel Data
    /// </summary>
    /// <param name="channelKey">Channel key</param>
    /// <param name="tabKey">Tab key</param>
    /// <param name="name">Cgannel name</param>
    /// <param name="requestedState">State requested by the organizer</param>
    /// <param name="actualState">Current state as determined by the device plugin</param>
    /// <param name="errorCountLast30min">Number of errors that has occured in the last 30 minutes</param>
    /// <param name="lastError">Last error description</param>
    /// <param name="isDeleted">Flag indiciating if the channel has been removed from the device list</param>
    /// <param name="deviceWithError">Device key for the device that experienced the last error.</param>
    /// <param name="flags">Channel flags</param>
    public ChannelStat(Guid channelKey, Guid tabKey, string name, ChannelState requestedState, ChannelState actualState, int errorCountLast30min, string lastError, Guid? deviceWithError, bool isDeleted, int flags )
    {
      // The channel key can only be set here. Update can change the tab key, so a channel may be
      // moved to another tab. Version is not set by the constructor, so it starts at 0 until it is
      // assigned.
      ChannelKey = channelKey;
      TabKey = tabKey;
      ChannelName = name;
      RequestedState = requestedState;
      ActualState = actualState;
      // The count covers only the last 30 minutes. A caller passes a freshly computed value;
      // nothing here accumulates it.
      ErrorCountLast30Min = errorCountLast30min;
      LastError = lastError;
      // Null means no device is recorded as the source of the last error.
      DeviceWithError = deviceWithError;
      IsDeleted = isDeleted;
      // Flags is a plain int passed through as given. This class gives its bits no meaning.
      Flags = flags;
    }

    /// <summary>
    /// Channel key
    /// </summary>
    [DataMember]
    public Guid ChannelKey { get; private set; }

    /// <summary>
    /// Tab Key
    /// </summary>
    [DataMember]
    public Guid TabKey { get; private set; }

    /// <summary>
    /// Channel name
    /// </summary>
    [DataMember]
    public string ChannelName { get; private set; }

    /// <summary>
    /// Requested channel state
    /// </summary>
    [DataMember]
    public ChannelState RequestedState { get; private set; }

    /// <summary>
    /// Actual channel state
    /// </summary>
    [DataMember]
    public ChannelState ActualState { get; private set; }

    /// <summary>
    /// Number of errors in the last 30 minutes
    /// </summary>
    [DataMember]
    public int ErrorCountLast30Min { get; private set; }

    /// <summary>
    /// Last error
    /// </summary>
    [DataMember]
    public string LastError { get; private set; }

    /// <summary>
    /// Guid for the device that had the last error
    /// </summary>
    [DataMember]
    public Guid? DeviceWithError { get; private set; }

    /// <summary>
    /// Falg indicating if the channel has been deleted from the device list
    /// </summary>
    [DataMember]
    public bool IsDeleted { get; private set; }

    /// <summary>
    /// Channel flags
    /// </summary>
    [DataMember]
    public int Flags { get; private set; }

    /// <summary>
    /// Cache version number 
    /// </summary>
    [DataMember]
    public long Version { get; set; }

    /// <summary>
    /// Collection of device statistics data constained in this channel
    /// </summary>
    [DataMember]
    public Dictionary<Guid, DeviceStat> DeviceStatistics { get { return m_DeviceStatistics ?? (m_DeviceStatistics = new Dictionary<Guid, DeviceStat>()); } }

    /// <summary>
    /// Reference to the parent object
    /// </summary>
    public TabStat Parent { get; set; }

    /// <summary>
    /// Method used to update the statistics data when a field has changed. It is also used to set cached data.
    /// </summary>
    /// <param name="tabKey">Tab key</param>
    /// <param name="name">Tab name</param>
    /// <param name="requestedState">Requested state</param>
    /// <param name="actualState">Current state</param>
    /// <param name="errorCountLast30min">Number of errors in the last 30 minutes</param>
    /// <param name="lastError">Last error</param>
    /// <param name="isDeleted">Flag indicating if the cahnnel has been deleted from the device list.</param>
    /// <param name="deviceWithError">Device that experience the last error</param>
    /// <param name="flags">Channel flags</param>
    public void Update(Guid tabKey, string name, ChannelState requestedState, ChannelState actualState, int errorCountLast30min, string lastError, Guid? deviceWithError, bool isDeleted, int flags)
    {
      // Replaces every field except ChannelKey, Version, DeviceStatistics and Parent. Version has
      // to be set separately if the cache version changes. Because each field is assigned, nulls
      // passed for lastError or deviceWithError clear the earlier values instead of keeping them.
      TabKey = tabKey;
      ChannelName = name;
      RequestedState = requestedState;
      ActualState = actualState;
      ErrorCountLast30Min = errorCountLast30min;
      LastError = lastError;
      DeviceWithError = deviceWithError;
      IsDeleted = isDeleted;
      Flags = flags;
    }
  }
}
