/*
 * Modal dialog bound to its own Text property; clicking add sets DialogResult true and closes,
 * leaving Text for the caller to read.
 */
using System.Windows;

namespace Alrora.Client {
    /// <summary>
    /// Interaction logic for AddCommentDialog.xaml
    /// </summary>
    public partial class AddCommentDialog : Window {
        public AddCommentDialog() {
            InitializeComponent();
            DataContext = this;
        }

        public string Text { get; set; }

        private void AddComment_OnClick(object sender, RoutedEventArgs e) {
            DialogResult = true;
            Close();
        }

    }
}
