/*
 * Fans one outbound HL7 message out to several OutboundHL7Device instances, one per port listed in
 * the configuration. Start rebuilds the child list from the port text and starts each child.
 * ProcessMessage hands the same context to all children in parallel, and Stop stops each child.
 * Start must run before ProcessMessage, since the child list is only filled there. Failures in
 * Start and ProcessMessage are gathered per child and raised as one exception after every child
 * has been tried.
 */
using Alrora.Core;
using Alrora.Share;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;

namespace Alrora.Device.OutboundHL7Device
{
    [DevicePlugin("Multi-HL7 Outbound Device", "Multi-Outbound HL7 Device (Testing)", DeviceDefinitionFlags.OutboundDevice, typeof(Core.HL7.HL7Message), typeof(Core.HL7.HL7Message), typeof(MultiOutboundHL7DeviceConfigurationFactory))]
    public class MultiOutboundHL7Device : VelreVanBaseDevice<MultiOutboundHL7DeviceConfiguration>
    {
        /// <summary>
        /// Filled by GetOutboundConfigurations and shared by Start, Stop and ProcessMessage.
        /// </summary>
        private readonly List<OutboundHL7Device> Devices = new List<OutboundHL7Device>();
       
        /// <summary>
        /// Guards exceptionBuilder in ProcessMessage, whose children report errors from parallel
        /// threads.
        /// </summary>
        private readonly object OutboundLocker = new object();

        private readonly object ContextLocker = new object();

        #region Properties

        public override bool DeviceChangesMessage
        {
            get
            {
                return false;
            }
        }

        public MessageContext Context
        {
            get
            {
                lock (ContextLocker)
                {
                    return context;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ports holds one entry per line, each either a single port or a start-end range; for
        /// example, lines "5000" and "6000-6001" yield 5000, 6000 and 6001. int.Parse throws on any
        /// entry that is not a number.
        /// </summary>
        private void GetOutboundConfigurations()
        {
            List<int> ports = new List<int>();

            string[] ranges = Configuration.Ports.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string range in ranges)
            {
                if (range.Contains("-"))
                {
                    var startAndEnd = range.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                    // Both ends of a range are included: "5000-5003" yields 5000 to 5003.
                    for (var i = int.Parse(startAndEnd[0]); i <= int.Parse(startAndEnd[1]); i++)
                    {
                        ports.Add(i);
                    }
                }
                else
                {
                    ports.Add(int.Parse(range));
                }
            }

            // Each child gets its own copy of the settings, so setting its port leaves the shared
            // Configuration and the other children untouched. The multi-device configuration is
            // read back as a single-device one.
            foreach (int port in ports)
            {
                // The configuration is cloned through a serialization round trip.
                var clonedConfiguration = Serialization.Deserialize<OutboundHL7DeviceConfiguration>(Serialization.Serialize(Configuration));
                clonedConfiguration.Destination.Port = port;


                OutboundHL7Device device = new OutboundHL7Device() { Configuration = clonedConfiguration, DeviceKey = Guid.NewGuid() };

                Devices.Add(device);
            }
        }

        public override void Start()
        {
            DisplayStatus.Set(this, "TEST DEVICE", "Orange");
            
            // Clearing first keeps a repeated Start from adding a second set of children.
            Devices.Clear();

            GetOutboundConfigurations();

            StringBuilder exceptionBuilder = new StringBuilder();

            foreach (var device in Devices)
            {
                try
                {
                    device.Start();
                }
                catch (Exception ex)
                {
                    exceptionBuilder.AppendFormat("Outbound device using port {0} failed to start: {1}\n", device.Configuration.Destination.Port, ex.Message);
                }
            }

            // Thrown only after every child was tried, so children that did start stay running.
            if (exceptionBuilder.Length > 0)
            {
                throw new Exception(exceptionBuilder.ToString());
            }
        }

        public override void Stop()
        {
            StringBuilder exceptionBuilder = new StringBuilder();

            foreach (var device in Devices)
            {
                try
                {
                    device.Stop();
                }
                catch (Exception ex)
                {
                    exceptionBuilder.AppendFormat("Outbound device using port {0} failed to start: {1}\n", device.Configuration.Destination.Port, ex.Message);
                }
            }

            DisplayStatus.Set(this, "", "White");
        }

        private MessageContext context;

        public override void ProcessMessage(IMessageContext context)
        {
            StringBuilder exceptionBuilder = new StringBuilder();

            // Stored so the Context property can hand back the last message processed.
            this.context = (MessageContext)context;

            // Every child receives the same context at once, and the call returns when all of them
            // have finished.
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    device.ProcessMessage(context);
                }
                catch(Exception ex)
                {
                    lock (OutboundLocker)
                    {
                        exceptionBuilder.AppendFormat("Device using port {0} failed to process: {1}", device.Configuration.Destination.Port, ex.GetExceptionChain());
                    }
                }
            });

            // With IgnoreErrors set, the collected failures are dropped and the call returns
            // normally.
            if (Configuration.IgnoreErrors) return;

            if (exceptionBuilder.Length > 0)
            {
                throw new Exception(exceptionBuilder.ToString());
            }
        }

        #endregion
    }
}
