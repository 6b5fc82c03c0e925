using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alrora.Core;
using Alrora.Share.Logger;
using LumenWorks.Framework.IO.Csv;

namespace Alrora.Device.MessageReader
{
    /// <summary>
    /// Reads delimited records (one per line, values may be quoted) and posts each as XML with the
    /// configured column names, or the header row's names when the file has one.
    /// </summary>
    public class DelimitedReaderStrategy : ReaderStrategyBase
    {
        public DelimitedReaderStrategy(IMessageChannelDevice messageChannel, MessageReaderConfiguration configuration, ILogger logger)
            : base(messageChannel, configuration, logger)
        {
        }

        protected override IEnumerable<object> ReadMessages(FileInfo file)
        {
            var layout = Configuration.DelimitedConfiguration;
            var names = layout.Fields.OrderBy(f => f.Sequence).Select(f => f.FieldName).ToList();
            string delimiter = string.IsNullOrEmpty(layout.Delimiter) ? "," : layout.Delimiter.Replace("\\t", "\t");
            int line = 0;

            foreach (var record in File.ReadLines(file.FullName, Encoding))
            {
                line++;
                if (record.Length == 0) continue;
                var values = Split(record, delimiter, layout.Quote, layout.ValueTrimmingOptions);

                if (line == 1 && layout.FirstRowIsHeader)
                {
                    if (names.Count == 0) names = values;
                    continue;
                }

                if (names.Count > 0 && values.Count < names.Count)
                {
                    if (layout.MissingFieldAction == MissingFieldAction.ParseError)
                    {
                        RecordError(file, line, new Exception(string.Format("The record has {0} fields, {1} expected.", values.Count, names.Count)));
                        continue;
                    }
                    while (values.Count < names.Count) values.Add(string.Empty);
                }
                yield return ToXml(names, values);
            }
        }

        private static List<string> Split(string record, string delimiter, char quote, ValueTrimmingOptions trimming)
        {
            var values = new List<string>();
            var value = new StringBuilder();
            bool quoted = false, wasQuoted = false;
            for (int i = 0; i < record.Length; i++)
            {
                char c = record[i];
                if (quoted)
                {
                    if (c == quote && i + 1 < record.Length && record[i + 1] == quote) { value.Append(quote); i++; }
                    else if (c == quote) quoted = false;
                    else value.Append(c);
                }
                else if (c == quote && value.ToString().Trim().Length == 0)
                {
                    quoted = wasQuoted = true;
                    value.Clear();
                }
                else if (string.CompareOrdinal(record, i, delimiter, 0, delimiter.Length) == 0)
                {
                    values.Add(Trim(value.ToString(), wasQuoted, trimming));
                    value.Clear();
                    wasQuoted = false;
                    i += delimiter.Length - 1;
                }
                else value.Append(c);
            }
            values.Add(Trim(value.ToString(), wasQuoted, trimming));
            return values;
        }

        private static string Trim(string value, bool wasQuoted, ValueTrimmingOptions trimming)
        {
            bool trim = wasQuoted ? (trimming & ValueTrimmingOptions.QuotedOnly) != 0 : (trimming & ValueTrimmingOptions.UnquotedOnly) != 0;
            return trim ? value.Trim() : value;
        }
    }
}
