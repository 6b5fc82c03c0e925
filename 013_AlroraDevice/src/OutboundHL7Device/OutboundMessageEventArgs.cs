/*
 * Carries the data of one outbound message event: the connection and message context, the message
 * text, and whether it is the last message in its batch. The constructor fixes the connection, the
 * context and the batch flag. Message has a public setter, so a handler can replace the text,
 * while Ack can be set only from inside this assembly.
 */
namespace Alrora.Device.OutboundHL7Device
{
    using System;
    using Alrora.Core;
    using Alrora.Core.HL7;

    public class OutboundMessageEventArgs :
        EventArgs
    {
        private HL7Client _Connection;
        private IMessageContext _MessageContext;
        private string _Message;
        private bool _IsLastMessageInBatch;
        private string _Ack;

        public OutboundMessageEventArgs(
            HL7Client connection,
            IMessageContext context,
            string message,
            bool isLastMessageInBatch)
        {
            this.Connection = connection;
            this.MessageContext = context;
            this.Message = message;
            this.IsLastMessageInBatch = isLastMessageInBatch;
        }

        public HL7Client Connection
        {
            get { return this._Connection; }
            private set { this._Connection = value; }
        }

        public IMessageContext MessageContext
        {
            get { return this._MessageContext; }
            private set { this._MessageContext = value; }
        }

        public string Message
        {
            get { return this._Message; }
            set { this._Message = value; }
        }

        public bool IsLastMessageInBatch
        {
            get { return this._IsLastMessageInBatch; }
            private set { this._IsLastMessageInBatch = value; }
        }

        /// <summary>
        /// The constructor does not set this value, so it stays null until code in this assembly
        /// assigns it.
        /// </summary>
        public string Ack
        {
            get { return this._Ack; }
            internal set { this._Ack = value; }
        }
    }
}
