/*
 * Presents one HL7 ORC segment through typed wrappers for fields 1 to 31 and finds the OBR
 * segments that follow it in the same message. Each field property creates its wrapper on first
 * read from the field position and the underlying Segment, caches it in a private field and
 * returns the cached object later. OBRs gets this segment's index from base.IndexOf and walks
 * Message.Segments forward: NTE and Z-prefixed segments are passed over, each OBR is yielded
 * through Cast<OBR>, and any other segment ends the walk.
 */
using System;
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
	public class ORC : BaseSegment
	{
		/// <summary>
		/// Unlike OBX.NTEs, this scan tolerates gaps. Example: with MSH, PID, ORC, NTE, OBR, ZAB,
		/// OBR, ORC and this ORC at index 2, it skips 3, yields 4, skips 5, yields 6 and stops at
		/// the ORC at 7.
		/// </summary>
		public IEnumerable<OBR> OBRs
		{
			get
			{
				int @this = base.IndexOf(this);
				// An index of zero or less yields nothing, so an ORC at the first position reports
				// no OBRs.
				if (@this > 0)
				{
					HL7SegmentCollection segments = base.Segment.Message.Segments;
					for (int index = @this + 1; index < segments.Count; ++index)
					{
						HL7Segment seg = segments[index];
						// The upper-cased name is computed once and used both by the switch and by
						// the Z test, so nte, obr and zxx match in any case.
						string name = seg.SegmentName.ToUpperInvariant();
						switch (name)
						{
							case "NTE":
								// Inside a switch within a for loop, continue moves on to the next
								// loop index rather than only leaving the switch.
								continue;
							case "OBR":
								yield return seg.Cast<OBR>();
								continue;
							default:
								// Reads the first character, so the name must have at least one
								// character; an empty name throws IndexOutOfRangeException here.
								if (name[0] == 'Z')
									continue;
								// Any other segment, including an OBX, ends the sequence: for ORC,
								// OBR, OBX, OBR only the first OBR is returned.
								yield break;
					    }
				    }
			    }
		    }
		}

        /// <summary>
        /// Each field is null until its matching property is first read, then holds that property's
        /// wrapper for the rest of this object's life.
        /// </summary>
        ID order_control;
        EI placer_order_number;
        EI filler_order_number;
        EI placer_group_number;
        ID order_status;
        ID response_flag;
        /// <summary>
        /// Repeating fields take the segment first and the position second in FieldNodeList, the
        /// reverse order of the single-value wrappers.
        /// </summary>
        FieldNodeList<TQ> quantity_timing;
        EIP parent;
        DTM date_time_of_transaction;
        FieldNodeList<XCN> entered_by;
        FieldNodeList<XCN> verified_by;
        FieldNodeList<XCN> ordering_provider;
        PL enterers_location;
        FieldNodeList<XTN> call_back_phone_number;
        DTM order_effective_date_time;
        CWE order_control_code_reason;
        CWE entering_organization;
        CWE entering_device;
        FieldNodeList<XCN> action_by;
        CWE advanced_beneficiary_notice_code;
        FieldNodeList<XON> ordering_facility_name;
        FieldNodeList<XAD> ordering_facility_address;
        FieldNodeList<XTN> ordering_facility_phone_number;
        FieldNodeList<XAD> ordering_provider_address;
        CWE order_status_modifier;
        CWE advanced_beneficiary_notice_override_reason;
    	DTM filler_s_expected_availability_date_time;
		CWE confidentiality_code;
		CWE order_type;
		CNE enterer_authorization_mode;
		CWE parent_universal_service_identifier;

        public ORC()
            : base("ORC")
        { }
		
		public ID OrderControl_01
		{
			// Creates the ID for field 1 on first access and returns the same instance afterwards.
			get { return order_control = order_control ?? new ID(1, Segment); }
		}

		public EI PlacerOrderNumber_02
		{
			get { return placer_order_number = placer_order_number ?? new EI(2, Segment); }
		}

		public EI FillerOrderNumber_03
		{
			get { return filler_order_number = filler_order_number ?? new EI(3, Segment); }
		}

		public EI PlacerGroupNumber_04
		{
			get { return placer_group_number = placer_group_number ?? new EI(4, Segment); }
		}

		public ID OrderStatus_05
		{
			get { return order_status = order_status ?? new ID(5, Segment); }
		}

		public ID ResponseFlag_06
		{
			get { return response_flag = response_flag ?? new ID(6, Segment); }
		}

		public FieldNodeList<TQ> QuantityTiming_07
		{
			get { return quantity_timing = quantity_timing ?? new FieldNodeList<TQ>(Segment, 7); }
		}

		public EIP Parent_08
		{
			get { return parent = parent ?? new EIP(8, Segment); }
		}

		public DTM DateTimeOfTransaction_09
		{
			get { return date_time_of_transaction = date_time_of_transaction ?? new DTM(9, Segment); }
		}

		public FieldNodeList<XCN> EnteredBy_10
		{
			get { return entered_by = entered_by ?? new FieldNodeList<XCN>(Segment, 10); }
		}

		public FieldNodeList<XCN> VerifiedBy_11
		{
			get { return verified_by = verified_by ?? new FieldNodeList<XCN>(Segment, 11); }
		}

		public FieldNodeList<XCN> OrderingProvider_12
		{
			get { return ordering_provider = ordering_provider ?? new FieldNodeList<XCN>(Segment, 12); }
		}

		public PL EntererSLocation_13
		{
			get { return enterers_location = enterers_location ?? new PL(13, Segment); }
		}

		public FieldNodeList<XTN> CallBackPhoneNumber_14
		{
			get { return call_back_phone_number = call_back_phone_number ?? new FieldNodeList<XTN>(Segment, 14); }
		}

		public DTM OrderEffectiveDateTime_15
		{
			get { return order_effective_date_time = order_effective_date_time ?? new DTM(15, Segment); }
		}

		public CWE OrderControlCodeReason_16
		{
			get { return order_control_code_reason = order_control_code_reason ?? new CWE(16, Segment); }
		}

		public CWE EnteringOrganization_17
		{
			get { return entering_organization = entering_organization ?? new CWE(17, Segment); }
		}

		public CWE EnteringDevice_18
		{
			get { return entering_device = entering_device ?? new CWE(18, Segment); }
		}

		public FieldNodeList<XCN> ActionBy_19
		{
			get { return action_by = action_by ?? new FieldNodeList<XCN>(Segment, 19); }
		}

		public CWE AdvancedBeneficiaryNoticeCode_20
		{
			get { return advanced_beneficiary_notice_code = advanced_beneficiary_notice_code ?? new CWE(20, Segment); }
		}

		public FieldNodeList<XON> OrderingFacilityName_21
		{
			get { return ordering_facility_name = ordering_facility_name ?? new FieldNodeList<XON>(Segment, 21); }
		}

		public FieldNodeList<XAD> OrderingFacilityAddress_22
		{
			get { return ordering_facility_address = ordering_facility_address ?? new FieldNodeList<XAD>(Segment, 22); }
		}

		public FieldNodeList<XTN> OrderingFacilityPhoneNumber_23
		{
			get { return ordering_facility_phone_number = ordering_facility_phone_number ?? new FieldNodeList<XTN>(Segment, 23); }
		}

		public FieldNodeList<XAD> OrderingProviderAddress_24
		{
			get { return ordering_provider_address = ordering_provider_address ?? new FieldNodeList<XAD>(Segment, 24); }
		}

		public CWE OrderStatusModifier_25
		{
			get { return order_status_modifier = order_status_modifier ?? new CWE(25, Segment); }
		}

		public CWE AdvancedBeneficiaryNoticeOverrideReason_26
		{
			get { return advanced_beneficiary_notice_override_reason = advanced_beneficiary_notice_override_reason ?? new CWE(26, Segment); }
		}
		
		public DTM FillerSExpectedAvailabilityDateTime_27
		{
			get { return filler_s_expected_availability_date_time = filler_s_expected_availability_date_time ?? new DTM(27, Segment); }
		}

		public CWE ConfidentialityCode_28
		{
			get { return confidentiality_code = confidentiality_code ?? new CWE(28, Segment); }
		}

		public CWE OrderType_29
		{
			get { return order_type = order_type ?? new CWE(29, Segment); }
		}

		public CNE EntererAuthorizationMode_30
		{
			get { return enterer_authorization_mode = enterer_authorization_mode ?? new CNE(30, Segment); }
		}

		public CWE ParentUniversalServiceIdentifier_31
		{
			get { return parent_universal_service_identifier = parent_universal_service_identifier ?? new CWE(31, Segment); }
		}
	}
}
