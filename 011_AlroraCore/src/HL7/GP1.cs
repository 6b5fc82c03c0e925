using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// GP1 - The grouped payment (GP) segment is used by DFT_P11, DMI_P10, DMI_RQ2, and EAC_U07 messages. It contains information about the basic group payment information for a bill.
	/// </summary>
	public class GP1 : BaseSegment
	{
		/// <summary>
		/// GP1.1 - Type Of BillCode
		/// </summary>
		private IS typeOfBillCode;
		/// <summary>
		/// GP1.2 - Revenue Code
		/// </summary>
		private FieldNodeList<IS> revenueCode;
		/// <summary>
		/// GP1.3 - Overall Claim Disposition Code
		/// </summary>
		private IS overallClaimDispositionCode;
		/// <summary>
		/// GP1.4 - OCE Edits Per Visit Code
		/// </summary>
		private FieldNodeList<IS> oceEditsPerVisitCode;
		/// <summary>
		/// GP1.5 - Outlier Cost
		/// </summary>
		private CP outlierCost;

		/// <summary>
		/// This constructor initializes the GP1 segment object.
		/// </summary>
		public GP1()
			: base("GP1")
		{
		}

		/// <summary>
		/// This property supports the retrieval of the GP1.1 field
		/// </summary>
		public IS TypeOfBillCode_01
		{
			get 
			{
				// GP1.1 and GP1.3 are single IS fields, while GP1.2 and GP1.4 are lists of IS. The
				// property type tells callers which ones can repeat.
				return this.typeOfBillCode ?? (this.typeOfBillCode = new IS(1, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GP1.2 field
		/// </summary>
		public FieldNodeList<IS> RevenueCode_02
		{
			get 
			{
				// The list constructor takes the segment first and the field number second, the
				// reverse of the single-value types in this class.
				return this.revenueCode ?? (this.revenueCode = new FieldNodeList<IS>(this.Segment, 2));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GP1.3 field
		/// </summary>
		public IS OverallClaimDispositionCode_03
		{
			get 
			{
				return this.overallClaimDispositionCode ?? (this.overallClaimDispositionCode = new IS(3, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GP1.4 field
		/// </summary>
		public FieldNodeList<IS> OCEEditsPerVisitCode_04
		{
			get 
			{
				return this.oceEditsPerVisitCode ?? (this.oceEditsPerVisitCode = new FieldNodeList<IS>(this.Segment, 4));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GP1.5 field
		/// </summary>
		public CP OutlierCost_05
		{
			get 
			{
				// GP1.5 is a CP created on the first read and reused after that. It is the last
				// field mapped here.
				return this.outlierCost ?? (this.outlierCost = new CP(5, this.Segment));
			}
		}
	}
}
