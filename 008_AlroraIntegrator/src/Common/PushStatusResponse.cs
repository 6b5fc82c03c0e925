/*
 * Status reply carrying one settable MustReRegister flag, which stays false unless it is set.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class PushStatusResponse
    {
        [DataMember]
        public bool MustReRegister { get; set; }

        public PushStatusResponse()
        {
        }
    }
}
