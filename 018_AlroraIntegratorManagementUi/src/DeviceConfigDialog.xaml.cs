using Alrora.Core;

namespace Alrora.Integrator.ManagementUi
{
	/// <summary>
	/// Shows the configuration screen of the device selected on the agents tab.
	/// </summary>
	public partial class DeviceConfigDialog : WindowBase
	{
		public DeviceConfigDialog(MainWindowVm mainWindowVm)
		{
			InitializeComponent();
			DataContext = mainWindowVm;
		}
	}
}
