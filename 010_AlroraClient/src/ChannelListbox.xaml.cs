using System.Windows.Controls;

namespace Alrora.Client
{
    /// <summary>
    /// The channels of one tab (the DataContext is its TabVm), each shown by a ChannelControl.
    /// </summary>
    public partial class ChannelListbox : UserControl
    {
        public ChannelListbox()
        {
            InitializeComponent();
        }
    }
}
