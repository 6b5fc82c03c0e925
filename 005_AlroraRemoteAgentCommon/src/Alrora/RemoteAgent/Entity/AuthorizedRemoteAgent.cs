namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// A remote agent the hub has authorized.
	/// </summary>
	[Serializable]
	[DataContract(IsReference = true)]
	public class AuthorizedRemoteAgent : RemoteAgent
	{
	}
}
