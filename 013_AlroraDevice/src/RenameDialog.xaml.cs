/*
 * Modal window asking for a new name: OK copies the NewName text into ReplacementName with a true
 * DialogResult, and Cancel returns false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device
{
	/// <summary>
	/// Interaction logic for RenameDialog.xaml
	/// </summary>
	public partial class RenameDialog : Window
	{
		public RenameDialog()
		{
			InitializeComponent();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			ReplacementName = NewName.Text;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		/// <summary>
		/// Stays null unless OK was pressed.
		/// </summary>
		public string ReplacementName { get; internal set; }
	}
}
