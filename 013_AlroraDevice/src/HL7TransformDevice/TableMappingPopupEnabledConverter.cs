/*
 * Enables the table mapping popup exactly when the bound value is non-null.
 */
using System;
using System.Windows.Data;

namespace Alrora.Device.HL7TransformDevice
{
    public class TableMappingPopupEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is only tested for null, so any object, such as an empty string, returns
            // true.
            if (value != null)
                return true;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
