using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class AddSoftwareVersionRequest
	{
		public AddSoftwareVersionRequest(SoftwareVersion newSoftwareVersion)
		{
			SoftwareVersion = newSoftwareVersion;
		}

		[DataMember]
		public SoftwareVersion SoftwareVersion { get; private set; }
	}

	[DataContract]
	public class AddSoftwareVersionResponse
	{
		public AddSoftwareVersionResponse()
		{
		}
	}
}
