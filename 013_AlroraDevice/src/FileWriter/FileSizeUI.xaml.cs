/*
 * Code-behind for the WPF user control that FileSizeCondition creates lazily and returns as its
 * table cell control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// Interaction logic for FileSizeInline.xaml
    /// </summary>
    public partial class FileSizeInline : System.Windows.Controls.UserControl
    {
        public FileSizeInline()
        {
            this.InitializeComponent();
        }
    }
}
