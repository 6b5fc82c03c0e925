using System.Windows;
using Alrora.Core;

namespace Alrora.SystemDevice.QueueDevice
{
    /// <summary>
    /// Asks where and how messages are exported: the file, the frame written before and after each message
    /// (as HexString text), and whether each message goes to a file of its own.
    /// </summary>
    public partial class ExportMessageDialog : WindowBase
    {
        public ExportMessageDialog(string startFrame, string endFrame, string fileName, bool filePerMessage)
        {
            InitializeComponent();
            StartFrameText.Text = startFrame;
            EndFrameText.Text = endFrame;
            FileNameText.Text = fileName;
            FilePerMessageCheck.IsChecked = filePerMessage;
        }

        public string StartFrame => StartFrameText.Text;

        public string EndFrame => EndFrameText.Text;

        public bool FilePerMessage => FilePerMessageCheck.IsChecked == true;

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
