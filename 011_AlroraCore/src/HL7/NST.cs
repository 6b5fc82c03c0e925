using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// Represents an HL7 NST message segment.
	/// </summary>
	public class NST : BaseSegment
	{
	/// <summary>
	/// NST fields 6-15 are all NM, so only the FieldIndex of each tells the counters apart.
	/// </summary>
	private ID statisticsAvailable;
	private ST sourceIdentifier;
	private ID sourceType;
	private DTM statisticsStart;
	private DTM statisticsEnd;
	private NM receiveCharacterCount;
	private NM sendCharacterCount;
	private NM messagesReceived;
	private NM messagesSent;
	private NM checksumErrorsReceived;
	private NM lengthErrorsReceived;
	private NM otherErrorsReceived;
	private NM connectTimeouts;
	private NM receiveTimeouts;
	private NM applicationControlLevelErrors;

		/// <summary>
		/// Creates new NST with default values.
		/// </summary>
		public NST() : base("NST") 
		{
		}

		/// <summary>
		/// NST-1: Statistics Available - ID (ID).
		/// </summary>
		public ID StatisticsAvailable_01 {
			get{
				NST thisNST=this;
				ID retVal=statisticsAvailable;
				if(retVal==null) {
					retVal=new ID();
					// Field 1, statistics available, is an ID created and bound on first read.
					retVal.FieldIndex=1;
					retVal.ParentSegment=Segment;
					statisticsAvailable=retVal;
				}
				ID ret_b = retVal;
				thisNST.statisticsAvailable=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-2: Source Identifier - ST (String Data).
		/// </summary>
		public ST SourceIdentifier_02 {
			get{
				NST thisNST=this;
				ST retVal=sourceIdentifier;
				if(retVal==null) {
					retVal=new ST();
					retVal.FieldIndex=2;
					retVal.ParentSegment=Segment;
					sourceIdentifier=retVal;
				}
				ST ret_b = retVal;
				thisNST.sourceIdentifier=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-3: Source Type - ID (ID).
		/// </summary>
		public ID SourceType_03 {
			get{
				NST thisNST=this;
				ID retVal=sourceType;
				if(retVal==null) {
					retVal=new ID();
					retVal.FieldIndex=3;
					retVal.ParentSegment=Segment;
					sourceType=retVal;
				}
				ID ret_b = retVal;
				thisNST.sourceType=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-4: Statistics Start - DTM (Date Time).
		/// </summary>
		public DTM StatisticsStart_04 {
			get{
				NST thisNST=this;
				DTM retVal=statisticsStart;
				if(retVal==null) {
					retVal=new DTM();
					retVal.FieldIndex=4;
					// Statistics start (4) and end (5) are both DTM and bound at consecutive
					// positions.
					retVal.ParentSegment=Segment;
					statisticsStart=retVal;
				}
				DTM ret_b = retVal;
				thisNST.statisticsStart=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-5: Statistics End - DTM (Date Time).
		/// </summary>
		public DTM StatisticsEnd_05 {
			get{
				NST thisNST=this;
				DTM retVal=statisticsEnd;
				if(retVal==null) {
					retVal=new DTM();
					retVal.FieldIndex=5;
					retVal.ParentSegment=Segment;
					statisticsEnd=retVal;
				}
				DTM ret_b = retVal;
				thisNST.statisticsEnd=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-6: Receive Character Count (max. 9 Digits) - NM (Numeric).
		/// </summary>
		public NM ReceiveCharacterCount_06 {
			get{
				NST thisNST=this;
				NM retVal=receiveCharacterCount;
				if(retVal==null) {
					retVal=new NM();
					// The receive character count is at position 6 and the send count at 7; the
					// summaries give up to 9 digits for each.
					retVal.FieldIndex=6;
					retVal.ParentSegment=Segment;
					receiveCharacterCount=retVal;
				}
				NM ret_b = retVal;
				thisNST.receiveCharacterCount=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-7: Send Character Count (max. 9 Digits) - NM (Numeric).
		/// </summary>
		public NM SendCharacterCount_07 {
			get{
				NST thisNST=this;
				NM retVal=sendCharacterCount;
				if(retVal==null) {
					retVal=new NM();
					retVal.FieldIndex=7;
					retVal.ParentSegment=Segment;
					sendCharacterCount=retVal;
				}
				NM ret_b = retVal;
				thisNST.sendCharacterCount=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-8: Messages Received (max. 9 Digits) - NM (Numeric).
		/// </summary>
		public NM MessagesReceived_08 {
			get{
				NST thisNST=this;
				NM retVal=messagesReceived;
				if(retVal==null) {
					retVal=new NM();
					// Messages received is field 8 and messages sent is field 9, each up to 9
					// digits.
					retVal.FieldIndex=8;
					retVal.ParentSegment=Segment;
					messagesReceived=retVal;
				}
				NM ret_b = retVal;
				thisNST.messagesReceived=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-9: Messages Sent (max. 9 Digits) - NM (Numeric).
		/// </summary>
		public NM MessagesSent_09 {
			get{
				NST thisNST=this;
				NM retVal=messagesSent;
				if(retVal==null) {
					retVal=new NM();
					retVal.FieldIndex=9;
					retVal.ParentSegment=Segment;
					messagesSent=retVal;
				}
				NM ret_b = retVal;
				thisNST.messagesSent=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-10: Checksum Errors Received (max. 6 Digits) - NM (Numeric).
		/// </summary>
		public NM ChecksumErrorsReceived_10 {
			get{
				NST thisNST=this;
				NM retVal=checksumErrorsReceived;
				if(retVal==null) {
					retVal=new NM();
					// The three error counters are fields 10-12, each up to 6 digits per its
					// summary.
					retVal.FieldIndex=10;
					retVal.ParentSegment=Segment;
					checksumErrorsReceived=retVal;
				}
				NM ret_b = retVal;
				thisNST.checksumErrorsReceived=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-11: Length Errors Received (max. 6 Digits) - NM (Numeric).
		/// </summary>
		public NM LengthErrorsReceived_11 {
			get{
				NST thisNST=this;
				NM retVal=lengthErrorsReceived;
				if(retVal==null) {
					retVal=new NM();
					retVal.FieldIndex=11;
					retVal.ParentSegment=Segment;
					lengthErrorsReceived=retVal;
				}
				NM ret_b = retVal;
				thisNST.lengthErrorsReceived=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-12: Other Errors Received (max. 6 Digits) - NM (Numeric).
		/// </summary>
		public NM OtherErrorsReceived_12 {
			get{
				NST thisNST=this;
				NM retVal=otherErrorsReceived;
				if(retVal==null) {
					retVal=new NM();
					retVal.FieldIndex=12;
					retVal.ParentSegment=Segment;
					otherErrorsReceived=retVal;
				}
				NM ret_b = retVal;
				thisNST.otherErrorsReceived=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-13: Connect Timeouts (max. 5 Digits) - NM (Numeric).
		/// </summary>
		public NM ConnectTimeouts_13 {
			get{
				NST thisNST=this;
				NM retVal=connectTimeouts;
				if(retVal==null) {
					retVal=new NM();
					// The two timeout counters are fields 13 and 14, each up to 5 digits.
					retVal.FieldIndex=13;
					retVal.ParentSegment=Segment;
					connectTimeouts=retVal;
				}
				NM ret_b = retVal;
				thisNST.connectTimeouts=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-14: Receive Timeouts (max. 5 Digits) - NM (Numeric).
		/// </summary>
		public NM ReceiveTimeouts_14 {
			get{
				NST thisNST=this;
				NM retVal=receiveTimeouts;
				if(retVal==null) {
					retVal=new NM();
					retVal.FieldIndex=14;
					retVal.ParentSegment=Segment;
					receiveTimeouts=retVal;
				}
				NM ret_b = retVal;
				thisNST.receiveTimeouts=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NST-15: Application control-level Errors (max. 6 Digits) - NM (Numeric).
		/// </summary>
		public NM ApplicationControl_LevelErrors_15 {
			get{
				NST thisNST=this;
				NM retVal=applicationControlLevelErrors;
				if(retVal==null) {
					retVal=new NM();
					retVal.FieldIndex=15;
					// Position 15 holds the application control-level error count, up to 6 digits.
					retVal.ParentSegment=Segment;
					applicationControlLevelErrors=retVal;
				}
				NM ret_b = retVal;
				thisNST.applicationControlLevelErrors=retVal;


				return ret_b; 
			}
		}
	}
}
