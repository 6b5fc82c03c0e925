/*
 * Data contract returning the Guid InstallationThumprint from registration; only the constructor
 * and deserialization set it, because the setter is private.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class RegisterChannelRunnerResponse
	{
		private Guid _installationThumprint;

		public RegisterChannelRunnerResponse(Guid installationThumprint)
		{
			InstallationThumprint = installationThumprint;
		}

		[DataMember]
		public Guid InstallationThumprint
		{
			get { return _installationThumprint; }
			private set { _installationThumprint = value; }
		}
	}
}
