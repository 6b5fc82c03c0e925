/*
 * Wraps a DateTimeOffset for HL7 TM time values. It formats the value as compact time text, and it
 * parses such text with an exact format sized to the input, falling back to general parsing.
 */
using System;
using System.Globalization;

namespace Alrora.Core.HL7
{
    public struct HL7Time
    {
        private const string Fs = "HHmmss.ffff";
        private const string TimeZoneFormat = "zzzz";
        private static readonly char[] Delimiter = new[] { '-', '+' };
        private DateTimeOffset dateTimeOffset;

        public HL7Time(DateTimeOffset dt)
        {
            dateTimeOffset = dt;
        }

        public static HL7DateTime Now => new HL7DateTime(DateTimeOffset.Now);

        public DateTimeOffset DateTimeOffset => dateTimeOffset;

        public override string ToString()
        {
            return dateTimeOffset.ToString("T");
        }

        public string ToTM(HL7TimeFormat format, bool includeTimezone)
        {
            // The enum member name serves as the format string, with _f turned into .f, and colons
            // are stripped from the formatted result.
            return dateTimeOffset.ToString(format.ToString().Replace("_f", ".f") + (includeTimezone ? TimeZoneFormat : string.Empty)).Replace(":", "");
        }

        public static bool TryParse(string HL7DateTime, out HL7Time dateTime)
        {
            dateTime = new HL7Time();

            if (String.IsNullOrEmpty(HL7DateTime))
                return false;

            var input = HL7DateTime.Replace(" ", "");

            string measure = input;
            int delimPartition = input.IndexOfAny(Delimiter);
            int measureUpto = delimPartition >= 0 ? delimPartition : input.Length;
            // Trims the format to the length of the time part: for 123045.5-0500 the delimiter
            // sits at index 8, giving HHmmss.f plus the zone format; for 1230 it gives HHmm.
            string format = Fs.Substring(0, Math.Min(measureUpto, Fs.Length));
            if (delimPartition > 0)
                format += TimeZoneFormat;

            // If the exact parse fails, the original string, spaces included, goes to general
            // parsing; both parses write straight into the struct's field.
            return
                DateTimeOffset.TryParseExact(
                    measure,
                    format,
                    DateTimeFormatInfo.InvariantInfo,
                    DateTimeStyles.None,
                    out dateTime.dateTimeOffset) ||
                DateTimeOffset.TryParse(
                    HL7DateTime,
                    out dateTime.dateTimeOffset);
        }
    }
}
