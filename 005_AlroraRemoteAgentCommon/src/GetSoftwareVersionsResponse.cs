/*
 * Wraps the SoftwareVersion list given to its constructor; the private setter allows assignment
 * only there or during deserialization.
 */
namespace Alrora.RemoteAgent.Common
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	using Entity;

	[DataContract]
	public class GetSoftwareVersionsResponse
	{
		public GetSoftwareVersionsResponse(IList<SoftwareVersion> availableVersions)
		{
			this.AvailableVersions = availableVersions;
		}

		[DataMember]
		public IList<SoftwareVersion> AvailableVersions { get; private set; }
	}
}
