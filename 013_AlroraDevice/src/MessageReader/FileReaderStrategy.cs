using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Logger;

namespace Alrora.Device.MessageReader
{
    /// <summary>
    /// Reads a whole file: its bytes, its text, or the HL7 messages it holds (a new message starts
    /// at every MSH segment; framing characters and batch segments are dropped).
    /// </summary>
    public class FileReaderStrategy : ReaderStrategyBase
    {
        public FileReaderStrategy(IMessageChannelDevice messageChannel, MessageReaderConfiguration configuration, ILogger logger)
            : base(messageChannel, configuration, logger)
        {
        }

        protected override IEnumerable<object> ReadMessages(FileInfo file)
        {
            switch (Configuration.OutputType)
            {
                case OutputTypes.Binary:
                    return new object[] { File.ReadAllBytes(file.FullName) };

                case OutputTypes.String:
                    return new object[] { File.ReadAllText(file.FullName, Encoding) };

                default:
                    return ReadHL7Messages(file);
            }
        }

        private IEnumerable<object> ReadHL7Messages(FileInfo file)
        {
            var text = File.ReadAllText(file.FullName, Encoding);
            var lines = text.Split(new[] { '\r', '\n', '\x0b', '\x1c' }, StringSplitOptions.RemoveEmptyEntries);
            var current = new StringBuilder();
            int line = 0, messageStart = 0;
            var messages = new List<object>();
            Action flush = () =>
            {
                if (current.Length == 0) return;
                try
                {
                    messages.Add(new HL7Message(current.ToString()));
                }
                catch (Exception ex)
                {
                    RecordError(file, messageStart, ex);
                }
                current.Clear();
            };

            foreach (var segment in lines)
            {
                line++;
                if (segment.Trim().Length == 0) continue;
                string name = segment.Length >= 3 ? segment.Substring(0, 3) : segment;
                if (name == "FHS" || name == "BHS" || name == "BTS" || name == "FTS") continue;
                if (name == "MSH")
                {
                    flush();
                    messageStart = line;
                }
                current.Append(segment).Append('\r');
            }
            flush();
            return messages;
        }
    }
}
