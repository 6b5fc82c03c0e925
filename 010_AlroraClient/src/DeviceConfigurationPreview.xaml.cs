using System.Windows;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for DeviceConfigurationPreview.xaml
    /// </summary>
    public partial class DeviceConfigurationPreview
    {
        public DeviceConfigurationPreview()
        {
            InitializeComponent();
        }
    }
}
