/*
 * Maps the eight fields of an HL7 v2.6 DB1 disability segment to typed accessors on BaseSegment.
 * Each accessor builds its field object on first read and gives it its 1-based field position and
 * the inherited Segment value. Every later read returns that same cached object. Field 3 can
 * repeat, so it is wrapped in a FieldNodeList; the other seven each get one typed node. A field
 * that is never read never gets an object.
 */
using System;
using System.Xml.Serialization;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 Version 2.6.
    /// Chapter: 2 - Control
    /// Section: 6 - DB1 - disability
    /// </summary>
    public class DB1 : BaseSegment
    {
        #region 1 - SetID_DB1 - SI - R0001

        /// <summary>
        /// Null until SetID_DB1_01 is first read; after that it holds the one SI instance the
        /// getter hands out.
        /// </summary>
        private SI _setIDDB101;

        /// <summary>
        /// Set ID - DB1.
        /// </summary>
        public SI SetID_DB1_01
        {
            // If the node is already cached, ?? returns it. Otherwise the assignment in
            // parentheses creates the node, stores it and yields it. Both the first and every
            // later read therefore get the same object, bound to position 1 and to the Segment
            // value current at that first read.
            get => _setIDDB101 ?? (_setIDDB101 = new SI { Position = 1, Segment = Segment });
        }

        #endregion

        #region 2 - DisabledPersonCode - IS - O0002

        private IS _disabledPersonCode02;

        /// <summary>
        /// Disabled Person Code.
        /// </summary>
        public IS DisabledPersonCode_02
        {
            get => _disabledPersonCode02 ?? (_disabledPersonCode02 = new IS { Position = 2, Segment = Segment });
        }

        #endregion

        #region 3 - DisabledPersonIdentifier - CX - R0003

        private FieldNodeList<CX> _disabledPersonIdentifier03;

        /// <summary>
        /// Disabled Person Identifier.
        /// </summary>
        public FieldNodeList<CX> DisabledPersonIdentifier_03
        {
            // This field can repeat, so the list gets the segment and position 3 through its
            // constructor rather than property setters. It is cached after the first read just
            // like the single-valued nodes.
            get => _disabledPersonIdentifier03 ?? (_disabledPersonIdentifier03 = new FieldNodeList<CX>(Segment, 3));
        }

        #endregion

        #region 4 - DisabilityIndicator - ID - O0004

        private ID _disabilityIndicator04;

        /// <summary>
        /// Disability Indicator.
        /// </summary>
        public ID DisabilityIndicator_04
        {
            get => _disabilityIndicator04 ?? (_disabilityIndicator04 = new ID { Position = 4, Segment = Segment });
        }

        #endregion

        #region 5 - DisabilityStartDate - DT - O0005

        private DT _disabilityStartDate05;

        /// <summary>
        /// Disability Start Date.
        /// </summary>
        public DT DisabilityStartDate_05
        {
            get => _disabilityStartDate05 ?? (_disabilityStartDate05 = new DT { Position = 5, Segment = Segment });
        }

        #endregion

        #region 6 - DisabilityEndDate - DT - O0006

        private DT _disabilityEndDate06;

        /// <summary>
        /// Disability End Date.
        /// </summary>
        public DT DisabilityEndDate_06
        {
            get => _disabilityEndDate06 ?? (_disabilityEndDate06 = new DT { Position = 6, Segment = Segment });
        }

        #endregion

        #region 7 - DisabilityReturnToWorkDate - DT - O0007

        private DT _disabilityReturnToWorkDate07;

        /// <summary>
        /// Disability Return to Work Date.
        /// </summary>
        public DT DisabilityReturnToWorkDate_07
        {
            get => _disabilityReturnToWorkDate07 ?? (_disabilityReturnToWorkDate07 = new DT { Position = 7, Segment = Segment });
        }

        #endregion

        #region 8 - DisabilityUnableToWorkDate - DT - O0008

        private DT _disabilityUnableToWorkDate08;

        /// <summary>
        /// Disability Unable to Work Date.
        /// </summary>
        public DT DisabilityUnableToWorkDate_08
        {
            get => _disabilityUnableToWorkDate08 ?? (_disabilityUnableToWorkDate08 = new DT { Position = 8, Segment = Segment });
        }

        #endregion

        /// <summary>
        /// Passes the DB1 identifier up to BaseSegment. No field nodes are created here; each one
        /// is built on demand by its getter.
        /// </summary>
        public DB1() : base("DB1")
        {

        }
    }
}
