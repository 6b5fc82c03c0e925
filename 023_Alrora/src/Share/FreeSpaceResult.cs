/*
 * Carries the free-space figures for one database file as a data contract. FreeSpace is in bytes,
 * and DiskSpaceChecker fills every member except Drive.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Share
{
  [DataContract]
  public class FreeSpaceResult
  {
    [DataMember]
    public string DatabaseName { get; set; }
    [DataMember]
    public string FilePath { get; set; }
    [DataMember]
    public string Drive { get; set; }
    [DataMember]
    public Int64 FreeSpace { get; set; }
  }
}
