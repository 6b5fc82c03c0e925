using Alrora.Core;

namespace Alrora.Core.HL7
{
	//V23:QAK: Query Acknowledgment Segment
	public class QAK : BaseSegment
	{
		/// <summary>
		/// All six fields are single values, none repeat, and each is built on first read with its
		/// position as Sequence.
		/// </summary>
		private ST queryTag;
		private ID queryResponseStatus;
		private CWE messageQueryName;
		/// <summary>
		/// Positions 4, 5 and 6 are all NM fields, built lazily like the others.
		/// </summary>
		private NM hitCountTotal;
		private NM thisPayload;
		private NM hitsRemaining;
	
		/// <summary>
		/// "QAK" given to the base constructor is the segment identifier.
		/// </summary>
		public QAK() : base("QAK") {}
	
		/// <summary>
		/// QueryTag (ST) 01
		/// </summary>
		public ST QueryTag_01 { get { return queryTag ?? (queryTag = new ST() { Sequence = 1, Segment = Segment }); } }

		/// <summary>
		/// QueryResponseStatus (ID) 02
		/// </summary>
		public ID QueryResponseStatus_02 { get { return queryResponseStatus ?? (queryResponseStatus = new ID() { Sequence = 2, Segment = Segment }); } }

		/// <summary>
		/// MessageQueryName (CWE) 03
		/// </summary>
		public CWE MessageQueryName_03 { get { return messageQueryName ?? (messageQueryName = new CWE() { Sequence = 3, Segment = Segment }); } }

		/// <summary>
		/// HitCountTotal (NM) 04
		/// </summary>
		public NM HitCountTotal_04 { get { return hitCountTotal ?? (hitCountTotal = new NM() { Sequence = 4, Segment = Segment }); } }

		/// <summary>
		/// ThisPayload (NM) 05
		/// </summary>
		public NM ThisPayload_05 { get { return thisPayload ?? (thisPayload = new NM() { Sequence = 5, Segment = Segment }); } }

		/// <summary>
		/// HitsRemaining (NM) 06
		/// </summary>
		public NM HitsRemaining_06 { get { return hitsRemaining ?? (hitsRemaining = new NM() { Sequence = 6, Segment = Segment }); } }
	}
	
}
