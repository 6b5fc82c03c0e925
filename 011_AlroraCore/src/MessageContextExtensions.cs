using System;
using Alrora.Core.HL7;

namespace Alrora.Core
{
    public static class MessageContextExtensions
    {
        /// <summary>
        /// Returns an existing HL7Message unchanged, parses a non-empty string, and throws for
        /// anything else, including null or empty text.
        /// </summary>
        public static HL7Message GetAsHL7Message( this IMessageContext context) 
        {
            var message = context.Message as HL7Message;

            if ( message != null )
            {
                return message;
            }

            var text = context.Message as string;

            if ( !string.IsNullOrEmpty(text) )
            {
                return new HL7Message(text);
            }

            // Names the runtime type so the caller can see which unsupported message type arrived.
            throw new InvalidOperationException(string.Format("Could not convert message type '{0}' to HL7Message", context.Message == null ? "null" : context.Message.GetType().Name));
        }

        /// <summary>
        /// The paths of the context's attachments (empty when it has none).
        /// </summary>
        public static System.Collections.Generic.ICollection<string> ListAttachements(this IMessageContext context)
        {
            var attachments = context.Attachments;
            return attachments == null ? new string[0] : attachments.Paths;
        }

        /// <summary>
        /// A stream over the attachment stored under the path, or null when there is none.
        /// </summary>
        public static System.IO.Stream GetAttachment(this IMessageContext context, string path)
        {
            var attachment = context.Attachments?[path];
            return attachment?.GetStream();
        }
    }
}
