/*
 * Models one SAC segment as a BaseSegment subclass constructed with the name "SAC", exposing its
 * 44 fields as read-only properties whose numeric suffix is the field position. Single-value
 * properties create their typed field object on first read, set Sequence to the position and
 * ParentSegment to the base class's Segment, and cache it. They return the cached instance on
 * every later read, so no getter returns null. Six positions (15, 27, 40, 41, 43 and 44) are
 * instead FieldNodeList<CWE> objects built from the Segment and position in one null-coalescing
 * assignment. No getter checks one field against another, such as a measurement against the units
 * field named for it.
 */
using System;
using Alrora.Core;
using Alrora.Core.HL7;


namespace Alrora.Core.HL7
{
	///<summary>
	/// Represents a SAC.  
	/// </summary>
	public class SAC : BaseSegment
	{
		#region Fields
		/// <summary>
		/// Backing fields stay null until their property is first read; each is assigned only while
		/// null, so at most one instance is created per field and SAC object.
		/// </summary>
		private EI externalAccessionIdentifier;
		private EI accessionIdentifier;
		private EI containerIdentifier;
		private EI primaryContainerIdentifier;
		private EI equipmentContainerIdentifier;
		private SPS specimenSource;
		private DTM registrationDateTime;
		private CWE containerStatus;
		private CWE carrierType;
		private EI carrierIdentifier;
		private NA positionInCarrier;
		private CWE trayType;
		private EI trayIdentifier;
		private NA positionInTray;
		/// <summary>
		/// Location at 15 is the first of six list-typed fields; the rest are single typed field
		/// objects.
		/// </summary>
		private FieldNodeList<CWE> location;
		private NM containerHeight;
		private NM containerDiameter;
		private NM barrierDelta;
		private NM bottomDelta;
		private CWE containerHeightDiameterDeltaUnits;
		private NM containerVolume;
		private NM availableSpecimenVolume;
		private NM initialSpecimenVolume;
		private CWE volumeUnits;
		private CWE separatorType;
		private CWE capType;
		private FieldNodeList<CWE> additive;
		private CWE specimenComponent;
		private SN dilutionFactor;
		private CWE treatment;
		private SN temperature;
		private NM hemolysisIndex;
		private CWE hemolysisIndexUnits;
		private NM lipemiaIndex;
		private CWE lipemiaIndexUnits;
		private NM icterusIndex;
		private CWE icterusIndexUnits;
		private NM fibrinIndex;
		private CWE fibrinIndexUnits;
		private FieldNodeList<CWE> systemInducedContaminants;
		private FieldNodeList<CWE> drugInterference;
		private CWE artificialBlood;
		private FieldNodeList<CWE> specialHandlingCode;
		private FieldNodeList<CWE> otherEnvironmentalFactors;
		#endregion
		
		/// <summary>
		/// The constructor only passes "SAC" to BaseSegment; all 44 fields are built lazily by the
		/// getters.
		/// </summary>
		public SAC() : base ("SAC") {
		}
		
		#region Properties
		
		/// <summary>
		/// SAC-1: External Accession Identifier (EI) 02009
		/// </summary>
		public EI ExternalAccessionIdentifier_01
		{
			get
			{
				// The first read creates the EI with Sequence 1 and the base Segment as parent;
				// later reads return the cached EI.
				if (this.externalAccessionIdentifier == null)
				{
					this.externalAccessionIdentifier = new EI();
					this.externalAccessionIdentifier.Sequence = 1;
					this.externalAccessionIdentifier.ParentSegment = this.Segment;
				}
				
				return (this.externalAccessionIdentifier);
			}
		}
		/// <summary>
		/// SAC-2: Accession Identifier (EI) 02010
		/// </summary>
		public EI AccessionIdentifier_02
		{
			get
			{
				// Accession identifier at 2 is a separate EI from the external one at 1; reading
				// one never creates the other.
				if (this.accessionIdentifier == null)
				{
					this.accessionIdentifier = new EI();
					this.accessionIdentifier.Sequence = 2;
					this.accessionIdentifier.ParentSegment = this.Segment;
				}
				
				return (this.accessionIdentifier);
			}
		}
		/// <summary>
		/// SAC-3: Container Identifier (EI) 01793
		/// </summary>
		public EI ContainerIdentifier_03
		{
			get
			{
				if (this.containerIdentifier == null)
				{
					// Positions 3, 4 and 5 each hold their own container-identifier EI, created
					// independently on first read.
					this.containerIdentifier = new EI();
					this.containerIdentifier.Sequence = 3;
					this.containerIdentifier.ParentSegment = this.Segment;
				}
				
				return (this.containerIdentifier);
			}
		}
		/// <summary>
		/// SAC-4: Primary (Parent) Container Identifier (EI) 01914
		/// </summary>
		public EI PrimaryContainerIdentifier_04
		{
			get
			{
				if (this.primaryContainerIdentifier == null)
				{
					this.primaryContainerIdentifier = new EI();
					this.primaryContainerIdentifier.Sequence = 4;
					// ParentSegment comes from this.Segment at creation time only; the cached EI
					// keeps it afterwards.
					this.primaryContainerIdentifier.ParentSegment = this.Segment;
				}
				
				return (this.primaryContainerIdentifier);
			}
		}
		/// <summary>
		/// SAC-5: Equipment Container Identifier (EI) 01915
		/// </summary>
		public EI EquipmentContainerIdentifier_05
		{
			get
			{
				if (this.equipmentContainerIdentifier == null)
				{
					this.equipmentContainerIdentifier = new EI();
					this.equipmentContainerIdentifier.Sequence = 5;
					this.equipmentContainerIdentifier.ParentSegment = this.Segment;
				}
				
				return (this.equipmentContainerIdentifier);
			}
		}
		/// <summary>
		/// SAC-6: Specimen Source (SPS) 00466
		/// </summary>
		public SPS SpecimenSource_06
		{
			get
			{
				if (this.specimenSource == null)
				{
					// Specimen source at 6 is the only SPS field in this segment.
					this.specimenSource = new SPS();
					this.specimenSource.Sequence = 6;
					this.specimenSource.ParentSegment = this.Segment;
				}
				
				return (this.specimenSource);
			}
		}
		/// <summary>
		/// SAC-7: Registration Date/Time (DTM) 02135
		/// </summary>
		public DTM RegistrationDateTime_07
		{
			get
			{
				if (this.registrationDateTime == null)
				{
					// Registration date/time at 7 is the only DTM field here; the getter sets no
					// time value, only position and parent.
					this.registrationDateTime = new DTM();
					this.registrationDateTime.Sequence = 7;
					this.registrationDateTime.ParentSegment = this.Segment;
				}
				
				return (this.registrationDateTime);
			}
		}
		/// <summary>
		/// SAC-8: Container Status (CWE) 01795
		/// </summary>
		public CWE ContainerStatus_08
		{
			get
			{
				if (this.containerStatus == null)
				{
					// Status at 8 and carrier type at 9 are unrelated CWE objects; no code checks
					// one against the other.
					this.containerStatus = new CWE();
					this.containerStatus.Sequence = 8;
					this.containerStatus.ParentSegment = this.Segment;
				}
				
				return (this.containerStatus);
			}
		}
		/// <summary>
		/// SAC-9: Carrier Type (CWE) 01801
		/// </summary>
		public CWE CarrierType_09
		{
			get
			{
				if (this.carrierType == null)
				{
					this.carrierType = new CWE();
					this.carrierType.Sequence = 9;
					this.carrierType.ParentSegment = this.Segment;
				}
				
				return (this.carrierType);
			}
		}
		/// <summary>
		/// SAC-10: Carrier Identifier (EI) 01800
		/// </summary>
		public EI CarrierIdentifier_10
		{
			get
			{
				if (this.carrierIdentifier == null)
				{
					// Carrier identifier at 10 is an EI, separate from the carrier type CWE at 9.
					this.carrierIdentifier = new EI();
					this.carrierIdentifier.Sequence = 10;
					this.carrierIdentifier.ParentSegment = this.Segment;
				}
				
				return (this.carrierIdentifier);
			}
		}
		/// <summary>
		/// SAC-11: Position in Carrier (NA) 01808
		/// </summary>
		public NA PositionInCarrier_11
		{
			get
			{
				if (this.positionInCarrier == null)
				{
					// Position in carrier at 11 uses NA, the same type as position in tray at 14;
					// each has its own instance.
					this.positionInCarrier = new NA();
					this.positionInCarrier.Sequence = 11;
					this.positionInCarrier.ParentSegment = this.Segment;
				}
				
				return (this.positionInCarrier);
			}
		}
		/// <summary>
		/// SAC-12: Tray Type (SAC) (CWE) 01645
		/// </summary>
		public CWE TrayType_SAC_12
		{
			get
			{
				if (this.trayType == null)
				{
					this.trayType = new CWE();
					// Sequence stays 12 even though the property name carries an extra _SAC part;
					// the position comes from this literal, not from the name.
					this.trayType.Sequence = 12;
					this.trayType.ParentSegment = this.Segment;
				}
				
				return (this.trayType);
			}
		}
		/// <summary>
		/// SAC-13: Tray Identifier (EI) 01916
		/// </summary>
		public EI TrayIdentifier_13
		{
			get
			{
				if (this.trayIdentifier == null)
				{
					// Tray identifier at 13 is an EI created apart from the tray type at 12.
					this.trayIdentifier = new EI();
					this.trayIdentifier.Sequence = 13;
					this.trayIdentifier.ParentSegment = this.Segment;
				}
				
				return (this.trayIdentifier);
			}
		}
		/// <summary>
		/// SAC-14: Position in Tray (NA) 01917
		/// </summary>
		public NA PositionInTray_14
		{
			get
			{
				if (this.positionInTray == null)
				{
					// Second NA field, at 14, built the same way as the one at 11.
					this.positionInTray = new NA();
					this.positionInTray.Sequence = 14;
					this.positionInTray.ParentSegment = this.Segment;
				}
				
				return (this.positionInTray);
			}
		}
		/// <summary>
		/// SAC-15: Location (CWE) 02164
		/// </summary>
		public FieldNodeList<CWE> Location_15
		{
			get
			{
				// The first read builds a FieldNodeList<CWE> from the base Segment and position
				// 15; later reads assign the field to itself and return the same list.
				this.location = this.location ?? new FieldNodeList<CWE>(this.Segment, 15);
				return (this.location);
			}
		}
		/// <summary>
		/// SAC-16: Container Height (NM) 
		/// </summary>
		public NM ContainerHeight_16
		{
			get
			{
				if (this.containerHeight == null)
				{
					// Height at 16, diameter at 17 and the deltas at 18 and 19 are separate NM
					// objects; the units CWE named for them sits at 20, and no code links the
					// values to it.
					this.containerHeight = new NM();
					this.containerHeight.Sequence = 16;
					this.containerHeight.ParentSegment = this.Segment;
				}
				
				return (this.containerHeight);
			}
		}
		/// <summary>
		/// SAC-17: Container Diameter (NM) 
		/// </summary>
		public NM ContainerDiameter_17
		{
			get
			{
				if (this.containerDiameter == null)
				{
					this.containerDiameter = new NM();
					this.containerDiameter.Sequence = 17;
					this.containerDiameter.ParentSegment = this.Segment;
				}
				
				return (this.containerDiameter);
			}
		}
		/// <summary>
		/// SAC-18: Barrier Delta (NM) 
		/// </summary>
		public NM BarrierDelta_18
		{
			get
			{
				if (this.barrierDelta == null)
				{
					// Barrier delta at 18 gets its own NM; the getter checks no range.
					this.barrierDelta = new NM();
					this.barrierDelta.Sequence = 18;
					this.barrierDelta.ParentSegment = this.Segment;
				}
				
				return (this.barrierDelta);
			}
		}
		/// <summary>
		/// SAC-19: Bottom Delta (NM) 
		/// </summary>
		public NM BottomDelta_19
		{
			get
			{
				if (this.bottomDelta == null)
				{
					this.bottomDelta = new NM();
					this.bottomDelta.Sequence = 19;
					this.bottomDelta.ParentSegment = this.Segment;
				}
				
				return (this.bottomDelta);
			}
		}
		/// <summary>
		/// SAC-20: Container Height/Diameter/Delta Units (CWE) 
		/// </summary>
		public CWE ContainerHeightDiameterDeltaUnits_20
		{
			get
			{
				if (this.containerHeightDiameterDeltaUnits == null)
				{
					// One CWE at 20 is named for positions 16 to 19, but nothing in the code
					// applies it to those NM values.
					this.containerHeightDiameterDeltaUnits = new CWE();
					this.containerHeightDiameterDeltaUnits.Sequence = 20;
					this.containerHeightDiameterDeltaUnits.ParentSegment = this.Segment;
				}
				
				return (this.containerHeightDiameterDeltaUnits);
			}
		}
		/// <summary>
		/// SAC-21: Container Volume (NM) 
		/// </summary>
		public NM ContainerVolume_21
		{
			get
			{
				if (this.containerVolume == null)
				{
					// Container volume at 21 and the specimen volumes at 22 and 23 are three
					// independent NM objects.
					this.containerVolume = new NM();
					this.containerVolume.Sequence = 21;
					this.containerVolume.ParentSegment = this.Segment;
				}
				
				return (this.containerVolume);
			}
		}
		/// <summary>
		/// SAC-22: Available Specimen Volume (NM) 
		/// </summary>
		public NM AvailableSpecimenVolume_22
		{
			get
			{
				if (this.availableSpecimenVolume == null)
				{
					// No code compares the available volume at 22 with the initial volume at 23 or
					// the container volume at 21.
					this.availableSpecimenVolume = new NM();
					this.availableSpecimenVolume.Sequence = 22;
					this.availableSpecimenVolume.ParentSegment = this.Segment;
				}
				
				return (this.availableSpecimenVolume);
			}
		}
		/// <summary>
		/// SAC-23: Initial Specimen Volume (NM) 
		/// </summary>
		public NM InitialSpecimenVolume_23
		{
			get
			{
				if (this.initialSpecimenVolume == null)
				{
					this.initialSpecimenVolume = new NM();
					this.initialSpecimenVolume.Sequence = 23;
					this.initialSpecimenVolume.ParentSegment = this.Segment;
				}
				
				return (this.initialSpecimenVolume);
			}
		}
		/// <summary>
		/// SAC-24: Volume Units (CWE) 01919
		/// </summary>
		public CWE VolumeUnits_24
		{
			get
			{
				if (this.volumeUnits == null)
				{
					// Volume units at 24 follow the three volume fields; like the other units
					// fields, it is a standalone CWE.
					this.volumeUnits = new CWE();
					this.volumeUnits.Sequence = 24;
					this.volumeUnits.ParentSegment = this.Segment;
				}
				
				return (this.volumeUnits);
			}
		}
		/// <summary>
		/// SAC-25: Separator Type (CWE) 01918
		/// </summary>
		public CWE SeparatorType_25
		{
			get
			{
				if (this.separatorType == null)
				{
					// Separator type at 25 and cap type at 26 are separate CWE objects cached on
					// first read.
					this.separatorType = new CWE();
					this.separatorType.Sequence = 25;
					this.separatorType.ParentSegment = this.Segment;
				}
				
				return (this.separatorType);
			}
		}
		/// <summary>
		/// SAC-26: Cap Type (CWE) 01798
		/// </summary>
		public CWE CapType_26
		{
			get
			{
				if (this.capType == null)
				{
					this.capType = new CWE();
					this.capType.Sequence = 26;
					this.capType.ParentSegment = this.Segment;
				}
				
				return (this.capType);
			}
		}
		/// <summary>
		/// SAC-27: Additive (CWE) 02043
		/// </summary>
		public FieldNodeList<CWE> Additive_27
		{
			get
			{
				// Additive at 27 is a list built from the base Segment and position 27 in one
				// null-coalescing step.
				this.additive = this.additive ?? new FieldNodeList<CWE>(this.Segment, 27);
				return (this.additive);
			}
		}
		/// <summary>
		/// SAC-28: Specimen Component (CWE) 01273
		/// </summary>
		public CWE SpecimenComponent_28
		{
			get
			{
				if (this.specimenComponent == null)
				{
					// The getter creates the specimen component CWE with Sequence 28 and attaches
					// the base Segment.
					this.specimenComponent = new CWE();
					this.specimenComponent.Sequence = 28;
					this.specimenComponent.ParentSegment = this.Segment;
				}
				
				return (this.specimenComponent);
			}
		}
		/// <summary>
		/// SAC-29: Dilution Factor (SN) 01274
		/// </summary>
		public SN DilutionFactor_29
		{
			get
			{
				if (this.dilutionFactor == null)
				{
					// Dilution factor at 29 is one of two SN fields; the other is temperature at
					// 31.
					this.dilutionFactor = new SN();
					this.dilutionFactor.Sequence = 29;
					this.dilutionFactor.ParentSegment = this.Segment;
				}
				
				return (this.dilutionFactor);
			}
		}
		/// <summary>
		/// SAC-30: Treatment (CWE) 00373
		/// </summary>
		public CWE Treatment_30
		{
			get
			{
				if (this.treatment == null)
				{
					// Treatment at 30 is a CWE cached on first read like the other single fields.
					this.treatment = new CWE();
					this.treatment.Sequence = 30;
					this.treatment.ParentSegment = this.Segment;
				}
				
				return (this.treatment);
			}
		}
		/// <summary>
		/// SAC-31: Temperature (SN) 01275
		/// </summary>
		public SN Temperature_31
		{
			get
			{
				if (this.temperature == null)
				{
					// Temperature at 31 uses SN rather than NM, the same type as the dilution
					// factor at 29.
					this.temperature = new SN();
					this.temperature.Sequence = 31;
					this.temperature.ParentSegment = this.Segment;
				}
				
				return (this.temperature);
			}
		}
		/// <summary>
		/// SAC-32: Hemolysis Index (NM) 01276
		/// </summary>
		public NM HemolysisIndex_32
		{
			get
			{
				if (this.hemolysisIndex == null)
				{
					// Positions 32 to 39 form four NM index and CWE units pairs by name
					// (hemolysis, lipemia, icterus, fibrin); each object is created independently.
					this.hemolysisIndex = new NM();
					this.hemolysisIndex.Sequence = 32;
					this.hemolysisIndex.ParentSegment = this.Segment;
				}
				
				return (this.hemolysisIndex);
			}
		}
		/// <summary>
		/// SAC-33: Hemolysis Index Units (CWE) 01277
		/// </summary>
		public CWE HemolysisIndexUnits_33
		{
			get
			{
				if (this.hemolysisIndexUnits == null)
				{
					// Nothing copies or derives these units from the index at 32.
					this.hemolysisIndexUnits = new CWE();
					this.hemolysisIndexUnits.Sequence = 33;
					this.hemolysisIndexUnits.ParentSegment = this.Segment;
				}
				
				return (this.hemolysisIndexUnits);
			}
		}
		/// <summary>
		/// SAC-34: Lipemia Index (NM) 01278
		/// </summary>
		public NM LipemiaIndex_34
		{
			get
			{
				if (this.lipemiaIndex == null)
				{
					// Lipemia index at 34 follows the same NM pattern as the hemolysis index at
					// 32.
					this.lipemiaIndex = new NM();
					this.lipemiaIndex.Sequence = 34;
					this.lipemiaIndex.ParentSegment = this.Segment;
				}
				
				return (this.lipemiaIndex);
			}
		}
		/// <summary>
		/// SAC-35: Lipemia Index Units (CWE) 01279
		/// </summary>
		public CWE LipemiaIndexUnits_35
		{
			get
			{
				if (this.lipemiaIndexUnits == null)
				{
					this.lipemiaIndexUnits = new CWE();
					this.lipemiaIndexUnits.Sequence = 35;
					this.lipemiaIndexUnits.ParentSegment = this.Segment;
				}
				
				return (this.lipemiaIndexUnits);
			}
		}
		/// <summary>
		/// SAC-36: Icterus Index (NM) 01280
		/// </summary>
		public NM IcterusIndex_36
		{
			get
			{
				if (this.icterusIndex == null)
				{
					// Icterus index at 36 is an NM; its units CWE is at 37.
					this.icterusIndex = new NM();
					this.icterusIndex.Sequence = 36;
					this.icterusIndex.ParentSegment = this.Segment;
				}
				
				return (this.icterusIndex);
			}
		}
		/// <summary>
		/// SAC-37: Icterus Index Units (CWE) 01281
		/// </summary>
		public CWE IcterusIndexUnits_37
		{
			get
			{
				if (this.icterusIndexUnits == null)
				{
					this.icterusIndexUnits = new CWE();
					this.icterusIndexUnits.Sequence = 37;
					this.icterusIndexUnits.ParentSegment = this.Segment;
				}
				
				return (this.icterusIndexUnits);
			}
		}
		/// <summary>
		/// SAC-38: Fibrin Index (NM) 01282
		/// </summary>
		public NM FibrinIndex_38
		{
			get
			{
				if (this.fibrinIndex == null)
				{
					// Fibrin index at 38 is the last of the four NM index fields.
					this.fibrinIndex = new NM();
					this.fibrinIndex.Sequence = 38;
					this.fibrinIndex.ParentSegment = this.Segment;
				}
				
				return (this.fibrinIndex);
			}
		}
		/// <summary>
		/// SAC-39: Fibrin Index Units (CWE) 01283
		/// </summary>
		public CWE FibrinIndexUnits_39
		{
			get
			{
				if (this.fibrinIndexUnits == null)
				{
					// Sequence 39 closes the index and units pairs that start at 32.
					this.fibrinIndexUnits = new CWE();
					this.fibrinIndexUnits.Sequence = 39;
					this.fibrinIndexUnits.ParentSegment = this.Segment;
				}
				
				return (this.fibrinIndexUnits);
			}
		}
		/// <summary>
		/// SAC-40: System Induced Contaminants (CWE) 01284
		/// </summary>
		public FieldNodeList<CWE> SystemInducedContaminants_40
		{
			get
			{
				// Positions 40 and 41 are two separate CWE lists, each built from the base Segment
				// and its own position.
				this.systemInducedContaminants = this.systemInducedContaminants ?? new FieldNodeList<CWE>(this.Segment, 40);
				return (this.systemInducedContaminants);
			}
		}
		/// <summary>
		/// SAC-41: Drug Interference (CWE) 01285
		/// </summary>
		public FieldNodeList<CWE> DrugInterference_41
		{
			get
			{
				this.drugInterference = this.drugInterference ?? new FieldNodeList<CWE>(this.Segment, 41);
				return (this.drugInterference);
			}
		}
		/// <summary>
		/// SAC-42: Artificial Blood (CWE) 01286
		/// </summary>
		public CWE ArtificialBlood_42
		{
			get
			{
				if (this.artificialBlood == null)
				{
					// Artificial blood at 42 is the only single CWE between the lists at 40, 41,
					// 43 and 44.
					this.artificialBlood = new CWE();
					this.artificialBlood.Sequence = 42;
					this.artificialBlood.ParentSegment = this.Segment;
				}
				
				return (this.artificialBlood);
			}
		}
		/// <summary>
		/// SAC-43: Special Handling Code (CWE) 01287
		/// </summary>
		public FieldNodeList<CWE> SpecialHandlingCode_43
		{
			get
			{
				// Special handling code at 43 is a CWE list created on first read and reused
				// afterwards.
				this.specialHandlingCode = this.specialHandlingCode ?? new FieldNodeList<CWE>(this.Segment, 43);
				return (this.specialHandlingCode);
			}
		}
		/// <summary>
		/// SAC-44: Other Environmental Factors (CWE) 01571
		/// </summary>
		public FieldNodeList<CWE> OtherEnvironmentalFactors_44
		{
			get
			{
				// Position 44 is the highest one this class exposes; no property covers a later
				// field.
				this.otherEnvironmentalFactors = this.otherEnvironmentalFactors ?? new FieldNodeList<CWE>(this.Segment, 44);
				return (this.otherEnvironmentalFactors);
			}
		}
		#endregion
	}
}
