using System;
using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Device.MessageReader
{
    public partial class MessageReaderUI : UserControl
    {
        public MessageReaderUI(MessageReaderConfiguration config, IDeviceUIParams deviceUIParams)
        {
            this.InitializeComponent();
            this.ReaderTypeComboBox.ItemsSource = Enum.GetValues(typeof(ReaderTypes));
            this.DataContext = new DelimitedReaderVm(config);
        }
    }
}
