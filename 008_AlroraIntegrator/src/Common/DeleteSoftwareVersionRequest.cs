/*
 * Data contract carrying the software version string to delete; the constructor sets it once and
 * stores it without any check.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class DeleteSoftwareVersionRequest
	{
		private string _softwareVersion;

		/// <summary>
		/// Explicit constructor.
		/// </summary>
		public DeleteSoftwareVersionRequest(string softwareVersion)
		{
			SoftwareVersion = softwareVersion;
		}

		[DataMember]
		public string SoftwareVersion
		{
			get { return _softwareVersion; }

			private set
			{
				_softwareVersion = value;
			}
		}
	}
}
