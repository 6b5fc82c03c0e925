/*
 * Asks a remote channel client for an assembly by name and, if a file comes back, caches it
 * through the shared AssemblyResolver and returns what CacheAssembly yields. Initialize must run
 * first to supply the client and logger. Deriving from MarshalByRefObject lets code in another
 * application domain call this object by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Share
{
  public class AssemblyResolverCallback : MarshalByRefObject
  {
    private IChannelServiceClient connection;
    private ILogger logger;

    public void Initialize(IChannelServiceClient proxy, ILogger logger)
    {
      connection = proxy;
      this.logger = logger;
    }

    public string Resolve(AssemblyResolveEventArgs args)
    {
      // Resolve before Initialize fails here, so a missing client is reported rather than showing
      // up later as a null reference.
      if (connection == null)
        throw new Exception("Connection has been null");

      AssemblyFile file = null;
      try
      {
        file = connection.GetAssemblyFiles(new List<string> { args.Name }, true).FirstOrDefault();
      }
      catch (Exception ex)
      {
        // A failed remote call is logged and swallowed: file stays null and the method returns
        // null, the same as when the client finds nothing.
        logger.ErrorFormat(5738, "Could not resolve assembly for: {0}, {1}", args.Name, ex.GetExceptionChain());
      }

      if (file != null) return AssemblyResolver.Instance.CacheAssembly(file);

      return null;
    }
  }
}
