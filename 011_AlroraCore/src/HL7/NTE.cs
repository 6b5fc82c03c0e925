using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// Represents an HL7 NTE message segment.
	/// </summary>
	public class NTE : BaseSegment
	{
	/// <summary>
	/// NTE mixes single fields with one repeating field, the comment at position 3.
	/// </summary>
	private SI setId;
	private ID sourceOfComment;
	private FieldNodeList<FT> comment;
	private CWE commentType;
	private XCN enteredBy;
	private DTM enteredDateTime;
	private DTM effectiveStartDate;
	private DTM expirationDate;

		/// <summary>
		/// Creates new NTE with default values.
		/// </summary>
		public NTE() : base("NTE") 
		{
		}

		/// <summary>
		/// NTE-1: Set ID - NTE - SI (Sequence ID).
		/// </summary>
		public SI SetID_NTE_01 {
			get{
				NTE thisNTE=this;
				SI retVal=setId;
				if(retVal==null) {
					retVal=new SI();
					// The set ID is an SI at position 1, created and cached on first read.
					retVal.FieldIndex=1;
					retVal.ParentSegment=Segment;
					setId=retVal;
				}
				SI ret_b = retVal;
				thisNTE.setId=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NTE-2: Source of Comment - ID (ID).
		/// </summary>
		public ID SourceOfComment_02 {
			get{
				NTE thisNTE=this;
				ID retVal=sourceOfComment;
				if(retVal==null) {
					retVal=new ID();
					retVal.FieldIndex=2;
					retVal.ParentSegment=Segment;
					sourceOfComment=retVal;
				}
				ID ret_b = retVal;
				thisNTE.sourceOfComment=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NTE-3: Comment (optional repeating).
		/// </summary>
		public FieldNodeList<FT> Comment_03 {
			get {
				NTE thisNTE=this;
				FieldNodeList<FT> retVal=comment;
				if(retVal == null) {
					// Comment text repeats, so a FieldNodeList<FT> is bound to position 3.
					retVal=new FieldNodeList<FT>(Segment,3);
					comment=retVal;
				}
				FieldNodeList<FT> ret_b=retVal;
				thisNTE.comment=retVal;
				return ret_b;
			}
		}
		/// <summary>
		/// NTE-4: Comment Type - CWE (Coded with Exceptions).
		/// </summary>
		public CWE CommentType_04 {
			get{
				NTE thisNTE=this;
				CWE retVal=commentType;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=4;
					retVal.ParentSegment=Segment;
					commentType=retVal;
				}
				CWE ret_b = retVal;
				thisNTE.commentType=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NTE-5: Entered By - XCN (Extended Composite ID Number and Name for Persons).
		/// </summary>
		public XCN EnteredBy_05 {
			get{
				NTE thisNTE=this;
				XCN retVal=enteredBy;
				if(retVal==null) {
					retVal=new XCN();
					// Entered by is an XCN bound at position 5.
					retVal.FieldIndex=5;
					retVal.ParentSegment=Segment;
					enteredBy=retVal;
				}
				XCN ret_b = retVal;
				thisNTE.enteredBy=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NTE-6: Entered Date/Time - DTM (Date Time).
		/// </summary>
		public DTM EnteredDateTime_06 {
			get{
				NTE thisNTE=this;
				DTM retVal=enteredDateTime;
				if(retVal==null) {
					retVal=new DTM();
					retVal.FieldIndex=6;
					retVal.ParentSegment=Segment;
					enteredDateTime=retVal;
				}
				DTM ret_b = retVal;
				thisNTE.enteredDateTime=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NTE-7: Effective Start Date - DTM (Date Time).
		/// </summary>
		public DTM EffectiveStartDate_07 {
			get{
				NTE thisNTE=this;
				DTM retVal=effectiveStartDate;
				if(retVal==null) {
					retVal=new DTM();
					// Fields 6-8 are all DTM; positions 6, 7 and 8 keep entered, effective start
					// and expiration dates apart.
					retVal.FieldIndex=7;
					retVal.ParentSegment=Segment;
					effectiveStartDate=retVal;
				}
				DTM ret_b = retVal;
				thisNTE.effectiveStartDate=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NTE-8: Expiration Date - DTM (Date Time).
		/// </summary>
		public DTM ExpirationDate_08 {
			get{
				NTE thisNTE=this;
				DTM retVal=expirationDate;
				if(retVal==null) {
					retVal=new DTM();
					retVal.FieldIndex=8;
					retVal.ParentSegment=Segment;
					expirationDate=retVal;
				}
				DTM ret_b = retVal;
				thisNTE.expirationDate=retVal;


				return ret_b; 
			}
		}
	}
}
