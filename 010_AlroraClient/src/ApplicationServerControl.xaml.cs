/*
 * Makes a click on an application server's visual select it in the enclosing ServersUi. The bound
 * ApplicationServer is captured whenever the DataContext changes, the owning server and the
 * ServersUiVm are looked up once the control is loaded, and the mouse handler writes all three
 * into the ServersUiVm.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ApplicationServerControl.xaml
    /// </summary>
    public partial class ApplicationServerControl : UserControl
    {
        private ApplicationServer m_Vm;
        private ServerVm m_ServerVm;
        private ServersUiVm m_ServersUiVm;

        public ApplicationServerControl()
        {
            InitializeComponent();

            DataContextChanged += (o, e) =>
                {
                    m_Vm = (ApplicationServer) this.DataContext;
                };

            Loaded += (o, e) =>
                          {
                // Both lookups walk up to the same ServersUi ancestor, so they only succeed once
                // the control sits in the visual tree, which is why they run on Loaded rather than
                // in the constructor.
                m_ServerVm = ((ServersUiVm)((ServersUi)WPFHelpers.GetParentOfType(this, typeof(ServersUi))).DataContext).SelectedServer; // ServersUi shows its view model's selected server
                m_ServersUiVm = (ServersUiVm)((ServersUi)WPFHelpers.GetParentOfType(this, typeof(ServersUi))).DataContext;
                          };
        }

        private void Server_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_ServersUiVm.SelectionType = ServerUiSelection.ApplicationServer;
            m_ServersUiVm.SelectedServer = m_ServerVm;
            m_ServersUiVm.SelectedApplicationServer = m_Vm;

            // Marking the event handled stops it bubbling to ancestor elements, whose own mouse
            // handlers would otherwise run after this selection.
            e.Handled = true;
        }

    }
}
