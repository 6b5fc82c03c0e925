/*
 * Code-behind for the device editor: it sets a view model over the given configuration as the data
 * context and keeps the two split modes exclusive when either radio button is checked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device.OutboundHL7Device
{
	/// <summary>
	/// Interaction logic for MultiOutboundHL7DeviceUI.xaml
	/// </summary>
    public partial class MultiOutboundHL7DeviceUI : UserControl
    {
        private readonly MultiOutboundHL7DeviceConfiguration Configuration;
		public MultiOutboundHL7DeviceUI(MultiOutboundHL7DeviceConfiguration config)
		{
			this.InitializeComponent();
            this.Configuration = config;
			this.DataContext = new MultiOutboundHL7DeviceViewModel(config);
        }

        private void EnableSplitByLinesRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Both flags are written together so that checking one mode turns the other off; each
            // setter raises a change only when its value actually changes.
            Configuration.EnableSplitByLines = true;
            Configuration.EnableSplitBySize = false;
        }

        private void EnableSplitBySize_Checked(object sender, RoutedEventArgs e)
        {
            Configuration.EnableSplitByLines = false;
            Configuration.EnableSplitBySize = true;
        }
    }
}
