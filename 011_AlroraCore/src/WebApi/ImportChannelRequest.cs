using System.Runtime.Serialization;
using System.IO;

namespace Alrora.Core.WebApi
{
	/// <summary>
	/// Request that the server imports a channel zip file
	/// </summary>
	[DataContract]
	public class ImportChannelRequest
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="zipFileBytes"></param>
		public ImportChannelRequest(byte[] zipFileBytes)
		{
			// The array is stored as given, not copied.
			this.ZipFileBytes = zipFileBytes;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="zipFilePath">Path to the channel zip file</param>
		public ImportChannelRequest(string zipFilePath)
		{
			// The whole file is read into memory when the request is built, so its size counts
			// fully against the message size. A missing path throws here, not on the server.
			this.ZipFileBytes = File.ReadAllBytes(zipFilePath);
		}

		/// <summary>
		/// The channel zip file
		/// </summary>
		[DataMember]
		public byte[] ZipFileBytes { get; private set; }

		/// <summary>
		/// If True, then an existing channel wit the same name can be over-written
		/// </summary>
		[DataMember]
		public bool OverwriteExisting { get; set; }
	}
}
