using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device.TransformBase.Editors
{
    /// <summary>Editor of a message filter step: its source text; its PopupEditor holds the filter settings.</summary>
    public partial class MessageFilterEditor : UserControl
    {
        public MessageFilterEditor(MessageFilterFunction function)
        {
            InitializeComponent();
            DataContext = function;
            ((FrameworkElement)Resources["PopupEditor"]).DataContext = function;
        }
    }
}
