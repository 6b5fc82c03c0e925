/*
 * Window that shows a byte array in a hex box control, passes its two status labels through, and
 * moves keyboard focus into the inner hex box whenever its visibility changes.
 */
using System.Windows;

namespace Alrora.MessageViewers
{
    /// <summary>
    /// Interaction logic for HexViewer.xaml
    /// </summary>
    public partial class HexViewer : Window
    {
        public HexViewer()
        {
            InitializeComponent();
            HexBox.VisibleChanged += HexBox_VisibleChanged;
        }

        public string StatusLabel1 { get { return HexBox.StatusLabel1; } set { HexBox.StatusLabel1 = value; } }
        public string StatusLabel2{ get { return HexBox.StatusLabel2; } set { HexBox.StatusLabel2 = value; } }

        private void HexBox_VisibleChanged(object sender, System.EventArgs e)
        {
            HexBox.HexBox.Focus();
        }

        /// <summary>
        /// The bytes are wrapped in a DynamicByteProvider for the hex box.
        /// </summary>
        public HexViewer(byte[] messageBytes) : this()
        {
            HexBox.ByteProvider = new Be.Windows.Forms.DynamicByteProvider(messageBytes);
        }
    }
}
