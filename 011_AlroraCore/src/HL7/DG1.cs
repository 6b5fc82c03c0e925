/*
 * Exposes the 21 fields of an HL7 v2.6 DG1 diagnosis segment as lazily created, typed accessors on
 * BaseSegment. Every getter follows one pattern. If its backing field is null, it builds the field
 * object with the matching 1-based Position and the inherited Segment, stores it and returns it,
 * so repeated reads share one instance. Field 16 is the only repeating field and uses
 * FieldNodeList. Fields 4 and 7 to 14 are tagged withdrawn in their regions, yet they keep live
 * accessors and older types such as CE, and reading them works exactly like reading current
 * fields.
 */
using System;
using System.Xml.Serialization;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 Version 2.6.
    /// Chapter: 6 - Patient Administration
    /// Section: 6 - DG1 - diagnosis
    /// </summary>
    public class DG1 : BaseSegment
    {
        #region 1 - SetID_DG1 - SI - R0001

        /// <summary>
        /// Backing store for field 1; it stays null until SetID_DG1_01 is read.
        /// </summary>
        private SI _setIDDG101;

        /// <summary>
        /// Set ID - DG1.
        /// </summary>
        public SI SetID_DG1_01
        {
            // Example: the first read of SetID_DG1_01 finds the backing field null, creates an SI
            // with Position 1, assigns it and returns it. A second read finds it non-null and
            // returns that same object without creating another.
            get => _setIDDG101 ?? (_setIDDG101 = new SI { Position = 1, Segment = Segment });
        }

        #endregion

        #region 2 - DiagnosisCodingMethod - ID - O0002 - Deprecated

        /// <summary>
        /// Field 2 keeps an accessor even though its region is tagged deprecated. The getter
        /// neither blocks nor warns when it is used.
        /// </summary>
        private ID _diagnosisCodingMethod02;

        /// <summary>
        /// Diagnosis Coding Method.
        /// </summary>
        public ID DiagnosisCodingMethod_02
        {
            get => _diagnosisCodingMethod02 ?? (_diagnosisCodingMethod02 = new ID { Position = 2, Segment = Segment });
        }

        #endregion

        #region 3 - DiagnosisCode_DG1 - CWE - O0003

        private CWE _diagnosisCode_DG103;

        /// <summary>
        /// Diagnosis Code - DG1.
        /// </summary>
        public CWE DiagnosisCode_DG1_03
        {
            // The diagnosis code is a CWE, while the withdrawn category, group and outlier type
            // fields below use CE. Callers must not assume one coded type across the whole
            // segment.
            get => _diagnosisCode_DG103 ?? (_diagnosisCode_DG103 = new CWE { Position = 3, Segment = Segment });
        }

        #endregion

        #region 4 - DiagnosisDescription - ST - X0004 - Withdrawn since V2.5

        /// <summary>
        /// Fields 4 and 7 through 14 are tagged withdrawn in their regions, but each is still built
        /// and cached the same way as a current field when its getter is read.
        /// </summary>
        private ST _diagnosisDescription04;

        /// <summary>
        /// Diagnosis Description.
        /// </summary>
        public ST DiagnosisDescription_04
        {
            get => _diagnosisDescription04 ?? (_diagnosisDescription04 = new ST { Position = 4, Segment = Segment });
        }

        #endregion

        #region 5 - DiagnosisDateTime - DTM - O0005

        private DTM _diagnosisDateTime05;

        /// <summary>
        /// Diagnosis Date/Time.
        /// </summary>
        public DTM DiagnosisDateTime_05
        {
            get => _diagnosisDateTime05 ?? (_diagnosisDateTime05 = new DTM { Position = 5, Segment = Segment });
        }

        #endregion

        #region 6 - DiagnosisType - IS - R0006

        private IS _diagnosisType06;

        /// <summary>
        /// Diagnosis Type.
        /// </summary>
        public IS DiagnosisType_06
        {
            get => _diagnosisType06 ?? (_diagnosisType06 = new IS { Position = 6, Segment = Segment });
        }

        #endregion

        #region 7 - MajorDiagnosticCategory - CE - X0007 - Withdrawn since V2.5

        private CE _majorDiagnosticCategory07;

        /// <summary>
        /// Major Diagnostic Category.
        /// </summary>
        public CE MajorDiagnosticCategory_07
        {
            get => _majorDiagnosticCategory07 ?? (_majorDiagnosticCategory07 = new CE { Position = 7, Segment = Segment });
        }

        #endregion

        #region 8 - DiagnosticRelatedGroup - CE - X0008 - Withdrawn since V2.5

        private CE _diagnosticRelatedGroup08;

        /// <summary>
        /// Diagnostic Related Group.
        /// </summary>
        public CE DiagnosticRelatedGroup_08
        {
            get => _diagnosticRelatedGroup08 ?? (_diagnosticRelatedGroup08 = new CE { Position = 8, Segment = Segment });
        }

        #endregion

        #region 9 - DRGApprovalIndicator - ID - X0009 - Withdrawn since V2.5

        private ID _dRGApprovalIndicator09;

        /// <summary>
        /// DRG Approval Indicator.
        /// </summary>
        public ID DRGApprovalIndicator_09
        {
            get => _dRGApprovalIndicator09 ?? (_dRGApprovalIndicator09 = new ID { Position = 9, Segment = Segment });
        }

        #endregion

        #region 10 - DRGGrouperReviewCode - IS - X0010 - Withdrawn since V2.5

        private IS _dRGGrouperReviewCode10;

        /// <summary>
        /// DRG Grouper Review Code.
        /// </summary>
        public IS DRGGrouperReviewCode_10
        {
            get => _dRGGrouperReviewCode10 ?? (_dRGGrouperReviewCode10 = new IS { Position = 10, Segment = Segment });
        }

        #endregion

        #region 11 - OutlierType - CE - X0011 - Withdrawn since V2.5

        private CE _outlierType11;

        /// <summary>
        /// Outlier Type.
        /// </summary>
        public CE OutlierType_11
        {
            get => _outlierType11 ?? (_outlierType11 = new CE { Position = 11, Segment = Segment });
        }

        #endregion

        #region 12 - OutlierDays - NM - X0012 - Withdrawn since V2.5

        private NM _outlierDays12;

        /// <summary>
        /// Outlier Days.
        /// </summary>
        public NM OutlierDays_12
        {
            // Like every other node, this NM is created only when OutlierDays_12 is read. Even
            // reading it just to look for a value allocates and caches the node.
            get => _outlierDays12 ?? (_outlierDays12 = new NM { Position = 12, Segment = Segment });
        }

        #endregion

        #region 13 - OutlierCost - CP - X0013 - Withdrawn since V2.5

        private CP _outlierCost13;

        /// <summary>
        /// Outlier Cost.
        /// </summary>
        public CP OutlierCost_13
        {
            get => _outlierCost13 ?? (_outlierCost13 = new CP { Position = 13, Segment = Segment });
        }

        #endregion

        #region 14 - GrouperVersionAndType - ST - X0014 - Withdrawn since V2.5

        private ST _grouperVersionAndType14;

        /// <summary>
        /// Grouper Version And Type.
        /// </summary>
        public ST GrouperVersionAndType_14
        {
            get => _grouperVersionAndType14 ?? (_grouperVersionAndType14 = new ST { Position = 14, Segment = Segment });
        }

        #endregion

        #region 15 - DiagnosisPriority - ID - O0015

        private ID _diagnosisPriority15;

        /// <summary>
        /// Diagnosis Priority.
        /// </summary>
        public ID DiagnosisPriority_15
        {
            // Current fields resume at position 15 after the withdrawn run of 7 to 14. When
            // editing, keep each Position value equal to the number in its region header, since
            // the getter is the only place that number is set.
            get => _diagnosisPriority15 ?? (_diagnosisPriority15 = new ID { Position = 15, Segment = Segment });
        }

        #endregion

        #region 16 - DiagnosingClinician - XCN - O0016

        /// <summary>
        /// The only repeating field in DG1, held as a FieldNodeList of XCN for position 16 rather
        /// than as a single node.
        /// </summary>
        private FieldNodeList<XCN> _diagnosingClinician16;

        /// <summary>
        /// Diagnosing Clinician.
        /// </summary>
        public FieldNodeList<XCN> DiagnosingClinician_16
        {
            // The list receives Segment and position 16 through its constructor instead of an
            // object initializer. It is cached after its first read just like the single-valued
            // nodes.
            get => _diagnosingClinician16 ?? (_diagnosingClinician16 = new FieldNodeList<XCN>(Segment, 16));
        }

        #endregion

        #region 17 - DiagnosisClassification - IS - O0017

        private IS _diagnosisClassification17;

        /// <summary>
        /// Diagnosis Classification.
        /// </summary>
        public IS DiagnosisClassification_17
        {
            get => _diagnosisClassification17 ?? (_diagnosisClassification17 = new IS { Position = 17, Segment = Segment });
        }

        #endregion

        #region 18 - ConfidentialIndicator - ID - O0018

        private ID _confidentialIndicator18;

        /// <summary>
        /// Confidential Indicator.
        /// </summary>
        public ID ConfidentialIndicator_18
        {
            get => _confidentialIndicator18 ?? (_confidentialIndicator18 = new ID { Position = 18, Segment = Segment });
        }

        #endregion

        #region 19 - AttestationDateTime - DTM - O0019

        private DTM _attestationDateTime19;

        /// <summary>
        /// Attestation Date/Time.
        /// </summary>
        public DTM AttestationDateTime_19
        {
            get => _attestationDateTime19 ?? (_attestationDateTime19 = new DTM { Position = 19, Segment = Segment });
        }

        #endregion

        #region 20 - DiagnosisIdentifier - EI - O0020

        private EI _diagnosisIdentifier20;

        /// <summary>
        /// Diagnosis Identifier.
        /// </summary>
        public EI DiagnosisIdentifier_20
        {
            get => _diagnosisIdentifier20 ?? (_diagnosisIdentifier20 = new EI { Position = 20, Segment = Segment });
        }

        #endregion

        #region 21 - DiagnosisActionCode - ID - O0021

        private ID _diagnosisActionCode21;

        /// <summary>
        /// Diagnosis Action Code.
        /// </summary>
        public ID DiagnosisActionCode_21
        {
            get => _diagnosisActionCode21 ?? (_diagnosisActionCode21 = new ID { Position = 21, Segment = Segment });
        }

        #endregion

        /// <summary>
        /// Hands the DG1 identifier to BaseSegment. No field nodes are allocated here; each appears
        /// only when its getter is first called.
        /// </summary>
        public DG1() : base("DG1")
        {
            
        }
    }
}
