/*
 * An NLog layout renderer named "TruncateLayout" that writes the log message, formatted with its
 * parameters when there are any, cut to at most MaxLength characters plus "...".
 */
using System;
using System.Text;
using NLog;
using NLog.LayoutRenderers;
using Alrora.Core;

namespace Alrora.Share {
    [LayoutRenderer("TruncateLayout")]
    public sealed class TruncateLayoutRenderer : LayoutRenderer
    {
        /// <summary>
        /// Defaults to 42000; the setter turns a negative value into 0.
        /// </summary>
        private int _maxLength = 42000;
        public int MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value < 0 ? 0 : value; }
        }

        protected override void Append(StringBuilder builder, LogEventInfo ev)
        {
            try
            {
                if(ev.Parameters == null || ev.Parameters.Length == 0)
                    builder.Append(ev.Message.Truncate(MaxLength, true));
                else
                    builder.AppendFormat(ev.Message, ev.Parameters);

                // builder.Length also counts text that earlier renderers put in the builder. For
                // example, with MaxLength 10, 4 existing characters and 20 appended, the first 10
                // characters are kept and "..." is added, giving 13.
                if(builder.Length > MaxLength)
                    builder.Remove(MaxLength,builder.Length - MaxLength).Append("...");

            }
            catch (Exception ex)
            {
                // A formatting error, such as placeholders that do not match the parameters,
                // writes "err", the truncated message and the exception text instead of throwing.
                builder.AppendLine("err");
                builder.Append(ev.Message.Truncate(MaxLength, true));
                builder.AppendLine();
                builder.Append(ex.Message);
            }

        }
    }
}
