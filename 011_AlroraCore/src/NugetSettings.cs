/*
 * A data contract holding two string settings, NugetFtpUser and NugetDestinationFolder. Each is a
 * DataMember, so data contract serialization reads and writes it. The accessors only store and
 * return the backing fields, with no checks.
 */
using System.Runtime.Serialization;

namespace Alrora.Core
{
    [DataContract]
    public class NugetSettings
    {
        private string _nugetFtpUser;
        private string _nugetDestinationFolder;

        [DataMember]
        public string NugetFtpUser
        {
            get
            {
                return this._nugetFtpUser;
            }
            set
            {
                this._nugetFtpUser = value;
            }
        }

        [DataMember]
        public string NugetDestinationFolder
        {
            get
            {
                return this._nugetDestinationFolder;
            }
            set
            {
                this._nugetDestinationFolder = value;
            }
        }
    }
}
