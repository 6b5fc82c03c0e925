/*
 * Sends each message that arrives as a SerializeableMailMessage through the email settings in the
 * device configuration, and filters out any other message type with a reason naming both types. On
 * a send failure, OnError reads the configured retry count and wait time to decide whether and
 * when to try again, logging only every fifth attempt.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.EmailDevice
{
    [DevicePlugin(
        "Email Device",
        "Sends emails generated from custom code devices",
        DeviceDefinitionFlags.None,
        null,
        null,
        typeof(EmailDeviceConfigurationFactory))]
    public class EmailDevice : VelreVanBaseDevice<EmailDeviceConfiguration>
    {
        public override bool DeviceChangesMessage
        {
            get { return true; }
        }

        public override async Task ProcessMessageAsync(IMessageContext context, CancellationToken cancellationToken)
        {
            var mailMessage = context.Message as SerializeableMailMessage;
            if (mailMessage == null)
            {
                // Filtering here ends processing for a non-mail message instead of raising an
                // error, so OnError and its retries do not apply to it.
                context.FilterMessage(true, string.Format("EmailDevice does not support messages of type {0}. They must be of type {1}", context.Message.GetType().Name, typeof(SerializeableMailMessage).Name));
                return;
            }

            await Configuration.EmailConfig.SendMessageAsync(mailMessage, 30000);
        }

        public override void OnError(IMessageContext context, ErrorEventArgs args)
        {
            // With MaxRetries at 5, retries continue while TotalRetries is 0 to 4 and stop once it
            // reaches 5.
            args.ShouldRetry = args.TotalRetries < Configuration.MaxRetries;
            // WaitBetweenRetries is in minutes: the default 5 gives a five-minute sleep before the
            // next attempt.
            args.SleepTime = TimeSpan.FromMinutes(Configuration.WaitBetweenRetries);
            // Logs only when TotalRetries is a multiple of five, including zero, so the first
            // failure is always reported without flooding the log on long retry runs.
            if (args.TotalRetries % 5 == 0)
                Logger.ErrorFormat(5710, "Attempt to send mail message failed (retries = {0}): {1}", args.TotalRetries, args.Exception.GetExceptionChain(false));
        }
    }
}
