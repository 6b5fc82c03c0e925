using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// Represents an HL7 NSC message segment.
	/// </summary>
	public class NSC : BaseSegment
	{
	/// <summary>
	/// NSC pairs current and new values: fields 2-5 hold the current ones and fields 6-9 hold the
	/// new ones.
	/// </summary>
	private IS applicationChangeType;
	private ST currentCpu;
	private ST currentFileserver;
	private HD currentApplication;
	private HD currentFacility;
	private ST newCpu;
	private ST newFileserver;
	private HD newApplication;
	private HD newFacility;

		/// <summary>
		/// Creates new NSC with default values.
		/// </summary>
		public NSC() : base("NSC") 
		{
		}

		/// <summary>
		/// NSC-1: Application Change Type - IS (Coded Values For HL7 Tables).
		/// </summary>
		public IS ApplicationChangeType_01 {
			get{
				NSC thisNSC=this;
				IS retVal=applicationChangeType;
				if(retVal==null) {
					retVal=new IS();
					// Field 1, the change type, is created on first read and bound at position 1.
					retVal.FieldIndex=1;
					retVal.ParentSegment=Segment;
					applicationChangeType=retVal;
				}
				IS ret_b = retVal;
				thisNSC.applicationChangeType=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NSC-2: Current CPU - ST (String Data).
		/// </summary>
		public ST CurrentCPU_02 {
			get{
				NSC thisNSC=this;
				ST retVal=currentCpu;
				if(retVal==null) {
					retVal=new ST();
					retVal.FieldIndex=2;
					retVal.ParentSegment=Segment;
					currentCpu=retVal;
				}
				ST ret_b = retVal;
				thisNSC.currentCpu=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NSC-3: Current Fileserver - ST (String Data).
		/// </summary>
		public ST CurrentFileserver_03 {
			get{
				NSC thisNSC=this;
				ST retVal=currentFileserver;
				if(retVal==null) {
					retVal=new ST();
					retVal.FieldIndex=3;
					retVal.ParentSegment=Segment;
					currentFileserver=retVal;
				}
				ST ret_b = retVal;
				thisNSC.currentFileserver=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NSC-4: Current Application - HD (Hierarchic Designator).
		/// </summary>
		public HD CurrentApplication_04 {
			get{
				NSC thisNSC=this;
				HD retVal=currentApplication;
				if(retVal==null) {
					retVal=new HD();
					// The current application is an HD at position 4; the new application uses the
					// same type at position 8.
					retVal.FieldIndex=4;
					retVal.ParentSegment=Segment;
					currentApplication=retVal;
				}
				HD ret_b = retVal;
				thisNSC.currentApplication=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NSC-5: Current Facility - HD (Hierarchic Designator).
		/// </summary>
		public HD CurrentFacility_05 {
			get{
				NSC thisNSC=this;
				HD retVal=currentFacility;
				if(retVal==null) {
					retVal=new HD();
					retVal.FieldIndex=5;
					// The current facility is at position 5; its counterpart, the new facility, is
					// at position 9.
					retVal.ParentSegment=Segment;
					currentFacility=retVal;
				}
				HD ret_b = retVal;
				thisNSC.currentFacility=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NSC-6: New CPU - ST (String Data).
		/// </summary>
		public ST NewCPU_06 {
			get{
				NSC thisNSC=this;
				ST retVal=newCpu;
				if(retVal==null) {
					retVal=new ST();
					// Position 6 starts the new values; swapping the index with 2 would exchange
					// current and new CPU.
					retVal.FieldIndex=6;
					retVal.ParentSegment=Segment;
					newCpu=retVal;
				}
				ST ret_b = retVal;
				thisNSC.newCpu=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NSC-7: New Fileserver - ST (String Data).
		/// </summary>
		public ST NewFileserver_07 {
			get{
				NSC thisNSC=this;
				ST retVal=newFileserver;
				if(retVal==null) {
					retVal=new ST();
					retVal.FieldIndex=7;
					retVal.ParentSegment=Segment;
					newFileserver=retVal;
				}
				ST ret_b = retVal;
				thisNSC.newFileserver=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NSC-8: New Application - HD (Hierarchic Designator).
		/// </summary>
		public HD NewApplication_08 {
			get{
				NSC thisNSC=this;
				HD retVal=newApplication;
				if(retVal==null) {
					retVal=new HD();
					retVal.FieldIndex=8;
					retVal.ParentSegment=Segment;
					newApplication=retVal;
				}
				HD ret_b = retVal;
				thisNSC.newApplication=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NSC-9: New Facility - HD (Hierarchic Designator).
		/// </summary>
		public HD NewFacility_09 {
			get{
				NSC thisNSC=this;
				HD retVal=newFacility;
				if(retVal==null) {
					retVal=new HD();
					retVal.FieldIndex=9;
					retVal.ParentSegment=Segment;
					newFacility=retVal;
				}
				HD ret_b = retVal;
				thisNSC.newFacility=retVal;


				return ret_b; 
			}
		}
	}
}
