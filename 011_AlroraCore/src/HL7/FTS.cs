namespace Alrora.Core.HL7
{
	/// <summary>
	/// FTS - Defines the end of the batch or file and carries trailer information for the batch.
	/// </summary>
	public class FTS : BaseSegment
	{
		/// <summary>
		/// FTS.1 - File Batch Count
		/// </summary>
		private NM fileBatchCount;
		/// <summary>
		/// FTS.2 - File Trailer Comment
		/// </summary>
		private ST fileTrailerComment;

		/// <summary>
		/// This constructor initializes the FTS segment object.
		/// </summary>
		public FTS()
			: base("FTS")
		{
		}

		/// <summary>
		/// This property supports the retrieval of the FTS.1 field
		/// </summary>
		public NM FileBatchCount_01
		{
			get 
			{
				// FTS.1 is exposed as NM. This class does not compare it with any count of batches
				// actually received.
				return this.fileBatchCount ?? (this.fileBatchCount = new NM(1, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FTS.2 field
		/// </summary>
		public ST FileTrailerComment_02
		{
			get 
			{
				// FTS.2 is a single ST created on the first read and reused after that.
				return this.fileTrailerComment ?? (this.fileTrailerComment = new ST(2, this.Segment));
			}
		}
	}
}
