using Alrora.Core;
using Alrora.Device.CustomCodeDeviceV2;

namespace Alrora.Device
{
    /// <summary>View model of the template device screen: the custom code device V2 screen over the template device's configuration.</summary>
    public class TemplateDeviceViewModel : ViewModelBase
    {
        public TemplateDeviceViewModel(WPFCustomCodeConfiguration config, IDeviceUIParams deviceUIParams)
        {
            BaseDeviceUi = new WPFCustomCodeDeviceUI(config, deviceUIParams);
        }

        /// <summary>The custom code device V2 screen the template device shows.</summary>
        public WPFCustomCodeDeviceUI BaseDeviceUi { get; private set; }
    }
}
