/*
 * Holds a large message's size, the message object and a loading callback. Display helpers fall
 * back to "Unknown" when the size is zero or the message is null.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    [DataContract]
    public class LargeMessageSummary : ICloneable
    {
        public int MessageSize { get; set; }

        public object Message { get; set; }

        public bool IsAttachmentSummary { get; set; }

        public Func<object, bool, System.Threading.Tasks.Task> LoadDelegate { get; set; }

        public string DisplayMessageSize
        {
            get
            {
                if (MessageSize == 0)
                    return "Unknown";

                return FileLengthToString.BytesToString(MessageSize);
            }
        }

        public string DisplayMessageType
        {
            get
            {
                if (Message == null) return "Unknown";

                // Looks up MessageType dynamically. If the runtime type lacks it, or its value
                // cannot convert to string, the binder throws and the runtime type name is
                // returned instead.
                dynamic d = Message;
                try
                {
                    return d.MessageType;
                }
                catch
                {
                    return Message.GetType().Name;
                }
            }
        }

        /// <summary>
        /// Shallow copy: the clone shares the same Message object and LoadDelegate.
        /// </summary>
        public object Clone()
        {
            return new LargeMessageSummary
            {
                Message = Message,
                LoadDelegate = LoadDelegate,
                MessageSize = MessageSize,
                IsAttachmentSummary = IsAttachmentSummary,
            };
        }
    }
}
