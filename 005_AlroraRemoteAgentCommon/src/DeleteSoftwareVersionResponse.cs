/*
 * Serializable delete result that reduces an affected-row count to a single flag.
 */
using System.Runtime.Serialization;

namespace Alrora.RemoteAgent.Common
{
    [DataContract]
    public class DeleteSoftwareVersionResponse
    {
        public DeleteSoftwareVersionResponse(int rowsAffected)
        {
            // Any count above zero means deleted: for example 1 gives true, while 0 or -1 gives
            // false.
            Deleted = rowsAffected > 0;
        }

        [DataMember]
        public bool Deleted { get; private set; }
    }
}
