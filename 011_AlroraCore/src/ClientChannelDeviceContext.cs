using System.Collections.Generic;

namespace Alrora.Core
{
    /// <summary>
    /// What the client keeps per device while a channel is tried out in the designer: the message
    /// that went into the device, the one that came out, a message the user typed in instead,
    /// the device that produced the input and the last processing error.
    /// </summary>
    public class ClientChannelDeviceContext : NotifyBase
    {
        private IMessageContext m_InMessageContext;
        private IMessageContext m_OutMessageContext;
        private IMessageContext m_MessageContext;
        private object m_CustomInboundMessage;
        private string m_SourceDevice;
        private string m_ProcessingError;
        private readonly Dictionary<string, string> m_MessageAttachments = new Dictionary<string, string>();

        public IMessageContext InMessageContext
        {
            get { return m_InMessageContext; }
            set { if (ReferenceEquals(m_InMessageContext, value)) return; m_InMessageContext = value; RaisePropertyChanged(false, nameof(InMessageContext)); }
        }

        public IMessageContext OutMessageContext
        {
            get { return m_OutMessageContext; }
            set { if (ReferenceEquals(m_OutMessageContext, value)) return; m_OutMessageContext = value; RaisePropertyChanged(false, nameof(OutMessageContext)); }
        }

        /// <summary>
        /// The context a device interface runs the device's code against.
        /// </summary>
        public IMessageContext MessageContext
        {
            get { return m_MessageContext; }
            set { if (ReferenceEquals(m_MessageContext, value)) return; m_MessageContext = value; RaisePropertyChanged(false, nameof(MessageContext)); }
        }

        /// <summary>
        /// A message supplied by the user; when set it is used as the device's input instead of
        /// the previous device's output.
        /// </summary>
        public object CustomInboundMessage
        {
            get { return m_CustomInboundMessage; }
            set { if (ReferenceEquals(m_CustomInboundMessage, value)) return; m_CustomInboundMessage = value; RaisePropertyChanged(false, nameof(CustomInboundMessage)); }
        }

        /// <summary>
        /// Name of the device whose output was last given to this one.
        /// </summary>
        public string SourceDevice
        {
            get { return m_SourceDevice; }
            set { if (m_SourceDevice == value) return; m_SourceDevice = value; RaisePropertyChanged(false, nameof(SourceDevice)); }
        }

        public string ProcessingError
        {
            get { return m_ProcessingError; }
            set { if (m_ProcessingError == value) return; m_ProcessingError = value; RaisePropertyChanged(false, nameof(ProcessingError)); }
        }

        /// <summary>
        /// Attachments (name, text) that go with a custom inbound message.
        /// </summary>
        public Dictionary<string, string> MessageAttachments => m_MessageAttachments;

        /// <summary>
        /// Uses the given message as this device's input: the processed contexts are dropped so
        /// the next run starts from it.
        /// </summary>
        public void SetCustomMessage(object message)
        {
            InMessageContext = OutMessageContext = null;
            CustomInboundMessage = message;
        }

        /// <summary>
        /// Drops a user supplied message and its attachments, so the previous device's output is
        /// used again.
        /// </summary>
        public void ResetCustomMessage()
        {
            CustomInboundMessage = null;
            m_MessageAttachments.Clear();
        }
    }
}
