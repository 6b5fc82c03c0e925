  /*
   * A Border that wraps the given child element and keeps the device UI parameters it was built
   * with, exposed read-only.
   */
  using System.Windows;
  using System.Windows.Controls;

namespace Alrora.Core
{
    public class DeviceUiHost : Border
    {
        public IDeviceUIParams DeviceUiParams { get; }

        public DeviceUiHost(IDeviceUIParams deviceUiParams, FrameworkElement child)
        {
            Child = child;
            DeviceUiParams = deviceUiParams;
        }
    }
}
