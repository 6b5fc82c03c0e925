using System;
using System.Collections.Generic;
using System.Linq;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share;

namespace Alrora.SystemDevice.HL7BranchDevice
{
    /// <summary>
    /// Sends each HL7 message to the queues of the branches whose condition it meets, in branch order.
    /// With no match the configuration's no-match destination decides: error, filter, pass through, or a queue.
    /// The message goes on in this channel only when a pass-through destination was chosen.
    /// </summary>
    [DevicePlugin("HL7 Branch", "Routes HL7 messages to the queues of other channels by conditions", DeviceDefinitionFlags.None, typeof(HL7Message), typeof(HL7Message), typeof(HL7BranchDeviceConfigurationFactory))]
    public class HL7BranchDevice : VelreVanBaseDevice<HL7BranchDeviceConfiguration>
    {
        public override bool DeviceChangesMessage => false;

        public override void ProcessMessage(IMessageContext context)
        {
            var message = context.GetMessage<HL7Message>();
            if (message == null)
            {
                context.FilterMessage(true, "The HL7 Branch device needs an HL7 message");
                return;
            }

            var resolver = new HL7PathResolver { Resolver = message };
            var destinations = new List<Guid>();
            bool passThrough = false;

            foreach (var branch in Configuration.HL7Branches.Where(b => b.IsEnabled))
            {
                if (!(bool)branch.ConditionExpression.Evaluate(resolver))
                    continue;

                if (branch.DestinationQueue == HL7BranchDeviceConfiguration.PASSTHROUGHOPTION)
                    passThrough = true;
                else if (!destinations.Contains(branch.DestinationQueue))
                    destinations.Add(branch.DestinationQueue);
            }

            if (destinations.Count == 0 && !passThrough)
            {
                if (Configuration.NoMatchDestination == HL7BranchDeviceConfiguration.ERRORQUEUE)
                {
                    context.FilterMessage(true, "The message matched no branch");
                    return;
                }
                if (Configuration.NoMatchDestination == HL7BranchDeviceConfiguration.FILTERQUEUE)
                {
                    context.FilterMessage(false, "The message matched no branch");
                    return;
                }
                if (Configuration.NoMatchDestination == HL7BranchDeviceConfiguration.PASSTHROUGHOPTION)
                    return;
                destinations.Add(Configuration.NoMatchDestination);
            }

            if (destinations.Count > 0)
            {
                Initializer.GetInstance<IDataLayer>().ForwardMessage(context, DeviceKey, destinations);
                context.WriteEvent(EventSeverity.Info, "Message sent to {0} queue(s)", destinations.Count);
            }

            if (!passThrough)
                context.StopProcessing = true;
        }
    }
}
