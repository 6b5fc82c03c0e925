/*
 * Gives typed access to eight HL7 segments (AUT, BHS, BLC, BLG, BPO, BPX, BTS, BTX). Each is a
 * BaseSegment subclass whose constructor passes its three-letter segment ID to the base. Each
 * field is reached through a read-only property that builds the field object on first read. That
 * object gets its 1-based position and the Segment value from BaseSegment as parent, and is cached
 * in a private field so later reads return the same object. Repeating fields are exposed as
 * FieldNodeList instances built from Segment and the position. There are no setters, so callers
 * change data by working on the returned objects, and an unread field never gets an object.
 */
namespace Alrora.Core.HL7
{
    /// <summary>
    /// AUT segment with ten single-valued fields at positions 1 through 10. None of them repeats,
    /// so every getter here uses the Position-initializer form and none uses FieldNodeList.
    /// </summary>
    public class AUT : BaseSegment
    {
        /// <summary>
        /// Every backing field starts null and stays null until its property is first read. A null
        /// here means the field was never touched through this class, not that it holds an empty
        /// value.
        /// </summary>
        private CWE authorizingPayorPlanID;
        private CWE authorizingPayorCompanyID;
        private ST authorizingPayorCompanyName;
        private DTM authorizationEffectiveDate;
        private DTM authorizationExpirationDate;
        private EI authorizationIdentifier;
        private CP reimbursementLimit;
        private NM requestedNumberOfTreatments;
        private NM authorizedNumberOfTreatments;
        private DTM processDate;

        /// <summary>
        /// Only hands the segment ID to BaseSegment. No field objects are built here, so a newly
        /// constructed AUT owns no child fields until a property is read.
        /// </summary>
        public AUT() : base("AUT") { }

        /// <summary>
        /// Trace of the lazy getter. The first read finds authorizingPayorPlanID null, builds a CWE
        /// with Position 1 and Parent set to Segment as it is at that moment, then stores and
        /// returns it. The second read skips the branch and returns that same CWE, so edits made
        /// through the first reference are seen through the second. On the cached path, the write
        /// back to the field only reassigns the reference it already holds.
        /// </summary>
        public CWE AuthorizingPayorPlanID_01 { get { CWE field = authorizingPayorPlanID; CWE newField; if (field == null) { newField = new CWE { Position = 1, Parent = Segment }; field = newField; } CWE returnField = field; authorizingPayorPlanID = field; return returnField; } }
        public CWE AuthorizingPayorCompanyID_02 { get { CWE field = authorizingPayorCompanyID; CWE newField; if (field == null) { newField = new CWE { Position = 2, Parent = Segment }; field = newField; } CWE returnField = field; authorizingPayorCompanyID = field; return returnField; } }
        public ST AuthorizingPayorCompanyName_03 { get { ST field = authorizingPayorCompanyName; ST newField; if (field == null) { newField = new ST { Position = 3, Parent = Segment }; field = newField; } ST returnField = field; authorizingPayorCompanyName = field; return returnField; } }
        /// <summary>
        /// The effective date (4) and expiration date (5) are separate DTM objects. These getters
        /// only create and cache them, so any ordering between the two dates is left to the code
        /// that fills them.
        /// </summary>
        public DTM AuthorizationEffectiveDate_04 { get { DTM field = authorizationEffectiveDate; DTM newField; if (field == null) { newField = new DTM { Position = 4, Parent = Segment }; field = newField; } DTM returnField = field; authorizationEffectiveDate = field; return returnField; } }
        public DTM AuthorizationExpirationDate_05 { get { DTM field = authorizationExpirationDate; DTM newField; if (field == null) { newField = new DTM { Position = 5, Parent = Segment }; field = newField; } DTM returnField = field; authorizationExpirationDate = field; return returnField; } }
        public EI AuthorizationIdentifier_06 { get { EI field = authorizationIdentifier; EI newField; if (field == null) { newField = new EI { Position = 6, Parent = Segment }; field = newField; } EI returnField = field; authorizationIdentifier = field; return returnField; } }
        /// <summary>
        /// In every getter of this class, the numeric suffix of the property name equals the
        /// Position it assigns, for example ReimbursementLimit_07 sets Position 7. A new property
        /// must keep the two in step by hand, because nothing derives one from the other.
        /// </summary>
        public CP ReimbursementLimit_07 { get { CP field = reimbursementLimit; CP newField; if (field == null) { newField = new CP { Position = 7, Parent = Segment }; field = newField; } CP returnField = field; reimbursementLimit = field; return returnField; } }
        public NM RequestedNumberOfTreatments_08 { get { NM field = requestedNumberOfTreatments; NM newField; if (field == null) { newField = new NM { Position = 8, Parent = Segment }; field = newField; } NM returnField = field; requestedNumberOfTreatments = field; return returnField; } }
        public NM AuthorizedNumberOfTreatments_09 { get { NM field = authorizedNumberOfTreatments; NM newField; if (field == null) { newField = new NM { Position = 9, Parent = Segment }; field = newField; } NM returnField = field; authorizedNumberOfTreatments = field; return returnField; } }
        /// <summary>
        /// Position 10 is the last AUT field. Reading it does not create fields 1 to 9, since each
        /// property builds only its own object.
        /// </summary>
        public DTM ProcessDate_10 { get { DTM field = processDate; DTM newField; if (field == null) { newField = new DTM { Position = 10, Parent = Segment }; field = newField; } DTM returnField = field; processDate = field; return returnField; } }
    }

    /// <summary>
    /// BHS batch header with fourteen single-valued fields at positions 1 through 14. HD holds the
    /// sending and receiving application, facility and network address fields, and ST holds the
    /// text fields.
    /// </summary>
    public class BHS : BaseSegment
    {
        /// <summary>
        /// The separator and encoding characters at positions 1 and 2 are plain ST fields here.
        /// This class does no splitting with them, so any use of them as delimiters happens outside
        /// these getters.
        /// </summary>
        private ST batchFieldSeparator;
        private ST batchEncodingCharacters;
        private HD batchSendingApplication;
        private HD batchSendingFacility;
        private HD batchReceivingApplication;
        private HD batchReceivingFacility;
        private DTM batchCreationDateTime;
        private ST batchSecurity;
        private ST batchNameIDType;
        private ST batchComment;
        private ST batchControlID;
        private ST referenceBatchControlID;
        private HD batchSendingNetworkAddress;
        private HD batchReceivingNetworkAddress;

        /// <summary>
        /// Passes the segment ID to the base. As in AUT, the fourteen backing fields stay null
        /// until read.
        /// </summary>
        public BHS() : base("BHS") { }

        /// <summary>
        /// Follows the same create-then-cache steps as AUT. Position 1 is fixed in the initializer,
        /// while Parent is taken from Segment only on the first access and never updated afterward.
        /// </summary>
        public ST BatchFieldSeparator_01 { get { ST field = batchFieldSeparator; ST newField; if (field == null) { newField = new ST { Position = 1, Parent = Segment }; field = newField; } ST returnField = field; batchFieldSeparator = field; return returnField; } }
        public ST BatchEncodingCharacters_02 { get { ST field = batchEncodingCharacters; ST newField; if (field == null) { newField = new ST { Position = 2, Parent = Segment }; field = newField; } ST returnField = field; batchEncodingCharacters = field; return returnField; } }
        /// <summary>
        /// Sending application (3) and sending facility (4) are two separate HD instances, so
        /// reading one never builds the other.
        /// </summary>
        public HD BatchSendingApplication_03 { get { HD field = batchSendingApplication; HD newField; if (field == null) { newField = new HD { Position = 3, Parent = Segment }; field = newField; } HD returnField = field; batchSendingApplication = field; return returnField; } }
        public HD BatchSendingFacility_04 { get { HD field = batchSendingFacility; HD newField; if (field == null) { newField = new HD { Position = 4, Parent = Segment }; field = newField; } HD returnField = field; batchSendingFacility = field; return returnField; } }
        /// <summary>
        /// The receiving pair at 5 and 6 mirrors the sending pair at 3 and 4, each with its own
        /// backing field.
        /// </summary>
        public HD BatchReceivingApplication_05 { get { HD field = batchReceivingApplication; HD newField; if (field == null) { newField = new HD { Position = 5, Parent = Segment }; field = newField; } HD returnField = field; batchReceivingApplication = field; return returnField; } }
        public HD BatchReceivingFacility_06 { get { HD field = batchReceivingFacility; HD newField; if (field == null) { newField = new HD { Position = 6, Parent = Segment }; field = newField; } HD returnField = field; batchReceivingFacility = field; return returnField; } }
        /// <summary>
        /// Creation time is one DTM at position 7, cached like the other fields.
        /// </summary>
        public DTM BatchCreationDateTime_07 { get { DTM field = batchCreationDateTime; DTM newField; if (field == null) { newField = new DTM { Position = 7, Parent = Segment }; field = newField; } DTM returnField = field; batchCreationDateTime = field; return returnField; } }
        public ST BatchSecurity_08 { get { ST field = batchSecurity; ST newField; if (field == null) { newField = new ST { Position = 8, Parent = Segment }; field = newField; } ST returnField = field; batchSecurity = field; return returnField; } }
        public ST BatchNameIDType_09 { get { ST field = batchNameIDType; ST newField; if (field == null) { newField = new ST { Position = 9, Parent = Segment }; field = newField; } ST returnField = field; batchNameIDType = field; return returnField; } }
        /// <summary>
        /// BatchComment sits at position 10 here but at position 2 in BTS. The two classes have
        /// separate backing fields, so a comment object is never shared between a header and a
        /// trailer.
        /// </summary>
        public ST BatchComment_10 { get { ST field = batchComment; ST newField; if (field == null) { newField = new ST { Position = 10, Parent = Segment }; field = newField; } ST returnField = field; batchComment = field; return returnField; } }
        /// <summary>
        /// Control ID (11) and reference control ID (12) are both ST and are cached independently.
        /// Editing one returned object does not touch the other.
        /// </summary>
        public ST BatchControlID_11 { get { ST field = batchControlID; ST newField; if (field == null) { newField = new ST { Position = 11, Parent = Segment }; field = newField; } ST returnField = field; batchControlID = field; return returnField; } }
        public ST ReferenceBatchControlID_12 { get { ST field = referenceBatchControlID; ST newField; if (field == null) { newField = new ST { Position = 12, Parent = Segment }; field = newField; } ST returnField = field; referenceBatchControlID = field; return returnField; } }
        /// <summary>
        /// The network addresses at 13 and 14 are distinct HD objects from the application and
        /// facility HDs at 3 to 6, even though all of them share the HD type.
        /// </summary>
        public HD BatchSendingNetworkAddress_13 { get { HD field = batchSendingNetworkAddress; HD newField; if (field == null) { newField = new HD { Position = 13, Parent = Segment }; field = newField; } HD returnField = field; batchSendingNetworkAddress = field; return returnField; } }
        public HD BatchReceivingNetworkAddress_14 { get { HD field = batchReceivingNetworkAddress; HD newField; if (field == null) { newField = new HD { Position = 14, Parent = Segment }; field = newField; } HD returnField = field; batchReceivingNetworkAddress = field; return returnField; } }
    }

    /// <summary>
    /// BLC has two fields: a CWE product code at position 1 and a CQ amount at position 2.
    /// </summary>
    public class BLC : BaseSegment
    {
        private CWE bloodProductCode;
        private CQ bloodAmount;

        /// <summary>
        /// Passes the segment ID to the base. Both fields stay unset until read.
        /// </summary>
        public BLC() : base("BLC") { }

        public CWE BloodProductCode_01 { get { CWE field = bloodProductCode; CWE newField; if (field == null) { newField = new CWE { Position = 1, Parent = Segment }; field = newField; } CWE returnField = field; bloodProductCode = field; return returnField; } }
        /// <summary>
        /// The amount is a CQ, not a bare number, and it is cached in bloodAmount on first read at
        /// position 2.
        /// </summary>
        public CQ BloodAmount_02 { get { CQ field = bloodAmount; CQ newField; if (field == null) { newField = new CQ { Position = 2, Parent = Segment }; field = newField; } CQ returnField = field; bloodAmount = field; return returnField; } }
    }

    /// <summary>
    /// BLG has four single-valued fields. The CCD at 1, ID at 2, CX at 3 and CWE at 4 are all built
    /// lazily in the same way.
    /// </summary>
    public class BLG : BaseSegment
    {
        private CCD whenToCharge;
        private ID chargeType;
        private CX accountID;
        private CWE chargeTypeReason;

        /// <summary>
        /// Passes the segment ID to the base. Its four fields stay null until read.
        /// </summary>
        public BLG() : base("BLG") { }

        public CCD WhenToCharge_01 { get { CCD field = whenToCharge; CCD newField; if (field == null) { newField = new CCD { Position = 1, Parent = Segment }; field = newField; } CCD returnField = field; whenToCharge = field; return returnField; } }
        /// <summary>
        /// The ID at position 2 is created with Position and Parent only. Any restriction on its
        /// values is outside this getter.
        /// </summary>
        public ID ChargeType_02 { get { ID field = chargeType; ID newField; if (field == null) { newField = new ID { Position = 2, Parent = Segment }; field = newField; } ID returnField = field; chargeType = field; return returnField; } }
        /// <summary>
        /// The account CX at position 3 is cached in accountID, so repeated reads return one shared
        /// object.
        /// </summary>
        public CX AccountID_03 { get { CX field = accountID; CX newField; if (field == null) { newField = new CX { Position = 3, Parent = Segment }; field = newField; } CX returnField = field; accountID = field; return returnField; } }
        public CWE ChargeTypeReason_04 { get { CWE field = chargeTypeReason; CWE newField; if (field == null) { newField = new CWE { Position = 4, Parent = Segment }; field = newField; } CWE returnField = field; chargeTypeReason = field; return returnField; } }
    }

    /// <summary>
    /// BPO mixes single-valued fields with two repeating ones. Positions 3 and 13 come back as
    /// FieldNodeList&lt;CWE&gt; rather than as one CWE.
    /// </summary>
    public class BPO : BaseSegment
    {
        private SI setID;
        private CWE universalServiceIdentifier;
        /// <summary>
        /// A list field follows the same null-until-read rule as a single field. The list object is
        /// what gets cached, not its items.
        /// </summary>
        private FieldNodeList<CWE> processingRequirements;
        private NM quantity;
        private NM amount;
        private CWE units;
        private DTM intendedUseDateTime;
        private PL intendedDispenseFromLocation;
        private XAD intendedDispenseFromAddress;
        private DTM requestedDispenseDateTime;
        private PL requestedDispenseToLocation;
        private XAD requestedDispenseToAddress;
        private FieldNodeList<CWE> indicationForUse;
        private ID informedConsentIndicator;

        /// <summary>
        /// Passes the segment ID to the base. Neither list nor any single field exists until its
        /// property is read.
        /// </summary>
        public BPO() : base("BPO") { }

        /// <summary>
        /// SetID_BPO_01 uses the same lazy SI creation as the other segments' set IDs. Its backing
        /// field belongs only to BPO.
        /// </summary>
        public SI SetID_BPO_01 { get { SI field = setID; SI newField; if (field == null) { newField = new SI { Position = 1, Parent = Segment }; field = newField; } SI returnField = field; setID = field; return returnField; } }
        public CWE BPUniversalServiceIdentifier_02 { get { CWE field = universalServiceIdentifier; CWE newField; if (field == null) { newField = new CWE { Position = 2, Parent = Segment }; field = newField; } CWE returnField = field; universalServiceIdentifier = field; return returnField; } }
        /// <summary>
        /// Repeating getter. The ?? operator builds a FieldNodeList&lt;CWE&gt; from Segment and 3
        /// only when processingRequirements is null, then stores it, so each later read returns the
        /// same list and items added to it persist. Here the position goes to the list constructor
        /// instead of a Position initializer.
        /// </summary>
        public FieldNodeList<CWE> BPProcessingRequirements_03 { get { FieldNodeList<CWE> field = processingRequirements ?? new FieldNodeList<CWE>(Segment, 3); FieldNodeList<CWE> returnField = field; processingRequirements = field; return returnField; } }
        /// <summary>
        /// Quantity (4) and amount (5) are two separate NM objects, and units (6) is a CWE of its
        /// own. The getters set no link among the three.
        /// </summary>
        public NM BPQuantity_04 { get { NM field = quantity; NM newField; if (field == null) { newField = new NM { Position = 4, Parent = Segment }; field = newField; } NM returnField = field; quantity = field; return returnField; } }
        public NM BPAmount_05 { get { NM field = amount; NM newField; if (field == null) { newField = new NM { Position = 5, Parent = Segment }; field = newField; } NM returnField = field; amount = field; return returnField; } }
        public CWE BPUnits_06 { get { CWE field = units; CWE newField; if (field == null) { newField = new CWE { Position = 6, Parent = Segment }; field = newField; } CWE returnField = field; units = field; return returnField; } }
        /// <summary>
        /// The intended use time at position 7 is a separate DTM from the requested dispense time
        /// at position 10.
        /// </summary>
        public DTM BPIntendedUseDateTime_07 { get { DTM field = intendedUseDateTime; DTM newField; if (field == null) { newField = new DTM { Position = 7, Parent = Segment }; field = newField; } DTM returnField = field; intendedUseDateTime = field; return returnField; } }
        /// <summary>
        /// Dispense-from is split into a PL location at 8 and an XAD address at 9. Each is built
        /// only when its own property is read.
        /// </summary>
        public PL BPIntendedDispenseFromLocation_08 { get { PL field = intendedDispenseFromLocation; PL newField; if (field == null) { newField = new PL { Position = 8, Parent = Segment }; field = newField; } PL returnField = field; intendedDispenseFromLocation = field; return returnField; } }
        public XAD BPIntendedDispenseFromAddress_09 { get { XAD field = intendedDispenseFromAddress; XAD newField; if (field == null) { newField = new XAD { Position = 9, Parent = Segment }; field = newField; } XAD returnField = field; intendedDispenseFromAddress = field; return returnField; } }
        public DTM BPRequestedDispenseDateTime_10 { get { DTM field = requestedDispenseDateTime; DTM newField; if (field == null) { newField = new DTM { Position = 10, Parent = Segment }; field = newField; } DTM returnField = field; requestedDispenseDateTime = field; return returnField; } }
        /// <summary>
        /// Dispense-to uses the same PL and XAD split at 11 and 12, with its own backing fields,
        /// distinct from the dispense-from pair.
        /// </summary>
        public PL BPRequestedDispenseToLocation_11 { get { PL field = requestedDispenseToLocation; PL newField; if (field == null) { newField = new PL { Position = 11, Parent = Segment }; field = newField; } PL returnField = field; requestedDispenseToLocation = field; return returnField; } }
        public XAD BPRequestedDispenseToAddress_12 { get { XAD field = requestedDispenseToAddress; XAD newField; if (field == null) { newField = new XAD { Position = 12, Parent = Segment }; field = newField; } XAD returnField = field; requestedDispenseToAddress = field; return returnField; } }
        /// <summary>
        /// Uses the same ?? caching as position 3, bound to position 13. The two lists are
        /// different objects, so items added to one do not show up in the other.
        /// </summary>
        public FieldNodeList<CWE> BPIndicationForUse_13 { get { FieldNodeList<CWE> field = indicationForUse ?? new FieldNodeList<CWE>(Segment, 13); FieldNodeList<CWE> returnField = field; indicationForUse = field; return returnField; } }
        /// <summary>
        /// Position 14 is the last BPO field and is single-valued, so it uses the
        /// Position-initializer form.
        /// </summary>
        public ID BPInformedConsentIndicator_14 { get { ID field = informedConsentIndicator; ID newField; if (field == null) { newField = new ID { Position = 14, Parent = Segment }; field = newField; } ID returnField = field; informedConsentIndicator = field; return returnField; } }
    }

    /// <summary>
    /// BPX has twenty-one fields at positions 1 through 21, and only position 12 repeats.
    /// </summary>
    public class BPX : BaseSegment
    {
        /// <summary>
        /// Names such as setID, quantity and units recur in BPO and BTX, but each class keeps its
        /// own backing fields and positions. For example, quantity is 4 in BPO, 14 in BPX and 8 in
        /// BTX.
        /// </summary>
        private SI setID;
        private CWE dispenseStatus;
        private ID status;
        private DTM dateTimeOfStatus;
        private EI donationID;
        private CNE component;
        private CNE donationTypeIntendedUse;
        private CWE commercialProduct;
        private XON manufacturer;
        private EI lotNumber;
        private CNE bloodGroup;
        private FieldNodeList<CNE> specialTesting;
        private DTM expirationDateTime;
        private NM quantity;
        private NM amount;
        private CWE units;
        private EI uniqueID;
        private PL actualDispensedToLocation;
        private XAD actualDispensedToAddress;
        private XCN dispensedToReceiver;
        private XCN dispensingIndividual;

        /// <summary>
        /// Passes the segment ID to the base. All twenty-one backing fields start null.
        /// </summary>
        public BPX() : base("BPX") { }

        /// <summary>
        /// The BP, BC and CP prefixes on these property names do not affect behavior. Only the
        /// Position value in each initializer ties a property to its place in the segment.
        /// </summary>
        public SI SetID_BPX_01 { get { SI field = setID; SI newField; if (field == null) { newField = new SI { Position = 1, Parent = Segment }; field = newField; } SI returnField = field; setID = field; return returnField; } }
        public CWE BPDispenseStatus_02 { get { CWE field = dispenseStatus; CWE newField; if (field == null) { newField = new CWE { Position = 2, Parent = Segment }; field = newField; } CWE returnField = field; dispenseStatus = field; return returnField; } }
        /// <summary>
        /// The status ID at 3 and its time DTM at 4 are cached independently. Reading the status
        /// does not create its timestamp.
        /// </summary>
        public ID BPStatus_03 { get { ID field = status; ID newField; if (field == null) { newField = new ID { Position = 3, Parent = Segment }; field = newField; } ID returnField = field; status = field; return returnField; } }
        public DTM BPDateTimeOfStatus_04 { get { DTM field = dateTimeOfStatus; DTM newField; if (field == null) { newField = new DTM { Position = 4, Parent = Segment }; field = newField; } DTM returnField = field; dateTimeOfStatus = field; return returnField; } }
        /// <summary>
        /// Donation ID (5), component (6) and intended use (7) are separate EI and CNE objects,
        /// each built on its own first read.
        /// </summary>
        public EI BCDonationID_05 { get { EI field = donationID; EI newField; if (field == null) { newField = new EI { Position = 5, Parent = Segment }; field = newField; } EI returnField = field; donationID = field; return returnField; } }
        public CNE BCComponent_06 { get { CNE field = component; CNE newField; if (field == null) { newField = new CNE { Position = 6, Parent = Segment }; field = newField; } CNE returnField = field; component = field; return returnField; } }
        public CNE BCDonationTypeIntendedUse_07 { get { CNE field = donationTypeIntendedUse; CNE newField; if (field == null) { newField = new CNE { Position = 7, Parent = Segment }; field = newField; } CNE returnField = field; donationTypeIntendedUse = field; return returnField; } }
        /// <summary>
        /// Commercial product (8), manufacturer (9) and lot number (10) are three independent
        /// objects of types CWE, XON and EI.
        /// </summary>
        public CWE CPCommercialProduct_08 { get { CWE field = commercialProduct; CWE newField; if (field == null) { newField = new CWE { Position = 8, Parent = Segment }; field = newField; } CWE returnField = field; commercialProduct = field; return returnField; } }
        public XON CPManufacturer_09 { get { XON field = manufacturer; XON newField; if (field == null) { newField = new XON { Position = 9, Parent = Segment }; field = newField; } XON returnField = field; manufacturer = field; return returnField; } }
        public EI CPLotNumber_10 { get { EI field = lotNumber; EI newField; if (field == null) { newField = new EI { Position = 10, Parent = Segment }; field = newField; } EI returnField = field; lotNumber = field; return returnField; } }
        /// <summary>
        /// Blood group is a single CNE at 11, unlike the repeating special-testing CNE list at 12
        /// that follows it.
        /// </summary>
        public CNE BPBloodGroup_11 { get { CNE field = bloodGroup; CNE newField; if (field == null) { newField = new CNE { Position = 11, Parent = Segment }; field = newField; } CNE returnField = field; bloodGroup = field; return returnField; } }
        /// <summary>
        /// This is the only repeating field in BPX: a FieldNodeList&lt;CNE&gt; created from Segment
        /// and 12 on first read and reused afterward. Its item type is CNE, not the CWE used by
        /// BPO's lists.
        /// </summary>
        public FieldNodeList<CNE> BCSpecialTesting_12 { get { FieldNodeList<CNE> field = specialTesting ?? new FieldNodeList<CNE>(Segment, 12); FieldNodeList<CNE> returnField = field; specialTesting = field; return returnField; } }
        public DTM BPExpirationDateTime_13 { get { DTM field = expirationDateTime; DTM newField; if (field == null) { newField = new DTM { Position = 13, Parent = Segment }; field = newField; } DTM returnField = field; expirationDateTime = field; return returnField; } }
        /// <summary>
        /// Quantity, amount and units at 14, 15 and 16 match BPO's 4, 5 and 6 in type but not in
        /// position, so code moving data between the two segments cannot rely on equal positions.
        /// </summary>
        public NM BPQuantity_14 { get { NM field = quantity; NM newField; if (field == null) { newField = new NM { Position = 14, Parent = Segment }; field = newField; } NM returnField = field; quantity = field; return returnField; } }
        public NM BPAmount_15 { get { NM field = amount; NM newField; if (field == null) { newField = new NM { Position = 15, Parent = Segment }; field = newField; } NM returnField = field; amount = field; return returnField; } }
        public CWE BPUnits_16 { get { CWE field = units; CWE newField; if (field == null) { newField = new CWE { Position = 16, Parent = Segment }; field = newField; } CWE returnField = field; units = field; return returnField; } }
        /// <summary>
        /// The unique ID at 17 is an EI separate from the donation ID at 5 and the lot number at
        /// 10.
        /// </summary>
        public EI BPUniqueID_17 { get { EI field = uniqueID; EI newField; if (field == null) { newField = new EI { Position = 17, Parent = Segment }; field = newField; } EI returnField = field; uniqueID = field; return returnField; } }
        /// <summary>
        /// The actual dispensed-to location (18) and address (19) follow the same PL and XAD split
        /// that BPO uses.
        /// </summary>
        public PL BPActualDispensedToLocation_18 { get { PL field = actualDispensedToLocation; PL newField; if (field == null) { newField = new PL { Position = 18, Parent = Segment }; field = newField; } PL returnField = field; actualDispensedToLocation = field; return returnField; } }
        public XAD BPActualDispensedToAddress_19 { get { XAD field = actualDispensedToAddress; XAD newField; if (field == null) { newField = new XAD { Position = 19, Parent = Segment }; field = newField; } XAD returnField = field; actualDispensedToAddress = field; return returnField; } }
        /// <summary>
        /// Receiver (20) and dispensing individual (21) are separate XCN objects, so reading one
        /// never creates the other.
        /// </summary>
        public XCN BPDispensedToReceiver_20 { get { XCN field = dispensedToReceiver; XCN newField; if (field == null) { newField = new XCN { Position = 20, Parent = Segment }; field = newField; } XCN returnField = field; dispensedToReceiver = field; return returnField; } }
        public XCN BPDispensingIndividual_21 { get { XCN field = dispensingIndividual; XCN newField; if (field == null) { newField = new XCN { Position = 21, Parent = Segment }; field = newField; } XCN returnField = field; dispensingIndividual = field; return returnField; } }
    }

    /// <summary>
    /// BTS batch trailer with three fields. The message count at position 1 is an ST, so it is held
    /// as text rather than as a number type.
    /// </summary>
    public class BTS : BaseSegment
    {
        private ST batchMessageCount;
        private ST batchComment;
        private FieldNodeList<NM> batchTotals;

        /// <summary>
        /// Passes the segment ID to the base. An untouched BTS keeps all three backing fields null.
        /// </summary>
        public BTS() : base("BTS") { }

        /// <summary>
        /// Follows the usual create-then-cache steps at position 1. This class does not derive the
        /// count from anything; it is whatever the caller puts in the returned ST.
        /// </summary>
        public ST BatchMessageCount_01 { get { ST field = batchMessageCount; ST newField; if (field == null) { newField = new ST { Position = 1, Parent = Segment }; field = newField; } ST returnField = field; batchMessageCount = field; return returnField; } }
        public ST BatchComment_02 { get { ST field = batchComment; ST newField; if (field == null) { newField = new ST { Position = 2, Parent = Segment }; field = newField; } ST returnField = field; batchComment = field; return returnField; } }
        /// <summary>
        /// Batch totals repeat, so position 3 comes back as a FieldNodeList&lt;NM&gt; that is built
        /// from Segment and 3 on first read and then cached.
        /// </summary>
        public FieldNodeList<NM> BatchTotals_03 { get { FieldNodeList<NM> field = batchTotals ?? new FieldNodeList<NM>(Segment, 3); FieldNodeList<NM> returnField = field; batchTotals = field; return returnField; } }
    }

    /// <summary>
    /// BTX has nineteen fields at positions 1 through 19. adverseReactionType at 18 is its one
    /// repeating field.
    /// </summary>
    public class BTX : BaseSegment
    {
        /// <summary>
        /// These backing fields share names with BPX but belong only to BTX. donationID, for
        /// example, is position 2 here and position 5 in BPX.
        /// </summary>
        private SI setID;
        private EI donationID;
        private CNE component;
        private CNE bloodGroup;
        private CWE commercialProduct;
        private XON manufacturer;
        private EI lotNumber;
        private NM quantity;
        private NM amount;
        private CWE units;
        private CWE transfusionDispositionStatus;
        private ID messageStatus;
        private DTM dateTimeOfStatus;
        private XCN transfusionAdministrator;
        private XCN transfusionVerifier;
        private DTM transfusionStartDateTimeOfStatus;
        private DTM transfusionEndDateTimeOfStatus;
        private FieldNodeList<CWE> adverseReactionType;
        private CWE transfusionInterruptedReason;

        /// <summary>
        /// Passes the segment ID to the base. None of the nineteen fields exists until its property
        /// is read.
        /// </summary>
        public BTX() : base("BTX") { }

        /// <summary>
        /// Set ID at position 1 follows the same lazy SI pattern as in BPO and BPX.
        /// </summary>
        public SI SetID_BTX_01 { get { SI field = setID; SI newField; if (field == null) { newField = new SI { Position = 1, Parent = Segment }; field = newField; } SI returnField = field; setID = field; return returnField; } }
        public EI BCDonationID_02 { get { EI field = donationID; EI newField; if (field == null) { newField = new EI { Position = 2, Parent = Segment }; field = newField; } EI returnField = field; donationID = field; return returnField; } }
        public CNE BCComponent_03 { get { CNE field = component; CNE newField; if (field == null) { newField = new CNE { Position = 3, Parent = Segment }; field = newField; } CNE returnField = field; component = field; return returnField; } }
        /// <summary>
        /// Blood group is position 4 here, unlike 11 in BPX, and it is cached in this class's own
        /// bloodGroup field.
        /// </summary>
        public CNE BCBloodGroup_04 { get { CNE field = bloodGroup; CNE newField; if (field == null) { newField = new CNE { Position = 4, Parent = Segment }; field = newField; } CNE returnField = field; bloodGroup = field; return returnField; } }
        public CWE CPCommercialProduct_05 { get { CWE field = commercialProduct; CWE newField; if (field == null) { newField = new CWE { Position = 5, Parent = Segment }; field = newField; } CWE returnField = field; commercialProduct = field; return returnField; } }
        public XON CPManufacturer_06 { get { XON field = manufacturer; XON newField; if (field == null) { newField = new XON { Position = 6, Parent = Segment }; field = newField; } XON returnField = field; manufacturer = field; return returnField; } }
        public EI CPLotNumber_07 { get { EI field = lotNumber; EI newField; if (field == null) { newField = new EI { Position = 7, Parent = Segment }; field = newField; } EI returnField = field; lotNumber = field; return returnField; } }
        /// <summary>
        /// Quantity, amount and units sit at 8, 9 and 10 in BTX. That matches neither BPO's 4 to 6
        /// nor BPX's 14 to 16, which is why every getter carries its own Position literal.
        /// </summary>
        public NM BPQuantity_08 { get { NM field = quantity; NM newField; if (field == null) { newField = new NM { Position = 8, Parent = Segment }; field = newField; } NM returnField = field; quantity = field; return returnField; } }
        public NM BPAmount_09 { get { NM field = amount; NM newField; if (field == null) { newField = new NM { Position = 9, Parent = Segment }; field = newField; } NM returnField = field; amount = field; return returnField; } }
        public CWE BPUnits_10 { get { CWE field = units; CWE newField; if (field == null) { newField = new CWE { Position = 10, Parent = Segment }; field = newField; } CWE returnField = field; units = field; return returnField; } }
        /// <summary>
        /// Disposition status is a CWE at 11, separate from the message status ID at 12.
        /// </summary>
        public CWE BPTransfusionDispositionStatus_11 { get { CWE field = transfusionDispositionStatus; CWE newField; if (field == null) { newField = new CWE { Position = 11, Parent = Segment }; field = newField; } CWE returnField = field; transfusionDispositionStatus = field; return returnField; } }
        public ID BPMessageStatus_12 { get { ID field = messageStatus; ID newField; if (field == null) { newField = new ID { Position = 12, Parent = Segment }; field = newField; } ID returnField = field; messageStatus = field; return returnField; } }
        public DTM BPDateTimeOfStatus_13 { get { DTM field = dateTimeOfStatus; DTM newField; if (field == null) { newField = new DTM { Position = 13, Parent = Segment }; field = newField; } DTM returnField = field; dateTimeOfStatus = field; return returnField; } }
        /// <summary>
        /// Administrator (14) and verifier (15) are independent XCN objects, each built on its own
        /// first read.
        /// </summary>
        public XCN BPTransfusionAdministrator_14 { get { XCN field = transfusionAdministrator; XCN newField; if (field == null) { newField = new XCN { Position = 14, Parent = Segment }; field = newField; } XCN returnField = field; transfusionAdministrator = field; return returnField; } }
        public XCN BPTransfusionVerifier_15 { get { XCN field = transfusionVerifier; XCN newField; if (field == null) { newField = new XCN { Position = 15, Parent = Segment }; field = newField; } XCN returnField = field; transfusionVerifier = field; return returnField; } }
        /// <summary>
        /// Start and end times at 16 and 17 are separate DTM objects. These getters only create and
        /// cache them, so any ordering between them is left to the code that fills them.
        /// </summary>
        public DTM BPTransfusionStartDateTimeOfStatus_16 { get { DTM field = transfusionStartDateTimeOfStatus; DTM newField; if (field == null) { newField = new DTM { Position = 16, Parent = Segment }; field = newField; } DTM returnField = field; transfusionStartDateTimeOfStatus = field; return returnField; } }
        public DTM BPTransfusionEndDateTimeOfStatus_17 { get { DTM field = transfusionEndDateTimeOfStatus; DTM newField; if (field == null) { newField = new DTM { Position = 17, Parent = Segment }; field = newField; } DTM returnField = field; transfusionEndDateTimeOfStatus = field; return returnField; } }
        /// <summary>
        /// Adverse reaction types come back as a FieldNodeList&lt;CWE&gt; built from Segment and 18
        /// on first read and returned unchanged on later reads.
        /// </summary>
        public FieldNodeList<CWE> BPAdverseReactionType_18 { get { FieldNodeList<CWE> field = adverseReactionType ?? new FieldNodeList<CWE>(Segment, 18); FieldNodeList<CWE> returnField = field; adverseReactionType = field; return returnField; } }
        /// <summary>
        /// Position 19 is the last BTX field. It is single-valued even though it follows the
        /// repeating list at 18.
        /// </summary>
        public CWE BPTransfusionInterruptedReason_19 { get { CWE field = transfusionInterruptedReason; CWE newField; if (field == null) { newField = new CWE { Position = 19, Parent = Segment }; field = newField; } CWE returnField = field; transfusionInterruptedReason = field; return returnField; } }
    }
}
