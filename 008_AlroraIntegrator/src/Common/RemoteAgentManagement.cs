using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    #region update endpoint
    /// <summary>
    /// A request to update the endpoint of a specific agent
    /// </summary>
    [DataContract]
    public class UpdateRemoteAgentEndpointRequest
    {
        /// <summary>
        /// Creates a new request
        /// </summary>
        /// <param name="remoteAgentKey">the key of the agent to update</param>
        /// <param name="newUri">the new address</param>
        public UpdateRemoteAgentEndpointRequest(Guid remoteAgentKey, Uri newUri)
        {
            // Both values are stored as given, a null address included; on deserialization this
            // constructor is never run, so members arrive straight from the message.
            NewUri = newUri;
            RemoteAgentKey = remoteAgentKey;
        }

        /// <summary>
        /// the key of the agent to update.
        /// </summary>
        [DataMember]
        public Guid RemoteAgentKey
        {
            get;
            // The private setter still lets the data contract serializer fill this member on
            // receipt, while callers can only set it through the constructor.
            private set;
        }

        /// <summary>
        /// The new address of the agent
        /// </summary>
        [DataMember]
        public Uri NewUri
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// The result of an update endpoint operation.
    /// </summary>
    [DataContract]
    public class UpdateRemoteAgentEndpointResponse
    {
    } 
    #endregion

}
