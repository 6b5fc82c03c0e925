/*
 * Defines the five fields of the DMI segment, which its header marks deprecated, as lazily created
 * accessors on BaseSegment. Each getter builds its node with the matching Position and the
 * inherited Segment on first read, then returns the cached node. All five fields are
 * single-valued, so no FieldNodeList is used.
 */
using System;
using System.Xml.Serialization;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 Version 2.6.
    /// Chapter: 6 - Patient Administration
    /// Section: 9 - DMI - Deprecated; see chapter 8
    /// </summary>
    public class DMI : BaseSegment
    {
        #region 1 - DiagnosticRelatedGroup - CNE - R0001

        private CNE _diagnosticRelatedGroup01;

        /// <summary>
        /// Diagnostic Related Group.
        /// </summary>
        public CNE DiagnosticRelatedGroup_01
        {
            get => _diagnosticRelatedGroup01 ?? (_diagnosticRelatedGroup01 = new CNE { Position = 1, Segment = Segment });
        }

        #endregion

        #region 2 - MajorDiagnosticCategory - CNE - O0002

        private CNE _majorDiagnosticCategory02;

        /// <summary>
        /// Major Diagnostic Category.
        /// </summary>
        public CNE MajorDiagnosticCategory_02
        {
            get => _majorDiagnosticCategory02 ?? (_majorDiagnosticCategory02 = new CNE { Position = 2, Segment = Segment });
        }

        #endregion

        #region 3 - LowerAndUpperTrimPoints - NR - O0003

        private NR _lowerAndUpperTrimPoints03;

        /// <summary>
        /// Lower and upper trim points.
        /// </summary>
        public NR LowerAndUpperTrimPoints_03
        {
            // Both trim points share the one field at position 3 and are held by a single NR node,
            // not two separate numeric nodes.
            get => _lowerAndUpperTrimPoints03 ?? (_lowerAndUpperTrimPoints03 = new NR { Position = 3, Segment = Segment });
        }

        #endregion

        #region 4 - AverageLengthOfStay - NM - O0004

        private NM _averageLengthOfStay04;

        /// <summary>
        /// Average Length of Stay.
        /// </summary>
        public NM AverageLengthOfStay_04
        {
            get => _averageLengthOfStay04 ?? (_averageLengthOfStay04 = new NM { Position = 4, Segment = Segment });
        }

        #endregion

        #region 5 - RelativeWeight - NM - O0005

        private NM _relativeWeight05;

        /// <summary>
        /// Relative Weight.
        /// </summary>
        public NM RelativeWeight_05
        {
            // Average length of stay and relative weight are separate NM nodes at positions 4 and
            // 5. Each is built only when its own getter is read, so reading one does not create
            // the other.
            get => _relativeWeight05 ?? (_relativeWeight05 = new NM { Position = 5, Segment = Segment });
        }

        #endregion

        /// <summary>
        /// Passes "DMI" to BaseSegment, matching the identifier in the class header. No field nodes
        /// are created here.
        /// </summary>
        public DMI() : base("DMI")
        {
            
        }
    }
}
