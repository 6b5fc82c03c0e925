using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Alrora.Share;

namespace Alrora.SystemDevice.Statistics
{
    /// <summary>
    /// The custom start and end pickers are shown only for the Custom date range.
    /// </summary>
    public partial class CustomDateRangeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateRangesWithCustom range && range == DateRangesWithCustom.Custom ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
