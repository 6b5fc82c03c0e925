/*
 * Wraps a DateTimeOffset together with the custom format string used to write it back as an HL7
 * DTM value. TryParse derives that format from the length of the incoming text, so a value can be
 * read and later written with the same precision, and HL7Helper relies on this to stamp ACKs in
 * the sender's style. The Add methods replace the wrapped value in place, and because this is a
 * struct they change only the variable they are called on, not copies held elsewhere.
 */
using System;
using System.Linq;
using System.Globalization;

namespace Alrora.Core.HL7
{
    public struct HL7DateTime
    {
        /// <summary>
        /// Longest date pattern accepted; TryParse cuts it to the input length, so up to 19
        /// characters of date and fraction can be matched exactly.
        /// </summary>
        private const string HL7_DTM_Format_Minus_Timezone = "yyyyMMddHHmmss.ffff";
        private const string HL7_DTM_Datetime_Format = "yyyyMMddHHmmss";
        private const string HL7_DTM_TimeZone_Format = "zzzz";
        private static readonly char[] HL7_DTM_TimeZone_StartCharacters = new char[2] { '-', '+' };

        public HL7DateTime(DateTime dt)
            : this()
        {
            // The offset follows dt.Kind: UTC values get a zero offset, other kinds the local one.
            dateTime = new DateTimeOffset(dt);
            Format = HL7_DTM_Datetime_Format;
        }
        public HL7DateTime(DateTimeOffset dt)
            : this()
        {
            this.dateTime = dt;
            Format = HL7_DTM_Datetime_Format;
        }

        private DateTimeOffset dateTime;
        private string format;
        public string Format { get { return format; } set { format = value; } }
        public static HL7DateTime Now
        {
            get { return new HL7DateTime(DateTimeOffset.Now); }
        }
        public static HL7DateTime UtcNow
        {
            get { return new HL7DateTime(DateTimeOffset.UtcNow); }
        }
        public DateTimeOffset DateTimeOffset { get { return dateTime; } }
        public override string ToString()
        {
            return dateTime.ToString("ddd, dd MMM yyyy hh:mm:ss.FFFF tt");
        }
        public string ToDateString()
        {
            return dateTime.ToString("ddd, dd MMM yyyy");
        }
        public void AddYears(int years)
        {
            dateTime = dateTime.AddYears(years);
        }
        public void AddMonths(int months)
        {
            dateTime = dateTime.AddMonths(months);
        }
        public void AddDays(int days)
        {
            dateTime = dateTime.AddDays(days);
        }
        public void AddHours(int hours)
        {
            dateTime = dateTime.AddHours(hours);
        }
        public void AddMinutes(int minutes)
        {
            dateTime = dateTime.AddMinutes(minutes);
        }
        public void AddSeconds(int seconds)
        {
            dateTime = dateTime.AddSeconds(seconds);
        }
        public void AddMilliseconds(int milliseconds)
        {
            dateTime = dateTime.AddMilliseconds(milliseconds);
        }
        public void AddTimeSpan(TimeSpan span)
        {
            dateTime += span;
        }
        public string ToDTM()
        {
            // Colons are stripped so an offset the zone specifiers write as +05:00 comes out as
            // +0500.
            return dateTime.ToString(Format).Replace(":", "");
        }
        public string ToDTM(HL7DateTimeFormat format, bool includeTimezone)
        {
            // Enum member names serve as the patterns; "_f" becomes ".f" because a C# identifier
            // cannot hold a dot.
            return dateTime.ToString(format.ToString().Replace("_f", ".f") + (includeTimezone ? HL7_DTM_TimeZone_Format : String.Empty)).Replace(":", "");
        }
        public static DateTimeOffset? ParseAsDateTimeOffset(string hl7DateTimeFormattedString)
        {
            HL7DateTime dt;
            return TryParse(hl7DateTimeFormattedString, out dt) ? (DateTimeOffset?)dt.DateTimeOffset : null;
        }
        public static DateTime? ParseAsDateTime(string hl7DateTimeFormattedString)
        {
            var dt = ParseAsDateTimeOffset(hl7DateTimeFormattedString);
            // DateTimeOffset.DateTime gives the clock time as written and drops the offset.
            return dt.HasValue ? (DateTime?)dt.Value.DateTime : null;
        }
        public static bool TryParse(string hl7DateTime, out HL7DateTime dateTime)
        {
            dateTime = new HL7DateTime();
            if (string.IsNullOrEmpty(hl7DateTime)) return false;
            var sanitized = hl7DateTime.Replace(" ", "");
            // An offset begins at the first '+' or '-', and everything before it is the date part.
            var timezoneIndex = sanitized.IndexOfAny(HL7_DTM_TimeZone_StartCharacters);
            var hl7DateTimeLength = timezoneIndex >= 0 ? timezoneIndex : sanitized.Length;
            // Example: a 12-character value with no offset gets format yyyyMMddHHmm; 14 digits
            // followed by an offset give yyyyMMddHHmmss plus the zone pattern.
            dateTime.Format = HL7_DTM_Format_Minus_Timezone.Substring(0, Math.Min(hl7DateTimeLength, HL7_DTM_Format_Minus_Timezone.Length));
            // A sign at index 0 adds no zone and leaves an empty format, so the exact parse fails
            // and only the fallback below can succeed.
            if (timezoneIndex > 0) dateTime.Format += HL7_DTM_TimeZone_Format;
            if (DateTimeOffset.TryParseExact(sanitized, dateTime.Format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dateTime.dateTime))
                return true;
            // Fallback for text the derived pattern cannot match: the unsanitized original, read
            // with the current culture; Format keeps the derived pattern either way.
            return DateTimeOffset.TryParse(hl7DateTime, out dateTime.dateTime);
        }
    }
}
