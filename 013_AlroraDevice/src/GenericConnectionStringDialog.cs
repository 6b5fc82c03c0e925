using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>Asks for a database connection (provider and connection string) and the name of the model to generate.</summary>
    public class GenericConnectionStringDialog : Window
    {
        private readonly TextBox modelName = new TextBox { Margin = new Thickness(4), Text = "DatabaseEntities" };

        public GenericConnectionStringDialog(IDeviceUIParams deviceUiParams)
        {
            Title = "Database Connection";
            Width = 520;
            SizeToContent = SizeToContent.Height;
            DatabaseConnectionControl = new DatabaseConnectionControl();
            var ok = new Button { Content = "OK", IsDefault = true, Width = 70, Margin = new Thickness(4) };
            ok.Click += (s, e) => { if (!string.IsNullOrWhiteSpace(ModelName) && !string.IsNullOrWhiteSpace(DatabaseConnectionControl.ConnectionString)) DialogResult = true; };
            var cancel = new Button { Content = "Cancel", IsCancel = true, Width = 70, Margin = new Thickness(4) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(DatabaseConnectionControl);
            panel.Children.Add(new Label { Content = "Model name:" });
            panel.Children.Add(modelName);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public string ModelName => modelName.Text.Trim();

        public DatabaseConnectionControl DatabaseConnectionControl { get; private set; }
    }

    /// <summary>A provider (the ADO.NET providers of this machine) and a connection string.</summary>
    public class DatabaseConnectionControl : StackPanel
    {
        private readonly ComboBox provider = new ComboBox { Margin = new Thickness(4), IsEditable = true };
        private readonly TextBox connectionString = new TextBox { Margin = new Thickness(4) };

        public DatabaseConnectionControl()
        {
            provider.ItemsSource = DbProviderFactories.GetFactoryClasses().Rows.Cast<DataRow>().Select(r => (string)r["InvariantName"]).ToList();
            Children.Add(new Label { Content = "Provider:" });
            Children.Add(provider);
            Children.Add(new Label { Content = "Connection string:" });
            Children.Add(connectionString);
        }

        public string SelectedProvider => provider.Text;

        public string ConnectionString => connectionString.Text;

        public void SetConnectionString(string providerName, string value)
        {
            provider.Text = providerName;
            connectionString.Text = value;
        }
    }
}
