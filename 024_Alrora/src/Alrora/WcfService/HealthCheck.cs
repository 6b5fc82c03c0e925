/*
 * Answers a health probe, replying 404 unless an AppServerHost is registered and holds its lock;
 * otherwise it replies with the UTF-8 body "Yes" as HTML.
 */
using System.IO;
using System.Text;
using System.ServiceModel.Web;
using Alrora.Core;

namespace Alrora.WcfService
{
    public class HealthCheck : IHealthCheck
    {
        public Stream Check()
        {
            AppServerHost server = ServiceProvider.GetInstance<AppServerHost>();
            if (server == null || server.HoldsLock == false)
            {
                WebOperationContext.Current.OutgoingResponse.SetStatusAsNotFound("No tunnel currently running on this server");
                // Returning null with the not-found status is the negative answer, so the status
                // code is what probes see.
                return null;
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
            return new MemoryStream(Encoding.UTF8.GetBytes("Yes"));
        }
    }
}
