using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Device.MessageReader
{
    /// <summary>
    /// Common part of the reader strategies: turns the records of the current file into message
    /// contexts, skipping the records already posted before a restart, and marks the file as done
    /// once its last record was posted.
    /// </summary>
    public abstract class ReaderStrategyBase : IMessageReaderStrategy
    {
        protected ReaderStrategyBase(IMessageChannelDevice messageChannel, MessageReaderConfiguration configuration, ILogger logger)
        {
            MessageChannel = messageChannel;
            Configuration = configuration;
            Logger = logger;
        }

        protected IMessageChannelDevice MessageChannel { get; private set; }

        protected MessageReaderConfiguration Configuration { get; private set; }

        protected ILogger Logger { get; private set; }

        public FileErrorAction FileErrorAction { get; set; }

        protected Encoding Encoding
        {
            get { return Encoding.GetEncoding(Configuration.EncodingCodePage); }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Stopping()
        {
        }

        public IEnumerable<IMessageContext> GetNextMessage(FileProcessingState state)
        {
            int index = 0;
            foreach (var message in ReadMessages(state.File.FileInfo))
            {
                index++;
                if (index <= state.LastMessagePosted) continue;

                yield return MessageChannel.CreateMessageContext(message);

                // Reached only after the channel took the message.
                state.LastMessagePosted = index;
            }
            state.FilesToDelete.Add(state.File);
        }

        /// <summary>The messages of one file, in file order.</summary>
        protected abstract IEnumerable<object> ReadMessages(FileInfo file);

        /// <summary>
        /// Handles a record that could not be read: skipped with an error in the log, or, when the
        /// strategy is set to stop, the file fails.
        /// </summary>
        protected void RecordError(FileInfo file, int line, Exception exception)
        {
            if (FileErrorAction == FileErrorAction.StopProcessing)
            {
                throw new Exception(string.Format("Error reading line {0} of {1}. {2}", line, file.FullName, exception.Message), exception);
            }
            Logger.ErrorFormat(5302, "Error reading line {0} of {1}, the record is skipped. {2}", line, file.FullName, exception.Message);
        }

        /// <summary>A record as XML, one element per field named after the column.</summary>
        protected static string ToXml(IList<string> names, IList<string> values)
        {
            var xml = new StringBuilder("<Record>");
            for (int i = 0; i < values.Count; i++)
            {
                string name = i < names.Count && !string.IsNullOrWhiteSpace(names[i]) ? System.Xml.XmlConvert.EncodeLocalName(names[i].Trim()) : "Field" + (i + 1);
                xml.Append('<').Append(name).Append('>').Append(SecurityElement.Escape(values[i])).Append("</").Append(name).Append('>');
            }
            return xml.Append("</Record>").ToString();
        }
    }
}
