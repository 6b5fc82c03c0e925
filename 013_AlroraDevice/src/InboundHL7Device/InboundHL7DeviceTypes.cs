/*
 * Declares inbound HL7 option and state sets: client cardinality, connection status, continuation,
 * error action, interface binding and protocol event kinds. It also declares an async lookup for
 * the HL7 log location.
 */
using System.Threading.Tasks;

namespace Alrora.Device.InboundHL7Device
{
	public enum ClientCardinalityMode
	{
		Multiple = 0,
		Single = 1,
		SingleDontListen = 2,
		SingleCloseExisting = 3,
	}

	/// <summary>
	/// Each member carries an explicit value, so new members added at the end leave existing
	/// numbers unchanged.
	/// </summary>
	public enum ConnectionStatus
	{
		NotConnected = 0,
		Connected = 1,
		ProtocolStart = 2,
		WaitingForMessageStart = 3,
		LookingForMessageEnd = 4,
		SendingAck = 5,
		Aborting = 6,
		ShuttingDown = 7,
		ConnectionTimeout = 8,
	}

	public enum ContinuationMode
	{
		Off = 0,
		Strict = 1,
		Interpretive = 2,
	}

	public enum ErrorActions
	{
		ACK = 0,
		Disconnect = 1,
	}

	public interface IInboundHL7Device
	{
		Task<string> GetHl7LogLocationAsync();
	}

	public enum NetworkInterfaces
	{
		AllInterfaces = 0,
		SpecificInterface = 1,
	}

	public enum ProtocolEventType
	{
		ConnectionAccepted = 0,
		ConnectionAcceptError = 1,
		ConnectionEndedByClient = 2,
		ConnectionClosing = 3,
		AbortRequested = 4,
		ConnectionRejected = 5,
		ConnectionBumped = 6,
		StaleConnectionTimeout = 7,
		ErrorSingleConnectionMode = 8,
		ErrorSingleIpAddressMode = 9,
		ErrorMaxMessageSize = 10,
		ErrorTcp = 11,
		ErrorFileWrite = 12,
		ErrorMessageStartNotFound = 13,
	}
}
