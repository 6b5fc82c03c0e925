using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Timing/Resource Scheduling Filler Override Criteria
    /// </summary>
    public class APR : BaseSegment
    {
        /// <summary>
        /// "APR" must match this class. Most of its fields are repeating SCV lists.
        /// </summary>
        public APR() : base("APR") { }

        /// <summary>
        /// Field Number: 1
        /// Element Name: Time Selection Criteria
        /// Element Type: Multiple Element
        /// Data Type is SCV
        /// </summary>
        public FieldNodeList<SCV> TimeSelectionCriteria_01
        {
            get
            {
                // Each criteria list is a FieldNodeList of SCV bound to its own position: 1, 2, 3
                // or 5.
                return _timeSelectionCriteria_01 ?? (_timeSelectionCriteria_01 = new FieldNodeList<SCV>(Segment, 1));
            }
        }

        FieldNodeList<SCV> _timeSelectionCriteria_01;
        
        /// <summary>
        /// Field Number: 2
        /// Element Name: Resource Selection Criteria
        /// Element Type: Multiple Element
        /// Data Type is SCV
        /// </summary>
        public FieldNodeList<SCV> ResourceSelectionCriteria_02
        {
            get
            {
                return _resourceSelectionCriteria_02 ?? (_resourceSelectionCriteria_02 = new FieldNodeList<SCV>(Segment, 2));
            }
        }

        FieldNodeList<SCV> _resourceSelectionCriteria_02;
        
        /// <summary>
        /// Field Number: 3
        /// Element Name: Location Selection Criteria
        /// Element Type: Multiple Element
        /// Data Type is SCV
        /// </summary>
        public FieldNodeList<SCV> LocationSelectionCriteria_03
        {
            get
            {
                return _locationSelectionCriteria_03 ?? (_locationSelectionCriteria_03 = new FieldNodeList<SCV>(Segment, 3));
            }
        }

        FieldNodeList<SCV> _locationSelectionCriteria_03;
        
        /// <summary>
        /// Field Number: 4
        /// Element Name: Slot Spacing Criteria
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM SlotSpacingCriteria_04
        {
            get
            {
                // Field 4 is the single numeric field among the lists, so it uses NM rather than
                // FieldNodeList.
                return _slotSpacingCriteria_04 ?? (_slotSpacingCriteria_04 = new NM { Position = 4, Segment = Segment });
            }
        }

        NM _slotSpacingCriteria_04;
        
        /// <summary>
        /// Field Number: 5
        /// Element Name: Filler Override Criteria
        /// Element Type: Multiple Element
        /// Data Type is SCV
        /// </summary>
        public FieldNodeList<SCV> FillerOverrideCriteria_05
        {
            get
            {
                // The override criteria list is at 5, after the numeric spacing field at 4.
                return _fillerOverrideCriteria_05 ?? (_fillerOverrideCriteria_05 = new FieldNodeList<SCV>(Segment, 5));
            }
        }

        FieldNodeList<SCV> _fillerOverrideCriteria_05;
    }
}
