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
        public void CustomCodeDeviceV2_RunsTheUsersProcessMessage()
        {
            var config = new WPFCustomCodeConfiguration();
            config.BaseClassCode.CodeFiles.Add(new CodeFile { CodeFileName = "Custom Device", IsPrimaryCode = true,
                Code = "namespace Alrora.Device { public partial class CustomDevice : Alrora.Core.BaseCustomDevice { public override void ProcessMessage(Alrora.Core.IMessageContext context) { context.Message = context.Message.ToString().Replace(\"DOE\", \"ROE\"); } } }" });
            CustomCodeDeviceV2.CustomCodeDeviceV2 device;
            var channel = TestEnvironment.LoadInShareChannel(() => new CustomCodeDeviceV2.CustomCodeDeviceV2(), config, out device);
            device.Start();
            try
            {
                var context = channel.CreateMessageContext(new HL7Message(TestEnvironment.Adt));
                device.ProcessMessage(context);
                Assert.Contains("ROE^JOHN", context.Message.ToString());
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
