using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Runtime.Serialization;
using System.Text;

namespace Alrora.Core
{
    /// <summary>
    /// Data-contract copy of a MailMessage, so a mail can be queued and sent later. GetMailMessage
    /// builds a new MailMessage from the copy; the streams it opens for attachments are listed in
    /// OpenStreams for the sender to close after sending.
    /// </summary>
    [DataContract]
    public class SerializeableMailMessage
    {
        public SerializeableMailMessage()
        {
        }

        public SerializeableMailMessage(MailMessage mailMessage)
        {
            if (mailMessage == null) throw new ArgumentNullException(nameof(mailMessage));

            From = SerializeableMailAddress.Create(mailMessage.From);
            Sender = SerializeableMailAddress.Create(mailMessage.Sender);
            foreach (var address in mailMessage.To) To.Add(SerializeableMailAddress.Create(address));
            foreach (var address in mailMessage.CC) CC.Add(SerializeableMailAddress.Create(address));
            foreach (var address in mailMessage.Bcc) Bcc.Add(SerializeableMailAddress.Create(address));
            foreach (var address in mailMessage.ReplyToList) ReplyToList.Add(SerializeableMailAddress.Create(address));
            foreach (var view in mailMessage.AlternateViews) AlternateViews.Add(SerializeableAlternateView.Create(view));
            foreach (var attachment in mailMessage.Attachments)
            {
                byte[] bytes = null;
                if (attachment.ContentStream != null)
                {
                    using (var ms = new MemoryStream())
                    {
                        attachment.ContentStream.CopyTo(ms);
                        bytes = ms.ToArray();
                    }
                }
                Attachments.Add(new KeyValuePair<string, byte[]>(attachment.Name, bytes));
            }

            Subject = mailMessage.Subject;
            Body = mailMessage.Body;
            IsBodyHtml = mailMessage.IsBodyHtml;
            Priority = mailMessage.Priority;
            DeliveryNotificationOptions = mailMessage.DeliveryNotificationOptions;
            BodyEncodingName = mailMessage.BodyEncoding?.WebName;
            SubjectEncodingName = mailMessage.SubjectEncoding?.WebName;
            Headers = SerializeableCollection.Create(mailMessage.Headers);
            DateStamp = DateTime.Now;
        }

        [DataMember]
        private SerializeableMailAddress From;
        [DataMember]
        private SerializeableMailAddress Sender;
        [DataMember]
        private List<SerializeableMailAddress> To = new List<SerializeableMailAddress>();
        [DataMember]
        private List<SerializeableMailAddress> CC = new List<SerializeableMailAddress>();
        [DataMember]
        private List<SerializeableMailAddress> Bcc = new List<SerializeableMailAddress>();
        [DataMember]
        private List<SerializeableMailAddress> ReplyToList = new List<SerializeableMailAddress>();
        [DataMember]
        private List<SerializeableAlternateView> AlternateViews = new List<SerializeableAlternateView>();
        [DataMember]
        private string Subject;
        [DataMember]
        private string Body;
        [DataMember]
        private bool IsBodyHtml;
        [DataMember]
        private MailPriority Priority;
        [DataMember]
        private DeliveryNotificationOptions DeliveryNotificationOptions;
        [DataMember]
        private string BodyEncodingName;
        [DataMember]
        private string SubjectEncodingName;
        [DataMember]
        private SerializeableCollection Headers;

        /// <summary>
        /// The attachments as (file name, content).
        /// </summary>
        [DataMember]
        public List<KeyValuePair<string, byte[]>> Attachments { get; private set; } = new List<KeyValuePair<string, byte[]>>();

        /// <summary>
        /// When the copy was made.
        /// </summary>
        [DataMember]
        public DateTime? DateStamp { get; set; }

        /// <summary>
        /// Streams opened by GetMailMessage for the attachments.
        /// </summary>
        public List<Stream> OpenStreams { get; private set; }

        /// <summary>
        /// Adds a recipient to the copy.
        /// </summary>
        public void AddTo(MailAddress address)
        {
            if (To == null) To = new List<SerializeableMailAddress>();
            To.Add(SerializeableMailAddress.Create(address));
        }

        public MailMessage GetMailMessage()
        {
            var message = new MailMessage();
            if (From != null) message.From = From.Get();
            if (Sender != null) message.Sender = Sender.Get();
            To?.Where(a => a != null).ForEach(a => message.To.Add(a.Get()));
            CC?.Where(a => a != null).ForEach(a => message.CC.Add(a.Get()));
            Bcc?.Where(a => a != null).ForEach(a => message.Bcc.Add(a.Get()));
            ReplyToList?.Where(a => a != null).ForEach(a => message.ReplyToList.Add(a.Get()));
            AlternateViews?.Where(v => v != null).ForEach(v => message.AlternateViews.Add(v.Get()));

            if (OpenStreams == null) OpenStreams = new List<Stream>();
            if (Attachments != null)
            {
                foreach (var attachment in Attachments)
                {
                    var stream = new MemoryStream(attachment.Value ?? new byte[0]);
                    OpenStreams.Add(stream);
                    message.Attachments.Add(new Attachment(stream, attachment.Key));
                }
            }

            message.Subject = Subject;
            message.Body = Body;
            message.IsBodyHtml = IsBodyHtml;
            message.Priority = Priority;
            message.DeliveryNotificationOptions = DeliveryNotificationOptions;
            if (!String.IsNullOrEmpty(BodyEncodingName)) message.BodyEncoding = Encoding.GetEncoding(BodyEncodingName);
            if (!String.IsNullOrEmpty(SubjectEncodingName)) message.SubjectEncoding = Encoding.GetEncoding(SubjectEncodingName);
            Headers?.Set(message.Headers);
            return message;
        }
    }

    /// <summary>
    /// Data-contract copy of a LinkedResource (an embedded picture of an HTML alternate view).
    /// </summary>
    [DataContract]
    internal class SerializeableLinkedResource
    {
        internal static SerializeableLinkedResource Create(LinkedResource x)
        {
            if (x == null)
                return null;

            var item = new SerializeableLinkedResource();
            item.ContentId = x.ContentId;
            item.ContentLink = x.ContentLink;
            if (x.ContentStream != null)
            {
                x.ContentStream.Position = 0;
                var buffer = new Byte[x.ContentStream.Length];
                int read = 0, n;
                while (read < buffer.Length && (n = x.ContentStream.Read(buffer, read, buffer.Length - read)) > 0)
                    read += n;
                item.ContentStream = new MemoryStream(buffer);
            }
            item.ContentType = SerializeableContentType.Create(x.ContentType);
            item.TransferEncoding = x.TransferEncoding;
            return item;
        }

        internal LinkedResource Get()
        {
            var item = new LinkedResource(ContentStream);
            item.ContentId = ContentId;
            item.ContentLink = ContentLink;
            if (ContentType != null) item.ContentType = ContentType.Get();
            item.TransferEncoding = TransferEncoding;
            return item;
        }

        [DataMember]
        private String ContentId;
        [DataMember]
        private Uri ContentLink;
        [DataMember]
        private Stream ContentStream;
        [DataMember]
        private SerializeableContentType ContentType;
        [DataMember]
        private TransferEncoding TransferEncoding;
    }
}
