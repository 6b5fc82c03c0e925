/*
 * Hides a path control when the bound transformer does not set a path value. A null value gives
 * Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Alrora.Device.HL7TransformDevice
{
    public class PathVisibilityConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value!=null)
            {
                // Any non-null value is cast, so it must be an HL7Transformer.
                var transformer = (HL7Transformer)value;
                // Hidden keeps the layout space, unlike Collapsed.
                if(!transformer.SetsPathValue) return Visibility.Hidden;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
