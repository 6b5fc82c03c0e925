using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device.TransformBase.Editors
{
    /// <summary>Editor of a custom code step: its source text; its PopupEditor picks the function.</summary>
    public partial class CustomCodeEditor : UserControl
    {
        public CustomCodeEditor(CustomCodeFunction function)
        {
            InitializeComponent();
            DataContext = function;
            ((FrameworkElement)Resources["PopupEditor"]).DataContext = function;
        }
    }
}
