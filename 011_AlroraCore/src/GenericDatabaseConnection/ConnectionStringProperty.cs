/*
 * Wraps one property of a DbConnectionStringBuilder so it can be edited in WPF. The constructor
 * reads the property's current value and its Description and Category attributes by reflection.
 * Setting PropertyValue writes the value into the builder and passes the builder's rebuilt
 * connection string to the parent control. If that write fails, the exception text replaces the
 * description. PropertyEditor builds a TextBox, CheckBox or ComboBox bound to these properties,
 * and the int converter turns TextBox text into Int32.
 */
using System;
using System.Data.Common;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Alrora.Core.GenericDatabaseConnection
{
    public class ConnectionStringProperty : NotifyBase
    {
        readonly PropertyInfo m_PropertyInfo;
        readonly DbConnectionStringBuilder m_CnBuilder;
        readonly GenericDatabaseConnectionControl m_Parent;
        readonly string m_PropertyDescription;
        /// <summary>
        /// Exception text from the last failed write. It is cleared on success and shown instead of
        /// the description while it is not empty.
        /// </summary>
        string m_ConversionError;
        /// <summary>
        /// Cached value that the setter compares against, so RefreshValue must be called after the
        /// builder is changed by other code.
        /// </summary>
        object m_PropertyValue;
        /// <summary>
        /// Holds the last editor built; for an unsupported type the getter returns the previous
        /// editor or null.
        /// </summary>
        FrameworkElement m_PropertyEditor;

        public ConnectionStringProperty(PropertyInfo pi, DbConnectionStringBuilder builder, GenericDatabaseConnectionControl parent)
        {
            m_PropertyInfo = pi;
            m_CnBuilder = builder;
            m_Parent = parent;
            RefreshValue();

            //reflection time!  To get descriptions.
            PropertyCategory = "General";
            // Category falls back to General when no CategoryAttribute is found; if several
            // attributes of one kind exist, the last one read wins.
            foreach (var attributes in pi.GetCustomAttributes(false))
            {
                if (attributes is DescriptionAttribute)
                {
                    m_PropertyDescription = ((DescriptionAttribute)attributes).Description;
                }
                else if (attributes is CategoryAttribute)
                {
                    PropertyCategory = ((CategoryAttribute)attributes).Category;
                }
            }
        }

        public void RefreshValue()
        {
            // Does nothing when no PropertyInfo was given.
            if (m_PropertyInfo != null)
            {
                m_PropertyValue = m_PropertyInfo.GetValue(m_CnBuilder, null);
                RaisePropertyChanged("PropertyValue");
            }
        }

        public String PropertyName
        {
            get
            {
                return m_PropertyInfo.Name;
            }
        }

        public Type PropertyType
        {
            get
            {
                return m_PropertyInfo.PropertyType;
            }
        }

        public String PropertyDescription
        {
            get
            {
                if (!String.IsNullOrEmpty(m_ConversionError))
                {
                    return m_ConversionError;
                }
                return m_PropertyDescription;
            }
        }

        public String PropertyCategory { get; set; }

        public Object PropertyValue
        {
            get
            {
                return m_PropertyValue;
            }
            set
            {
                // Unchanged values are skipped, so a binding echo does not rewrite the builder or
                // the parent's connection string.
                if (!Object.Equals(m_PropertyValue, value))
                {
                    // The cache updates before the write, so a rejected value stays on screen
                    // while the builder keeps its old one.
                    m_PropertyValue = value;
                    RaisePropertyChanged("PropertyValue");
                    try
                    {
                        m_PropertyInfo.SetValue(m_CnBuilder, value, null);
                        m_ConversionError = String.Empty;
                    }
                    catch (Exception ex)
                    {
                        m_ConversionError = ex.ToString();
                        // Rethrown so the binding sees the failure; the finally block still raises
                        // the description change so the error appears in the tooltip.
                        throw;
                    }
                    finally
                    {
                        RaisePropertyChanged("PropertyDescription");
                    }
                    // Reached only when SetValue succeeded, so the parent never receives a string
                    // built from a rejected value.
                    m_Parent.ConnectionString = m_CnBuilder.ConnectionString;
                }
            }
        }

        /// <summary>
        /// Each get creates a new control and bindings; the bindings have no Source, so they
        /// resolve against the editor's DataContext.
        /// </summary>
        public FrameworkElement PropertyEditor
        {
            get
            {
                Binding pv = new Binding("PropertyValue")
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                Binding pd = new Binding("PropertyDescription");

                // Int properties share the TextBox path and add the converter, so typed text such
                // as "30" is stored as 30.
                if (PropertyType == typeof(String) || PropertyType == typeof(int))
                {
                    TextBox pe = new TextBox { BorderThickness = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
                    if (PropertyType == typeof(int))
                    {
                        pv.Converter = new ConnectionStringPropertyIntConverter();
                    }
                    pe.SetBinding(TextBox.TextProperty, pv);
                    pe.SetBinding(TextBox.ToolTipProperty, pd);
                    m_PropertyEditor = pe;
                }
                else if (PropertyType == typeof(Boolean))
                {
                    CheckBox pe = new CheckBox { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(3) };
                    pe.SetBinding(CheckBox.IsCheckedProperty, pv);
                    pe.SetBinding(CheckBox.ToolTipProperty, pd);
                    m_PropertyEditor = pe;
                }
                else if (PropertyType == typeof(IEnumerable))
                {
                    ComboBox pe = new ComboBox { ItemsSource = PropertyValue as IEnumerable };
                    pe.SetBinding(ComboBox.SelectedItemProperty, pv);
                    pe.SetBinding(ComboBox.ToolTipProperty, pd);
                    m_PropertyEditor = pe;
                }

                return m_PropertyEditor;
            }
        }
    }

    public class ConnectionStringPropertyIntConverter : IValueConverter
    {
        #region IValueConverter Members

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return value.ToString();
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Int32.Parse uses the current culture rather than the culture argument, and text such
            // as "12a" throws a FormatException.
            return Int32.Parse(value.ToString());
        }

        #endregion
    }
}
