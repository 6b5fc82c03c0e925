using System.Windows.Controls;
using System.Windows.Data;

namespace Alrora.Device.TransformBase.Editors
{
    /// <summary>Editor of a custom code step: its source text.</summary>
    public class CustomCodeEditor : UserControl
    {
        public CustomCodeEditor(CustomCodeFunction function)
        {
            DataContext = function;
            var box = new TextBox { AcceptsReturn = true };
            box.SetBinding(TextBox.TextProperty, new Binding("Source") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Content = box;
        }
    }
}
