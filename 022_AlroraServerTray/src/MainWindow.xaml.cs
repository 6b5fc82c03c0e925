/*
 * Code-behind that loads the window's markup and binds it to a UI-backed MainWindowVm.
 */
namespace Alrora.ServerTray
{
    using System.CodeDom.Compiler;
    using System.Windows;

    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new MainWindowVm(true);
        }
    }
}
