using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrora.Core
{
  /// <summary>
  /// Data structure containing all device group stat data.
  /// </summary>
  [DataContract]
  public class TabStat
  {
    /// <summary>
    /// Created lazily in the getter for the same reason as the dictionaries in the other stat
    /// classes: deserialization skips field initializers.
    /// </summary>
    private Dictionary<Guid, ChannelStat> m_ChannelStatistics;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="tabKey">Tab key</param>
    /// <param name="name">Tab name</param>
    /// <param name="isDeleted">Flag indicating if the tab was removed from the device list</param>
    public TabStat(Guid tabKey, string name, bool isDeleted)
    {
      // Parent is not set here. It is not a DataMember either, so after deserialization it is null
      // until the owner links it again.
      TabKey = tabKey;
      Name = name;
      IsDeleted = isDeleted;
    }

    /// <summary>
    /// Tab key
    /// </summary>
    [DataMember]
    public Guid TabKey { get; private set; }

    /// <summary>
    /// Tab name
    /// </summary>
    [DataMember]
    public string Name { get; private set; }

    /// <summary>
    /// Flag indicating if the tab was removed from the device list
    /// </summary>
    [DataMember]
    public bool IsDeleted { get; private set; }

    /// <summary>
    /// Collection of channel statistics
    /// </summary>
    [DataMember]
    public Dictionary<Guid, ChannelStat> ChannelStatistics { get { return m_ChannelStatistics ?? (m_ChannelStatistics = new Dictionary<Guid, ChannelStat>()); } }

    /// <summary>
    /// Reference to the parent group data
    /// </summary>
    public GroupStat Parent { get; set; }

    /// <summary>
    /// Update method for the groupstat class. Needed when to flags like isDeleted and name are updated.
    /// </summary>
    /// <param name="name">New group name</param>
    /// <param name="isDeleted">Flag indiciating if the group has been removed from the device list</param>
    public void Update(string name, bool isDeleted)
    {
      // Changes only the name and the deleted flag. The key, the channels and Parent are left as
      // they are.
      Name = name;
      IsDeleted = isDeleted;
    }
  }
}
