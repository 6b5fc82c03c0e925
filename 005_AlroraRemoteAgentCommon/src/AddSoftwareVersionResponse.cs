/*
 * Empty data contract paired with AddSoftwareVersionRequest; it has no data members.
 */
namespace Alrora.RemoteAgent.Common
{
    using System.Runtime.Serialization;

    [DataContract]
    public class AddSoftwareVersionResponse
    {
        public AddSoftwareVersionResponse()
        {
        }
    }
}
