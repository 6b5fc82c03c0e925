namespace Alrora.Core.HL7
{
	/// <summary>
	/// Represents an HL7 NPU message segment.
	/// </summary>
	public class NPU : BaseSegment
	{
	/// <summary>
	/// NPU holds two fields, each created and cached on first read.
	/// </summary>
	private PL bedLocation;
	private IS bedStatus;

		/// <summary>
		/// Creates new NPU with default values.
		/// </summary>
		public NPU() : base("NPU") 
		{
		}

		/// <summary>
		/// NPU-1: Bed Location - PL (Person Location).
		/// </summary>
		public PL BedLocation_01 {
			get{
				NPU thisNPU=this;
				PL retVal=bedLocation;
				if(retVal==null) {
					retVal=new PL();
					// Bed location is a PL bound to position 1.
					retVal.FieldIndex=1;
					retVal.ParentSegment=Segment;
					bedLocation=retVal;
				}
				PL ret_b = retVal;
				thisNPU.bedLocation=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NPU-2: Bed Status - IS (Coded Values For HL7 Tables).
		/// </summary>
		public IS BedStatus_02 {
			get{
				NPU thisNPU=this;
				IS retVal=bedStatus;
				if(retVal==null) {
					retVal=new IS();
					retVal.FieldIndex=2;
					retVal.ParentSegment=Segment;
					bedStatus=retVal;
				}
				IS ret_b = retVal;
				thisNPU.bedStatus=retVal;


				return ret_b; 
			}
		}
	}
}
