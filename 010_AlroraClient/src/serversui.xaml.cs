/*
 * Handles user interaction for a WPF server list control. When its data context becomes a
 * ServersUiVm, it listens for added servers and moves keyboard focus to the server name box. A
 * double-click on a group element asks that element's GroupVm to jump to itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using System.Windows.Threading;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ServersUi.xaml
    /// </summary>
    public partial class ServersUi : UserControl
    {
        private ServersUiVm m_Vm;

        public ServersUi()
        {
            InitializeComponent();
            DataContextChanged += (o, e) =>
            {
                m_Vm = DataContext as ServersUiVm;
                if (m_Vm == null)
                    return;
                // Background priority defers the focus until the dispatcher has finished
                // higher-priority layout and render work.
                m_Vm.OnServerAdded += (o2, e2) => Dispatcher.BeginInvoke(new Action(delegate
                {
                    ServerNameTextBox.Focus();
                    ServerNameTextBox.SelectAll();
                }), DispatcherPriority.Background);
            };
        }

        private void Group_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click acts; single clicks are ignored.
            if (e.ClickCount != 2)
                return;

            var uiElement = sender as FrameworkElement;
            if (uiElement == null)
                return;

            var aGroupVm = uiElement.DataContext as GroupVm;
            if (aGroupVm == null)
                return;

            aGroupVm.JumpToGroup(aGroupVm);
        }
    }
}
