using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// Represents an HL7 NK1 message segment.
	/// </summary>
	public class NK1 : BaseSegment
	{
	private SI setId;
	private FieldNodeList<XPN> name;
	private CWE relationship;
	private FieldNodeList<XAD> address;
	private FieldNodeList<XTN> phoneNumber;
	private FieldNodeList<XTN> businessPhoneNumber;
	private CWE contactRole;
	private DT startDate;
	private DT endDate;
	private ST jobTitle;
	private JCC jobCodeClass;
	private CX employeeNumber;
	private FieldNodeList<XON> organizationName;
	private CWE maritalStatus;
	private IS administrativeSex;
	private DTM dateTimeOfBirth;
	private FieldNodeList<IS> livingDependency;
	private FieldNodeList<IS> ambulatoryStatus;
	private FieldNodeList<CWE> citizenship;
	private CWE primaryLanguage;
	private IS livingArrangement;
	private CWE publicityCode;
	private ID protectionIndicator;
	private IS studentIndicator;
	private CWE religion;
	private FieldNodeList<XPN> mothersMaidenName;
	private CWE nationality;
	private FieldNodeList<CWE> ethnicGroup;
	private FieldNodeList<CWE> contactReason;
	private FieldNodeList<XPN> contactPersonName;
	private FieldNodeList<XTN> contactPersonTelephoneNumber;
	private FieldNodeList<XAD> contactPersonAddress;
	private FieldNodeList<CX> associatedPartyIdentifiers;
	private IS jobStatus;
	private FieldNodeList<CWE> race;
	private IS handicap;
	private ST contactPersonSocialSecurityNumber;
	private ST birthPlace;
	private IS vipIndicator;

		/// <summary>
		/// Creates new NK1 with default values.
		/// </summary>
		public NK1() : base("NK1") 
		{
		}

		/// <summary>
		/// NK1-1: Set ID - NK1 - SI (Sequence ID).
		/// </summary>
		public SI SetID_NK1_01 {
			// SetID_NK1_01 is field 1; each getter creates, binds and caches its field on first
			// read, and later reads return that instance.
			get{
				NK1 thisNK1=this;
				SI retVal=setId;
				if(retVal==null) {
					retVal=new SI();
					// FieldIndex must match the property suffix, here 1; a mismatch would read or
					// write a neighbouring NK1 field.
					retVal.FieldIndex=1;
					retVal.ParentSegment=Segment;
					setId=retVal;
				}
				SI ret_b = retVal;
				thisNK1.setId=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-2: Name (optional repeating) - XPN (Extended Person Name).
		/// </summary>
		public FieldNodeList<XPN> Name_02 {
			// A repeating field is held as one FieldNodeList for the whole position, not as one
			// object per repetition.
			get {
				NK1 thisNK1=this;
				FieldNodeList<XPN> retVal=name;
				if(retVal == null) {
					// The list takes the segment and position (2) at construction, instead of
					// setting FieldIndex and ParentSegment afterwards as single fields do.
					retVal=new FieldNodeList<XPN>(Segment,2);
					name=retVal;
				}
				FieldNodeList<XPN> ret_b=retVal;
				thisNK1.name=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-3: Relationship - CWE (Coded with Exceptions).
		/// </summary>
		public CWE Relationship_03 {
			get{
				NK1 thisNK1=this;
				CWE retVal=relationship;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=3;
					retVal.ParentSegment=Segment;
					relationship=retVal;
				}
				CWE ret_b = retVal;
				thisNK1.relationship=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-4: Address (optional repeating) - XAD (Extended Address).
		/// </summary>
		public FieldNodeList<XAD> Address_04 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<XAD> retVal=address;
				if(retVal == null) {
					// Position 4 is passed to the list, so every XAD repetition it holds belongs
					// to NK1-4.
					retVal=new FieldNodeList<XAD>(Segment,4);
					address=retVal;
				}
				FieldNodeList<XAD> ret_b=retVal;
				thisNK1.address=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-5: Phone Number (optional repeating) -- XTN (Extended Telecommunication Number).
		/// </summary>
		public FieldNodeList<XTN> PhoneNumber_05 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<XTN> retVal=phoneNumber;
				if(retVal == null) {
					// NK1-5 and NK1-6 share the XTN type, so only the position (5 here, 6 below)
					// tells them apart.
					retVal=new FieldNodeList<XTN>(Segment,5);
					phoneNumber=retVal;
				}
				FieldNodeList<XTN> ret_b=retVal;
				thisNK1.phoneNumber=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-6: Business Phone Number (optional repeating) -- XTN (Extended Telecommunication Number).
		/// </summary>
		public FieldNodeList<XTN> BusinessPhoneNumber_06 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<XTN> retVal=businessPhoneNumber;
				if(retVal == null) {
					retVal=new FieldNodeList<XTN>(Segment,6);
					businessPhoneNumber=retVal;
				}
				FieldNodeList<XTN> ret_b=retVal;
				thisNK1.businessPhoneNumber=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-7: Contact Role - CWE (Coded with Exceptions).
		/// </summary>
		public CWE ContactRole_07 {
			get{
				NK1 thisNK1=this;
				CWE retVal=contactRole;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=7;
					retVal.ParentSegment=Segment;
					contactRole=retVal;
				}
				CWE ret_b = retVal;
				thisNK1.contactRole=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-8: Start Date - DT (Date).
		/// </summary>
		public DT StartDate_08 {
			get{
				NK1 thisNK1=this;
				DT retVal=startDate;
				if(retVal==null) {
					retVal=new DT();
					// NK1-8 and NK1-9 are both DT; the index 8 or 9 is the only thing separating
					// start date from end date.
					retVal.FieldIndex=8;
					retVal.ParentSegment=Segment;
					startDate=retVal;
				}
				DT ret_b = retVal;
				thisNK1.startDate=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-9: End Date - DT (Date).
		/// </summary>
		public DT EndDate_09 {
			get{
				NK1 thisNK1=this;
				DT retVal=endDate;
				if(retVal==null) {
					retVal=new DT();
					retVal.FieldIndex=9;
					retVal.ParentSegment=Segment;
					endDate=retVal;
				}
				DT ret_b = retVal;
				thisNK1.endDate=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-10: Next of Kin / Associated Parties Job Title - ST (String Data).
		/// </summary>
		public ST NextOfKinAssociatedPartiesJobTitle_10 {
			get{
				NK1 thisNK1=this;
				ST retVal=jobTitle;
				if(retVal==null) {
					retVal=new ST();
					// Job title sits at position 10; the backing field name is shorter than the
					// property name, but the index follows the property.
					retVal.FieldIndex=10;
					retVal.ParentSegment=Segment;
					jobTitle=retVal;
				}
				ST ret_b = retVal;
				thisNK1.jobTitle=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-11: Next of Kin / Associated Parties Job Code/Class - JCC (Job Code/Class).
		/// </summary>
		public JCC NextOfKinAssociatedPartiesJobCodeClass_11 {
			get{
				NK1 thisNK1=this;
				JCC retVal=jobCodeClass;
				if(retVal==null) {
					retVal=new JCC();
					retVal.FieldIndex=11;
					retVal.ParentSegment=Segment;
					jobCodeClass=retVal;
				}
				JCC ret_b = retVal;
				thisNK1.jobCodeClass=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-12: Next of Kin / Associated Parties Employee Number - CX (Extended Composite ID with Check Digit).
		/// </summary>
		public CX NextOfKinAssociatedPartiesEmployeeNumber_12 {
			get{
				NK1 thisNK1=this;
				CX retVal=employeeNumber;
				if(retVal==null) {
					retVal=new CX();
					retVal.FieldIndex=12;
					retVal.ParentSegment=Segment;
					employeeNumber=retVal;
				}
				CX ret_b = retVal;
				thisNK1.employeeNumber=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-13: Organization Name - NK1 (optional repeating) -- XON (Extended Composite Name and Identification Number for Organizations).
		/// </summary>
		public FieldNodeList<XON> OrganizationName_NK1_13 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<XON> retVal=organizationName;
				if(retVal == null) {
					// Organization name repeats; the list is bound to position 13.
					retVal=new FieldNodeList<XON>(Segment,13);
					organizationName=retVal;
				}
				FieldNodeList<XON> ret_b=retVal;
				thisNK1.organizationName=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-14: Marital Status - CWE (Coded with Exceptions).
		/// </summary>
		public CWE MaritalStatus_14 {
			get{
				NK1 thisNK1=this;
				CWE retVal=maritalStatus;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=14;
					retVal.ParentSegment=Segment;
					maritalStatus=retVal;
				}
				CWE ret_b = retVal;
				thisNK1.maritalStatus=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-15: Administrative Sex - IS (Coded Values For HL7 Tables).
		/// </summary>
		public IS AdministrativeSex_15 {
			get{
				NK1 thisNK1=this;
				IS retVal=administrativeSex;
				if(retVal==null) {
					retVal=new IS();
					// Administrative sex is an IS at position 15, with the same lazy creation and
					// caching as the other single fields.
					retVal.FieldIndex=15;
					retVal.ParentSegment=Segment;
					administrativeSex=retVal;
				}
				IS ret_b = retVal;
				thisNK1.administrativeSex=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-16: Date/Time of Birth - DTM (Date Time).
		/// </summary>
		public DTM DateTimeOfBirth_16 {
			get{
				NK1 thisNK1=this;
				DTM retVal=dateTimeOfBirth;
				if(retVal==null) {
					retVal=new DTM();
					retVal.FieldIndex=16;
					retVal.ParentSegment=Segment;
					dateTimeOfBirth=retVal;
				}
				DTM ret_b = retVal;
				thisNK1.dateTimeOfBirth=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-17: Living Dependency (optional repeating).
		/// </summary>
		public FieldNodeList<IS> LivingDependency_17 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<IS> retVal=livingDependency;
				if(retVal == null) {
					// NK1-17 and NK1-18 both hold lists of IS; the positions 17 and 18 keep them
					// apart.
					retVal=new FieldNodeList<IS>(Segment,17);
					livingDependency=retVal;
				}
				FieldNodeList<IS> ret_b=retVal;
				thisNK1.livingDependency=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-18: Ambulatory Status (optional repeating).
		/// </summary>
		public FieldNodeList<IS> AmbulatoryStatus_18 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<IS> retVal=ambulatoryStatus;
				if(retVal == null) {
					retVal=new FieldNodeList<IS>(Segment,18);
					ambulatoryStatus=retVal;
				}
				FieldNodeList<IS> ret_b=retVal;
				thisNK1.ambulatoryStatus=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-19: Citizenship (optional repeating) -- CWE (Coded with Exceptions).
		/// </summary>
		public FieldNodeList<CWE> Citizenship_19 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<CWE> retVal=citizenship;
				if(retVal == null) {
					// Citizenship, ethnic group, contact reason and race all use
					// FieldNodeList<CWE>, so each depends on its own position (19, 28, 29, 35).
					retVal=new FieldNodeList<CWE>(Segment,19);
					citizenship=retVal;
				}
				FieldNodeList<CWE> ret_b=retVal;
				thisNK1.citizenship=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-20: Primary Language - CWE (Coded with Exceptions).
		/// </summary>
		public CWE PrimaryLanguage_20 {
			get{
				NK1 thisNK1=this;
				CWE retVal=primaryLanguage;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=20;
					retVal.ParentSegment=Segment;
					primaryLanguage=retVal;
				}
				CWE ret_b = retVal;
				thisNK1.primaryLanguage=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-21: Living Arrangement - IS (Coded Values For HL7 Tables).
		/// </summary>
		public IS LivingArrangement_21 {
			get{
				NK1 thisNK1=this;
				IS retVal=livingArrangement;
				if(retVal==null) {
					retVal=new IS();
					retVal.FieldIndex=21;
					retVal.ParentSegment=Segment;
					livingArrangement=retVal;
				}
				IS ret_b = retVal;
				thisNK1.livingArrangement=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-22: Publicity Code - CWE (Coded with Exceptions).
		/// </summary>
		public CWE PublicityCode_22 {
			get{
				NK1 thisNK1=this;
				CWE retVal=publicityCode;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=22;
					retVal.ParentSegment=Segment;
					publicityCode=retVal;
				}
				CWE ret_b = retVal;
				thisNK1.publicityCode=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-23: Protection Indicator - ID (ID).
		/// </summary>
		public ID ProtectionIndicator_23 {
			get{
				NK1 thisNK1=this;
				ID retVal=protectionIndicator;
				if(retVal==null) {
					retVal=new ID();
					// The protection indicator is an ID, not an IS, at position 23.
					retVal.FieldIndex=23;
					retVal.ParentSegment=Segment;
					protectionIndicator=retVal;
				}
				ID ret_b = retVal;
				thisNK1.protectionIndicator=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-24: Student Indicator - IS (Coded Values For HL7 Tables).
		/// </summary>
		public IS StudentIndicator_24 {
			get{
				NK1 thisNK1=this;
				IS retVal=studentIndicator;
				if(retVal==null) {
					retVal=new IS();
					retVal.FieldIndex=24;
					retVal.ParentSegment=Segment;
					studentIndicator=retVal;
				}
				IS ret_b = retVal;
				thisNK1.studentIndicator=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-25: Religion - CWE (Coded with Exceptions).
		/// </summary>
		public CWE Religion_25 {
			get{
				NK1 thisNK1=this;
				CWE retVal=religion;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=25;
					retVal.ParentSegment=Segment;
					religion=retVal;
				}
				CWE ret_b = retVal;
				thisNK1.religion=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-26: Mother's Maiden Name (optional repeating) -- XPN (Extended Person Name).
		/// </summary>
		public FieldNodeList<XPN> MotherSMaidenName_26 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<XPN> retVal=mothersMaidenName;
				if(retVal == null) {
					// The mother's maiden name list is bound to position 26, and the contact
					// person's name list below to 30, though both hold XPN.
					retVal=new FieldNodeList<XPN>(Segment,26);
					mothersMaidenName=retVal;
				}
				FieldNodeList<XPN> ret_b=retVal;
				thisNK1.mothersMaidenName=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-27: Nationality - CWE (Coded with Exceptions).
		/// </summary>
		public CWE Nationality_27 {
			get{
				NK1 thisNK1=this;
				CWE retVal=nationality;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=27;
					retVal.ParentSegment=Segment;
					nationality=retVal;
				}
				CWE ret_b = retVal;
				thisNK1.nationality=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-28: Ethnic Group (optional repeating) -- CWE (Coded with Exceptions).
		/// </summary>
		public FieldNodeList<CWE> EthnicGroup_28 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<CWE> retVal=ethnicGroup;
				if(retVal == null) {
					retVal=new FieldNodeList<CWE>(Segment,28);
					ethnicGroup=retVal;
				}
				FieldNodeList<CWE> ret_b=retVal;
				thisNK1.ethnicGroup=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-29: Contact Reason (optional repeating) -- CWE (Coded with Exceptions).
		/// </summary>
		public FieldNodeList<CWE> ContactReason_29 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<CWE> retVal=contactReason;
				if(retVal == null) {
					retVal=new FieldNodeList<CWE>(Segment,29);
					contactReason=retVal;
				}
				FieldNodeList<CWE> ret_b=retVal;
				thisNK1.contactReason=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-30: Contact Person's Name (optional repeating) -- XPN (Extended Person Name).
		/// </summary>
		public FieldNodeList<XPN> ContactPersonSName_30 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<XPN> retVal=contactPersonName;
				if(retVal == null) {
					retVal=new FieldNodeList<XPN>(Segment,30);
					contactPersonName=retVal;
				}
				FieldNodeList<XPN> ret_b=retVal;
				thisNK1.contactPersonName=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-31: Contact Person's Telephone Number (optional repeating) -- XTN (Extended Telecommunication Number).
		/// </summary>
		public FieldNodeList<XTN> ContactPersonSTelephoneNumber_31 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<XTN> retVal=contactPersonTelephoneNumber;
				if(retVal == null) {
					retVal=new FieldNodeList<XTN>(Segment,31);
					contactPersonTelephoneNumber=retVal;
				}
				FieldNodeList<XTN> ret_b=retVal;
				thisNK1.contactPersonTelephoneNumber=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-32: Contact Person's Address (optional repeating) -- XAD (Extended Address).
		/// </summary>
		public FieldNodeList<XAD> ContactPersonSAddress_32 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<XAD> retVal=contactPersonAddress;
				if(retVal == null) {
					retVal=new FieldNodeList<XAD>(Segment,32);
					contactPersonAddress=retVal;
				}
				FieldNodeList<XAD> ret_b=retVal;
				thisNK1.contactPersonAddress=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-33: Next of Kin/Associated Parties' Identifiers (optional repeating) -- CX (Extended Composite ID with Check Digit).
		/// </summary>
		public FieldNodeList<CX> NextOfKinAssociatedPartySIdentifiers_33 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<CX> retVal=associatedPartyIdentifiers;
				if(retVal == null) {
					// The identifier list is bound to position 33; the backing field name differs
					// from the property name.
					retVal=new FieldNodeList<CX>(Segment,33);
					associatedPartyIdentifiers=retVal;
				}
				FieldNodeList<CX> ret_b=retVal;
				thisNK1.associatedPartyIdentifiers=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-34: Job Status - IS (Coded Values For HL7 Tables).
		/// </summary>
		public IS JobStatus_34 {
			get{
				NK1 thisNK1=this;
				IS retVal=jobStatus;
				if(retVal==null) {
					retVal=new IS();
					retVal.FieldIndex=34;
					retVal.ParentSegment=Segment;
					jobStatus=retVal;
				}
				IS ret_b = retVal;
				thisNK1.jobStatus=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-35: Race (optional repeating) -- CWE (Coded with Exceptions).
		/// </summary>
		public FieldNodeList<CWE> Race_35 {
			get {
				NK1 thisNK1=this;
				FieldNodeList<CWE> retVal=race;
				if(retVal == null) {
					retVal=new FieldNodeList<CWE>(Segment,35);
					race=retVal;
				}
				FieldNodeList<CWE> ret_b=retVal;
				thisNK1.race=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NK1-36: Handicap - IS (Coded Values For HL7 Tables).
		/// </summary>
		public IS Handicap_36 {
			get{
				NK1 thisNK1=this;
				IS retVal=handicap;
				if(retVal==null) {
					retVal=new IS();
					retVal.FieldIndex=36;
					retVal.ParentSegment=Segment;
					handicap=retVal;
				}
				IS ret_b = retVal;
				thisNK1.handicap=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-37: Contact Person Social Security Number - ST (String Data).
		/// </summary>
		public ST ContactPersonSocialSecurityNumber_37 {
			get{
				NK1 thisNK1=this;
				ST retVal=contactPersonSocialSecurityNumber;
				if(retVal==null) {
					retVal=new ST();
					// Position 37 is a plain ST, so the value is held as free text with no
					// check-digit structure.
					retVal.FieldIndex=37;
					retVal.ParentSegment=Segment;
					contactPersonSocialSecurityNumber=retVal;
				}
				ST ret_b = retVal;
				thisNK1.contactPersonSocialSecurityNumber=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-38: Next of Kin Birth Place - ST (String Data).
		/// </summary>
		public ST NextOfKinBirthPlace_38 {
			get{
				NK1 thisNK1=this;
				ST retVal=birthPlace;
				if(retVal==null) {
					retVal=new ST();
					retVal.FieldIndex=38;
					retVal.ParentSegment=Segment;
					birthPlace=retVal;
				}
				ST ret_b = retVal;
				thisNK1.birthPlace=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NK1-39: VIP Indicator - IS (Coded Values For HL7 Tables).
		/// </summary>
		public IS VIPIndicator_39 {
			get{
				NK1 thisNK1=this;
				IS retVal=vipIndicator;
				if(retVal==null) {
					retVal=new IS();
					retVal.FieldIndex=39;
					// Position 39 is the last field this class exposes; later positions have no
					// property here.
					retVal.ParentSegment=Segment;
					vipIndicator=retVal;
				}
				IS ret_b = retVal;
				thisNK1.vipIndicator=retVal;


				return ret_b; 
			}
		}
	}
}
