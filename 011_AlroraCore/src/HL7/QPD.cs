using Alrora.Core;

namespace Alrora.Core.HL7
{
	//V23:QPD: Query Parameter Definition Segment
	public class QPD : BaseSegment
	{
		/// <summary>
		/// The query name is at position 1 and the tag at position 2, the reverse of QID, so values
		/// must not be copied between the two by position.
		/// </summary>
		private CWE messageQueryName;
		private ST queryTag;
		/// <summary>
		/// Position 3 is held as VARIES, not as a fixed data type.
		/// </summary>
		private VARIES userParameters;
	
		/// <summary>
		/// "QPD" given to the base constructor is the segment identifier.
		/// </summary>
		public QPD() : base("QPD") {}
	
		/// <summary>
		/// MessageQueryName (CWE) 01
		/// </summary>
		public CWE MessageQueryName_01 { get { return messageQueryName ?? (messageQueryName = new CWE() { Sequence = 1, Segment = Segment }); } }

		/// <summary>
		/// QueryTag (ST) 02
		/// </summary>
		public ST QueryTag_02 { get { return queryTag ?? (queryTag = new ST() { Sequence = 2, Segment = Segment }); } }

		/// <summary>
		/// UserParameters (VARIES) 03
		/// </summary>
		public VARIES UserParameters_03 { get { return userParameters ?? (userParameters = new VARIES() { Sequence = 3, Segment = Segment }); } }
	}
	
}
