/*
 * Modal window that edits a BindableNugetPackage bound as its DataContext; OK closes it with a
 * true result only once Title, Keyword and Description are all non-blank.
 */
using System.Windows;
using System.Windows.Controls;

using Alrora.Share;

namespace Alrora.Device
{
	/// <summary>
	/// Interaction logic for SnippetDialog.xaml
	/// </summary>
	public partial class SnippetDialog : Window
	{
		public SnippetDialog(BindableNugetPackage pkg)
		{
			InitializeComponent();

			this.DataContext = pkg;
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			var bp = (BindableNugetPackage)this.DataContext;

			// Any blank field shows a message and keeps the dialog open so the user can correct
			// it.
			if (string.IsNullOrWhiteSpace(bp.Title) || string.IsNullOrWhiteSpace(bp.Keyword) || string.IsNullOrWhiteSpace(bp.Description))
			{
				Core.MessageDialog.Show("Title, Keyword, and Description must all be filled in.", "Missing Data", true, Core.MessageDialogStyle.Ok);
				return;
			}

			DialogResult = true;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
