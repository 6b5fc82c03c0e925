using System;
using Alrora.Core;
using Alrora.Device.Properties;
using Alrora.Device.TransformDevice;
using Alrora.Share;


namespace Alrora.Device
{
    /// <summary>
    /// A transform device that renders Razor templates
    /// </summary>
    [DevicePlugin("HL7 to CDA Device", "Renders Razor templates, such as CDA documents, from messages", DeviceDefinitionFlags.None, typeof(Core.HL7.HL7Message), typeof(object), typeof(HL7CdaConfigurationFactory))]
    public class HL7CDADevice : TransformDevice.TransformDevice
    {
        /// <summary>
        /// The last engine initialized in Device.Start
        /// </summary>
        private RazorEngine _lastEngine;

        /// <summary>
        /// Loads and deserializes attributes from a string
        /// </summary>
        /// <param name="configuration"></param>
        public override void Load(string configuration)
        {
            try
            {
                if (configuration != null)
                    Configuration = (TransformDeviceConfiguration)ServiceProvider.GetInstance<ISerializationProvider>().Deserialize(typeof(HL7CDAConfiguration), configuration);
            }
            catch (Exception e)
            {
                // A failed deserialize is only logged, and an existing Configuration is kept. A
                // new default is created only when none was set yet.
                MessageChannel.Logger.Write(EventSeverity.Info, 0, "Could not deserialize '{0}'. Setting Configuration to default. Error {1}\n {2}", typeof(HL7CDAConfiguration), e, configuration);
                if (Configuration == null)
                    Configuration = new HL7CDAConfiguration();
            }

            //Add boiler plate code to device configuration
            Configuration.MergeConfigWithBoilerPlate();
            compiler.Update(Configuration.BaseClassCode, DeviceKey, MessageChannel);
        }

        /// <summary>
        /// Initializes the device instance and then starts the device on a new thread and returns.
        /// </summary>
        public override void Start()
        {
            base.Start();

            //Register Templates
            _lastEngine = new RazorEngine();
            // A restart keeps the compiled instance and its DeviceContext, so the new engine replaces
            // the one of the last Start.
            CustomClass.DeviceContext["razorEngine"] = _lastEngine;
            // The engine takes its language from the configuration, so templates must be written
            // in that same language.
            _lastEngine.Initialize(Configuration.BaseClassLanguage, true, true, false);

            foreach (var template in Configuration.BaseClassCode.Templates)
            {
                // Templates are keyed as "~/" plus the file name, for example "~/SampleCDA". Two
                // templates with the same name would map to the same key.
                _lastEngine.RegisterTemplate(String.Format("~/{0}", template.CodeFileName), template.Code);
            }
        }

        /// <summary>
        /// Stops the device.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
        }
    }
}
