/*
 * A XAML markup-extension converter that shows an element only when the bound value equals the
 * converter parameter and collapses it otherwise; every markup use shares one cached instance.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alrora.Core
{
    public class EnumToVisibilityConverter : MarkupExtension, IValueConverter
    {
        private static EnumToVisibilityConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new EnumToVisibilityConverter());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value's own Equals decides, so the parameter must be of the same type: an enum
            // member compared with a string parameter is unequal and gives Collapsed.
            return value.Equals(parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
