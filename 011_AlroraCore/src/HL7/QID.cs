using Alrora.Core;

namespace Alrora.Core.HL7
{
	//V23:QID: Query Identification Segment
	public class QID : BaseSegment
	{
		/// <summary>
		/// Query tag and query name sit at positions 1 and 2 here; QPD holds the same two fields in
		/// the opposite order.
		/// </summary>
		private ST queryTag;
		private CWE messageQueryName;
	
		/// <summary>
		/// "QID" given to the base constructor is the segment identifier.
		/// </summary>
		public QID() : base("QID") {}
	
		/// <summary>
		/// QueryTag (ST) 01
		/// </summary>
		public ST QueryTag_01 { get { return queryTag ?? (queryTag = new ST() { Sequence = 1, Segment = Segment }); } }

		/// <summary>
		/// MessageQueryName (CWE) 02
		/// </summary>
		public CWE MessageQueryName_02 { get { return messageQueryName ?? (messageQueryName = new CWE() { Sequence = 2, Segment = Segment }); } }
	}
	
}
