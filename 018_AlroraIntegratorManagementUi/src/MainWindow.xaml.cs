/*
 * Binds the window to a new MainWindowVm, selects a tab when its path shape is clicked, and copies
 * the password box into the hub connection, as PasswordBox.Password cannot be data-bound.
 */
using System.Windows;
using System.Windows.Input;

namespace Alrora.Integrator.ManagementUi
{
	public partial class MainWindow
	{
		public MainWindow()
		{
			InitializeComponent();
			DataContext = m_Vm = new MainWindowVm(this);
		}


		private void TabPath_MouseLeftDown(object sender, MouseButtonEventArgs e)
		{
			var path = sender as System.Windows.Shapes.Path;

			if (path == null)
				return;

			var tabVm = path.DataContext as TabVm;
			if (tabVm == null)
				return;

			m_Vm.SelectedTab = tabVm;

			e.Handled = true;
		}


		private void ConnectionPassword_OnPasswordChanged(object sender, RoutedEventArgs e)
		{
			m_Vm.HubConnection.Password = ConnectionPassword.Password;
		}


		private readonly MainWindowVm m_Vm;
	}
}
