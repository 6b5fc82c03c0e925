namespace Alrora.Core.HL7
{
    /// <summary>
    /// TXA - Transcription Document Header
    /// </summary>
    public class TXA : BaseSegment
    {
        private EI _uniqueDocumentNumber_12;

        public TXA() : base("TXA") { }

        public EI UniqueDocumentNumber_12
        {
            get { return _uniqueDocumentNumber_12 ?? (_uniqueDocumentNumber_12 = new EI { FieldIndex = 12, ParentSegment = Segment }); }
        }
    }
}
