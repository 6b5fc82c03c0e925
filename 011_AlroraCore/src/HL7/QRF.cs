/*
 * Represents the QRF segment through ten lazily built field objects. Each getter creates its
 * object on first read, with the position as Sequence and the inherited Segment value. It stores
 * that object and returns the same instance on every later read.
 */
using Alrora.Core;

namespace Alrora.Core.HL7
{
	//V23:QRF: Qualified Summary Query Definition Segment
	public class QRF : BaseSegment
	{
		/// <summary>
		/// Position 1 already repeats: it is a FieldNodeList&lt;ST&gt; built with (Segment, 1), so
		/// there is no single ST for the first position.
		/// </summary>
		private FieldNodeList<ST> whereSubjectFilter;
		/// <summary>
		/// Positions 2 and 3 are the only DTM fields and the only single positions before position
		/// 9.
		/// </summary>
		private DTM whenDataStartDateTime;
		private DTM whenDataEndDateTime;
		/// <summary>
		/// Positions 4 through 8 all repeat. Positions 4 and 5 hold ST elements and 6, 7 and 8 hold
		/// ID elements; each list is created once from Segment and its own number.
		/// </summary>
		private FieldNodeList<ST> whatUserQualifier;
		private FieldNodeList<ST> otherQrySubjectFilter;
		private FieldNodeList<ID> whichDateTimeQualifier;
		private FieldNodeList<ID> whichDateTimeStatusQualifier;
		private FieldNodeList<ID> dateTimeSelectionQualifier;
		/// <summary>
		/// Positions 9 and 10 close the segment as single objects: a TQ with Sequence 9 and an NM
		/// with Sequence 10.
		/// </summary>
		private TQ whenQuantityTimingQualifier;
		private NM searchConfidenceThreshold;
	
		/// <summary>
		/// Only passes the segment name to BaseSegment, so all ten backing fields start null.
		/// </summary>
		public QRF() : base("QRF") {}
	
		/// <summary>
		/// WhereSubjectFilter (ST) 01
		/// </summary>
		public FieldNodeList<ST> WhereSubjectFilter_01 { get { return whereSubjectFilter ?? (whereSubjectFilter = new FieldNodeList<ST>(Segment, 1)); } }

		/// <summary>
		/// WhenDataStartDateTime (DTM) 02
		/// </summary>
		public DTM WhenDataStartDateTime_02 { get { return whenDataStartDateTime ?? (whenDataStartDateTime = new DTM() { Sequence = 2, Segment = Segment }); } }

		/// <summary>
		/// WhenDataEndDateTime (DTM) 03
		/// </summary>
		public DTM WhenDataEndDateTime_03 { get { return whenDataEndDateTime ?? (whenDataEndDateTime = new DTM() { Sequence = 3, Segment = Segment }); } }

		/// <summary>
		/// WhatUserQualifier (ST) 04
		/// </summary>
		public FieldNodeList<ST> WhatUserQualifier_04 { get { return whatUserQualifier ?? (whatUserQualifier = new FieldNodeList<ST>(Segment, 4)); } }

		/// <summary>
		/// OtherQRYSubjectFilter (ST) 05
		/// </summary>
		public FieldNodeList<ST> OtherQRYSubjectFilter_05 { get { return otherQrySubjectFilter ?? (otherQrySubjectFilter = new FieldNodeList<ST>(Segment, 5)); } }

		/// <summary>
		/// WhichDateTimeQualifier (ID) 06
		/// </summary>
		public FieldNodeList<ID> WhichDateTimeQualifier_06 { get { return whichDateTimeQualifier ?? (whichDateTimeQualifier = new FieldNodeList<ID>(Segment, 6)); } }

		/// <summary>
		/// WhichDateTimeStatusQualifier (ID) 07
		/// </summary>
		public FieldNodeList<ID> WhichDateTimeStatusQualifier_07 { get { return whichDateTimeStatusQualifier ?? (whichDateTimeStatusQualifier = new FieldNodeList<ID>(Segment, 7)); } }

		/// <summary>
		/// DateTimeSelectionQualifier (ID) 08
		/// </summary>
		public FieldNodeList<ID> DateTimeSelectionQualifier_08 { get { return dateTimeSelectionQualifier ?? (dateTimeSelectionQualifier = new FieldNodeList<ID>(Segment, 8)); } }

		/// <summary>
		/// WhenQuantityTimingQualifier (TQ) 09
		/// </summary>
		public TQ WhenQuantityTimingQualifier_09 { get { return whenQuantityTimingQualifier ?? (whenQuantityTimingQualifier = new TQ() { Sequence = 9, Segment = Segment }); } }

		/// <summary>
		/// SearchConfidenceThreshold (NM) 10
		/// </summary>
		public NM SearchConfidenceThreshold_10 { get { return searchConfidenceThreshold ?? (searchConfidenceThreshold = new NM() { Sequence = 10, Segment = Segment }); } }
	}
	
}
