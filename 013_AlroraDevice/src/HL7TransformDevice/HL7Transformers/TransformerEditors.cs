using System.Windows.Controls;
using System.Windows.Data;

namespace Alrora.Device.HL7TransformDevice.HL7Transformers
{
    /// <summary>Editor of an expression step: the expression text.</summary>
    public class ExpressionEditor : UserControl
    {
        public ExpressionEditor(ExpressionTransformer transformer)
        {
            Transformer = transformer;
            DataContext = transformer;
            var box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new Binding("ExpressionEvaluator.Expression") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Content = box;
        }

        public ExpressionTransformer Transformer { get; private set; }
    }

    /// <summary>Editor of a table step: the rows of its table.</summary>
    public class TableEditor : UserControl
    {
        public TableEditor(TableTransformer transformer)
        {
            DataContext = transformer;
            var grid = new DataGrid { AutoGenerateColumns = false };
            grid.Columns.Add(new DataGridTextColumn { Header = "In Value", Binding = new Binding("InValue") });
            grid.Columns.Add(new DataGridTextColumn { Header = "Out Value", Binding = new Binding("OutValue") });
            grid.Columns.Add(new DataGridTextColumn { Header = "Description", Binding = new Binding("Description") });
            grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("TableMappingWithPath.TableMapping.Mappings"));
            Content = grid;
        }
    }
}
