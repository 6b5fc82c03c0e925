using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device.TransformBase.Editors
{
    /// <summary>Editor of a segment filter step: its source text; its PopupEditor sets include/exclude and the segments.</summary>
    public partial class SegmentFilterEditor : UserControl
    {
        public SegmentFilterEditor(SegmentFilterFunction function)
        {
            InitializeComponent();
            DataContext = function;
            ((FrameworkElement)Resources["PopupEditor"]).DataContext = function;
        }
    }
}
