using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.SystemDevice.HL7BranchDevice
{
    /// <summary>
    /// Interaction logic for HL7BranchDeviceUI.xaml
    /// </summary>
    public partial class HL7BranchDeviceUI : UserControl
    {
        public HL7BranchDeviceUI(HL7BranchDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            InitializeComponent();
            DataContext = new HL7BranchDeviceViewModel(config, deviceUIParams);
        }
    }
}
