/*
 * Presents one HL7 OBX segment through typed field wrappers and finds the NTE segments that
 * directly follow it in the same message. Every field property builds its wrapper on first read
 * from the field's position number and the underlying Segment, stores it in a private field and
 * returns that same object afterwards. NTEs looks up this segment's index with base.IndexOf, then
 * walks Message.Segments forward from the next index, yielding each NTE through Cast<NTE> until
 * the first segment with another name.
 */
using System;
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
	/// <summary>
	///	Observation/Result 
	/// </summary>
	public class OBX : BaseSegment
	{
		/// <summary>
		/// This is an iterator, so no scan happens until it is enumerated, and each new enumeration
		/// scans again. Example: with segments MSH, OBR, OBX, NTE, NTE, OBX and this OBX at index
		/// 2, it yields the NTEs at 3 and 4 and stops at the OBX at 5.
		/// </summary>
		public IEnumerable<NTE> NTEs
		{
			get
			{
				int @this = base.IndexOf(this);
				// An index of zero or less yields an empty sequence, so an OBX found at the very
				// first position reports no NTEs.
				if (@this > 0)
				{
					HL7SegmentCollection segments = base.Segment.Message.Segments;
					for (int index = @this + 1; index < segments.Count; ++index)
					{
						HL7Segment seg = segments[index];
						// Upper-casing with the invariant culture lets lower-case or mixed-case
						// names such as nte match the NTE case.
						switch (seg.SegmentName.ToUpperInvariant())
						{
							case "NTE":
								yield return seg.Cast<NTE>();
								break;
							default:
								// Only the unbroken run of NTEs right after this OBX is returned;
								// an NTE that comes after an intervening segment is never reached.
								yield break;
						}
					}
				}
			}
		}

        /// <summary>
        /// Backing fields stay null until their property is first read; each then holds the wrapper
        /// for the field number in its property's suffix.
        /// </summary>
        SI set_id;
        ID value_type;
        CWE observation_identifier;
        ST observation_sub_id;
        /// <summary>
        /// Repeating fields use FieldNodeList, whose constructor takes the segment first and the
        /// position second, the reverse of the single-value wrappers.
        /// </summary>
        FieldNodeList<VARIES> observation_value;
        CWE unit;
        ST references_range;
        FieldNodeList<IS> abnormal_flag;
        NM probability;
        FieldNodeList<ID> nature_of_abnormal_test;
        ID observation_result_status;
        DTM date_of_reference_range;
        ST user_defined_access_checks;
        DTM date_time_of_the_observation;
        CWE producer_s_id;
        FieldNodeList<XCN> responsible_observer;
        FieldNodeList<CWE> observation_method;
        FieldNodeList<EI> equipment_instance_identifier;
        DTM date_time_of_the_analysis;
        FieldNodeList<CWE> observation_site;
        EI ob_instance_identifier;
        CNE mood_code;
        FieldNodeList<XON> performing_organization;
        FieldNodeList<XAD> performing_organization_address;
        FieldNodeList<XCN> performing_organization_md;
		
        public OBX() : base("OBX") 
        { }
        
		public SI SetID_OBX_01
		{
			// The null-coalescing assignment creates the SI for field 1 once and returns the
			// cached instance on later reads.
			get { return set_id = set_id ?? new SI(1, Segment); }
		}

		public ID ValueType_02
		{
			get { return value_type = value_type ?? new ID(2, Segment); }
		}

		public CWE ObservationIdentifier_03
		{
			get { return observation_identifier = observation_identifier ?? new CWE(3, Segment); }
		}

		public ST ObservationSub_ID_04
		{
			get { return observation_sub_id = observation_sub_id ?? new ST(4, Segment); }
		}

		public FieldNodeList<VARIES> ObservationValue_05
		{
			// In HL7 the data type of OBX-5 is set by OBX-2, so each repetition is held as VARIES
			// instead of one fixed type.
			get { return observation_value = observation_value ?? new FieldNodeList<VARIES>(Segment, 5); }
		}

		public CWE Units_06
		{
			get { return unit = unit ?? new CWE(6, Segment); }
		}

		public ST ReferencesRange_07
		{
			get { return references_range = references_range ?? new ST(7, Segment); }
		}

		public FieldNodeList<IS> AbnormalFlags_08
		{
			get { return abnormal_flag = abnormal_flag ?? new FieldNodeList<IS>(Segment, 8); }
		}

		public NM Probability_09
		{
			get { return probability = probability ?? new NM(9, Segment); }
		}

		public FieldNodeList<ID> NatureOfAbnormalTest_10
		{
			get { return nature_of_abnormal_test = nature_of_abnormal_test ?? new FieldNodeList<ID>(Segment, 10); }
		}

		public ID ObservationResultStatus_11
		{
			get { return observation_result_status = observation_result_status ?? new ID(11, Segment); }
		}

		public DTM EffectiveDateOfReferenceRange_12
		{
			get { return date_of_reference_range = date_of_reference_range ?? new DTM(12, Segment); }
		}

		public ST UserDefinedAccessChecks_13
		{
			get { return user_defined_access_checks = user_defined_access_checks ?? new ST(13, Segment); }
		}

		public DTM DateTimeOfTheObservation_14
		{
			get { return date_time_of_the_observation = date_time_of_the_observation ?? new DTM(14, Segment); }
		}

		public CWE ProducerSID_15
		{
			get { return producer_s_id = producer_s_id ?? new CWE(15, Segment); }
		}

		public FieldNodeList<XCN> ResponsibleObserver_16
		{
			get { return responsible_observer = responsible_observer ?? new FieldNodeList<XCN>(Segment, 16); }
		}

		public FieldNodeList<CWE> ObservationMethod_17
		{
			get { return observation_method = observation_method ?? new FieldNodeList<CWE>(Segment, 17); }
		}

		public FieldNodeList<EI> EquipmentInstanceIdentifier_18
		{
			get { return equipment_instance_identifier = equipment_instance_identifier ?? new FieldNodeList<EI>(Segment, 18); }
		}

		public DTM DateTimeOfTheAnalysis_19
		{
			get { return date_time_of_the_analysis = date_time_of_the_analysis ?? new DTM(19, Segment); }
		}

		public FieldNodeList<CWE> ObservationSite_20
		{
			get { return observation_site = observation_site ?? new FieldNodeList<CWE>(Segment, 20); }
		}

		public EI ObservationInstanceIdentifier_21
		{
			get { return ob_instance_identifier = ob_instance_identifier ?? new EI(21, Segment); }
		}

		public CNE MoodCode_22
		{
			get { return mood_code = mood_code ?? new CNE(22, Segment); }
		}

		public FieldNodeList<XON> PerformingOrganizationName_23
		{
			get { return performing_organization = performing_organization ?? new FieldNodeList<XON>(Segment, 23); }
		}

		public FieldNodeList<XAD> PerformingOrganizationAddress_24
		{
			get { return performing_organization_address = performing_organization_address ?? new FieldNodeList<XAD>(Segment, 24); }
		}

		public FieldNodeList<XCN> PerformingOrganizationMedicalDirector_25
		{
			get { return performing_organization_md = performing_organization_md ?? new FieldNodeList<XCN>(Segment, 25); }
		}

	}
}
