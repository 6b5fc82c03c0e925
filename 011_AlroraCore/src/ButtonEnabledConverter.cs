/*
 * Maps a boolean enabled flag to opacity for WPF bindings: true gives 1 and false gives 0.5. Any
 * target type other than double gets 1 without reading the value.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Alrora.Core
{
    public class ButtonEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(double))
            {
                // The value must be a bool here, because a null or non-bool value fails this cast.
                if ((bool)value)
                    return 1; // fully visible
                return 0.5; // 50% visible
            }
            return 1; // fully visible
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
