/*
 * Turns a click on a cluster into selecting its server as a whole. The handler finds the ServersUi
 * ancestor, takes its selected server, and sets the selection type to ServerEntity through that
 * server's MainWindowVm.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ClusterControl.xaml
    /// </summary>
    public partial class ClusterControl : UserControl
    {
        public ClusterControl()
        {
            InitializeComponent();
        }

        private void ClusterControl_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ServerVm serverVm = ((ServersUiVm)((ServersUi)WPFHelpers.GetParentOfType(this, typeof(ServersUi))).DataContext).SelectedServer; // ServersUi shows its view model's selected server

            serverVm.MainWindowVm.ServersUiVm.SelectionType = ServerUiSelection.ServerEntity;
            serverVm.MainWindowVm.ServersUiVm.SelectedServer = serverVm;
        }
    }
}
