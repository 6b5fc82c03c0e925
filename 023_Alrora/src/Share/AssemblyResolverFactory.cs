/*
 * On first use of the type, a static constructor logs AssemblyResolver's plugin directory at debug
 * level.
 */
namespace Alrora.Share
{
    using System;
    using Alrora.Core;
    using Alrora.Share.Logger;

    public class AssemblyResolverFactory : MarshalByRefObject
    {
        private static readonly ILogger logger = LogManager.GetLogger("cxw[82]");
        static AssemblyResolverFactory()
        {
            var pluginDir = AssemblyResolver.PluginDirectory;
            logger.DebugFormat("cxw[93]", pluginDir);
        }
    }
}
