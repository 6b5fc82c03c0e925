using System;

namespace Alrora.Core.HL7
{
    public static class Extensions
    {
        /// <summary>
        /// Convert a (nullable) DateTimeOffset to an HL7 date/time and store it in the DTM field
        /// </summary>
        /// <param name="format">Format to use for the Hl7 value</param>
        public static void SetFromDateTimeOffset( this DTM dtm, DateTimeOffset? datetime, HL7DateTimeFormat format = HL7DateTimeFormat.yyyyMMddHHmmss)
        { 
            // A null value leaves the field unchanged rather than clearing it.
            if (datetime.HasValue)
            {
                var hl7datetime = new HL7DateTime(datetime.Value);
                // The time zone is never written here.
                dtm.Value = hl7datetime.ToDTM(format, false);
            }
        }
    }
}
