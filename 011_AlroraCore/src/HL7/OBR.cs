/*
 * Models an HL7 OBR segment as typed accessors for its 50 numbered fields, plus navigation over
 * the owning message's segment list to find the segments grouped with this OBR. Each navigation
 * member finds this segment's position with IndexOf and then walks the shared Message.Segments
 * collection: forward for notes, OBX results and observation content, or backward for the
 * preceding ORC. Field accessors build a wrapper bound to Segment and a field number on first
 * read, then return that cached wrapper. Repeating fields get a FieldNodeList instead of a single
 * typed field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Alrora.Core.HL7;

namespace Alrora.Core.HL7
{
    public class OBR : BaseSegment
    {
        /// <summary>
        /// Backing caches for the field accessors below, one per OBR field, with the numeric suffix
        /// matching the field number. Each stays null until its property is first read.
        /// </summary>
        private SI _setID_OBR_01;
        private EI _placerOrderNumber_02;
        private EI _fillerOrderNumber_03;
        private CWE _universalServiceIdentifier_04;
        private ID _priority_05;
        private DTM _requestedDateTime_06;
        private DTM _observationDateTime_07;
        private DTM _observationEndDateTime_08;
        private CQ _collectionVolume_09;
        /// <summary>
        /// Fields typed FieldNodeList hold repeating fields. They are built from Segment and the
        /// field number, not with FieldIndex and ParentSegment.
        /// </summary>
        private FieldNodeList<XCN> _collectorIdentifier_10;
        private ID _specimenActionCode_11;
        private CWE _dangerCode_12;
        private ST _relevantClinicalInformation_13;
        private DTM _specimenReceivedDateTime_14;
        private SPS _specimenSource_15;
        private FieldNodeList<XCN> _orderingProvider_16;
        private FieldNodeList<XTN> _orderCallbackPhoneNumber_17;
        private ST _placerField1_18;
        private ST _placerField2_19;
        private ST _fillerField1_20;
        private ST _fillerField2_21;
        private DTM _resultsRptStatusChng_DateTime_22;
        private MOC _chargeToPractice_23;
        private ID _diagnosticServSectID_24;
        private ID _resultStatus_25;
        private PRL _parentResult_26;
        private FieldNodeList<TQ> _quantityTiming_27;
        private FieldNodeList<XCN> _resultCopiesTo_28;
        private EIP _parent_29;
        private ID _transportationMode_30;
        private FieldNodeList<CWE> _reasonForStudy_31;
        private NDL _principalResultInterpreter_32;
        private FieldNodeList<NDL> _assistantResultInterpreter_33;
        private FieldNodeList<NDL> _technician_34;
        private FieldNodeList<NDL> _transcriptionist_35;
        private DTM _scheduledDateTime_36;
        private NM _numberOfSampleContainers_37;
        private FieldNodeList<CWE> _transportLogisticsOfCollectedSample_38;
        private FieldNodeList<CWE> _collectorSComment_39;
        private CWE _transportArrangementResponsibility_40;
        private ID _transportArranged_41;
        private ID _escortRequired_42;
        private FieldNodeList<CWE> _plannedPatientTransportComment_43;
        private CNE _procedureCode_44;
        private FieldNodeList<CNE> _procedureCodeModifier_45;
        private FieldNodeList<CWE> _placerSupplementalServiceInformation_46;
        private FieldNodeList<CWE> _fillerSupplementalServiceInformation_47;
        private CWE _medicallyNecessaryDuplicateProcedureReason_48;
        private IS _resultHandling_49;
        private CWE _parentUniversalServiceIdentifier_50;

        /// <summary>
        /// Yields the NTE segments that directly follow this OBR. The walk is lazy, so it runs on
        /// each enumeration against the message's current segment list.
        /// </summary>
        public IEnumerable<NTE> NTEs
        {
            get
            {
                int curIndexInSegCollection = this.IndexOf(this);
                // An index of zero or less yields nothing, because the scan starts one past this
                // position.
                if (curIndexInSegCollection > 0)
                {
                    HL7SegmentCollection curMessageSegs = this.Segment.Message.Segments;
                    for (int ndx = curIndexInSegCollection + 1; ndx < curMessageSegs.Count; ndx++)
                    {
                        HL7Segment curSeg = curMessageSegs[ndx];
                        // Names are upper-cased first, so a segment named "nte" also counts as a
                        // note.
                        string segName = curSeg.SegmentName.ToUpperInvariant();
                        if (segName == "NTE")
                        {
                            yield return curSeg.Cast<NTE>();
                            continue;
                        }
                        // The first segment that is not an NTE ends the run. For OBR, NTE, OBX,
                        // NTE only the first NTE is returned, because the later note follows an
                        // OBX.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the OBX segments grouped under this OBR. Notes anywhere in the run are passed
        /// over, and other segments before the first OBX are skipped rather than ending the search.
        /// </summary>
        public IEnumerable<OBX> OBXs
        {
            get
            {
                int curIndexInSegCollection = this.IndexOf(this);
                if (curIndexInSegCollection > 0)
                {

                    // Tracks whether an OBX has been seen yet. Only after that does an unknown,
                    // non-Z segment end the scan.
                    bool hasOBX = false;
                    HL7SegmentCollection curMessageSegs = this.Segment.Message.Segments;
                    for (int ndx = curIndexInSegCollection + 1; ndx < curMessageSegs.Count; ndx++)
                    {
                        HL7Segment curSeg = curMessageSegs[ndx];
                        string segName = curSeg.SegmentName.ToUpperInvariant();
                        // A break inside the switch only leaves the switch. The break after it
                        // then ends the loop, so every case that does not continue stops the
                        // enumeration.
                        switch (segName)
                        {
                            case "NTE":
                                // We DO NOT stop on NTE, we continue...
                                continue;
                            case "OBR" :
                            case "ORC" :
                                // We WILL stop on OBR OR ORC...
                                break;
                            case "OBX":
                                hasOBX = true;
                                yield return curSeg.Cast<OBX>();
                                continue;
                            default:
                                // Before the first OBX, any other segment is stepped over; after
                                // it, only names starting with 'Z' are. For OBR, SPM, OBX, ZAB,
                                // OBX, PID the two OBX segments are yielded and PID stops the
                                // scan.
                                if (!hasOBX || segName[0] == 'Z')
                                {
                                    continue;
                                }
                                break;
                        }
                        // Reached from the OBR/ORC case and from the default case once an OBX has
                        // been seen with a non-Z segment.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the nearest ORC before this OBR, or null when there is none or this segment's
        /// index is not positive.
        /// </summary>
        public ORC ORC
        {
            get
            {
                int curIndexInSegCollection = this.IndexOf(this);
                int ndx = curIndexInSegCollection;
                if (ndx > 0)
                {
                    HL7SegmentCollection curMessageSegs = this.Segment.Message.Segments;
                    // The search runs from the previous segment down to index 1, so index 0 is
                    // never examined. No other segment stops it, so an ORC that comes before an
                    // earlier OBR is still found.
                    for (int ndx2 = ndx - 1; ndx2 > 0; ndx2--)
                    {
                        var curSeg = curMessageSegs[ndx2];
                        // Unlike the forward scans, this compares the name exactly as stored,
                        // without upper-casing it.
                        if (curSeg.SegmentName == "ORC")
                        {
                            return (curSeg.Cast<ORC>());
                        }
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Yields the raw segments making up this OBR's observation block, up to the next OBR or
        /// ORC. Other segments before the first OBX are included. NTEs before the first OBX are
        /// left out, since NTEs returns those.
        /// </summary>
        public IEnumerable<HL7Segment> GetObservationContent()
        {
            int curIndexInSegCollection = this.IndexOf(this);
            if (curIndexInSegCollection > 0)
            {
                HL7SegmentCollection curMessageSegs = this.Segment.Message.Segments;

                // Once true, NTEs are kept as notes on results, and any non-Z segment that is not
                // NTE or OBX ends the block.
                bool hasOBX = false;
                for (int ndx = curIndexInSegCollection + 1; ndx < curMessageSegs.Count; ndx++)
                {
                    HL7Segment curSeg = curMessageSegs[ndx];
                    string segName = curSeg.SegmentName.ToUpperInvariant();
                    switch (segName)
                    {
                        case "OBR" :
                        case "ORC":
                            // Terminate this sequence as it WILL be repeated by someone else...
                            yield break;
                        case "OBX" :
                            hasOBX = true;
                            break;
                        // For OBR, NTE, OBX, NTE the first note is skipped here, while the second
                        // is yielded along with the OBX.
                        case "NTE":
                            if (hasOBX)
                            {
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        default:
                            // Before any OBX, unknown segments fall through and are yielded;
                            // afterwards only Z-prefixed ones are. For OBR, SPM, OBX, ZAB, PID
                            // this yields SPM, OBX and ZAB, and stops at PID.
                            if (hasOBX)
                            {
                                if ((segName[0] != 'Z'))
                                {
                                    yield break;
                                }
                            }
                            break;
                    }
                    // Reached by every case that breaks out of the switch; cases that continue or
                    // yield break skip it.
                    yield return curSeg;
                }
            }
        }


        /// <summary>
        /// Passes the segment name "OBR" to BaseSegment.
        /// </summary>
        public OBR() : base("OBR") { }

        /// <summary>
        /// Single-valued accessors share one pattern: on first read they create the typed field
        /// with its number and the current Segment reference, store it, and hand back the same
        /// instance afterward.
        /// </summary>
        public SI SetID_OBR_01
        {
            get { return _setID_OBR_01 ?? (_setID_OBR_01 = new SI { FieldIndex = 1, ParentSegment = Segment }); }
        }

        public EI PlacerOrderNumber_02
        {
            get { return _placerOrderNumber_02 ?? (_placerOrderNumber_02 = new EI { FieldIndex = 2, ParentSegment = Segment }); }
        }

        public EI FillerOrderNumber_03
        {
            get { return _fillerOrderNumber_03 ?? (_fillerOrderNumber_03 = new EI { FieldIndex = 3, ParentSegment = Segment }); }
        }

        public CWE UniversalServiceIdentifier_04
        {
            get { return _universalServiceIdentifier_04 ?? (_universalServiceIdentifier_04 = new CWE { FieldIndex = 4, ParentSegment = Segment }); }
        }

        public ID Priority_05
        {
            get { return _priority_05 ?? (_priority_05 = new ID { FieldIndex = 5, ParentSegment = Segment }); }
        }

        public DTM RequestedDateTime_06
        {
            get { return _requestedDateTime_06 ?? (_requestedDateTime_06 = new DTM { FieldIndex = 6, ParentSegment = Segment }); }
        }

        public DTM ObservationDateTime_07
        {
            get { return _observationDateTime_07 ?? (_observationDateTime_07 = new DTM { FieldIndex = 7, ParentSegment = Segment }); }
        }

        public DTM ObservationEndDateTime_08
        {
            get { return _observationEndDateTime_08 ?? (_observationEndDateTime_08 = new DTM { FieldIndex = 8, ParentSegment = Segment }); }
        }

        public CQ CollectionVolume_09
        {
            get { return _collectionVolume_09 ?? (_collectionVolume_09 = new CQ { FieldIndex = 9, ParentSegment = Segment }); }
        }

        /// <summary>
        /// Repeating field: a FieldNodeList built over Segment for field 10 and cached like the
        /// single-valued fields.
        /// </summary>
        public FieldNodeList<XCN> CollectorIdentifier_10
        {
            get { return _collectorIdentifier_10 ?? (_collectorIdentifier_10 = new FieldNodeList<XCN>(Segment, 10)); }
        }

        public ID SpecimenActionCode_11
        {
            get { return _specimenActionCode_11 ?? (_specimenActionCode_11 = new ID { FieldIndex = 11, ParentSegment = Segment }); }
        }

        public CWE DangerCode_12
        {
            get { return _dangerCode_12 ?? (_dangerCode_12 = new CWE { FieldIndex = 12, ParentSegment = Segment }); }
        }

        public ST RelevantClinicalInformation_13
        {
            get { return _relevantClinicalInformation_13 ?? (_relevantClinicalInformation_13 = new ST { FieldIndex = 13, ParentSegment = Segment }); }
        }

        public DTM SpecimenReceivedDateTime_14
        {
            get { return _specimenReceivedDateTime_14 ?? (_specimenReceivedDateTime_14 = new DTM { FieldIndex = 14, ParentSegment = Segment }); }
        }

        public SPS SpecimenSource_15
        {
            get { return _specimenSource_15 ?? (_specimenSource_15 = new SPS { FieldIndex = 15, ParentSegment = Segment }); }
        }

        public FieldNodeList<XCN> OrderingProvider_16
        {
            get { return _orderingProvider_16 ?? (_orderingProvider_16 = new FieldNodeList<XCN>(Segment, 16)); }
        }

        public FieldNodeList<XTN> OrderCallbackPhoneNumber_17
        {
            get { return _orderCallbackPhoneNumber_17 ?? (_orderCallbackPhoneNumber_17 = new FieldNodeList<XTN>(Segment, 17)); }
        }

        public ST PlacerField1_18
        {
            get { return _placerField1_18 ?? (_placerField1_18 = new ST { FieldIndex = 18, ParentSegment = Segment }); }
        }

        public ST PlacerField2_19
        {
            get { return _placerField2_19 ?? (_placerField2_19 = new ST { FieldIndex = 19, ParentSegment = Segment }); }
        }

        public ST FillerField1_20
        {
            get { return _fillerField1_20 ?? (_fillerField1_20 = new ST { FieldIndex = 20, ParentSegment = Segment }); }
        }

        public ST FillerField2_21
        {
            get { return _fillerField2_21 ?? (_fillerField2_21 = new ST { FieldIndex = 21, ParentSegment = Segment }); }
        }

        public DTM ResultsRptStatusChng_DateTime_22
        {
            get { return _resultsRptStatusChng_DateTime_22 ?? (_resultsRptStatusChng_DateTime_22 = new DTM { FieldIndex = 22, ParentSegment = Segment }); }
        }

        public MOC ChargeToPractice_23
        {
            get { return _chargeToPractice_23 ?? (_chargeToPractice_23 = new MOC { FieldIndex = 23, ParentSegment = Segment }); }
        }

        public ID DiagnosticServSectID_24
        {
            get { return _diagnosticServSectID_24 ?? (_diagnosticServSectID_24 = new ID { FieldIndex = 24, ParentSegment = Segment }); }
        }

        public ID ResultStatus_25
        {
            get { return _resultStatus_25 ?? (_resultStatus_25 = new ID { FieldIndex = 25, ParentSegment = Segment }); }
        }

        public PRL ParentResult_26
        {
            get { return _parentResult_26 ?? (_parentResult_26 = new PRL { FieldIndex = 26, ParentSegment = Segment }); }
        }

        /// <summary>
        /// Field 27 repeats as a list of TQ values. It is stored separately from any timing data
        /// held elsewhere in the message.
        /// </summary>
        public FieldNodeList<TQ> QuantityTiming_27
        {
            get { return _quantityTiming_27 ?? (_quantityTiming_27 = new FieldNodeList<TQ>(Segment, 27)); }
        }

        public FieldNodeList<XCN> ResultCopiesTo_28
        {
            get { return _resultCopiesTo_28 ?? (_resultCopiesTo_28 = new FieldNodeList<XCN>(Segment, 28)); }
        }

        public EIP Parent_29
        {
            get { return _parent_29 ?? (_parent_29 = new EIP { FieldIndex = 29, ParentSegment = Segment }); }
        }

        public ID TransportationMode_30
        {
            get { return _transportationMode_30 ?? (_transportationMode_30 = new ID { FieldIndex = 30, ParentSegment = Segment }); }
        }

        public FieldNodeList<CWE> ReasonForStudy_31
        {
            get { return _reasonForStudy_31 ?? (_reasonForStudy_31 = new FieldNodeList<CWE>(Segment, 31)); }
        }

        /// <summary>
        /// Field 32 holds one NDL value, while fields 33 to 35 use the same type as repeating
        /// lists.
        /// </summary>
        public NDL PrincipalResultInterpreter_32
        {
            get { return _principalResultInterpreter_32 ?? (_principalResultInterpreter_32 = new NDL { FieldIndex = 32, ParentSegment = Segment }); }
        }

        public FieldNodeList<NDL> AssistantResultInterpreter_33
        {
            get { return _assistantResultInterpreter_33 ?? (_assistantResultInterpreter_33 = new FieldNodeList<NDL>(Segment, 33)); }
        }

        public FieldNodeList<NDL> Technician_34
        {
            get { return _technician_34 ?? (_technician_34 = new FieldNodeList<NDL>(Segment, 34)); }
        }

        public FieldNodeList<NDL> Transcriptionist_35
        {
            get { return _transcriptionist_35 ?? (_transcriptionist_35 = new FieldNodeList<NDL>(Segment, 35)); }
        }

        public DTM ScheduledDateTime_36
        {
            get { return _scheduledDateTime_36 ?? (_scheduledDateTime_36 = new DTM { FieldIndex = 36, ParentSegment = Segment }); }
        }

        /// <summary>
        /// Field 37 is exposed through NM; any numeric parsing is left to that type.
        /// </summary>
        public NM NumberOfSampleContainers_37
        {
            get { return _numberOfSampleContainers_37 ?? (_numberOfSampleContainers_37 = new NM { FieldIndex = 37, ParentSegment = Segment }); }
        }

        public FieldNodeList<CWE> TransportLogisticsOfCollectedSample_38
        {
            get { return _transportLogisticsOfCollectedSample_38 ?? (_transportLogisticsOfCollectedSample_38 = new FieldNodeList<CWE>(Segment, 38)); }
        }

        public FieldNodeList<CWE> CollectorSComment_39
        {
            get { return _collectorSComment_39 ?? (_collectorSComment_39 = new FieldNodeList<CWE>(Segment, 39)); }
        }

        public CWE TransportArrangementResponsibility_40
        {
            get { return _transportArrangementResponsibility_40 ?? (_transportArrangementResponsibility_40 = new CWE { FieldIndex = 40, ParentSegment = Segment }); }
        }

        public ID TransportArranged_41
        {
            get { return _transportArranged_41 ?? (_transportArranged_41 = new ID { FieldIndex = 41, ParentSegment = Segment }); }
        }

        public ID EscortRequired_42
        {
            get { return _escortRequired_42 ?? (_escortRequired_42 = new ID { FieldIndex = 42, ParentSegment = Segment }); }
        }

        public FieldNodeList<CWE> PlannedPatientTransportComment_43
        {
            get { return _plannedPatientTransportComment_43 ?? (_plannedPatientTransportComment_43 = new FieldNodeList<CWE>(Segment, 43)); }
        }

        public CNE ProcedureCode_44
        {
            get { return _procedureCode_44 ?? (_procedureCode_44 = new CNE { FieldIndex = 44, ParentSegment = Segment }); }
        }

        public FieldNodeList<CNE> ProcedureCodeModifier_45
        {
            get { return _procedureCodeModifier_45 ?? (_procedureCodeModifier_45 = new FieldNodeList<CNE>(Segment, 45)); }
        }

        public FieldNodeList<CWE> PlacerSupplementalServiceInformation_46
        {
            get { return _placerSupplementalServiceInformation_46 ?? (_placerSupplementalServiceInformation_46 = new FieldNodeList<CWE>(Segment, 46)); }
        }

        public FieldNodeList<CWE> FillerSupplementalServiceInformation_47
        {
            get { return _fillerSupplementalServiceInformation_47 ?? (_fillerSupplementalServiceInformation_47 = new FieldNodeList<CWE>(Segment, 47)); }
        }

        public CWE MedicallyNecessaryDuplicateProcedureReason_48
        {
            get { return _medicallyNecessaryDuplicateProcedureReason_48 ?? (_medicallyNecessaryDuplicateProcedureReason_48 = new CWE { FieldIndex = 48, ParentSegment = Segment }); }
        }

        public IS ResultHandling_49
        {
            get { return _resultHandling_49 ?? (_resultHandling_49 = new IS { FieldIndex = 49, ParentSegment = Segment }); }
        }

        public CWE ParentUniversalServiceIdentifier_50
        {
            // Field 50 is the last accessor. Its number has to match the field position in the
            // segment, like every FieldIndex above.
            get { return _parentUniversalServiceIdentifier_50 ?? (_parentUniversalServiceIdentifier_50 = new CWE { FieldIndex = 50, ParentSegment = Segment }); }
        }
    }
}
