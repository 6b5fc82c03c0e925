/*
 * Data contract that carries a server domain for login.
 */
using System.Runtime.Serialization;

namespace Alrora.Share
{
	[DataContract]
	public class LoginInfo
	{
		[DataMember]
		public string ServerDomain { get; set; }
	}
}
