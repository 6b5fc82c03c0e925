using System;
using System.Linq;
using System.Threading;
using Alrora.Core;
using Xunit;

namespace ProxySample1.Tests
{
    public class ProxySample1Tests
    {
        [Fact]
        public void Plugin_loads_by_its_attribute_and_its_device_processes_a_message()
        {
            var deviceType = typeof(ProxySample1Configuration).Assembly.GetType("ProxySample1.ProxySample1");
            var plugin = (DevicePluginAttribute)deviceType.GetCustomAttributes(typeof(DevicePluginAttribute), false)[0];
            Assert.Equal("ProxySample1", plugin.DisplayName);

            Assert.Equal("ProxySample1Factory", plugin.UserInterfaceFactory.Name);
            Assert.NotNull(deviceType.Assembly.GetManifestResourceStream("ProxySample1.DeviceIcon.png"));

            var device = (BaseDevice<ProxySample1Configuration>)Activator.CreateInstance(deviceType);
            device.Load("{\"AConfigurationProperty\":\"abc\"}");
            Assert.Equal("abc", device.Configuration.AConfigurationProperty);

            var context = new TestMessageContext("MSH|^~\\&|A|B\rPID|1||123");
            device.Start();
            device.ProcessMessageAsync(context, CancellationToken.None).Wait();
            device.Stop();

            Assert.False(context.StopProcessing);
            Assert.Equal(Environment.MachineName, ((IDiagnostics)device).GetDiagnostics());
        }

        [Fact]
        public void Configuration_longer_than_20_characters_is_invalid()
        {
            var config = new ProxySample1Configuration { AConfigurationProperty = new string('x', 21) };
            Assert.Equal("AConfigurationProperty must be 20 characters or less.", config[nameof(config.AConfigurationProperty)]);
            config.AConfigurationProperty = "short";
            Assert.Null(config[nameof(config.AConfigurationProperty)]);
        }
    }
}
