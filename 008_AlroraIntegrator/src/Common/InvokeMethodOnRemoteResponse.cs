using System;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
	/// <summary>
	/// The result of an InvokeMethodOnRemoteRequest: the serialized return value with its type, or
	/// the text of the exception the call raised. Both are null for a void or null result.
	/// </summary>
	[DataContract]
	public class InvokeMethodOnRemoteResponse
	{
		public InvokeMethodOnRemoteResponse()
		{
		}

		public InvokeMethodOnRemoteResponse(Type returnType, string serializedResponse, Exception exception)
		{
			ReturnType = returnType?.AssemblyQualifiedName;
			SerializedResponse = serializedResponse;
			Exception = exception?.ToString();
		}

		[DataMember]
		public string ReturnType { get; set; }

		[DataMember]
		public string SerializedResponse { get; private set; }

		[DataMember]
		public string Exception { get; private set; }
	}
}
