/*
 * Writes batches of remote log events into NLog from one shared WCF instance that serves
 * concurrent calls. A failure while converting or writing is logged locally and is not returned to
 * the caller.
 */
using System;
using System.ServiceModel;
using System.Linq;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.WcfService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class LoggerService : Share.Interface.ILoggerService
    {
        private static readonly Logger Logger = LogManager.GetLogger("LoggerService");

        public async Task LogAsync(Share.Logger.LogRequest request)
        {
            try
            {
                var events = request.Events.ToLogEventInfo();

                foreach (var logEventInfo in events)
                {
                    // The logger is looked up for each event, so every record reaches the targets
                    // configured for its own logger name.
                    NLog.LogManager.GetLogger(logEventInfo.LoggerName).Log(logEventInfo);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5802, "Error logging event to Alrora Log file. Exception: {0}", ex.GetExceptionChain(false));
            }
        }

        public async Task PingAsync()
        {
        }
    }
}
