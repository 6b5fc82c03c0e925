/*
 * Models one RXO segment as a BaseSegment subclass constructed with the name "RXO", exposing its
 * 35 fields as read-only properties whose numeric suffix equals the field position. Each property
 * builds its field object on first read, caches it in the matching private field and returns that
 * same instance on every later read, so no getter returns null. Single-value fields get Sequence
 * set to their position and ParentSegment set to the base class's Segment. List-typed fields
 * receive the Segment and position through the FieldNodeList constructor instead. The constructor
 * creates nothing, so a field that is never read leaves its backing field null.
 */
using System;
using Alrora.Core;
using Alrora.Core.HL7;


namespace Alrora.Core.HL7
{
	///<summary>
	/// Represents a RXO.  
	/// </summary>
	public class RXO : BaseSegment
	{
		#region Fields
		/// <summary>
		/// Backing fields start null and are assigned only inside the getters below, and only while
		/// still null, so each ends up holding at most one instance for the life of this RXO
		/// object.
		/// </summary>
		private CWE requestedGiveCode;
		private NM requestedGiveAmountMinimum;
		private NM requestedGiveAmountMaximum;
		private CWE requestedGiveUnits;
		private CWE requestedDosageForm;
		/// <summary>
		/// Positions 6, 7, 14, 15, 20 and 24 are held as FieldNodeList objects rather than single
		/// field objects; the other 29 positions each hold one typed field object.
		/// </summary>
		private FieldNodeList<CWE> providerPharmacyTreatmentInstructions;
		private FieldNodeList<CWE> providerAdministrationInstructions;
		private LA1 deliverToLocation;
		private ID allowSubstitutions;
		private CWE requestedDispenseCode;
		private NM requestedDispenseAmount;
		private CWE requestedDispenseUnits;
		private NM numberOfRefills;
		private FieldNodeList<XCN> orderingProviderDeaNumber;
		private FieldNodeList<XCN> pharmacistTreatmentSupplierVerifierId;
		private ID needsHumanReview;
		private ST requestedGivePer;
		private NM requestedGiveStrength;
		private CWE requestedGiveStrengthUnits;
		private FieldNodeList<CWE> indication;
		private ST requestedGiveRateAmount;
		private CWE requestedGiveRateUnits;
		private CQ totalDailyDose;
		private FieldNodeList<CWE> supplementaryCode;
		private NM requestedDrugStrengthVolume;
		private CWE requestedDrugStrengthVolumeUnits;
		private ID pharmacyOrderType;
		private NM dispensingInterval;
		private EI medicationInstanceIdentifier;
		private EI segmentInstanceIdentifier;
		private CNE moodCode;
		private CWE dispensingPharmacy;
		private XAD dispensingPharmacyAddress;
		private PL deliverToPatientLocation;
		private XAD deliverToAddress;
		#endregion
		
		/// <summary>
		/// The body is empty: no field object is created here, and the getters do all setup on
		/// first access.
		/// </summary>
		public RXO() : base ("RXO") {
		}
		
		#region Properties
		
		/// <summary>
		/// RXO-1: Requested Give Code (CWE) 01256
		/// </summary>
		public CWE RequestedGiveCode_01
		{
			// Every single-value getter in this class has this shape: null check, create, set
			// Sequence to the position, attach ParentSegment, then return the cached field.
			get
			{
				if (this.requestedGiveCode == null)
				{
					this.requestedGiveCode = new CWE();
					this.requestedGiveCode.Sequence = 1;
					// ParentSegment is read from this.Segment once, at creation; because the
					// object is cached, later reads never refresh it.
					this.requestedGiveCode.ParentSegment = this.Segment;
				}
				
				return (this.requestedGiveCode);
			}
		}
		/// <summary>
		/// RXO-2: Requested Give Amount - Minimum (NM) 00300
		/// </summary>
		public NM RequestedGiveAmount_Minimum_02
		{
			// Example: the first read finds requestedGiveAmountMinimum null, creates an NM with
			// Sequence 2 and stores it; a second read skips the block and returns that same NM, so
			// values set on it persist.
			get
			{
				if (this.requestedGiveAmountMinimum == null)
				{
					this.requestedGiveAmountMinimum = new NM();
					this.requestedGiveAmountMinimum.Sequence = 2;
					this.requestedGiveAmountMinimum.ParentSegment = this.Segment;
				}
				
				return (this.requestedGiveAmountMinimum);
			}
		}
		/// <summary>
		/// RXO-3: Requested Give Amount - Maximum (NM) 00301
		/// </summary>
		public NM RequestedGiveAmount_Maximum_03
		{
			// Minimum at 2 and maximum at 3 are independent NM objects; nothing here compares them
			// or requires either one to be set.
			get
			{
				if (this.requestedGiveAmountMaximum == null)
				{
					this.requestedGiveAmountMaximum = new NM();
					this.requestedGiveAmountMaximum.Sequence = 3;
					this.requestedGiveAmountMaximum.ParentSegment = this.Segment;
				}
				
				return (this.requestedGiveAmountMaximum);
			}
		}
		/// <summary>
		/// RXO-4: Requested Give Units (CWE) 01257
		/// </summary>
		public CWE RequestedGiveUnits_04
		{
			// The units live in their own CWE at position 4, and no code links them to the amounts
			// at 2 and 3.
			get
			{
				if (this.requestedGiveUnits == null)
				{
					this.requestedGiveUnits = new CWE();
					this.requestedGiveUnits.Sequence = 4;
					this.requestedGiveUnits.ParentSegment = this.Segment;
				}
				
				return (this.requestedGiveUnits);
			}
		}
		/// <summary>
		/// RXO-5: Requested Dosage Form (CWE) 01258
		/// </summary>
		public CWE RequestedDosageForm_05
		{
			get
			{
				if (this.requestedDosageForm == null)
				{
					this.requestedDosageForm = new CWE();
					// The position is hard-coded in each getter, so this literal must stay equal
					// to the _05 suffix; a copied getter left unchanged would tag the wrong
					// position.
					this.requestedDosageForm.Sequence = 5;
					this.requestedDosageForm.ParentSegment = this.Segment;
				}
				
				return (this.requestedDosageForm);
			}
		}
		/// <summary>
		/// RXO-6: Provider's Pharmacy/Treatment Instructions (CWE) 01042
		/// </summary>
		public FieldNodeList<CWE> ProviderSPharmacyTreatmentInstructions_06
		{
			get
			{
				// Null-coalescing variant of the lazy pattern: the first read builds a
				// FieldNodeList<CWE> from the base Segment and position 6, and later reads assign
				// the field to itself and return the same list.
				this.providerPharmacyTreatmentInstructions = this.providerPharmacyTreatmentInstructions ?? new FieldNodeList<CWE>(this.Segment, 6);
				return (this.providerPharmacyTreatmentInstructions);
			}
		}
		/// <summary>
		/// RXO-7: Provider's Administration Instructions (CWE) 01845
		/// </summary>
		public FieldNodeList<CWE> ProviderSAdministrationInstructions_07
		{
			get
			{
				// Position 7 is passed to the list constructor, which takes the place of the
				// Sequence and ParentSegment assignments used for single fields.
				this.providerAdministrationInstructions = this.providerAdministrationInstructions ?? new FieldNodeList<CWE>(this.Segment, 7);
				return (this.providerAdministrationInstructions);
			}
		}
		/// <summary>
		/// RXO-8: Deliver-To Location (LA1) 01946
		/// </summary>
		public LA1 Deliver_ToLocation_08
		{
			get
			{
				if (this.deliverToLocation == null)
				{
					// Deliver-to location at 8 is the only LA1 field in this segment; apart from
					// its type it follows the same lazy pattern.
					this.deliverToLocation = new LA1();
					this.deliverToLocation.Sequence = 8;
					this.deliverToLocation.ParentSegment = this.Segment;
				}
				
				return (this.deliverToLocation);
			}
		}
		/// <summary>
		/// RXO-9: Allow Substitutions (ID) 01259
		/// </summary>
		public ID AllowSubstitutions_09
		{
			get
			{
				if (this.allowSubstitutions == null)
				{
					// The getter assigns only Sequence and ParentSegment to the new ID and sets no
					// field value of its own.
					this.allowSubstitutions = new ID();
					this.allowSubstitutions.Sequence = 9;
					this.allowSubstitutions.ParentSegment = this.Segment;
				}
				
				return (this.allowSubstitutions);
			}
		}
		/// <summary>
		/// RXO-10: Requested Dispense Code (CWE) 01260
		/// </summary>
		public CWE RequestedDispenseCode_10
		{
			get
			{
				if (this.requestedDispenseCode == null)
				{
					// Requested dispense code at 10 is a separate CWE from the give code at 1;
					// each is created and cached on its own.
					this.requestedDispenseCode = new CWE();
					this.requestedDispenseCode.Sequence = 10;
					this.requestedDispenseCode.ParentSegment = this.Segment;
				}
				
				return (this.requestedDispenseCode);
			}
		}
		/// <summary>
		/// RXO-11: Requested Dispense Amount (NM) 01261
		/// </summary>
		public NM RequestedDispenseAmount_11
		{
			get
			{
				if (this.requestedDispenseAmount == null)
				{
					// The dispense amount at 11 has its own NM, independent of the give amounts at
					// 2 and 3.
					this.requestedDispenseAmount = new NM();
					this.requestedDispenseAmount.Sequence = 11;
					this.requestedDispenseAmount.ParentSegment = this.Segment;
				}
				
				return (this.requestedDispenseAmount);
			}
		}
		/// <summary>
		/// RXO-12: Requested Dispense Units (CWE) 01262
		/// </summary>
		public CWE RequestedDispenseUnits_12
		{
			get
			{
				if (this.requestedDispenseUnits == null)
				{
					// Dispense units at 12 are held apart from the dispense amount at 11, with no
					// link between the two.
					this.requestedDispenseUnits = new CWE();
					this.requestedDispenseUnits.Sequence = 12;
					this.requestedDispenseUnits.ParentSegment = this.Segment;
				}
				
				return (this.requestedDispenseUnits);
			}
		}
		/// <summary>
		/// RXO-13: Number Of Refills (NM) 00304
		/// </summary>
		public NM NumberOfRefills_13
		{
			get
			{
				if (this.numberOfRefills == null)
				{
					// The refill count is an NM at 13; this getter places no limit on it, such as
					// whole or non-negative numbers.
					this.numberOfRefills = new NM();
					this.numberOfRefills.Sequence = 13;
					this.numberOfRefills.ParentSegment = this.Segment;
				}
				
				return (this.numberOfRefills);
			}
		}
		/// <summary>
		/// RXO-14: Ordering Provider's DEA Number (XCN) 01843
		/// </summary>
		public FieldNodeList<XCN> OrderingProviderSDEANumber_14
		{
			get
			{
				// The first read creates an XCN list for position 14 tied to the base Segment;
				// later reads return that list.
				this.orderingProviderDeaNumber = this.orderingProviderDeaNumber ?? new FieldNodeList<XCN>(this.Segment, 14);
				return (this.orderingProviderDeaNumber);
			}
		}
		/// <summary>
		/// RXO-15: Pharmacist/Treatment Supplier's Verifier ID (XCN) 01844
		/// </summary>
		public FieldNodeList<XCN> PharmacistTreatmentSupplierSVerifierID_15
		{
			get
			{
				// Position 15 uses the same element type as 14 but gets a separate list object
				// with its own position.
				this.pharmacistTreatmentSupplierVerifierId = this.pharmacistTreatmentSupplierVerifierId ?? new FieldNodeList<XCN>(this.Segment, 15);
				return (this.pharmacistTreatmentSupplierVerifierId);
			}
		}
		/// <summary>
		/// RXO-16: Needs Human Review (ID) 
		/// </summary>
		public ID NeedsHumanReview_16
		{
			get
			{
				if (this.needsHumanReview == null)
				{
					// One of three ID fields in RXO, at 9, 16 and 27, all created the same way.
					this.needsHumanReview = new ID();
					this.needsHumanReview.Sequence = 16;
					this.needsHumanReview.ParentSegment = this.Segment;
				}
				
				return (this.needsHumanReview);
			}
		}
		/// <summary>
		/// RXO-17: Requested Give Per (Time Unit) (ST) 01263
		/// </summary>
		public ST RequestedGivePer_17
		{
			get
			{
				if (this.requestedGivePer == null)
				{
					// Give-per at 17 is an ST string rather than an NM, so no numeric handling
					// takes place here.
					this.requestedGivePer = new ST();
					this.requestedGivePer.Sequence = 17;
					this.requestedGivePer.ParentSegment = this.Segment;
				}
				
				return (this.requestedGivePer);
			}
		}
		/// <summary>
		/// RXO-18: Requested Give Strength (NM) 01264
		/// </summary>
		public NM RequestedGiveStrength_18
		{
			get
			{
				if (this.requestedGiveStrength == null)
				{
					// Strength at 18 and its units at 19 are separate objects; neither getter
					// reads the other.
					this.requestedGiveStrength = new NM();
					this.requestedGiveStrength.Sequence = 18;
					this.requestedGiveStrength.ParentSegment = this.Segment;
				}
				
				return (this.requestedGiveStrength);
			}
		}
		/// <summary>
		/// RXO-19: Requested Give Strength Units (CWE) 01265
		/// </summary>
		public CWE RequestedGiveStrengthUnits_19
		{
			get
			{
				if (this.requestedGiveStrengthUnits == null)
				{
					this.requestedGiveStrengthUnits = new CWE();
					this.requestedGiveStrengthUnits.Sequence = 19;
					this.requestedGiveStrengthUnits.ParentSegment = this.Segment;
				}
				
				return (this.requestedGiveStrengthUnits);
			}
		}
		/// <summary>
		/// RXO-20: Indication (CWE) 01846
		/// </summary>
		public FieldNodeList<CWE> Indication_20
		{
			get
			{
				// Indication at 20 is a list of CWE values built from the base Segment and
				// position 20.
				this.indication = this.indication ?? new FieldNodeList<CWE>(this.Segment, 20);
				return (this.indication);
			}
		}
		/// <summary>
		/// RXO-21: Requested Give Rate Amount (ST) 01266
		/// </summary>
		public ST RequestedGiveRateAmount_21
		{
			get
			{
				if (this.requestedGiveRateAmount == null)
				{
					// Rate amount at 21 is also an ST string, unlike the NM give amounts at 2 and
					// 3.
					this.requestedGiveRateAmount = new ST();
					this.requestedGiveRateAmount.Sequence = 21;
					this.requestedGiveRateAmount.ParentSegment = this.Segment;
				}
				
				return (this.requestedGiveRateAmount);
			}
		}
		/// <summary>
		/// RXO-22: Requested Give Rate Units (CWE) 01267
		/// </summary>
		public CWE RequestedGiveRateUnits_22
		{
			get
			{
				if (this.requestedGiveRateUnits == null)
				{
					// Rate units at 22 sit in a separate CWE, not linked to the ST rate amount at
					// 21.
					this.requestedGiveRateUnits = new CWE();
					this.requestedGiveRateUnits.Sequence = 22;
					this.requestedGiveRateUnits.ParentSegment = this.Segment;
				}
				
				return (this.requestedGiveRateUnits);
			}
		}
		/// <summary>
		/// RXO-23: Total Daily Dose (CQ) 01268
		/// </summary>
		public CQ TotalDailyDose_23
		{
			get
			{
				if (this.totalDailyDose == null)
				{
					// Total daily dose at 23 is the only CQ field in this segment.
					this.totalDailyDose = new CQ();
					this.totalDailyDose.Sequence = 23;
					this.totalDailyDose.ParentSegment = this.Segment;
				}
				
				return (this.totalDailyDose);
			}
		}
		/// <summary>
		/// RXO-24: Supplementary Code (CWE) 01269
		/// </summary>
		public FieldNodeList<CWE> SupplementaryCode_24
		{
			get
			{
				this.supplementaryCode = this.supplementaryCode ?? new FieldNodeList<CWE>(this.Segment, 24);
				return (this.supplementaryCode);
			}
		}
		/// <summary>
		/// RXO-25: Requested Drug Strength Volume (NM) 01847
		/// </summary>
		public NM RequestedDrugStrengthVolume_25
		{
			get
			{
				if (this.requestedDrugStrengthVolume == null)
				{
					// Drug strength volume at 25 and its units at 26 are created independently on
					// first read.
					this.requestedDrugStrengthVolume = new NM();
					this.requestedDrugStrengthVolume.Sequence = 25;
					this.requestedDrugStrengthVolume.ParentSegment = this.Segment;
				}
				
				return (this.requestedDrugStrengthVolume);
			}
		}
		/// <summary>
		/// RXO-26: Requested Drug Strength Volume Units (CWE) 01848
		/// </summary>
		public CWE RequestedDrugStrengthVolumeUnits_26
		{
			get
			{
				if (this.requestedDrugStrengthVolumeUnits == null)
				{
					this.requestedDrugStrengthVolumeUnits = new CWE();
					this.requestedDrugStrengthVolumeUnits.Sequence = 26;
					this.requestedDrugStrengthVolumeUnits.ParentSegment = this.Segment;
				}
				
				return (this.requestedDrugStrengthVolumeUnits);
			}
		}
		/// <summary>
		/// RXO-27: Pharmacy Order Type (ID) 01849
		/// </summary>
		public ID PharmacyOrderType_27
		{
			get
			{
				if (this.pharmacyOrderType == null)
				{
					// Pharmacy order type is the third ID field, at 27; the getter sets no value,
					// only position and parent.
					this.pharmacyOrderType = new ID();
					this.pharmacyOrderType.Sequence = 27;
					this.pharmacyOrderType.ParentSegment = this.Segment;
				}
				
				return (this.pharmacyOrderType);
			}
		}
		/// <summary>
		/// RXO-28: Dispensing Interval (NM) 01957
		/// </summary>
		public NM DispensingInterval_28
		{
			get
			{
				if (this.dispensingInterval == null)
				{
					// Dispensing interval at 28 is an NM created lazily like the other numeric
					// fields.
					this.dispensingInterval = new NM();
					this.dispensingInterval.Sequence = 28;
					this.dispensingInterval.ParentSegment = this.Segment;
				}
				
				return (this.dispensingInterval);
			}
		}
		/// <summary>
		/// RXO-29: Medication Instance Identifier (EI) 01958
		/// </summary>
		public EI MedicationInstanceIdentifier_29
		{
			get
			{
				if (this.medicationInstanceIdentifier == null)
				{
					// Positions 29 and 30 are both EI but live in separate fields, so reading one
					// never creates the other.
					this.medicationInstanceIdentifier = new EI();
					this.medicationInstanceIdentifier.Sequence = 29;
					this.medicationInstanceIdentifier.ParentSegment = this.Segment;
				}
				
				return (this.medicationInstanceIdentifier);
			}
		}
		/// <summary>
		/// RXO-30: Segment Instance Identifier (EI) 00731
		/// </summary>
		public EI SegmentInstanceIdentifier_30
		{
			get
			{
				if (this.segmentInstanceIdentifier == null)
				{
					this.segmentInstanceIdentifier = new EI();
					this.segmentInstanceIdentifier.Sequence = 30;
					this.segmentInstanceIdentifier.ParentSegment = this.Segment;
				}
				
				return (this.segmentInstanceIdentifier);
			}
		}
		/// <summary>
		/// RXO-31: Mood Code (CNE) 01959
		/// </summary>
		public CNE MoodCode_31
		{
			get
			{
				if (this.moodCode == null)
				{
					// Mood code at 31 is the only CNE field in RXO.
					this.moodCode = new CNE();
					this.moodCode.Sequence = 31;
					this.moodCode.ParentSegment = this.Segment;
				}
				
				return (this.moodCode);
			}
		}
		/// <summary>
		/// RXO-32: Dispensing Pharmacy (CWE) 01960
		/// </summary>
		public CWE DispensingPharmacy_32
		{
			get
			{
				if (this.dispensingPharmacy == null)
				{
					this.dispensingPharmacy = new CWE();
					this.dispensingPharmacy.Sequence = 32;
					this.dispensingPharmacy.ParentSegment = this.Segment;
				}
				
				return (this.dispensingPharmacy);
			}
		}
		/// <summary>
		/// RXO-33: Dispensing Pharmacy Address (XAD) 01961
		/// </summary>
		public XAD DispensingPharmacyAddress_33
		{
			get
			{
				if (this.dispensingPharmacyAddress == null)
				{
					// Positions 33 and 35 are both XAD addresses, each with its own cached
					// instance.
					this.dispensingPharmacyAddress = new XAD();
					this.dispensingPharmacyAddress.Sequence = 33;
					this.dispensingPharmacyAddress.ParentSegment = this.Segment;
				}
				
				return (this.dispensingPharmacyAddress);
			}
		}
		/// <summary>
		/// RXO-34: Deliver-to Patient Location (PL) 01968
		/// </summary>
		public PL Deliver_ToPatientLocation_34
		{
			get
			{
				if (this.deliverToPatientLocation == null)
				{
					// Deliver-to patient location at 34 is the only PL field in this segment.
					this.deliverToPatientLocation = new PL();
					this.deliverToPatientLocation.Sequence = 34;
					this.deliverToPatientLocation.ParentSegment = this.Segment;
				}
				
				return (this.deliverToPatientLocation);
			}
		}
		/// <summary>
		/// RXO-35: Deliver-to Address (XAD) 01956
		/// </summary>
		public XAD Deliver_ToAddress_35
		{
			get
			{
				if (this.deliverToAddress == null)
				{
					// Position 35 is the highest one this class exposes; no property covers any
					// later field.
					this.deliverToAddress = new XAD();
					this.deliverToAddress.Sequence = 35;
					this.deliverToAddress.ParentSegment = this.Segment;
				}
				
				return (this.deliverToAddress);
			}
		}
		#endregion
	}
}
