/*
 * Exposes the fifty-seven fields of an HL7 GT1 segment as typed, read-only properties on a
 * BaseSegment subclass. The constructor passes "GT1" to the base class. Each getter hands its
 * private backing field by reference, with the field's position, to the inherited createField and
 * then returns it. Twenty positions are typed as FieldNodeList of an element type, and the rest as
 * a single element type, so callers must know which shape each property returns. No getter checks
 * the R, RE or O marker shown in its region title.
 */
namespace Alrora.Core.HL7
{
	/// <summary>
	/// Positions run from 1 to 57 without gaps. Adding a field means adding a backing field, a
	/// property whose suffix matches the new position, and a createField call with that same
	/// number.
	/// </summary>
	public class GT1 : BaseSegment
	{

		/// <summary>
		/// "GT1" is the segment identifier passed to the base class; no other member of this class
		/// refers to it.
		/// </summary>
		public GT1() : base("GT1")
		{
		}

		#region GT1-1: SI SetID -(R)

		SI setId;
		public SI SetID_GT1_01
		{
			get
			{
				// Position 1 is passed by ref with setId, so createField can assign the field
				// before it is returned. The property name SetID_GT1_01 carries the segment name,
				// unlike the other properties here.
				createField(ref setId, 1);
				return setId;
			}
		}
		#endregion
		#region GT1-2: CX GuarantorNumber -(RE)

		/// <summary>
		/// GuarantorNumber is a FieldNodeList&lt;CX&gt;, so the getter returns a list, not one CX.
		/// Positions 19 and 29 use the same list type.
		/// </summary>
		FieldNodeList<CX> guarantorNumber;
		public FieldNodeList<CX> GuarantorNumber_02
		{
			get
			{
				createField(ref guarantorNumber, 2);
				return guarantorNumber;
			}
		}
		#endregion
		#region GT1-3: XPN GuarantorName -(R)

		FieldNodeList<XPN> guarantorName;
		public FieldNodeList<XPN> GuarantorName_03
		{
			get
			{
				// The region marks GuarantorName as R, but reading it works the same as reading
				// any optional field: only position 3 is passed to createField.
				createField(ref guarantorName, 3);
				return guarantorName;
			}
		}
		#endregion
		#region GT1-4: XPN GuarantorSpouseName -(RE)

		FieldNodeList<XPN> guarantorSpouseName;
		public FieldNodeList<XPN> GuarantorSpouseName_04
		{
			get
			{
				createField(ref guarantorSpouseName, 4);
				return guarantorSpouseName;
			}
		}
		#endregion
		#region GT1-5: XAD GuarantorAddress -(O)

		FieldNodeList<XAD> guarantorAddress;
		public FieldNodeList<XAD> GuarantorAddress_05
		{
			get
			{
				createField(ref guarantorAddress, 5);
				return guarantorAddress;
			}
		}
		#endregion
		#region GT1-6: XTN GuarantorPhNum-Home -(O)

		/// <summary>
		/// The hyphen in the region title "PhNum-Home" becomes an underscore in the property name,
		/// because C# identifiers cannot contain a hyphen. The backing field drops the separator
		/// entirely.
		/// </summary>
		FieldNodeList<XTN> guarantorPhNumHome;
		public FieldNodeList<XTN> GuarantorPhNum_Home_06
		{
			get
			{
				createField(ref guarantorPhNumHome, 6);
				return guarantorPhNumHome;
			}
		}
		#endregion
		#region GT1-7: XTN GuarantorPhNum-Business -(RE)

		FieldNodeList<XTN> guarantorPhNumBusiness;
		public FieldNodeList<XTN> GuarantorPhNum_Business_07
		{
			get
			{
				createField(ref guarantorPhNumBusiness, 7);
				return guarantorPhNumBusiness;
			}
		}
		#endregion
		#region GT1-8: DTM GuarantorDateTimeOfBirth -(O)

		DTM guarantorDateTimeOfBirth;
		public DTM GuarantorDateTimeOfBirth_08
		{
			get
			{
				// Birth date at position 8 and death date at 24 are DTM, while the begin and end
				// dates at 13 and 14 and the dates at 31 and 32 are DT. Callers handling dates
				// must expect both types.
				createField(ref guarantorDateTimeOfBirth, 8);
				return guarantorDateTimeOfBirth;
			}
		}
		#endregion
		#region GT1-9: IS GuarantorAdministrativeSex -(O)

		IS guarantorAdministrativeSex;
		public IS GuarantorAdministrativeSex_09
		{
			get
			{
				createField(ref guarantorAdministrativeSex, 9);
				return guarantorAdministrativeSex;
			}
		}
		#endregion
		#region GT1-10: IS GuarantorType -(O)

		IS guarantorType;
		public IS GuarantorType_10
		{
			get
			{
				createField(ref guarantorType, 10);
				return guarantorType;
			}
		}
		#endregion
		#region GT1-11: CWE GuarantorRelationship -(O)

		CWE guarantorRelationship;
		public CWE GuarantorRelationship_11
		{
			get
			{
				createField(ref guarantorRelationship, 11);
				return guarantorRelationship;
			}
		}
		#endregion
		#region GT1-12: ST GuarantorSSN -(O)

		ST guarantorSsn;
		public ST GuarantorSSN_12
		{
			get
			{
				// The SSN field is a plain ST like JobTitle at 49 and GuarantorBirthPlace at 56;
				// the getter treats it no differently from any other text field.
				createField(ref guarantorSsn, 12);
				return guarantorSsn;
			}
		}
		#endregion
		#region GT1-13: DT GuarantorDate-Begin -(O)

		DT guarantorDateBegin;
		public DT GuarantorDate_Begin_13
		{
			get
			{
				createField(ref guarantorDateBegin, 13);
				return guarantorDateBegin;
			}
		}
		#endregion
		#region GT1-14: DT GuarantorDate-End -(O)

		DT guarantorDateEnd;
		public DT GuarantorDate_End_14
		{
			get
			{
				createField(ref guarantorDateEnd, 14);
				return guarantorDateEnd;
			}
		}
		#endregion
		#region GT1-15: NM GuarantorPriority -(O)

		NM guarantorPriority;
		public NM GuarantorPriority_15
		{
			get
			{
				createField(ref guarantorPriority, 15);
				return guarantorPriority;
			}
		}
		#endregion
		#region GT1-16: XPN GuarantorEmployerName -(RE)

		FieldNodeList<XPN> guarantorEmployerName;
		public FieldNodeList<XPN> GuarantorEmployerName_16
		{
			get
			{
				// Positions 16, 17 and 18 hold employer name, address and phone, each as a
				// FieldNodeList. Their numbers are consecutive, so a shifted number would silently
				// bind one to another's slot.
				createField(ref guarantorEmployerName, 16);
				return guarantorEmployerName;
			}
		}
		#endregion
		#region GT1-17: XAD GuarantorEmployerAddress -(RE)

		FieldNodeList<XAD> guarantorEmployerAddress;
		public FieldNodeList<XAD> GuarantorEmployerAddress_17
		{
			get
			{
				createField(ref guarantorEmployerAddress, 17);
				return guarantorEmployerAddress;
			}
		}
		#endregion
		#region GT1-18: XTN GuarantorEmployerPhoneNumber -(O)

		FieldNodeList<XTN> guarantorEmployerPhoneNumber;
		public FieldNodeList<XTN> GuarantorEmployerPhoneNumber_18
		{
			get
			{
				createField(ref guarantorEmployerPhoneNumber, 18);
				return guarantorEmployerPhoneNumber;
			}
		}
		#endregion
		#region GT1-19: CX GuarantorEmployeeIDNumber -(O)

		FieldNodeList<CX> guarantorEmployeeIdNumber;
		public FieldNodeList<CX> GuarantorEmployeeIDNumber_19
		{
			get
			{
				createField(ref guarantorEmployeeIdNumber, 19);
				// Employee ID at 19 and employer ID at 29 are both FieldNodeList<CX>; only the
				// position passed here tells them apart.
				return guarantorEmployeeIdNumber;
			}
		}
		#endregion
		#region GT1-20: IS GuarantorEmploymentStatus -(O)

		IS guarantorEmploymentStatus;
		public IS GuarantorEmploymentStatus_20
		{
			get
			{
				createField(ref guarantorEmploymentStatus, 20);
				return guarantorEmploymentStatus;
			}
		}
		#endregion
		#region GT1-21: XON GuarantorOrganizationName -(O)

		FieldNodeList<XON> guarantorOrganizationName;
		public FieldNodeList<XON> GuarantorOrganizationName_21
		{
			get
			{
				createField(ref guarantorOrganizationName, 21);
				return guarantorOrganizationName;
			}
		}
		#endregion
		#region GT1-22: ID GuarantorBillingHoldFlag -(O)

		ID guarantorBillingHoldFlag;
		public ID GuarantorBillingHoldFlag_22
		{
			get
			{
				// Positions 22, 25 and 39 use ID, while most other coded fields here use IS or
				// CWE; a caller switching a field between these types changes what the getter
				// returns.
				createField(ref guarantorBillingHoldFlag, 22);
				return guarantorBillingHoldFlag;
			}
		}
		#endregion
		#region GT1-23: CWE GuarantorCreditRatingCode -(O)

		CWE guarantorCreditRatingCode;
		public CWE GuarantorCreditRatingCode_23
		{
			get
			{
				createField(ref guarantorCreditRatingCode, 23);
				return guarantorCreditRatingCode;
			}
		}
		#endregion
		#region GT1-24: DTM GuarantorDeathDateAndTime -(O)

		DTM guarantorDeathDateAndTime;
		public DTM GuarantorDeathDateAndTime_24
		{
			get
			{
				createField(ref guarantorDeathDateAndTime, 24);
				return guarantorDeathDateAndTime;
			}
		}
		#endregion
		#region GT1-25: ID GuarantorDeathFlag -(O)

		ID guarantorDeathFlag;
		public ID GuarantorDeathFlag_25
		{
			get
			{
				createField(ref guarantorDeathFlag, 25);
				return guarantorDeathFlag;
			}
		}
		#endregion
		#region GT1-26: CWE GuarantorChargeAdjustmentCode -(O)

		CWE guarantorChargeAdjustmentCode;
		public CWE GuarantorChargeAdjustmentCode_26
		{
			get
			{
				createField(ref guarantorChargeAdjustmentCode, 26);
				return guarantorChargeAdjustmentCode;
			}
		}
		#endregion
		#region GT1-27: CP GuarantorHouseholdAnnualIncome -(O)

		CP guarantorHouseholdAnnualIncome;
		public CP GuarantorHouseholdAnnualIncome_27
		{
			get
			{
				createField(ref guarantorHouseholdAnnualIncome, 27);
				// Household income is CP and household size at 28 is NM. Each comes back as its
				// own typed object from createField, with no conversion in the getter.
				return guarantorHouseholdAnnualIncome;
			}
		}
		#endregion
		#region GT1-28: NM GuarantorHouseholdSize -(O)

		NM guarantorHouseholdSize;
		public NM GuarantorHouseholdSize_28
		{
			get
			{
				createField(ref guarantorHouseholdSize, 28);
				return guarantorHouseholdSize;
			}
		}
		#endregion
		#region GT1-29: CX GuarantorEmployerIDNumber -(O)

		FieldNodeList<CX> guarantorEmployerIdNumber;
		public FieldNodeList<CX> GuarantorEmployerIDNumber_29
		{
			get
			{
				createField(ref guarantorEmployerIdNumber, 29);
				return guarantorEmployerIdNumber;
			}
		}
		#endregion
		#region GT1-30: CWE GuarantorMaritalStatusCode -(O)

		CWE guarantorMaritalStatusCode;
		public CWE GuarantorMaritalStatusCode_30
		{
			get
			{
				createField(ref guarantorMaritalStatusCode, 30);
				return guarantorMaritalStatusCode;
			}
		}
		#endregion
		#region GT1-31: DT GuarantorHireEffectiveDate -(O)

		DT guarantorHireEffectiveDate;
		public DT GuarantorHireEffectiveDate_31
		{
			get
			{
				createField(ref guarantorHireEffectiveDate, 31);
				return guarantorHireEffectiveDate;
			}
		}
		#endregion
		#region GT1-32: DT EmploymentStopDate -(O)

		DT employmentStopDate;
		public DT EmploymentStopDate_32
		{
			get
			{
				createField(ref employmentStopDate, 32);
				return employmentStopDate;
			}
		}
		#endregion
		#region GT1-33: IS LivingDependency -(O)

		IS livingDependency;
		public IS LivingDependency_33
		{
			get
			{
				createField(ref livingDependency, 33);
				return livingDependency;
			}
		}
		#endregion
		#region GT1-34: IS AmbulatoryStatus -(O)

		FieldNodeList<IS> ambulatoryStatus;
		public FieldNodeList<IS> AmbulatoryStatus_34
		{
			get
			{
				// AmbulatoryStatus at 34 and Citizenship at 35 are lists, while the neighbouring
				// fields at 33, 36 and 37 are single values.
				createField(ref ambulatoryStatus, 34);
				return ambulatoryStatus;
			}
		}
		#endregion
		#region GT1-35: CWE Citizenship -(O)

		FieldNodeList<CWE> citizenship;
		public FieldNodeList<CWE> Citizenship_35
		{
			get
			{
				createField(ref citizenship, 35);
				return citizenship;
			}
		}
		#endregion
		#region GT1-36: CWE PrimaryLanguage -(O)

		CWE primaryLanguage;
		public CWE PrimaryLanguage_36
		{
			get
			{
				createField(ref primaryLanguage, 36);
				return primaryLanguage;
			}
		}
		#endregion
		#region GT1-37: IS LivingArrangement -(O)

		IS livingArrangement;
		public IS LivingArrangement_37
		{
			get
			{
				createField(ref livingArrangement, 37);
				return livingArrangement;
			}
		}
		#endregion
		#region GT1-38: CWE PublicityCode -(O)

		CWE publicityCode;
		public CWE PublicityCode_38
		{
			get
			{
				createField(ref publicityCode, 38);
				return publicityCode;
			}
		}
		#endregion
		#region GT1-39: ID ProtectionIndicator -(O)

		ID protectionIndicator;
		public ID ProtectionIndicator_39
		{
			get
			{
				createField(ref protectionIndicator, 39);
				return protectionIndicator;
			}
		}
		#endregion
		#region GT1-40: IS StudentIndicator -(O)

		IS studentIndicator;
		public IS StudentIndicator_40
		{
			get
			{
				createField(ref studentIndicator, 40);
				return studentIndicator;
			}
		}
		#endregion
		#region GT1-41: CWE Religion -(O)

		CWE religion;
		public CWE Religion_41
		{
			get
			{
				createField(ref religion, 41);
				return religion;
			}
		}
		#endregion
		#region GT1-42: XPN MotherSMaidenName -(O)

		FieldNodeList<XPN> motherSMaidenName;
		public FieldNodeList<XPN> MotherSMaidenName_42
		{
			get
			{
				// The apostrophe in the region title "Mother'sMaidenName" is dropped and the S
				// kept, giving MotherSMaidenName. Positions 45, 46 and 51 are named the same way.
				createField(ref motherSMaidenName, 42);
				return motherSMaidenName;
			}
		}
		#endregion
		#region GT1-43: CWE Nationality -(O)

		CWE nationality;
		public CWE Nationality_43
		{
			get
			{
				createField(ref nationality, 43);
				return nationality;
			}
		}
		#endregion
		#region GT1-44: CWE EthnicGroup -(O)

		FieldNodeList<CWE> ethnicGroup;
		public FieldNodeList<CWE> EthnicGroup_44
		{
			get
			{
				// EthnicGroup at 44 and GuarantorRace at 55 are FieldNodeList<CWE>, while
				// Nationality at 43 is a single CWE.
				createField(ref ethnicGroup, 44);
				return ethnicGroup;
			}
		}
		#endregion
		#region GT1-45: XPN ContactPerson'sName -(O)

		FieldNodeList<XPN> contactPersonSName;
		public FieldNodeList<XPN> ContactPersonSName_45
		{
			get
			{
				createField(ref contactPersonSName, 45);
				return contactPersonSName;
			}
		}
		#endregion
		#region GT1-46: XTN ContactPerson'sTelephoneNumber -(O)

		FieldNodeList<XTN> contactPersonSTelephoneNumber;
		public FieldNodeList<XTN> ContactPersonSTelephoneNumber_46
		{
			get
			{
				createField(ref contactPersonSTelephoneNumber, 46);
				return contactPersonSTelephoneNumber;
			}
		}
		#endregion
		#region GT1-47: CWE ContactReason -(O)

		CWE contactReason;
		public CWE ContactReason_47
		{
			get
			{
				createField(ref contactReason, 47);
				return contactReason;
			}
		}
		#endregion
		#region GT1-48: IS ContactRelationship -(O)

		IS contactRelationship;
		public IS ContactRelationship_48
		{
			get
			{
				createField(ref contactRelationship, 48);
				return contactRelationship;
			}
		}
		#endregion
		#region GT1-49: ST JobTitle -(O)

		ST jobTitle;
		public ST JobTitle_49
		{
			get
			{
				createField(ref jobTitle, 49);
				return jobTitle;
			}
		}
		#endregion
		#region GT1-50: JCC JobCode-Class -(O)

		JCC jobCodeClass;
		public JCC JobCodeClass_50
		{
			get
			{
				// JobCodeClass at 50 is the only JCC field and GuarantorFinancialClass at 54 is
				// the only FC field in this segment.
				createField(ref jobCodeClass, 50);
				return jobCodeClass;
			}
		}
		#endregion
		#region GT1-51: XON GuarantorEmployer'SOrganizationName -(O)

		FieldNodeList<XON> guarantorEmployerSOrganizationName;
		public FieldNodeList<XON> GuarantorEmployerSOrganizationName_51
		{
			get
			{
				createField(ref guarantorEmployerSOrganizationName, 51);
				return guarantorEmployerSOrganizationName;
			}
		}
		#endregion
		#region GT1-52: IS Handicap -(O)

		IS handicap;
		public IS Handicap_52
		{
			get
			{
				createField(ref handicap, 52);
				return handicap;
			}
		}
		#endregion
		#region GT1-53: IS JobStatus -(O)

		IS jobStatus;
		public IS JobStatus_53
		{
			get
			{
				createField(ref jobStatus, 53);
				return jobStatus;
			}
		}
		#endregion
		#region GT1-54: FC GuarantorFinancialClass -(O)

		FC guarantorFinancialClass;
		public FC GuarantorFinancialClass_54
		{
			get
			{
				createField(ref guarantorFinancialClass, 54);
				return guarantorFinancialClass;
			}
		}
		#endregion
		#region GT1-55: CWE GuarantorRace -(O)

		FieldNodeList<CWE> guarantorRace;
		public FieldNodeList<CWE> GuarantorRace_55
		{
			get
			{
				createField(ref guarantorRace, 55);
				return guarantorRace;
			}
		}
		#endregion
		#region GT1-56: ST GuarantorBirthPlace -(O)

		ST guarantorBirthPlace;
		public ST GuarantorBirthPlace_56
		{
			get
			{
				createField(ref guarantorBirthPlace, 56);
				return guarantorBirthPlace;
			}
		}
		#endregion
		#region GT1-57: IS VIPIndicator -(O)

		IS vipIndicator;
		public IS VIPIndicator_57
		{
			get
			{
				// Position 57 is the highest number this class passes to createField; any field
				// beyond it has no property here.
				createField(ref vipIndicator, 57);
				return vipIndicator;
			}
		}
		#endregion
	}

}
