using Alrora.Core;

namespace Alrora.Core.HL7
{
	//V23:QRI: Query Response Instance Segment
	public class QRI : BaseSegment
	{
		/// <summary>
		/// Position 2 repeats as a list of IS values; positions 1 and 3 are single values built on
		/// first read.
		/// </summary>
		private NM candidateConfidence;
		private FieldNodeList<IS> matchReasonCode;
		private CWE algorithmDescriptor;
	
		/// <summary>
		/// "QRI" given to the base constructor is the segment identifier.
		/// </summary>
		public QRI() : base("QRI") {}
	
		/// <summary>
		/// CandidateConfidence (NM) 01
		/// </summary>
		public NM CandidateConfidence_01 { get { return candidateConfidence ?? (candidateConfidence = new NM() { Sequence = 1, Segment = Segment }); } }

		/// <summary>
		/// MatchReasonCode (IS) 02
		/// </summary>
		public FieldNodeList<IS> MatchReasonCode_02 { get { return matchReasonCode ?? (matchReasonCode = new FieldNodeList<IS>(Segment, 2)); } }

		/// <summary>
		/// AlgorithmDescriptor (CWE) 03
		/// </summary>
		public CWE AlgorithmDescriptor_03 { get { return algorithmDescriptor ?? (algorithmDescriptor = new CWE() { Sequence = 3, Segment = Segment }); } }
	}
	
}
