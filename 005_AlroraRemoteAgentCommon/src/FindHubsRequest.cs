namespace Alrora.RemoteAgent.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Request hubs
    /// </summary>
    [DataContract]
    public class FindHubsRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FindHubsRequest"/> class.
        /// </summary>
        public FindHubsRequest()
        {
        }
    }
}
