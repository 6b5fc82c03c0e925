namespace Alrora.RemoteAgent.Common
{
    using Alrora.RemoteAgent.Entity;
    using JetBrains.Annotations;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Response to a <see cref="FindHubsRequest"/>
    /// </summary>
    [DataContract]
    public class FindHubsResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FindHubsResponse"/> class.
        /// </summary>
        /// <param name="hubs">A list of hubs</param>
        public FindHubsResponse([NotNull] IList<Hub> hubs)
        {
            // The list is stored by reference without a null check. The deserializer bypasses this
            // constructor, so a received message can still carry null Hubs.
            this.Hubs = hubs;
        }

        /// <summary>
        /// Gets the hubs
        /// </summary>
        [DataMember]
        [NotNull]
        public IList<Hub> Hubs { get; private set; }
    }
}
