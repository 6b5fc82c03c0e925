using System.Windows.Controls;
using System.Windows.Data;

namespace Alrora.Device.TransformBase.Editors
{
    /// <summary>Editor of a segment filter step: its source text.</summary>
    public class SegmentFilterEditor : UserControl
    {
        public SegmentFilterEditor(SegmentFilterFunction function)
        {
            DataContext = function;
            var box = new TextBox { AcceptsReturn = true };
            box.SetBinding(TextBox.TextProperty, new Binding("Source") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Content = box;
        }
    }
}
