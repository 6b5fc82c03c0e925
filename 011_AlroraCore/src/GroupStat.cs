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
  public class GroupStat 
  {

    /// <summary>
    /// Created on first access. DataContract deserialization does not run constructors or field
    /// initializers, so a field initializer here would be skipped and the field could stay null.
    /// </summary>
    private Dictionary<Guid, TabStat> m_TabStatistics;

    /// <summary>
    /// Default constructor for the GroupStat class.
    /// </summary>
    /// <param name="groupKey">Group key</param>
    /// <param name="name">Group name</param>
    /// <param name="isDeleted">Flag indiciating if the group has been removed from the device list</param>
    public GroupStat(Guid groupKey, string name, bool isDeleted)
    {
      // Key, name and deleted flag are the only identity values; tab statistics are added
      // afterwards through TabStatistics.
      GroupKey = groupKey;
      Name = name;
      IsDeleted = isDeleted;
    }

    /// <summary>
    /// Group key as a guid
    /// </summary>
    [DataMember]
    public Guid GroupKey { get; private set; }

    /// <summary>
    /// Group name
    /// </summary>
    [DataMember]
    public string Name { get; private set; }

    /// <summary>
    /// Flag indiciating if the group has been removed from the device list
    /// </summary>
    [DataMember]
    public bool IsDeleted { get; private set; }

    /// <summary>
    /// Collection of Tab statistics
    /// </summary>
    [DataMember]
    public Dictionary<Guid, TabStat> TabStatistics { get { return m_TabStatistics ?? (m_TabStatistics = new Dictionary<Guid, TabStat>()); } }

    /// <summary>
    /// Update method for the groupstat class. Needed when to flags like isDeleted and name are updated.
    /// </summary>
    /// <param name="name">New group name</param>
    /// <param name="isDeleted">Flag indiciating if the group has been removed from the device list</param>
    public void Update(string name, bool isDeleted)
    {
      // Only the name and the deleted flag change. The key and the tab statistics keep their
      // values.
      Name = name;
      IsDeleted = isDeleted;
    }
  }
}
