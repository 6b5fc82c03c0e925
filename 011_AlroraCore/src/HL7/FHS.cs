namespace Alrora.Core.HL7
{
	/// <summary>
	/// FHS - This segment defines the source, destination, and characteristics of a batch. It may also serve as the message container for an interactive continuous message stream. When it is used as a message container, the batch counts are zero.
	/// </summary>
	public class FHS : BaseSegment
	{
		/// <summary>
		/// FHS.1 - File Field Separator
		/// </summary>
		private ST fileFieldSeparator;
		/// <summary>
		/// FHS.2 - File Encoding Characters
		/// </summary>
		private ST fileEncodingCharacters;
		/// <summary>
		/// FHS.3 - File Sending Application
		/// </summary>
		private HD fileSendingApplication;
		/// <summary>
		/// FHS.4 - File Sending Facility
		/// </summary>
		private HD fileSendingFacility;
		/// <summary>
		/// FHS.5 - File Receiving Application
		/// </summary>
		private HD fileReceivingApplication;
		/// <summary>
		/// FHS.6 - File Receiving Facility
		/// </summary>
		private HD fileReceivingFacility;
		/// <summary>
		/// FHS.7 - File Creation Date/Time
		/// </summary>
		private DTM fileCreationDateTime;
		/// <summary>
		/// FHS.8 - File Security
		/// </summary>
		private ST fileSecurity;
		/// <summary>
		/// FHS.9 - File Name/ID
		/// </summary>
		private ST fileNameID;
		/// <summary>
		/// FHS.10 - File Header Comment
		/// </summary>
		private ST fileHeaderComment;
		/// <summary>
		/// FHS.11 - File Control ID
		/// </summary>
		private ST fileControlID;
		/// <summary>
		/// FHS.12 - Reference File Control ID
		/// </summary>
		private ST referenceFileControlID;
		/// <summary>
		/// FHS.13 - File Sending Network Address
		/// </summary>
		private HD fileSendingNetworkAddress;
		/// <summary>
		/// FHS.14 - File Receiving Network Address
		/// </summary>
		private HD fileReceivingNetworkAddress;

		/// <summary>
		/// This constructor initializes the FHS segment object.
		/// </summary>
		public FHS()
			: base("FHS")
		{
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.1 field
		/// </summary>
		public ST FileFieldSeparator_01
		{
			get 
			{
				// FHS.1 is passed as field number 1 like any other ST. It has no special handling
				// here, so how the separator position is counted depends on how the segment
				// resolves field numbers.
				return this.fileFieldSeparator ?? (this.fileFieldSeparator = new ST(1, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.2 field
		/// </summary>
		public ST FileEncodingCharacters_02
		{
			get 
			{
				// FHS.2 is also read as a plain ST. No parsing of the encoding characters happens
				// in this class.
				return this.fileEncodingCharacters ?? (this.fileEncodingCharacters = new ST(2, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.3 field
		/// </summary>
		public HD FileSendingApplication_03
		{
			get 
			{
				// Fields 3 to 6 are all HD and differ only in the number passed. Swapping two
				// numbers would read the sender where the receiver is expected, and the compiler
				// cannot catch that.
				return this.fileSendingApplication ?? (this.fileSendingApplication = new HD(3, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.4 field
		/// </summary>
		public HD FileSendingFacility_04
		{
			get 
			{
				return this.fileSendingFacility ?? (this.fileSendingFacility = new HD(4, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.5 field
		/// </summary>
		public HD FileReceivingApplication_05
		{
			get 
			{
				return this.fileReceivingApplication ?? (this.fileReceivingApplication = new HD(5, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.6 field
		/// </summary>
		public HD FileReceivingFacility_06
		{
			get 
			{
				return this.fileReceivingFacility ?? (this.fileReceivingFacility = new HD(6, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.7 field
		/// </summary>
		public DTM FileCreationDateTime_07
		{
			get 
			{
				// The DTM object is created on the first read and reused after that. No date
				// conversion is done in this class.
				return this.fileCreationDateTime ?? (this.fileCreationDateTime = new DTM(7, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.8 field
		/// </summary>
		public ST FileSecurity_08
		{
			get 
			{
				return this.fileSecurity ?? (this.fileSecurity = new ST(8, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.9 field
		/// </summary>
		public ST FileNameID_09
		{
			get 
			{
				return this.fileNameID ?? (this.fileNameID = new ST(9, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.10 field
		/// </summary>
		public ST FileHeaderComment_10
		{
			get 
			{
				return this.fileHeaderComment ?? (this.fileHeaderComment = new ST(10, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.11 field
		/// </summary>
		public ST FileControlID_11
		{
			get 
			{
				// FHS.11 and FHS.12 are both ST and sit next to each other, so keep 11 for the
				// file's own control ID and 12 for the referenced one.
				return this.fileControlID ?? (this.fileControlID = new ST(11, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.12 field
		/// </summary>
		public ST ReferenceFileControlID_12
		{
			get 
			{
				// FHS.12 is built exactly like FHS.11. Only the field number tells the two apart.
				return this.referenceFileControlID ?? (this.referenceFileControlID = new ST(12, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.13 field
		/// </summary>
		public HD FileSendingNetworkAddress_13
		{
			get 
			{
				// FHS.13 and FHS.14 are HD like fields 3 to 6. They are the highest numbers this
				// class maps.
				return this.fileSendingNetworkAddress ?? (this.fileSendingNetworkAddress = new HD(13, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FHS.14 field
		/// </summary>
		public HD FileReceivingNetworkAddress_14
		{
			get 
			{
				// Each property fills its own backing field with the null-coalescing assignment,
				// so reading one field never creates the others.
				return this.fileReceivingNetworkAddress ?? (this.fileReceivingNetworkAddress = new HD(14, this.Segment));
			}
		}
	}
}
