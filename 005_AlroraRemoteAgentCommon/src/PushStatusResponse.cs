/*
 * Declares an empty data contract that serializes with no members.
 */
namespace Alrora.RemoteAgent.Common
{
	using System.Runtime.Serialization;

	[DataContract]
	public class PushStatusResponse
	{
	}
}
