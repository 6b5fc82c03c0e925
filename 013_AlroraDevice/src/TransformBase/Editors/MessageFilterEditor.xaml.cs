using System.Windows.Controls;
using System.Windows.Data;

namespace Alrora.Device.TransformBase.Editors
{
    /// <summary>Editor of a message filter step: its source text.</summary>
    public class MessageFilterEditor : UserControl
    {
        public MessageFilterEditor(MessageFilterFunction function)
        {
            DataContext = function;
            var box = new TextBox { AcceptsReturn = true };
            box.SetBinding(TextBox.TextProperty, new Binding("Source") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Content = box;
        }
    }
}
