using System.Windows;
using Alrora.Core;

namespace Alrora.Share
{
    /// <summary>
    /// The package details of PackageCreator, confirmed with Create.
    /// </summary>
    public partial class PackageCreatorDialog : WindowBase
    {
        public PackageCreatorDialog()
        {
            InitializeComponent();
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
