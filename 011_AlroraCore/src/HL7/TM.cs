/*
 * Reads and writes a time value held as text, parsing it through HL7Time and formatting it back
 * with HL7Time.ToTM.
 */
using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Time
    /// </summary>
    public class TM : HL7ValueNode
    {
        public bool Get(out DateTimeOffset dt)
        {
            HL7Time hl7Time;
            if (HL7Time.TryParse(Value, out hl7Time))
            {
                dt = hl7Time.DateTimeOffset;
                return true;
            }

            // When the parse fails, the out value is set to DateTimeOffset.MinValue and the method
            // returns false.
            dt = DateTimeOffset.MinValue;
            return false;
        }

        public void Set(DateTimeOffset dt, HL7TimeFormat format, bool includeTimeZone)
        {
            var hl7Time = new HL7Time(dt);
            this.Value = hl7Time.ToTM(format, includeTimeZone);
        }
    }
}
