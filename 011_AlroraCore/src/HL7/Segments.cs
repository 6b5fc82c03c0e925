namespace Alrora.Core.HL7
{
	/// <summary>
	/// Location Characteristic
	/// </summary>
	public class LCH:BaseSegment
	{
		///<summary>
		///LCH Constructor
		///</summary> 
		public LCH():base("LCH") {}
        
        			/// <summary>
        			/// Every accessor in this class follows one pattern: build the field object on
        			/// first read, set Position to the field number shown in its summary, set Segment to
        			/// this segment's Segment, then cache it. Later reads return the same instance,
        			/// so changes made through one reference are visible through all others.
        			/// </summary>
        			private PL primaryKeyValue;
			/// <summary>
			/// LCH-1-PRIMARY KEY VALUE - LCH
			/// </summary>
			public PL PrimaryKeyValue_LCH_01
			{
				get
				{
					// The cache is never cleared. Segment is read only on this first call, so if
					// Segment is replaced after the first read, the cached object still holds the
					// value it had then.
					if(primaryKeyValue != null) 	return primaryKeyValue;
					var c = new PL();
					// The number set here must equal the position in the summary (LCH-1). Copying
					// this block for a new field without changing the number would give two
					// accessors the same position.
					c.Position = 1;
					c.Segment = Segment;
					// Assign the cache before returning so the next read skips the construction
					// above.
					primaryKeyValue = c;
					return primaryKeyValue;
				}
			}

			private ID segmentActionCode;
			/// <summary>
			/// LCH-2-SEGMENT ACTION CODE - LCH
			/// </summary>
			public ID SegmentActionCode_02
			{
				get
				{
					if(segmentActionCode != null) 	return segmentActionCode;
					var c = new ID();
					// Position 2 is used here and in LRL for the same field name. Each class
					// numbers its own fields from 1, so equal numbers in different classes do not
					// collide.
					c.Position = 2;
					c.Segment = Segment;
					segmentActionCode = c;
					return segmentActionCode;
				}
			}

			private EI segmentUniqueKey;
			/// <summary>
			/// LCH-3-SEGMENT UNIQUE KEY - LCH
			/// </summary>
			public EI SegmentUniqueKey_03
			{
				get
				{
					if(segmentUniqueKey != null) 	return segmentUniqueKey;
					var c = new EI();
					c.Position = 3;
					c.Segment = Segment;
					segmentUniqueKey = c;
					return segmentUniqueKey;
				}
			}

			private CWE locationCharacteristicId;
			/// <summary>
			/// LCH-4-LOCATION CHARACTERISTIC ID - LCH
			/// </summary>
			public CWE LocationCharacteristicID_04
			{
				get
				{
					if(locationCharacteristicId != null) 	return locationCharacteristicId;
					var c = new CWE();
					c.Position = 4;
					c.Segment = Segment;
					locationCharacteristicId = c;
					return locationCharacteristicId;
				}
			}

			private CWE locationCharacteristicValue;
			/// <summary>
			/// LCH-5-LOCATION CHARACTERISTIC VALUE - LCH
			/// </summary>
			public CWE LocationCharacteristicValue_LCH_05
			{
				get
				{
					if(locationCharacteristicValue != null) 	return locationCharacteristicValue;
					var c = new CWE();
					c.Position = 5;
					c.Segment = Segment;
					locationCharacteristicValue = c;
					return locationCharacteristicValue;
				}
			}

	}

	/// <summary>
	/// Location Department
	/// </summary>
	public class LDP:BaseSegment
	{
		///<summary>
		///LDP Constructor
		///</summary> 
		public LDP():base("LDP") {}
        
        			/// <summary>
        			/// Same lazy, cached pattern as LCH. The property names carry an _LDP suffix
        			/// where another segment in this file uses the same field name.
        			/// </summary>
        			private PL primaryKeyValue;
			/// <summary>
			/// LDP-1-PRIMARY KEY VALUE - LDP
			/// </summary>
			public PL PrimaryKeyValue_LDP_01
			{
				get
				{
					if(primaryKeyValue != null) 	return primaryKeyValue;
					var c = new PL();
					c.Position = 1;
					c.Segment = Segment;
					primaryKeyValue = c;
					return primaryKeyValue;
				}
			}

			private CWE locationDepartment;
			/// <summary>
			/// LDP-2-LOCATION DEPARTMENT - LDP
			/// </summary>
			public CWE LocationDepartment_02
			{
				get
				{
					if(locationDepartment != null) 	return locationDepartment;
					var c = new CWE();
					c.Position = 2;
					c.Segment = Segment;
					locationDepartment = c;
					return locationDepartment;
				}
			}

			/// <summary>
			/// The repeating fields use a FieldNodeList built from Segment and the field number
			/// (3), not an object with Position and Segment. The ?? assignment creates the list once and
			/// reuses it afterwards.
			/// </summary>
			private FieldNodeList<IS>locationService;
			/// <summary>
			/// LDP-3-LOCATION SERVICE - LDP
			/// </summary>
			public FieldNodeList<IS>LocationService_03{get{return locationService = locationService ?? new FieldNodeList<IS>(Segment,3);}}
			
			private FieldNodeList<CWE>specialtyType;
			/// <summary>
			/// LDP-4-SPECIALTY TYPE - LDP
			/// </summary>
			public FieldNodeList<CWE>SpecialtyType_04{get{return specialtyType = specialtyType ?? new FieldNodeList<CWE>(Segment,4);}}
			
			private FieldNodeList<IS>validPatientClasses;
			/// <summary>
			/// LDP-5-VALID PATIENT CLASSES - LDP
			/// </summary>
			public FieldNodeList<IS>ValidPatientClasses_05{get{return validPatientClasses = validPatientClasses ?? new FieldNodeList<IS>(Segment,5);}}
			
			/// <summary>
			/// Field 6 stands between two list fields (5 and 10). The numbers follow the summaries,
			/// not the kind of accessor, so lists and single fields share one numbering sequence.
			/// </summary>
			private ID activeInactiveFlag;
			/// <summary>
			/// LDP-6-ACTIVE/INACTIVE FLAG - LDP
			/// </summary>
			public ID ActiveInactiveFlag_06
			{
				get
				{
					if(activeInactiveFlag != null) 	return activeInactiveFlag;
					var c = new ID();
					c.Position = 6;
					c.Segment = Segment;
					activeInactiveFlag = c;
					return activeInactiveFlag;
				}
			}

			private DTM activationDate;
			/// <summary>
			/// LDP-7-ACTIVATION DATE - LDP
			/// </summary>
			public DTM ActivationDate_LDP_07
			{
				get
				{
					if(activationDate != null) 	return activationDate;
					var c = new DTM();
					c.Position = 7;
					c.Segment = Segment;
					activationDate = c;
					return activationDate;
				}
			}

			private DTM inactivationDate;
			/// <summary>
			/// LDP-8-INACTIVATION DATE - LDP
			/// </summary>
			public DTM InactivationDate_LDP_08
			{
				get
				{
					if(inactivationDate != null) 	return inactivationDate;
					var c = new DTM();
					c.Position = 8;
					c.Segment = Segment;
					inactivationDate = c;
					return inactivationDate;
				}
			}

			private ST inactivatedReason;
			/// <summary>
			/// LDP-9-INACTIVATED REASON - LDP
			/// </summary>
			public ST InactivatedReason_09
			{
				get
				{
					if(inactivatedReason != null) 	return inactivatedReason;
					var c = new ST();
					c.Position = 9;
					c.Segment = Segment;
					inactivatedReason = c;
					return inactivatedReason;
				}
			}

			/// <summary>
			/// Visiting hours is a list at position 10. The next field, contact phone, is a single
			/// object at 11.
			/// </summary>
			private FieldNodeList<VH>visitingHours;
			/// <summary>
			/// LDP-10-VISITING HOURS - LDP
			/// </summary>
			public FieldNodeList<VH>VisitingHours_10{get{return visitingHours = visitingHours ?? new FieldNodeList<VH>(Segment,10);}}
			
			private XTN contactPhone;
			/// <summary>
			/// LDP-11-CONTACT PHONE - LDP
			/// </summary>
			public XTN ContactPhone_11
			{
				get
				{
					if(contactPhone != null) 	return contactPhone;
					var c = new XTN();
					c.Position = 11;
					c.Segment = Segment;
					contactPhone = c;
					return contactPhone;
				}
			}

			private CWE locationCostCenter;
			/// <summary>
			/// LDP-12-LOCATION COST CENTER - LDP
			/// </summary>
			public CWE LocationCostCenter_12
			{
				get
				{
					if(locationCostCenter != null) 	return locationCostCenter;
					var c = new CWE();
					c.Position = 12;
					c.Segment = Segment;
					locationCostCenter = c;
					return locationCostCenter;
				}
			}

	}

	/// <summary>
	/// Location
	/// </summary>
	public class LOC:BaseSegment
	{
		///<summary>
		///LOC Constructor
		///</summary> 
		public LOC():base("LOC") {}
        
        			/// <summary>
        			/// Fields 3 through 8 of LOC are all lists and field 9 is a single object. Each
        			/// list is passed the same number its summary gives.
        			/// </summary>
        			private PL primaryKeyValue;
			/// <summary>
			/// LOC-1-PRIMARY KEY VALUE - LOC
			/// </summary>
			public PL PrimaryKeyValue_LOC_01
			{
				get
				{
					if(primaryKeyValue != null) 	return primaryKeyValue;
					var c = new PL();
					c.Position = 1;
					c.Segment = Segment;
					primaryKeyValue = c;
					return primaryKeyValue;
				}
			}

			private ST locationDescription;
			/// <summary>
			/// LOC-2-LOCATION DESCRIPTION - LOC
			/// </summary>
			public ST LocationDescription_02
			{
				get
				{
					if(locationDescription != null) 	return locationDescription;
					var c = new ST();
					c.Position = 2;
					c.Segment = Segment;
					locationDescription = c;
					return locationDescription;
				}
			}

			private FieldNodeList<IS>locationType;
			/// <summary>
			/// LOC-3-LOCATION TYPE - LOC
			/// </summary>
			public FieldNodeList<IS>LocationType_LOC_03{get{return locationType = locationType ?? new FieldNodeList<IS>(Segment,3);}}
			
			private FieldNodeList<XON>organizationName;
			/// <summary>
			/// LOC-4-ORGANIZATION NAME - LOC
			/// </summary>
			public FieldNodeList<XON>OrganizationName_LOC_04{get{return organizationName = organizationName ?? new FieldNodeList<XON>(Segment,4);}}
			
			private FieldNodeList<XAD>locationAddress;
			/// <summary>
			/// LOC-5-LOCATION ADDRESS - LOC
			/// </summary>
			public FieldNodeList<XAD>LocationAddress_05{get{return locationAddress = locationAddress ?? new FieldNodeList<XAD>(Segment,5);}}
			
			private FieldNodeList<XTN>locationPhone;
			/// <summary>
			/// LOC-6-LOCATION PHONE - LOC
			/// </summary>
			public FieldNodeList<XTN>LocationPhone_06{get{return locationPhone = locationPhone ?? new FieldNodeList<XTN>(Segment,6);}}
			
			private FieldNodeList<CWE>licenseNumber;
			/// <summary>
			/// LOC-7-LICENSE NUMBER - LOC
			/// </summary>
			public FieldNodeList<CWE>LicenseNumber_07{get{return licenseNumber = licenseNumber ?? new FieldNodeList<CWE>(Segment,7);}}
			
			private FieldNodeList<IS>locationEquipment;
			/// <summary>
			/// LOC-8-LOCATION EQUIPMENT - LOC
			/// </summary>
			public FieldNodeList<IS>LocationEquipment_08{get{return locationEquipment = locationEquipment ?? new FieldNodeList<IS>(Segment,8);}}
			
			private IS locationServiceCode;
			/// <summary>
			/// LOC-9-LOCATION SERVICE CODE - LOC
			/// </summary>
			public IS LocationServiceCode_09
			{
				get
				{
					if(locationServiceCode != null) 	return locationServiceCode;
					var c = new IS();
					c.Position = 9;
					c.Segment = Segment;
					locationServiceCode = c;
					return locationServiceCode;
				}
			}

	}

	/// <summary>
	/// Location Relationship
	/// </summary>
	public class LRL:BaseSegment
	{
		///<summary>
		///LRL Constructor
		///</summary> 
		public LRL():base("LRL") {}
        
        			/// <summary>
        			/// LRL repeats the first three positions of LCH with the same types. Only field
        			/// 1 gets a segment suffix in its property name.
        			/// </summary>
        			private PL primaryKeyValue;
			/// <summary>
			/// LRL-1-PRIMARY KEY VALUE - LRL
			/// </summary>
			public PL PrimaryKeyValue_LRL_01
			{
				get
				{
					if(primaryKeyValue != null) 	return primaryKeyValue;
					var c = new PL();
					c.Position = 1;
					c.Segment = Segment;
					primaryKeyValue = c;
					return primaryKeyValue;
				}
			}

			private ID segmentActionCode;
			/// <summary>
			/// LRL-2-SEGMENT ACTION CODE - LRL
			/// </summary>
			public ID SegmentActionCode_02
			{
				get
				{
					if(segmentActionCode != null) 	return segmentActionCode;
					var c = new ID();
					c.Position = 2;
					c.Segment = Segment;
					segmentActionCode = c;
					return segmentActionCode;
				}
			}

			private EI segmentUniqueKey;
			/// <summary>
			/// LRL-3-SEGMENT UNIQUE KEY - LRL
			/// </summary>
			public EI SegmentUniqueKey_03
			{
				get
				{
					if(segmentUniqueKey != null) 	return segmentUniqueKey;
					var c = new EI();
					c.Position = 3;
					c.Segment = Segment;
					segmentUniqueKey = c;
					return segmentUniqueKey;
				}
			}

			private CWE locationRelationshipId;
			/// <summary>
			/// LRL-4-LOCATION RELATIONSHIP ID - LRL
			/// </summary>
			public CWE LocationRelationshipID_04
			{
				get
				{
					if(locationRelationshipId != null) 	return locationRelationshipId;
					var c = new CWE();
					c.Position = 4;
					c.Segment = Segment;
					locationRelationshipId = c;
					return locationRelationshipId;
				}
			}

			/// <summary>
			/// Field 5 is a list of XON while field 6 is a single PL, so callers reach the two
			/// relationship values in different ways.
			/// </summary>
			private FieldNodeList<XON>organizationalLocationRelationshipValue;
			/// <summary>
			/// LRL-5-ORGANIZATIONAL LOCATION RELATIONSHIP VALUE - LRL
			/// </summary>
			public FieldNodeList<XON>OrganizationalLocationRelationshipValue_05{get{return organizationalLocationRelationshipValue = organizationalLocationRelationshipValue ?? new FieldNodeList<XON>(Segment,5);}}
			
			private PL patientLocationRelationshipValue;
			/// <summary>
			/// LRL-6-PATIENT LOCATION RELATIONSHIP VALUE - LRL
			/// </summary>
			public PL PatientLocationRelationshipValue_06
			{
				get
				{
					if(patientLocationRelationshipValue != null) 	return patientLocationRelationshipValue;
					var c = new PL();
					c.Position = 6;
					c.Segment = Segment;
					patientLocationRelationshipValue = c;
					return patientLocationRelationshipValue;
				}
			}

	}

	/// <summary>
	/// Master File Acknowledgment
	/// </summary>
	public class MFA:BaseSegment
	{
		///<summary>
		///MFA Constructor
		///</summary> 
		public MFA():base("MFA") {}
        
        			/// <summary>
        			/// MFA and MFE both expose Record_LevelEventCode_01 and MFNControlID_02 at
        			/// positions 1 and 2 with the same types.
        			/// </summary>
        			private ID recordLevelEventCode;
			/// <summary>
			/// MFA-1-RECORD-LEVEL EVENT CODE - MFA
			/// </summary>
			public ID Record_LevelEventCode_01
			{
				get
				{
					if(recordLevelEventCode != null) 	return recordLevelEventCode;
					var c = new ID();
					c.Position = 1;
					c.Segment = Segment;
					recordLevelEventCode = c;
					return recordLevelEventCode;
				}
			}

			private ST mfnControlId;
			/// <summary>
			/// MFA-2-MFN CONTROL ID - MFA
			/// </summary>
			public ST MFNControlID_02
			{
				get
				{
					if(mfnControlId != null) 	return mfnControlId;
					var c = new ST();
					c.Position = 2;
					c.Segment = Segment;
					mfnControlId = c;
					return mfnControlId;
				}
			}

			private DTM eventCompletionDateTime;
			/// <summary>
			/// MFA-3-EVENT COMPLETION DATE/TIME - MFA
			/// </summary>
			public DTM EventCompletionDateTime_03
			{
				get
				{
					if(eventCompletionDateTime != null) 	return eventCompletionDateTime;
					var c = new DTM();
					c.Position = 3;
					c.Segment = Segment;
					eventCompletionDateTime = c;
					return eventCompletionDateTime;
				}
			}

			private CWE mfnRecordLevelErrorReturn;
			/// <summary>
			/// MFA-4-MFN RECORD-LEVEL ERROR RETURN - MFA
			/// </summary>
			public CWE MFNRecordLevelErrorReturn_04
			{
				get
				{
					if(mfnRecordLevelErrorReturn != null) 	return mfnRecordLevelErrorReturn;
					var c = new CWE();
					c.Position = 4;
					c.Segment = Segment;
					mfnRecordLevelErrorReturn = c;
					return mfnRecordLevelErrorReturn;
				}
			}

			/// <summary>
			/// In MFA the primary key value is at position 5 and its type at 6. In MFE the same
			/// pair sits at 4 and 5. The numbers passed to each FieldNodeList follow the summaries,
			/// so keep them per class rather than sharing them.
			/// </summary>
			private FieldNodeList<VARIES>primaryKeyValue;
			/// <summary>
			/// MFA-5-PRIMARY KEY VALUE - MFA
			/// </summary>
			public FieldNodeList<VARIES>PrimaryKeyValue_MFA_05{get{return primaryKeyValue = primaryKeyValue ?? new FieldNodeList<VARIES>(Segment,5);}}
			
			/// <summary>
			/// Paired with field 5. The two lists are separate objects, and nothing here keeps
			/// their lengths equal.
			/// </summary>
			private FieldNodeList<ID>primaryKeyValueType;
			/// <summary>
			/// MFA-6-PRIMARY KEY VALUE TYPE - MFA
			/// </summary>
			public FieldNodeList<ID>PrimaryKeyValueType_MFA_06{get{return primaryKeyValueType = primaryKeyValueType ?? new FieldNodeList<ID>(Segment,6);}}
			
	}

	/// <summary>
	/// Master File Entry
	/// </summary>
	public class MFE:BaseSegment
	{
		///<summary>
		///MFE Constructor
		///</summary> 
		public MFE():base("MFE") {}
        
        			private ID recordLevelEventCode;
			/// <summary>
			/// MFE-1-RECORD-LEVEL EVENT CODE - MFE
			/// </summary>
			public ID Record_LevelEventCode_01
			{
				get
				{
					if(recordLevelEventCode != null) 	return recordLevelEventCode;
					var c = new ID();
					c.Position = 1;
					c.Segment = Segment;
					recordLevelEventCode = c;
					return recordLevelEventCode;
				}
			}

			private ST mfnControlId;
			/// <summary>
			/// MFE-2-MFN CONTROL ID - MFE
			/// </summary>
			public ST MFNControlID_02
			{
				get
				{
					if(mfnControlId != null) 	return mfnControlId;
					var c = new ST();
					c.Position = 2;
					c.Segment = Segment;
					mfnControlId = c;
					return mfnControlId;
				}
			}

			private DTM effectiveDateTime;
			/// <summary>
			/// MFE-3-EFFECTIVE DATE/TIME - MFE
			/// </summary>
			public DTM EffectiveDateTime_03
			{
				get
				{
					if(effectiveDateTime != null) 	return effectiveDateTime;
					var c = new DTM();
					c.Position = 3;
					c.Segment = Segment;
					effectiveDateTime = c;
					return effectiveDateTime;
				}
			}

			/// <summary>
			/// The position here is 4, one lower than the matching field in MFA.
			/// </summary>
			private FieldNodeList<VARIES>primaryKeyValue;
			/// <summary>
			/// MFE-4-PRIMARY KEY VALUE - MFE
			/// </summary>
			public FieldNodeList<VARIES>PrimaryKeyValue_MFE_04{get{return primaryKeyValue = primaryKeyValue ?? new FieldNodeList<VARIES>(Segment,4);}}
			
			/// <summary>
			/// This property has no _MFE suffix, unlike its MFA counterpart
			/// PrimaryKeyValueType_MFA_06.
			/// </summary>
			private FieldNodeList<ID>primaryKeyValueType;
			/// <summary>
			/// MFE-5-PRIMARY KEY VALUE TYPE - MFE
			/// </summary>
			public FieldNodeList<ID>PrimaryKeyValueType_05{get{return primaryKeyValueType = primaryKeyValueType ?? new FieldNodeList<ID>(Segment,5);}}
			
			private DTM enteredDateTime;
			/// <summary>
			/// MFE-6-ENTERED DATE/TIME - MFE
			/// </summary>
			public DTM EnteredDateTime_06
			{
				get
				{
					if(enteredDateTime != null) 	return enteredDateTime;
					var c = new DTM();
					c.Position = 6;
					c.Segment = Segment;
					enteredDateTime = c;
					return enteredDateTime;
				}
			}

			private XCN enteredBy;
			/// <summary>
			/// MFE-7-ENTERED BY - MFE
			/// </summary>
			public XCN EnteredBy_07
			{
				get
				{
					if(enteredBy != null) 	return enteredBy;
					var c = new XCN();
					c.Position = 7;
					c.Segment = Segment;
					enteredBy = c;
					return enteredBy;
				}
			}

	}

	/// <summary>
	/// Master File Identification
	/// </summary>
	public class MFI:BaseSegment
	{
		///<summary>
		///MFI Constructor
		///</summary> 
		public MFI():base("MFI") {}
        
        			/// <summary>
        			/// MFI mixes a single CWE at 1, a list at 2 and single fields from 3 to 6.
        			/// </summary>
        			private CWE masterFileIdentifier;
			/// <summary>
			/// MFI-1-MASTER FILE IDENTIFIER - MFI
			/// </summary>
			public CWE MasterFileIdentifier_01
			{
				get
				{
					if(masterFileIdentifier != null) 	return masterFileIdentifier;
					var c = new CWE();
					c.Position = 1;
					c.Segment = Segment;
					masterFileIdentifier = c;
					return masterFileIdentifier;
				}
			}

			/// <summary>
			/// Field 2 is the only list in MFI, built with position 2.
			/// </summary>
			private FieldNodeList<HD>masterFileApplicationIdentifier;
			/// <summary>
			/// MFI-2-MASTER FILE APPLICATION IDENTIFIER - MFI
			/// </summary>
			public FieldNodeList<HD>MasterFileApplicationIdentifier_02{get{return masterFileApplicationIdentifier = masterFileApplicationIdentifier ?? new FieldNodeList<HD>(Segment,2);}}
			
			private ID fileLevelEventCode;
			/// <summary>
			/// MFI-3-FILE-LEVEL EVENT CODE - MFI
			/// </summary>
			public ID File_LevelEventCode_03
			{
				get
				{
					if(fileLevelEventCode != null) 	return fileLevelEventCode;
					var c = new ID();
					c.Position = 3;
					c.Segment = Segment;
					fileLevelEventCode = c;
					return fileLevelEventCode;
				}
			}

			private DTM enteredDateTime;
			/// <summary>
			/// MFI-4-ENTERED DATE/TIME - MFI
			/// </summary>
			public DTM EnteredDateTime_04
			{
				get
				{
					if(enteredDateTime != null) 	return enteredDateTime;
					var c = new DTM();
					c.Position = 4;
					c.Segment = Segment;
					enteredDateTime = c;
					return enteredDateTime;
				}
			}

			private DTM effectiveDateTime;
			/// <summary>
			/// MFI-5-EFFECTIVE DATE/TIME - MFI
			/// </summary>
			public DTM EffectiveDateTime_05
			{
				get
				{
					if(effectiveDateTime != null) 	return effectiveDateTime;
					var c = new DTM();
					c.Position = 5;
					c.Segment = Segment;
					effectiveDateTime = c;
					return effectiveDateTime;
				}
			}

			private ID responseLevelCode;
			/// <summary>
			/// MFI-6-RESPONSE LEVEL CODE - MFI
			/// </summary>
			public ID ResponseLevelCode_06
			{
				get
				{
					if(responseLevelCode != null) 	return responseLevelCode;
					var c = new ID();
					c.Position = 6;
					c.Segment = Segment;
					responseLevelCode = c;
					return responseLevelCode;
				}
			}

	}

	/// <summary>
	/// Merge Patient Information
	/// </summary>
	public class MRG:BaseSegment
	{
		///<summary>
		///MRG Constructor
		///</summary> 
		public MRG():base("MRG") {}
        
        			/// <summary>
        			/// MRG positions 1, 2 and 7 are lists. Positions 3 to 6 are single CX objects,
        			/// each bound to its own number.
        			/// </summary>
        			private FieldNodeList<CX>priorPatientIdentifierList;
			/// <summary>
			/// MRG-1-PRIOR PATIENT IDENTIFIER LIST - MRG
			/// </summary>
			public FieldNodeList<CX>PriorPatientIdentifierList_01{get{return priorPatientIdentifierList = priorPatientIdentifierList ?? new FieldNodeList<CX>(Segment,1);}}
			
			private FieldNodeList<CX>priorAlternatePatientId;
			/// <summary>
			/// MRG-2-PRIOR ALTERNATE PATIENT ID - MRG
			/// </summary>
			public FieldNodeList<CX>PriorAlternatePatientID_02{get{return priorAlternatePatientId = priorAlternatePatientId ?? new FieldNodeList<CX>(Segment,2);}}
			
			/// <summary>
			/// The single CX fields 3 to 6 are each cached separately, so reading one never creates
			/// the others.
			/// </summary>
			private CX priorPatientAccountNumber;
			/// <summary>
			/// MRG-3-PRIOR PATIENT ACCOUNT NUMBER - MRG
			/// </summary>
			public CX PriorPatientAccountNumber_03
			{
				get
				{
					if(priorPatientAccountNumber != null) 	return priorPatientAccountNumber;
					var c = new CX();
					c.Position = 3;
					c.Segment = Segment;
					priorPatientAccountNumber = c;
					return priorPatientAccountNumber;
				}
			}

			private CX priorPatientId;
			/// <summary>
			/// MRG-4-PRIOR PATIENT ID - MRG
			/// </summary>
			public CX PriorPatientID_04
			{
				get
				{
					if(priorPatientId != null) 	return priorPatientId;
					var c = new CX();
					c.Position = 4;
					c.Segment = Segment;
					priorPatientId = c;
					return priorPatientId;
				}
			}

			private CX priorVisitNumber;
			/// <summary>
			/// MRG-5-PRIOR VISIT NUMBER - MRG
			/// </summary>
			public CX PriorVisitNumber_05
			{
				get
				{
					if(priorVisitNumber != null) 	return priorVisitNumber;
					var c = new CX();
					c.Position = 5;
					c.Segment = Segment;
					priorVisitNumber = c;
					return priorVisitNumber;
				}
			}

			private CX priorAlternateVisitId;
			/// <summary>
			/// MRG-6-PRIOR ALTERNATE VISIT ID - MRG
			/// </summary>
			public CX PriorAlternateVisitID_06
			{
				get
				{
					if(priorAlternateVisitId != null) 	return priorAlternateVisitId;
					var c = new CX();
					c.Position = 6;
					c.Segment = Segment;
					priorAlternateVisitId = c;
					return priorAlternateVisitId;
				}
			}

			/// <summary>
			/// The last MRG field is a list at position 7.
			/// </summary>
			private FieldNodeList<XPN>priorPatientName;
			/// <summary>
			/// MRG-7-PRIOR PATIENT NAME - MRG
			/// </summary>
			public FieldNodeList<XPN>PriorPatientName_07{get{return priorPatientName = priorPatientName ?? new FieldNodeList<XPN>(Segment,7);}}
			
	}

	/// <summary>
	/// Message Acknowledgement
	/// </summary>
	public class MSA:BaseSegment
	{
		///<summary>
		///MSA Constructor
		///</summary> 
		public MSA():base("MSA") {}
        
        			/// <summary>
        			/// The MSA fields 1 to 8 are all single objects. None of them is a list.
        			/// </summary>
        			private ID acknowledgmentCode;
			/// <summary>
			/// MSA-1-ACKNOWLEDGMENT CODE - MSA
			/// </summary>
			public ID AcknowledgmentCode_01
			{
				get
				{
					if(acknowledgmentCode != null) 	return acknowledgmentCode;
					var c = new ID();
					c.Position = 1;
					c.Segment = Segment;
					acknowledgmentCode = c;
					return acknowledgmentCode;
				}
			}

			private ST messageControlId;
			/// <summary>
			/// MSA-2-MESSAGE CONTROL ID - MSA
			/// </summary>
			public ST MessageControlID_02
			{
				get
				{
					if(messageControlId != null) 	return messageControlId;
					var c = new ST();
					c.Position = 2;
					c.Segment = Segment;
					messageControlId = c;
					return messageControlId;
				}
			}

			private ST textMessage;
			/// <summary>
			/// MSA-3-TEXT MESSAGE - MSA
			/// </summary>
			public ST TextMessage_03
			{
				get
				{
					if(textMessage != null) 	return textMessage;
					var c = new ST();
					c.Position = 3;
					c.Segment = Segment;
					textMessage = c;
					return textMessage;
				}
			}

			/// <summary>
			/// Fields 4 and 7 use NM and follow the same caching pattern as the text fields.
			/// </summary>
			private NM expectedSequenceNumber;
			/// <summary>
			/// MSA-4-EXPECTED SEQUENCE NUMBER - MSA
			/// </summary>
			public NM ExpectedSequenceNumber_04
			{
				get
				{
					if(expectedSequenceNumber != null) 	return expectedSequenceNumber;
					var c = new NM();
					c.Position = 4;
					c.Segment = Segment;
					expectedSequenceNumber = c;
					return expectedSequenceNumber;
				}
			}

			private ST delayedAcknowledgmentType;
			/// <summary>
			/// MSA-5-DELAYED ACKNOWLEDGMENT TYPE - MSA
			/// </summary>
			public ST DelayedAcknowledgmentType_05
			{
				get
				{
					if(delayedAcknowledgmentType != null) 	return delayedAcknowledgmentType;
					var c = new ST();
					c.Position = 5;
					c.Segment = Segment;
					delayedAcknowledgmentType = c;
					return delayedAcknowledgmentType;
				}
			}

			private CNE errorCondition;
			/// <summary>
			/// MSA-6-ERROR CONDITION - MSA
			/// </summary>
			public CNE ErrorCondition_06
			{
				get
				{
					if(errorCondition != null) 	return errorCondition;
					var c = new CNE();
					c.Position = 6;
					c.Segment = Segment;
					errorCondition = c;
					return errorCondition;
				}
			}

			private NM messageWaitingNumber;
			/// <summary>
			/// MSA-7-MESSAGE WAITING NUMBER - MSA
			/// </summary>
			public NM MessageWaitingNumber_07
			{
				get
				{
					if(messageWaitingNumber != null) 	return messageWaitingNumber;
					var c = new NM();
					c.Position = 7;
					c.Segment = Segment;
					messageWaitingNumber = c;
					return messageWaitingNumber;
				}
			}

			private ID messageWaitingPriority;
			/// <summary>
			/// MSA-8-MESSAGE WAITING PRIORITY - MSA
			/// </summary>
			public ID MessageWaitingPriority_08
			{
				get
				{
					if(messageWaitingPriority != null) 	return messageWaitingPriority;
					var c = new ID();
					c.Position = 8;
					c.Segment = Segment;
					messageWaitingPriority = c;
					return messageWaitingPriority;
				}
			}

	}

	/// <summary>
	/// Message Header
	/// </summary>
	public class MSH:BaseSegment
	{
		///<summary>
		///MSH Constructor
		///</summary> 
		public MSH():base("MSH") {}
        
        			/// <summary>
        			/// The MSH accessors run from 1 to 25, matching the summaries. Fields 1 and 2
        			/// are bound at positions 1 and 2 like any other field; this class does nothing
        			/// special for them.
        			/// </summary>
        			private ST fieldSeparator;
			/// <summary>
			/// MSH-1-FIELD SEPARATOR - MSH
			/// </summary>
			public ST FieldSeparator_01
			{
				get
				{
					if(fieldSeparator != null) 	return fieldSeparator;
					var c = new ST();
					// Position 1 here is the field separator entry. How the segment treats it is not
					// decided in this class.
					c.Position = 1;
					c.Segment = Segment;
					fieldSeparator = c;
					return fieldSeparator;
				}
			}

			private ST encodingCharacters;
			/// <summary>
			/// MSH-2-ENCODING CHARACTERS - MSH
			/// </summary>
			public ST EncodingCharacters_02
			{
				get
				{
					if(encodingCharacters != null) 	return encodingCharacters;
					var c = new ST();
					c.Position = 2;
					c.Segment = Segment;
					encodingCharacters = c;
					return encodingCharacters;
				}
			}

			private HD sendingApplication;
			/// <summary>
			/// MSH-3-SENDING APPLICATION - MSH
			/// </summary>
			public HD SendingApplication_03
			{
				get
				{
					if(sendingApplication != null) 	return sendingApplication;
					var c = new HD();
					c.Position = 3;
					c.Segment = Segment;
					sendingApplication = c;
					return sendingApplication;
				}
			}

			private HD sendingFacility;
			/// <summary>
			/// MSH-4-SENDING FACILITY - MSH
			/// </summary>
			public HD SendingFacility_04
			{
				get
				{
					if(sendingFacility != null) 	return sendingFacility;
					var c = new HD();
					c.Position = 4;
					c.Segment = Segment;
					sendingFacility = c;
					return sendingFacility;
				}
			}

			private HD receivingApplication;
			/// <summary>
			/// MSH-5-RECEIVING APPLICATION - MSH
			/// </summary>
			public HD ReceivingApplication_05
			{
				get
				{
					if(receivingApplication != null) 	return receivingApplication;
					var c = new HD();
					c.Position = 5;
					c.Segment = Segment;
					receivingApplication = c;
					return receivingApplication;
				}
			}

			private HD receivingFacility;
			/// <summary>
			/// MSH-6-RECEIVING FACILITY - MSH
			/// </summary>
			public HD ReceivingFacility_06
			{
				get
				{
					if(receivingFacility != null) 	return receivingFacility;
					var c = new HD();
					c.Position = 6;
					c.Segment = Segment;
					receivingFacility = c;
					return receivingFacility;
				}
			}

			private DTM dateTimeOfMessage;
			/// <summary>
			/// MSH-7-DATE/TIME OF MESSAGE - MSH
			/// </summary>
			public DTM DateTimeOfMessage_07
			{
				get
				{
					if(dateTimeOfMessage != null) 	return dateTimeOfMessage;
					var c = new DTM();
					c.Position = 7;
					c.Segment = Segment;
					dateTimeOfMessage = c;
					return dateTimeOfMessage;
				}
			}

			private ST security;
			/// <summary>
			/// MSH-8-SECURITY - MSH
			/// </summary>
			public ST Security_08
			{
				get
				{
					if(security != null) 	return security;
					var c = new ST();
					c.Position = 8;
					c.Segment = Segment;
					security = c;
					return security;
				}
			}

			/// <summary>
			/// Field 9 uses MSG with the same Position/Segment setup as the simpler types.
			/// </summary>
			private MSG messageType;
			/// <summary>
			/// MSH-9-MESSAGE TYPE - MSH
			/// </summary>
			public MSG MessageType_09
			{
				get
				{
					if(messageType != null) 	return messageType;
					var c = new MSG();
					c.Position = 9;
					c.Segment = Segment;
					messageType = c;
					return messageType;
				}
			}

			/// <summary>
			/// MSH-10 and MSA-2 are both named MessageControlID but live in different segments at
			/// positions 10 and 2.
			/// </summary>
			private ST messageControlId;
			/// <summary>
			/// MSH-10-MESSAGE CONTROL ID - MSH
			/// </summary>
			public ST MessageControlID_10
			{
				get
				{
					if(messageControlId != null) 	return messageControlId;
					var c = new ST();
					c.Position = 10;
					c.Segment = Segment;
					messageControlId = c;
					return messageControlId;
				}
			}

			private PT processingId;
			/// <summary>
			/// MSH-11-PROCESSING ID - MSH
			/// </summary>
			public PT ProcessingID_11
			{
				get
				{
					if(processingId != null) 	return processingId;
					var c = new PT();
					c.Position = 11;
					c.Segment = Segment;
					processingId = c;
					return processingId;
				}
			}

			/// <summary>
			/// Field 12 is cached like the others. Reading it never changes the namespace or class
			/// chosen for the segment.
			/// </summary>
			private VID versionId;
			/// <summary>
			/// MSH-12-VERSION ID - MSH
			/// </summary>
			public VID VersionID_12
			{
				get
				{
					if(versionId != null) 	return versionId;
					var c = new VID();
					c.Position = 12;
					c.Segment = Segment;
					versionId = c;
					return versionId;
				}
			}

			private NM sequenceNumber;
			/// <summary>
			/// MSH-13-SEQUENCE NUMBER - MSH
			/// </summary>
			public NM SequenceNumber_13
			{
				get
				{
					if(sequenceNumber != null) 	return sequenceNumber;
					var c = new NM();
					c.Position = 13;
					c.Segment = Segment;
					sequenceNumber = c;
					return sequenceNumber;
				}
			}

			private ST continuationPointer;
			/// <summary>
			/// MSH-14-CONTINUATION POINTER - MSH
			/// </summary>
			public ST ContinuationPointer_14
			{
				get
				{
					if(continuationPointer != null) 	return continuationPointer;
					var c = new ST();
					c.Position = 14;
					c.Segment = Segment;
					continuationPointer = c;
					return continuationPointer;
				}
			}

			private ID acceptAcknowledgmentType;
			/// <summary>
			/// MSH-15-ACCEPT ACKNOWLEDGMENT TYPE - MSH
			/// </summary>
			public ID AcceptAcknowledgmentType_15
			{
				get
				{
					if(acceptAcknowledgmentType != null) 	return acceptAcknowledgmentType;
					var c = new ID();
					c.Position = 15;
					c.Segment = Segment;
					acceptAcknowledgmentType = c;
					return acceptAcknowledgmentType;
				}
			}

			private ID applicationAcknowledgmentType;
			/// <summary>
			/// MSH-16-APPLICATION ACKNOWLEDGMENT TYPE - MSH
			/// </summary>
			public ID ApplicationAcknowledgmentType_16
			{
				get
				{
					if(applicationAcknowledgmentType != null) 	return applicationAcknowledgmentType;
					var c = new ID();
					c.Position = 16;
					c.Segment = Segment;
					applicationAcknowledgmentType = c;
					return applicationAcknowledgmentType;
				}
			}

			private ID countryCode;
			/// <summary>
			/// MSH-17-COUNTRY CODE - MSH
			/// </summary>
			public ID CountryCode_17
			{
				get
				{
					if(countryCode != null) 	return countryCode;
					var c = new ID();
					c.Position = 17;
					c.Segment = Segment;
					countryCode = c;
					return countryCode;
				}
			}

			/// <summary>
			/// The character set is the first list in MSH, at position 18. Fields 21 is also a
			/// list. All other MSH fields are single objects.
			/// </summary>
			private FieldNodeList<ID>characterSet;
			/// <summary>
			/// MSH-18-CHARACTER SET - MSH
			/// </summary>
			public FieldNodeList<ID>CharacterSet_18{get{return characterSet = characterSet ?? new FieldNodeList<ID>(Segment,18);}}
			
			private CWE principalLanguageOfMessage;
			/// <summary>
			/// MSH-19-PRINCIPAL LANGUAGE OF MESSAGE - MSH
			/// </summary>
			public CWE PrincipalLanguageOfMessage_19
			{
				get
				{
					if(principalLanguageOfMessage != null) 	return principalLanguageOfMessage;
					var c = new CWE();
					c.Position = 19;
					c.Segment = Segment;
					principalLanguageOfMessage = c;
					return principalLanguageOfMessage;
				}
			}

			private ID alternateCharacterSetHandlingScheme;
			/// <summary>
			/// MSH-20-ALTERNATE CHARACTER SET HANDLING SCHEME - MSH
			/// </summary>
			public ID AlternateCharacterSetHandlingScheme_20
			{
				get
				{
					if(alternateCharacterSetHandlingScheme != null) 	return alternateCharacterSetHandlingScheme;
					var c = new ID();
					c.Position = 20;
					c.Segment = Segment;
					alternateCharacterSetHandlingScheme = c;
					return alternateCharacterSetHandlingScheme;
				}
			}

			/// <summary>
			/// Position 21 is passed to the list constructor. It must stay in step with the
			/// summary.
			/// </summary>
			private FieldNodeList<EI>messageProfileIdentifier;
			/// <summary>
			/// MSH-21-MESSAGE PROFILE IDENTIFIER - MSH
			/// </summary>
			public FieldNodeList<EI>MessageProfileIdentifier_21{get{return messageProfileIdentifier = messageProfileIdentifier ?? new FieldNodeList<EI>(Segment,21);}}
			
			private XON sendingResponsibleOrganization;
			/// <summary>
			/// MSH-22-SENDING RESPONSIBLE ORGANIZATION - MSH
			/// </summary>
			public XON SendingResponsibleOrganization_22
			{
				get
				{
					if(sendingResponsibleOrganization != null) 	return sendingResponsibleOrganization;
					var c = new XON();
					c.Position = 22;
					c.Segment = Segment;
					sendingResponsibleOrganization = c;
					return sendingResponsibleOrganization;
				}
			}

			private XON receivingResponsibleOrganization;
			/// <summary>
			/// MSH-23-RECEIVING RESPONSIBLE ORGANIZATION - MSH
			/// </summary>
			public XON ReceivingResponsibleOrganization_23
			{
				get
				{
					if(receivingResponsibleOrganization != null) 	return receivingResponsibleOrganization;
					var c = new XON();
					c.Position = 23;
					c.Segment = Segment;
					receivingResponsibleOrganization = c;
					return receivingResponsibleOrganization;
				}
			}

			/// <summary>
			/// The network address fields 24 and 25 reuse HD, as do fields 3 to 6.
			/// </summary>
			private HD sendingNetworkAddress;
			/// <summary>
			/// MSH-24-SENDING NETWORK ADDRESS - MSH
			/// </summary>
			public HD SendingNetworkAddress_24
			{
				get
				{
					if(sendingNetworkAddress != null) 	return sendingNetworkAddress;
					var c = new HD();
					c.Position = 24;
					c.Segment = Segment;
					sendingNetworkAddress = c;
					return sendingNetworkAddress;
				}
			}

			private HD receivingNetworkAddress;
			/// <summary>
			/// MSH-25-RECEIVING NETWORK ADDRESS - MSH
			/// </summary>
			public HD ReceivingNetworkAddress_25
			{
				get
				{
					if(receivingNetworkAddress != null) 	return receivingNetworkAddress;
					var c = new HD();
					c.Position = 25;
					c.Segment = Segment;
					receivingNetworkAddress = c;
					return receivingNetworkAddress;
				}
			}

	}

	/// <summary>
	/// Non-Tabular Message Structure Bookmark Segment
	/// </summary>
	public class NCK:BaseSegment
	{
		///<summary>
		///NCK Constructor
		///</summary> 
		public NCK():base("NCK") {}
        
        			/// <summary>
        			/// NCK has a single field. Like every other accessor, it is created on first
        			/// read and then reused.
        			/// </summary>
        			private DTM systemDateTime;
			/// <summary>
			/// NCK-1-SYSTEM DATE/TIME - NCK
			/// </summary>
			public DTM SystemDateTime_01
			{
				get
				{
					if(systemDateTime != null) 	return systemDateTime;
					var c = new DTM();
					c.Position = 1;
					c.Segment = Segment;
					systemDateTime = c;
					return systemDateTime;
				}
			}

	}

}
