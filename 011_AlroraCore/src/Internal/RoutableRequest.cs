using System;
using System.Runtime.Serialization;

namespace Alrora.Core.Internal
{
    /// <summary>
    /// This is the base contract for requests that are routed through a message router to an
    /// application server and execution group.
    /// </summary>
    [DataContract]
    public class RoutableRequest : IRoutableRequest
    {
        /// <summary>
        ///     The name of the machine to route through to contact the application server
        /// </summary>
        [DataMember]
        public string MachineName { get; set; }

        /// <summary>
        ///     The port of the message router on the selected machine.
        /// </summary>
        [DataMember]
        public int Port { get; set; }

        /// <summary>
        ///     The appserver's key
        /// </summary>
        [DataMember]
        public Guid ApplicationServerKey { get; set; }

        /// <summary>
        ///     The execution group's key we want to execute in
        /// </summary>
        [DataMember]
        public Guid ExecutionGroupKey { get; set; }

        /// <summary>
        /// This is the channel group, if any. It is null when none is involved.
        /// </summary>
        [DataMember]
        public Guid? ChannelGroupKey { get; set; }
    }
}
