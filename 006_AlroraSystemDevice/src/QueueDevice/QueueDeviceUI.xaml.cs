using System.Windows;
using System.Windows.Controls;
using Alrora.Share.Entity;
using Alrora.Share;
using System.Windows.Threading;


namespace Alrora.SystemDevice.QueueDevice
{
    public partial class QueueDeviceUI : UserControl
    {			
		public QueueDeviceUI()
		{
		}
	}
}
