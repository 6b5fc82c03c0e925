using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Device.MessageReader
{
    /// <summary>
    /// Reads one record per line and cuts it into the configured fields by their widths, in
    /// Sequence order; each record is posted as XML.
    /// </summary>
    public class FixedWidthReaderStrategy : ReaderStrategyBase
    {
        public FixedWidthReaderStrategy(IMessageChannelDevice messageChannel, MessageReaderConfiguration configuration, ILogger logger)
            : base(messageChannel, configuration, logger)
        {
        }

        protected override IEnumerable<object> ReadMessages(FileInfo file)
        {
            var layout = Configuration.DelimitedConfiguration;
            var fields = layout.Fields.OrderBy(f => f.Sequence).ToList();
            var names = fields.Select(f => f.FieldName).ToList();
            int line = 0;

            foreach (var record in File.ReadLines(file.FullName, Encoding))
            {
                line++;
                if (line == 1 && layout.FirstRowIsHeader) continue;
                if (record.Length == 0) continue;

                var values = new List<string>(fields.Count);
                int position = 0;
                foreach (var field in fields)
                {
                    if (position >= record.Length)
                    {
                        if (layout.MissingFieldAction == LumenWorks.Framework.IO.Csv.MissingFieldAction.ParseError)
                        {
                            RecordError(file, line, new Exception(string.Format("The record ends before field '{0}'.", field.FieldName)));
                            values = null;
                            break;
                        }
                        values.Add(layout.MissingFieldAction == LumenWorks.Framework.IO.Csv.MissingFieldAction.ReplaceByNull ? null : string.Empty);
                        continue;
                    }
                    int width = Math.Min(field.Width, record.Length - position);
                    string value = record.Substring(position, width);
                    values.Add(layout.ValueTrimmingOptions == LumenWorks.Framework.IO.Csv.ValueTrimmingOptions.None ? value : value.Trim());
                    position += width;
                }
                if (values != null)
                {
                    yield return ToXml(names, values.Select(v => v ?? string.Empty).ToList());
                }
            }
        }
    }
}
