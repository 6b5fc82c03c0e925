using System;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Core.GenericDatabaseConnection
{
    /// <summary>
    /// Edits a connection string for a chosen ADO.NET provider: every browsable property of the
    /// provider's connection string builder becomes a ConnectionStringProperty row, and each edit
    /// writes the whole string back to ConnectionString. Provider views (IProviderStandardView)
    /// read and write the builder through IProviderViewHost.
    /// </summary>
    public class GenericDatabaseConnectionControl : UserControlBase, IProviderViewHost
    {
        public static readonly DependencyProperty ConnectionStringProperty =
            DependencyProperty.Register("ConnectionString", typeof(string), typeof(GenericDatabaseConnectionControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnConnectionStringChanged));

        public static readonly DependencyProperty ProviderNameProperty =
            DependencyProperty.Register("ProviderName", typeof(string), typeof(GenericDatabaseConnectionControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnProviderNameChanged));

        private readonly ItemsControl m_Properties = new ItemsControl();
        private DbConnectionStringBuilder m_Builder = new DbConnectionStringBuilder();
        private bool m_Updating;

        public GenericDatabaseConnectionControl()
        {
            // Each row: the property's name, then its editor.
            var row = new FrameworkElementFactory(typeof(DockPanel));
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("PropertyName"));
            name.SetValue(FrameworkElement.WidthProperty, 160.0);
            name.SetValue(DockPanel.DockProperty, Dock.Left);
            var editor = new FrameworkElementFactory(typeof(ContentPresenter));
            editor.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("PropertyEditor"));
            row.AppendChild(name);
            row.AppendChild(editor);
            m_Properties.ItemTemplate = new DataTemplate { VisualTree = row };
            Content = new ScrollViewer { Content = m_Properties };
        }

        public string ConnectionString
        {
            get { return (string)GetValue(ConnectionStringProperty); }
            set { SetValue(ConnectionStringProperty, value); }
        }

        public string ProviderName
        {
            get { return (string)GetValue(ProviderNameProperty); }
            set { SetValue(ProviderNameProperty, value); }
        }

        private static void OnProviderNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GenericDatabaseConnectionControl)d).CreateBuilder();
        }

        private static void OnConnectionStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (GenericDatabaseConnectionControl)d;
            if (control.m_Updating) return;
            control.LoadConnectionString();
        }

        private void CreateBuilder()
        {
            DbConnectionStringBuilder builder = null;
            try
            {
                if (!String.IsNullOrEmpty(ProviderName))
                    builder = DbProviderFactories.GetFactory(ProviderName).CreateConnectionStringBuilder();
            }
            catch (ArgumentException) { }
            m_Builder = builder ?? new DbConnectionStringBuilder();
            LoadConnectionString();
        }

        private void LoadConnectionString()
        {
            try
            {
                m_Builder.ConnectionString = ConnectionString ?? String.Empty;
            }
            catch (ArgumentException) { }

            m_Properties.ItemsSource = m_Builder.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.DeclaringType != typeof(DbConnectionStringBuilder) && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Where(p => p.GetCustomAttribute<System.ComponentModel.BrowsableAttribute>()?.Browsable != false)
                .Select(p => new ConnectionStringProperty(p, m_Builder, this))
                .ToList();
        }

        public string GetBuilderValue(string key)
        {
            object value;
            return m_Builder.TryGetValue(key, out value) ? value?.ToString() : null;
        }

        public void SetBuilderValue(string key, string value)
        {
            m_Builder[key] = value;
            m_Updating = true;
            try
            {
                ConnectionString = m_Builder.ConnectionString;
            }
            finally
            {
                m_Updating = false;
            }
        }
    }
}
