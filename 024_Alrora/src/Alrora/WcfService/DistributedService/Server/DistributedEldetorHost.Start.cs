using Alrora.Core;
using Alrora.Share;

namespace Alrora.WcfService.DistributedService.Server
{
    public partial class DistributedEldetorHost
    {
        /// <summary>
        /// Reads the install configuration; the master instance opens the service that remote servers register with.
        /// </summary>
        private void StartEldetorHost()
        {
            _eldetorConfig = ServiceProvider.GetInstance<InstallConfiguration>();

            if (_eldetorConfig.IsMasterInstance)
                SetupRemoteAlroraService();
        }
    }
}
