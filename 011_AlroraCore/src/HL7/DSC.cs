/*
 * Gives cached, build-on-first-read access to the two DSC fields, ContinuationPointer at position
 * 1 and ContinuationStyle at position 2, each tied to this segment.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  DSC message segment
	/// </summary>
	public class DSC : BaseSegment
	{
        private ST continuationPointer;
        public ST ContinuationPointer_01 => continuationPointer ?? (continuationPointer = new ST { Position = 1, Segment = Segment });
        private ID continuationStyle;
        public ID ContinuationStyle_02 => continuationStyle ?? (continuationStyle = new ID { Position = 2, Segment = Segment });

	    public DSC() : base("DSC")
	    {
	    }


	}

}
