namespace Alrora.Core.HL7
{
    /// <summary>
    /// Typed view over one RXC segment, with the same lazy, cached binding as the other segments:
    /// each wrapper is created on first read and bound to a fixed 1-based position after the "RXC"
    /// identifier.
    /// </summary>
    public class RXC : BaseSegment
    {
        public RXC() : base("RXC") { }
    
        /// <summary>
        /// This field holds an ID code and is created on first read like the others; nothing here
        /// checks its value.
        /// </summary>
        private ID rXComponentType_01;
        /// <summary>
        /// RX Component Type (RXC.1) 
        /// </summary>
        public ID RXComponentType_01 => rXComponentType_01 ?? (rXComponentType_01 = new ID { FieldIndex = 1, Segment = Segment });
    
        private CWE componentCode_02;
        /// <summary>
        /// Component Code (RXC.2) 
        /// </summary>
        public CWE ComponentCode_02 => componentCode_02 ?? (componentCode_02 = new CWE { FieldIndex = 2, Segment = Segment });
    
        private NM componentAmount_03;
        /// <summary>
        /// Component Amount (RXC.3) 
        /// </summary>
        public NM ComponentAmount_03 => componentAmount_03 ?? (componentAmount_03 = new NM { FieldIndex = 3, Segment = Segment });
    
        private CWE componentUnits_04;
        /// <summary>
        /// Component Units (RXC.4) 
        /// </summary>
        public CWE ComponentUnits_04 => componentUnits_04 ?? (componentUnits_04 = new CWE { FieldIndex = 4, Segment = Segment });
    
        private NM componentStrength_05;
        /// <summary>
        /// Component Strength (RXC.5) 
        /// </summary>
        public NM ComponentStrength_05 => componentStrength_05 ?? (componentStrength_05 = new NM { FieldIndex = 5, Segment = Segment });
    
        private CWE componentStrengthUnits_06;
        /// <summary>
        /// Component Strength Units (RXC.6) 
        /// </summary>
        public CWE ComponentStrengthUnits_06 => componentStrengthUnits_06 ?? (componentStrengthUnits_06 = new CWE { FieldIndex = 6, Segment = Segment });
    
        /// <summary>
        /// The only repeating field in this segment, so it is the only one exposed as a
        /// FieldNodeList and built through its constructor.
        /// </summary>
        private FieldNodeList<CWE> supplementaryCode_07;
        /// <summary>
        /// Supplementary Code (RXC.7) 
        /// </summary>
        public FieldNodeList<CWE> SupplementaryCode_07 => supplementaryCode_07 ?? (supplementaryCode_07 = new FieldNodeList<CWE>(Segment, 7));
    
        /// <summary>
        /// The amount, strength and volume fields are each an NM paired with a CWE unit at the next
        /// position (3/4, 5/6, 8/9); keep the pairs adjacent if the indexes change.
        /// </summary>
        private NM componentDrugStrengthVolume_08;
        /// <summary>
        /// Component Drug Strength Volume (RXC.8) 
        /// </summary>
        public NM ComponentDrugStrengthVolume_08 => componentDrugStrengthVolume_08 ?? (componentDrugStrengthVolume_08 = new NM { FieldIndex = 8, Segment = Segment });
    
        private CWE componentDrugStrengthVolumeUnits_09;
        /// <summary>
        /// Component Drug Strength Volume Units (RXC.9) 
        /// </summary>
        public CWE ComponentDrugStrengthVolumeUnits_09 => componentDrugStrengthVolumeUnits_09 ?? (componentDrugStrengthVolumeUnits_09 = new CWE { FieldIndex = 9, Segment = Segment });
    }
}
