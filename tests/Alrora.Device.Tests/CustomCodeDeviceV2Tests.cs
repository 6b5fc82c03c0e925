using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device.CustomCodeDeviceV2;
using Alrora.Share;
using Xunit;

namespace Alrora.Device.Tests
{
    public class CustomCodeDeviceV2Tests
    {
        [Fact]
        public void CustomCodeDeviceV2_RunsTheUsersProcessMessageInAChannel()
        {
            // The device record made from its [DevicePlugin] class (which names its factory), with a configuration of our own code.
            var config = new WPFCustomCodeConfiguration();
            config.BaseClassCode.CodeFiles.Add(new CodeFile { CodeFileName = "Custom Device", IsPrimaryCode = true,
                Code = "namespace Alrora.Device { public partial class CustomDevice : Alrora.Core.BaseCustomDevice { public override void ProcessMessage(Alrora.Core.IMessageContext context) { context.Message = context.Message.ToString().Replace(\"DOE\", \"ROE\"); } } }" });
            var engine = TestEnvironment.StartChannel(out _, (typeof(CustomCodeDeviceV2.CustomCodeDeviceV2), config));
            try
            {
                Assert.Contains("ROE^JOHN", TestEnvironment.Post(engine, new HL7Message(TestEnvironment.Adt)).Message.ToString());
            }
            finally
            {
                engine.Stop();
            }
        }
    }
}
