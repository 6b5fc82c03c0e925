using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alrora.Core.HL7;

namespace Alrora.Device.OutboundHL7Device
{
    /// <summary>
    /// Splits one HL7 message into continuation messages. Every part keeps the MSH; the forward
    /// pointer of part n and the back pointer of part n+1 hold the same value, so the receiver
    /// can chain the parts back together.
    /// </summary>
    public static class HL7ContinuationSplitter
    {
        public static List<string> SplitByLines(HL7Message message, int maximumLines, HL7Path forwardPointerPath, HL7Path backPointerPath, bool includePID, bool includeEVN)
        {
            return Split(message, forwardPointerPath, backPointerPath, includePID, includeEVN,
                (lines, segment) => lines.Count + 1 <= maximumLines);
        }

        public static List<string> SplitBySize(HL7Message message, int maximumSizeInKB, Encoding encoding, HL7Path forwardPointerPath, HL7Path backPointerPath, bool includePID, bool includeEVN)
        {
            // Room is left for the continuation pointers added after the split.
            int maximumBytes = maximumSizeInKB * 1024 - 64;
            return Split(message, forwardPointerPath, backPointerPath, includePID, includeEVN,
                (lines, segment) => lines.Sum(l => encoding.GetByteCount(l) + 1) + encoding.GetByteCount(segment) + 1 <= maximumBytes);
        }

        private static List<string> Split(HL7Message message, HL7Path forwardPointerPath, HL7Path backPointerPath, bool includePID, bool includeEVN, Func<List<string>, string, bool> fits)
        {
            var segments = message.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            string msh = segments[0];
            string evn = includeEVN ? segments.FirstOrDefault(s => s.StartsWith("EVN", StringComparison.Ordinal)) : null;
            string pid = includePID ? segments.FirstOrDefault(s => s.StartsWith("PID", StringComparison.Ordinal)) : null;

            var parts = new List<List<string>>();
            var current = new List<string> { msh };
            foreach (var segment in segments.Skip(1))
            {
                // A part always takes at least one segment beyond its header lines.
                if (!fits(current, segment) && current.Count > HeaderCount(parts.Count, evn, pid))
                {
                    parts.Add(current);
                    current = new List<string> { msh };
                    if (evn != null && segment != evn) current.Add(evn);
                    if (pid != null && segment != pid) current.Add(pid);
                }
                current.Add(segment);
            }
            parts.Add(current);

            string controlId = message[new HL7Path("MSH-10")];
            var result = new List<string>(parts.Count);
            for (int i = 0; i < parts.Count; i++)
            {
                var part = new HL7Message(string.Join("\r", parts[i]) + "\r");
                if (i > 0)
                {
                    part[backPointerPath] = ContinuationPointer(controlId, i);
                }
                if (i < parts.Count - 1)
                {
                    part[forwardPointerPath] = ContinuationPointer(controlId, i + 1);
                }
                result.Add(part.ToString());
            }
            return result;
        }

        private static int HeaderCount(int partIndex, string evn, string pid)
        {
            return partIndex == 0 ? 1 : 1 + (evn != null ? 1 : 0) + (pid != null ? 1 : 0);
        }

        private static string ContinuationPointer(string controlId, int partNumber)
        {
            return string.Format("{0}-{1}", controlId, partNumber);
        }
    }
}
