using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device.TransformBase.Editors
{
    /// <summary>Editor of a map table step: its source text; its PopupEditor picks the table.</summary>
    public partial class MapTableEditor : UserControl
    {
        public MapTableEditor(MapTableFunction function)
        {
            InitializeComponent();
            DataContext = function;
            ((FrameworkElement)Resources["PopupEditor"]).DataContext = function;
        }
    }
}
