/*
 * Maps the five EQU fields to cached properties, each created on first read with its position and
 * this segment. Positions 3 to 5 are all CWE.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  EQU message segment
	/// </summary>
	public class EQU : BaseSegment
	{
        private EI equipmentInstanceIdentifier;
        public EI EquipmentInstanceIdentifier_01 => equipmentInstanceIdentifier ?? (equipmentInstanceIdentifier = new EI { Position = 1, Segment = Segment });
        private DTM eventDateTime;
        public DTM EventDateTime_02 => eventDateTime ?? (eventDateTime = new DTM { Position = 2, Segment = Segment });
        private CWE equipmentState;
        /// <summary>
        /// CWE at 3, 4 and 5 each have their own backing field. Reading one never creates or
        /// returns the others.
        /// </summary>
        public CWE EquipmentState_03 => equipmentState ?? (equipmentState = new CWE { Position = 3, Segment = Segment });
        private CWE localRemoteControlState;
        public CWE LocalRemoteControlState_04 => localRemoteControlState ?? (localRemoteControlState = new CWE { Position = 4, Segment = Segment });
        private CWE alertLevel;
        public CWE AlertLevel_05 => alertLevel ?? (alertLevel = new CWE { Position = 5, Segment = Segment });

	    public EQU() : base("EQU")
	    {
	    }


	}

}
