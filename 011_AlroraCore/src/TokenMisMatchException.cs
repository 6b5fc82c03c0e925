/*
 * Signals that inbound and outbound tokens differ, keeping the connector device key and the
 * message token for handlers to inspect.
 */
using System;

namespace Alrora.Core
{
    public class TokenMismatchException : Exception
    {
        public TokenMismatchException(Guid connectorDeviceKey, string messageToken) : base("Token mismatch Error. Inbound/Outbound Tokens are different")
        {
            ConnectorDeviceKey = connectorDeviceKey;
            Token = messageToken;
        }
        public Guid ConnectorDeviceKey { get; }
        public string Token { get; }
    }
}
