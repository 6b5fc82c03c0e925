using System.Windows.Controls;
using System.Windows.Controls.Primitives;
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

    /// <summary>Editor of a table step: the table it maps through (pick, add, remove) and the rows of that table.</summary>
    public class TableEditor : UserControl
    {
        public TableEditor(TableTransformer transformer)
        {
            DataContext = transformer;
            var tables = new ComboBox { MinWidth = 150, DisplayMemberPath = "Name" };
            tables.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("TransformerBase.BaseViewModel.DeviceConfiguration.TableMappings"));
            tables.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedTable"));
            var bar = new StackPanel { Orientation = Orientation.Horizontal };
            bar.Children.Add(tables);
            bar.Children.Add(new Button { Content = "Add Table", Command = transformer.AddTableCommand });
            bar.Children.Add(new Button { Content = "Remove Table", Command = transformer.RemoveTableCommand });
            bar.Children.Add(new Button { Content = "Use Table Description", Command = transformer.ResetDescriptionCommand });
            var grid = new DataGrid { AutoGenerateColumns = false };
            grid.Columns.Add(new DataGridTextColumn { Header = "In Value", Binding = new Binding("InValue") });
            grid.Columns.Add(new DataGridTextColumn { Header = "Out Value", Binding = new Binding("OutValue") });
            grid.Columns.Add(new DataGridTextColumn { Header = "Description", Binding = new Binding("Description") });
            grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("TableMappingWithPath.TableMapping.Mappings"));
            var panel = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            panel.Children.Add(bar);
            panel.Children.Add(grid);
            Content = panel;
        }
    }
}
