/*
 * Holds a serializable pair of endpoint URIs with value equality. Two instances are equal when
 * both endpoints compare equal under Uri's == operator. The hash adds the endpoint hashes, with a
 * null endpoint adding zero. ToString prints host:port for whichever endpoints are set.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Share
{
  [DataContract]
  public class NetworkConnection
  {
    public NetworkConnection(Uri fromEndpoint, Uri toEndPoint)
    {
      FromEndpoint = fromEndpoint;
      ToEndpoint = toEndPoint;
    }

    [DataMember]
    public Uri FromEndpoint { get; private set; }

    [DataMember]
    public Uri ToEndpoint { get; private set; }

    public override bool Equals(object obj)
    {
      var connection = obj as NetworkConnection;
      if (connection == null) return false;

      return connection.FromEndpoint == FromEndpoint &&
             connection.ToEndpoint == ToEndpoint;
    }

    public override int GetHashCode()
    {
      // Addition ignores order, so A→B and B→A get the same hash even though Equals treats them as
      // different. This only produces collisions and does not change equality results.
      var rv = 0;

      if (FromEndpoint != null)
        rv += FromEndpoint.GetHashCode();
      

      if (ToEndpoint != null)
        rv += ToEndpoint.GetHashCode();

      return rv;
    }

    public override string ToString()
    {
      // With no endpoints set the result is empty; with one set, only that endpoint's host and
      // port are printed.
      if (FromEndpoint == null && ToEndpoint == null)
        return string.Empty;

      if (FromEndpoint == null)
        return string.Format("{0}:{1}", ToEndpoint.Host, ToEndpoint.Port);

      if (ToEndpoint == null)
        return string.Format("{0}:{1}", FromEndpoint.Host, FromEndpoint.Port);

      return string.Format("{0}:{1} - {2}:{3}", FromEndpoint.Host, FromEndpoint.Port, ToEndpoint.Host, ToEndpoint.Port);
    }
  }
}
