using Alrora.Core;

namespace Alrora.Client
{
    /// <summary>
    /// The package manager: device, channel, viewer and snippet packages of the NuGet repositories
    /// of a server, installed and uninstalled through its PackageManagerDialogVm.
    /// </summary>
    public partial class PackageManagerDialog : WindowBase
    {
        public PackageManagerDialog(ServerVm serverVm)
        {
            InitializeComponent();
            DataContext = new PackageManagerDialogVm(serverVm);
        }
    }
}
