namespace Alrora.WcfService
{
    public partial class HTTPServiceHost
    {
        /// <summary>
        /// Starts the statistics web server on the configured port.
        /// </summary>
        private void startHttpListener()
        {
            initHttpListener();
        }
    }
}
