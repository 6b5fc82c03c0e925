/*
 * Channel save reply carrying exception text as a string. Omitting the argument stores the
 * optional parameter's default.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class SaveChannelResponse
    {
        public SaveChannelResponse(string exception = "")
        {
            Exception = exception;
        }

        [DataMember]
        public string Exception { get; private set; }
    }
}
