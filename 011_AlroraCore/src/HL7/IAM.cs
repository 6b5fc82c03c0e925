/*
 * Exposes the twenty fields of an HL7 IAM segment as typed, read-only properties on a BaseSegment
 * subclass. The constructor passes "IAM" to the base class. Each getter passes its private backing
 * field by reference, with the field number from its region title, to the inherited createField
 * and then returns it. Only position 5 is typed as a FieldNodeList; every other position returns a
 * single element.
 */
namespace Alrora.Core.HL7
{
	public class IAM : BaseSegment
	{

		/// <summary>
		/// "IAM" is the identifier handed to the base class and appears nowhere else in this class.
		/// </summary>
		public IAM() : base("IAM")
		{
		}

		#region IAM-1: SI SetIDIAM -(O)

		SI setId;
		public SI SetID_IAM_01
		{
			get
			{
				// As in the other segment classes, the SetID property name carries the segment
				// name, giving SetID_IAM_01.
				createField(ref setId, 1);
				return setId;
			}
		}
		#endregion
		#region IAM-2: CWE AllergenTypeCode -(O)

		CWE allergenTypeCode;
		public CWE AllergenTypeCode_02
		{
			get
			{
				createField(ref allergenTypeCode, 2);
				return allergenTypeCode;
			}
		}
		#endregion
		#region IAM-3: CWE Allergen Code Mnemonic Description -(O)

		/// <summary>
		/// The region title for position 3 contains spaces, which are removed to form both the
		/// property and backing field names.
		/// </summary>
		CWE allergenCodeMnemonicDescription;
		public CWE AllergenCodeMnemonicDescription_03
		{
			get
			{
				createField(ref allergenCodeMnemonicDescription, 3);
				return allergenCodeMnemonicDescription;
			}
		}
		#endregion
		#region IAM-4: CWE AllergySeverityCode -(R)

		CWE allergySeverityCode;
		public CWE AllergySeverityCode_04
		{
			get
			{
				// Positions 4 and 6 are marked R in their region titles, yet their getters do
				// nothing beyond what the optional fields' getters do.
				createField(ref allergySeverityCode, 4);
				return allergySeverityCode;
			}
		}
		#endregion
		#region IAM-5: ST AllergyReactionCode -(RE)

		FieldNodeList<ST> allergyReactionCode;
		public FieldNodeList<ST> AllergyReactionCode_05
		{
			get
			{
				// AllergyReactionCode is the one list field here, a FieldNodeList<ST>, so callers
				// read reaction entries from the list rather than one ST.
				createField(ref allergyReactionCode, 5);
				return allergyReactionCode;
			}
		}
		#endregion
		#region IAM-6: CNE AllergyActionCode -(R)

		CNE allergyActionCode;
		public CNE AllergyActionCode_06
		{
			get
			{
				// Position 6 is CNE, while the other coded fields here use CWE, so this getter
				// returns a different type from its neighbours.
				createField(ref allergyActionCode, 6);
				return allergyActionCode;
			}
		}
		#endregion
		#region IAM-7: EI AllergyUniqueIdentifier -(O)

		EI allergyUniqueIdentifier;
		public EI AllergyUniqueIdentifier_07
		{
			get
			{
				createField(ref allergyUniqueIdentifier, 7);
				return allergyUniqueIdentifier;
			}
		}
		#endregion
		#region IAM-8: ST ActionReason -(O)

		ST actionReason;
		public ST ActionReason_08
		{
			get
			{
				createField(ref actionReason, 8);
				return actionReason;
			}
		}
		#endregion
		#region IAM-9: CWE SensitivityToCausativeAgentCode -(O)

		CWE sensitivityToCausativeAgentCode;
		public CWE SensitivityToCausativeAgentCode_09
		{
			get
			{
				createField(ref sensitivityToCausativeAgentCode, 9);
				return sensitivityToCausativeAgentCode;
			}
		}
		#endregion
		#region IAM-10: CWE AllergenGroupCodeMnemonicDescription -(O)

		CWE allergenGroupCodeMnemonicDescription;
		public CWE AllergenGroupCodeMnemonicDescription_10
		{
			get
			{
				createField(ref allergenGroupCodeMnemonicDescription, 10);
				return allergenGroupCodeMnemonicDescription;
			}
		}
		#endregion
		#region IAM-11: DT OnsetDate -(O)

		DT onsetDate;
		public DT OnsetDate_11
		{
			get
			{
				createField(ref onsetDate, 11);
				return onsetDate;
			}
		}
		#endregion
		#region IAM-12: ST OnsetDateText -(O)

		ST onsetDateText;
		public ST OnsetDateText_12
		{
			get
			{
				createField(ref onsetDateText, 12);
				return onsetDateText;
			}
		}
		#endregion
		#region IAM-13: DTM ReportedDateTime -(O)

		DTM reportedDateTime;
		public DTM ReportedDateTime_13
		{
			get
			{
				createField(ref reportedDateTime, 13);
				return reportedDateTime;
			}
		}
		#endregion
		#region IAM-14: XPN ReportedBy -(O)

		XPN reportedBy;
		public XPN ReportedBy_14
		{
			get
			{
				// ReportedBy is a single XPN here, unlike the XPN fields in GT1, which are lists.
				// StatusedByPerson at 18 and StatusedByOrganization at 19 are likewise single
				// values.
				createField(ref reportedBy, 14);
				return reportedBy;
			}
		}
		#endregion
		#region IAM-15: CWE RelationshipToPatientCode -(O)

		CWE relationshipToPatientCode;
		public CWE RelationshipToPatientCode_15
		{
			get
			{
				createField(ref relationshipToPatientCode, 15);
				return relationshipToPatientCode;
			}
		}
		#endregion
		#region IAM-16: CWE AlertDeviceCode -(O)

		CWE alertDeviceCode;
		public CWE AlertDeviceCode_16
		{
			get
			{
				createField(ref alertDeviceCode, 16);
				return alertDeviceCode;
			}
		}
		#endregion
		#region IAM-17: CWE AllergyClinicalStatusCode -(O)

		CWE allergyClinicalStatusCode;
		public CWE AllergyClinicalStatusCode_17
		{
			get
			{
				createField(ref allergyClinicalStatusCode, 17);
				return allergyClinicalStatusCode;
			}
		}
		#endregion
		#region IAM-18: XCN StatusedByPerson -(O)

		XCN statusedByPerson;
		public XCN StatusedByPerson_18
		{
			get
			{
				createField(ref statusedByPerson, 18);
				return statusedByPerson;
			}
		}
		#endregion
		#region IAM-19: XON StatusedByOrganization -(O)

		XON statusedByOrganization;
		public XON StatusedByOrganization_19
		{
			get
			{
				createField(ref statusedByOrganization, 19);
				return statusedByOrganization;
			}
		}
		#endregion
		#region IAM-20: DTM StatusedAtDateTime -(O)

		DTM statusedAtDateTime;
		public DTM StatusedAtDateTime_20
		{
			get
			{
				// Position 20 is the last one this class binds; no position beyond 20 has a
				// property.
				createField(ref statusedAtDateTime, 20);
				return statusedAtDateTime;
			}
		}
		#endregion
	}

}
