/*
 * WPF converter that shows a value's text with a space before "Days", so "TwoDays" becomes "Two
 * Days". Null gives DependencyProperty.UnsetValue, and converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Alrora.Share
{
    public  class DatePeriodEnumToWordsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                return value.ToString().Replace("Days", " Days"); // value is not null, convert the text
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
