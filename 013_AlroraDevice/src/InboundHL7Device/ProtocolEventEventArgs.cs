using System;

namespace Alrora.Device.InboundHL7Device
{
    /// <summary>
    /// Connection and protocol events of one inbound connection (accepted, rejected, errors).
    /// </summary>
    public class ProtocolEventEventArgs : EventArgs
    {
        public ProtocolEventType EventType { get; set; }

        public string Message { get; set; }

        public void Set(ProtocolEventType eventType, string message)
        {
            EventType = eventType;
            Message = message;
        }
    }
}
