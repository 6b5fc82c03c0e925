using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// Represents an HL7 ODT message segment.
	/// </summary>
	public class ODT : BaseSegment
	{
	/// <summary>
	/// ODT has two single fields and one repeating list, the service period at position 2.
	/// </summary>
	private CWE trayType;
	private FieldNodeList<CWE> servicePeriod;
	private ST textInstruction;

		/// <summary>
		/// Creates new ODT with default values.
		/// </summary>
		public ODT() : base("ODT") 
		{
		}

		/// <summary>
		/// ODT-1: Tray Type - CWE (Coded with Exceptions).
		/// </summary>
		public CWE TrayType_01 {
			get{
				ODT thisODT=this;
				CWE retVal=trayType;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=1;
					retVal.ParentSegment=Segment;
					trayType=retVal;
				}
				CWE ret_b = retVal;
				thisODT.trayType=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// ODT-2: Service Period (optional repeating) -- CWE (Coded with Exceptions).
		/// </summary>
		public FieldNodeList<CWE> ServicePeriod_02 {
			get {
				ODT thisODT=this;
				FieldNodeList<CWE> retVal=servicePeriod;
				if(retVal == null) {
					// The service period list is bound to position 2, the same position it has in
					// ODS.
					retVal=new FieldNodeList<CWE>(Segment,2);
					servicePeriod=retVal;
				}
				FieldNodeList<CWE> ret_b=retVal;
				thisODT.servicePeriod=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// ODT-3: Text Instruction - ST (String Data).
		/// </summary>
		public ST TextInstruction_03 {
			get{
				ODT thisODT=this;
				ST retVal=textInstruction;
				if(retVal==null) {
					retVal=new ST();
					// The text instruction here is a single ST at position 3, not a list.
					retVal.FieldIndex=3;
					retVal.ParentSegment=Segment;
					textInstruction=retVal;
				}
				ST ret_b = retVal;
				thisODT.textInstruction=retVal;


				return ret_b; 
			}
		}
	}
}
