/*
 * Registration message with installation, thumbprint and hub keys, site and machine names, a
 * software version string, and the sender's time with offset. The parameterless constructor leaves
 * every member at its default, while the full constructor fills all seven. The setters are
 * private, so no other code changes them.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class RegisterRequest
    {
        public RegisterRequest() {}

        public RegisterRequest(
            Guid installationKey, 
            Guid installationThumbprint, 
            Guid hubKey,
            string siteName, 
            string machineName, 
            string softwareVersion,
            DateTimeOffset remoteDateTimeOffset)
        {
            InstallationKey = installationKey;
            // The installationThumbprint argument is stored under the InstallationThumbrintKey
            // property.
            InstallationThumbrintKey = installationThumbprint;
            HubKey = hubKey;
            SiteName = siteName;
            MachineName = machineName;
            SoftwareVersion = softwareVersion;
            RemoteDateTimeOffset = remoteDateTimeOffset;
        }

        [DataMember]
        public Guid InstallationKey { get; private set; }

        [DataMember]
        public Guid InstallationThumbrintKey { get; private set; }

        [DataMember]
        public string SiteName { get; private set; }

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
            // Format N writes the GUID as 32 hex digits with no hyphens. The result is the machine
            // name, a comma and a space, then the key in single quotes.
            return string.Format("{0}, '{1:N}'", MachineName, InstallationKey);
        }
    }
}
