/*
 * Audit record of user, endpoint, severity and message. DataMember on the private-set properties
 * lets DataContract serialization write and restore them, while code outside the class cannot
 * change them.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    [DataContract]
    public class AuditEventArgs : EventArgs
    {
        public AuditEventArgs(string user, string endpoint, EventSeverity severity, string message)
        {
            User = user;
            Endpoint = endpoint;
            EventSeverity = severity;
            Message = message;
        }

        [DataMember]
        public string User { get; private set; }
        [DataMember]
        public string Endpoint { get; private set; }
        [DataMember]
        public EventSeverity EventSeverity { get; private set; }
        [DataMember]
        public string Message { get; private set; }
    }
}
