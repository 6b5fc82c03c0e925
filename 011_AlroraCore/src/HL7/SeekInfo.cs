/*
 * Mutable holder for the outcome of a seek: the path involved, the value, a SeekResult status and
 * two integer offsets. Every property is a plain get/set without validation, so callers may fill
 * and read them in any order.
 */
namespace Alrora.Core.HL7
{
    public class SeekInfo
    {
        private HL7Path hl7Path;
        private string value;
        private SeekResult seekResult;
        private int startOffset;
        private int nextField;

        public HL7Path Path
        {
            get { return hl7Path; }
            set { hl7Path = value; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public SeekResult SeekResult
        {
            get { return seekResult; }
            set { seekResult = value; }
        }

        public int StartOffset
        {
            get { return startOffset; }
            set { startOffset = value; }
        }

        /// <summary>
        /// Stored as given; nothing here ties it to StartOffset.
        /// </summary>
        public int NextField
        {
            get { return nextField; }
            set { nextField = value; }
        }
    }
}
