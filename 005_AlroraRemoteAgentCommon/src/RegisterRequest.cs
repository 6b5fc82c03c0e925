/*
 * Carries the values an agent sends when registering: its key, an installation key, a hub key, its
 * machine name, software version and local time with offset. Private setters mean values come only
 * from the full constructor or from deserialization; the parameterless constructor leaves every
 * member at its default.
 */
namespace Alrora.RemoteAgent.Common
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class RegisterRequest
	{
		public RegisterRequest()
		{
		}

		public RegisterRequest(
			Guid remoteAgentKey,
			Guid installationThumbprint,
			Guid hubKey,
			string machineName,
			string softwareVersion,
			DateTimeOffset remoteDateTimeOffset)
		{
			this.HubKey = hubKey;
			this.MachineName = machineName;
			this.SoftwareVersion = softwareVersion;
			this.RemoteDateTimeOffset = remoteDateTimeOffset;

			this.RemoteAgentKey = remoteAgentKey;
			this.InstallationThumbrintKey = installationThumbprint;
		}

		[DataMember]
		public Guid RemoteAgentKey { get; private set; }

		/// <summary>
		/// The serialized member name is this property name as spelled, so renaming it changes the
		/// contract.
		/// </summary>
		[DataMember]
		public Guid InstallationThumbrintKey { get; private set; }

		[DataMember]
		public Guid HubKey { get; private set; }

		[DataMember]
		public string MachineName { get; private set; }

		[DataMember]
		public DateTimeOffset RemoteDateTimeOffset { get; private set; }

		[DataMember]
		public string SoftwareVersion { get; private set; }

		public override string ToString()
		{
			// The N format prints the key as 32 hex digits without hyphens, giving output such as
			// srv1, '<32 digits>' for machine srv1.
			return string.Format("{0}, '{1:N}'", this.MachineName, this.RemoteAgentKey);
		}
	}
}
