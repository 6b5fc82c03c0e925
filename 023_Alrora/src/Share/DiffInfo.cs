using System.Runtime.Serialization;

namespace Alrora.Share
{
    /// <summary>
    /// DiffInfo
    /// </summary>
    [DataContract]
    public class DiffInfo
    {
        /// <summary>
        /// diff
        /// </summary>
        [DataMember]
        public string diff { get; set; }
    }
}
