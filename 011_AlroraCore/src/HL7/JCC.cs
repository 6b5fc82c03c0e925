/*
 * Holds two IS children at positions 1 and 2 and a TX at position 3, each created on first read
 * with this JCC as Parent and then reused.
 */
namespace Alrora.Core.HL7
{
    public class JCC : HL7Node
    {
        private IS jobCode;
        private IS jobClass;
        private TX jobDescriptionText;

        public IS JobCode_01 => this.jobCode ?? (this.jobCode = new IS {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public IS JobClass_02 => this.jobClass ?? (this.jobClass = new IS {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public TX JobDescriptionText_03 => this.jobDescriptionText ?? (this.jobDescriptionText = new TX {
            Parent = ((HL7Node)(this)),
            Position = 3
        });
    }
}
