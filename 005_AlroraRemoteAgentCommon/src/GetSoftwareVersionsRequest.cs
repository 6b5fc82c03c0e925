/*
 * Parameterless request for software versions; it serializes no data members.
 */
namespace Alrora.RemoteAgent.Common
{
    using System.Runtime.Serialization;

    [DataContract]
    public class GetSoftwareVersionsRequest
    {
        public GetSoftwareVersionsRequest()
        {
        }
    }
}
