/*
 * Represents the QRD segment through twelve positions, each exposed by a getter. On first read the
 * getter builds the field object, sets its Sequence to the position, attaches the inherited
 * Segment value and stores it. Every later read returns that cached instance. Positions 8 to 11
 * repeat and are FieldNodeList instances made from (Segment, position); the rest are single
 * objects.
 */
using Alrora.Core;

namespace Alrora.Core.HL7
{
	//V23:QRD: Query Definition Segment
	public class QRD : BaseSegment
	{
		private DTM queryDateTime;
		private ID queryFormatCode;
		private ID queryPriority;
		/// <summary>
		/// Backs QueryID_04. The property spells ID in capitals, while the field uses Id.
		/// </summary>
		private ST queryId;
		private ID deferredResponseType;
		private DTM deferredResponseDateTime;
		/// <summary>
		/// Position 7 is a single CQ with Sequence 7, the only CQ in the segment.
		/// </summary>
		private CQ quantityLimitedRequest;
		/// <summary>
		/// Positions 8 through 11 repeat, with element types XCN, CWE, CWE and VR. Positions 9 and
		/// 10 share CWE, so only the number given to FieldNodeList separates them.
		/// </summary>
		private FieldNodeList<XCN> whoSubjectFilter;
		private FieldNodeList<CWE> whatSubjectFilter;
		private FieldNodeList<CWE> whatDepartmentDataCode;
		private FieldNodeList<VR> whatDataCodeValueQual;
		/// <summary>
		/// Position 12, the last, is single again. Positions 2, 3, 5 and 12 are all ID objects.
		/// </summary>
		private ID queryResultsLevel;
	
		/// <summary>
		/// Creates no fields. Each backing field stays null until its getter runs.
		/// </summary>
		public QRD() : base("QRD") {}
	
		/// <summary>
		/// QueryDateTime (DTM) 01
		/// </summary>
		public DTM QueryDateTime_01 { get { return queryDateTime ?? (queryDateTime = new DTM() { Sequence = 1, Segment = Segment }); } }

		/// <summary>
		/// QueryFormatCode (ID) 02
		/// </summary>
		public ID QueryFormatCode_02 { get { return queryFormatCode ?? (queryFormatCode = new ID() { Sequence = 2, Segment = Segment }); } }

		/// <summary>
		/// QueryPriority (ID) 03
		/// </summary>
		public ID QueryPriority_03 { get { return queryPriority ?? (queryPriority = new ID() { Sequence = 3, Segment = Segment }); } }

		/// <summary>
		/// QueryID (ST) 04
		/// </summary>
		public ST QueryID_04 { get { return queryId ?? (queryId = new ST() { Sequence = 4, Segment = Segment }); } }

		/// <summary>
		/// DeferredResponseType (ID) 05
		/// </summary>
		public ID DeferredResponseType_05 { get { return deferredResponseType ?? (deferredResponseType = new ID() { Sequence = 5, Segment = Segment }); } }

		/// <summary>
		/// DeferredResponseDateTime (DTM) 06
		/// </summary>
		public DTM DeferredResponseDateTime_06 { get { return deferredResponseDateTime ?? (deferredResponseDateTime = new DTM() { Sequence = 6, Segment = Segment }); } }

		/// <summary>
		/// QuantityLimitedRequest (CQ) 07
		/// </summary>
		public CQ QuantityLimitedRequest_07 { get { return quantityLimitedRequest ?? (quantityLimitedRequest = new CQ() { Sequence = 7, Segment = Segment }); } }

		/// <summary>
		/// WhoSubjectFilter (XCN) 08
		/// </summary>
		public FieldNodeList<XCN> WhoSubjectFilter_08 { get { return whoSubjectFilter ?? (whoSubjectFilter = new FieldNodeList<XCN>(Segment, 8)); } }

		/// <summary>
		/// WhatSubjectFilter (CWE) 09
		/// </summary>
		public FieldNodeList<CWE> WhatSubjectFilter_09 { get { return whatSubjectFilter ?? (whatSubjectFilter = new FieldNodeList<CWE>(Segment, 9)); } }

		/// <summary>
		/// WhatDepartmentDataCode (CWE) 10
		/// </summary>
		public FieldNodeList<CWE> WhatDepartmentDataCode_10 { get { return whatDepartmentDataCode ?? (whatDepartmentDataCode = new FieldNodeList<CWE>(Segment, 10)); } }

		/// <summary>
		/// WhatDataCodeValueQual (VR) 11
		/// </summary>
		public FieldNodeList<VR> WhatDataCodeValueQual_11 { get { return whatDataCodeValueQual ?? (whatDataCodeValueQual = new FieldNodeList<VR>(Segment, 11)); } }

		/// <summary>
		/// QueryResultsLevel (ID) 12
		/// </summary>
		public ID QueryResultsLevel_12 { get { return queryResultsLevel ?? (queryResultsLevel = new ID() { Sequence = 12, Segment = Segment }); } }
	}
	
}
