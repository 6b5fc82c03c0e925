using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// Represents an HL7 ODS message segment.
	/// </summary>
	public class ODS : BaseSegment
	{
	/// <summary>
	/// ODS has one single field (1) and three repeating lists (2-4).
	/// </summary>
	private ID type;
	private FieldNodeList<CWE> servicePeriod;
	private FieldNodeList<CWE> dietSupplementOrPreferenceCode;
	private FieldNodeList<ST> textInstruction;

		/// <summary>
		/// Creates new ODS with default values.
		/// </summary>
		public ODS() : base("ODS") 
		{
		}

		/// <summary>
		/// ODS-1: Type - ID (ID).
		/// </summary>
		public ID Type_01 {
			get{
				ODS thisODS=this;
				ID retVal=type;
				if(retVal==null) {
					retVal=new ID();
					retVal.FieldIndex=1;
					retVal.ParentSegment=Segment;
					type=retVal;
				}
				ID ret_b = retVal;
				thisODS.type=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// ODS-2: Service Period (optional repeating) -- CWE (Coded with Exceptions).
		/// </summary>
		public FieldNodeList<CWE> ServicePeriod_02 {
			get {
				ODS thisODS=this;
				FieldNodeList<CWE> retVal=servicePeriod;
				if(retVal == null) {
					// Service period and diet code are both FieldNodeList<CWE>, separated only by
					// positions 2 and 3.
					retVal=new FieldNodeList<CWE>(Segment,2);
					servicePeriod=retVal;
				}
				FieldNodeList<CWE> ret_b=retVal;
				thisODS.servicePeriod=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// ODS-3: Diet, Supplement, or Preference Code (optional repeating) -- CWE (Coded with Exceptions).
		/// </summary>
		public FieldNodeList<CWE> DietSupplementOrPreferenceCode_03 {
			get {
				ODS thisODS=this;
				FieldNodeList<CWE> retVal=dietSupplementOrPreferenceCode;
				if(retVal == null) {
					retVal=new FieldNodeList<CWE>(Segment,3);
					dietSupplementOrPreferenceCode=retVal;
				}
				FieldNodeList<CWE> ret_b=retVal;
				thisODS.dietSupplementOrPreferenceCode=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// ODS-4: Text Instruction (optional repeating).
		/// </summary>
		public FieldNodeList<ST> TextInstruction_04 {
			get {
				ODS thisODS=this;
				FieldNodeList<ST> retVal=textInstruction;
				if(retVal == null) {
					// The ODS text instruction repeats as a list of ST, while the same field in
					// ODT is a single ST.
					retVal=new FieldNodeList<ST>(Segment,4);
					textInstruction=retVal;
				}
				FieldNodeList<ST> ret_b=retVal;
				thisODS.textInstruction=retVal;
				return ret_b;
			}
		}
	}
}
