/*
 * Modal dialog that binds to its own TabName property, focuses and selects the name box once
 * loaded, and sets DialogResult to true only through Save.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Client {
	public partial class AddRenameTab : Window{
		public AddRenameTab() {
			InitializeComponent();

			DataContext = this;
			Loaded += (o, e) => {
				Dispatcher.BeginInvoke(new Action(() => {
					tabName.Focus();
					tabName.SelectAll();
				}));
			};
		}

		public string TabName { get; set; }

		private void Cancel_Click(object sender, RoutedEventArgs e) {
			Close();
		}

		private void Save_Click(object sender, RoutedEventArgs e) {
			DialogResult = true;
			Close();
		}
	}
}
