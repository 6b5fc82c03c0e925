/*
 * WPF binding converter that turns an Exception into the text returned by GetExceptionChain(true),
 * and any other value, including null, into an empty string.
 */
using System;
using System.Windows.Data;
using Alrora.Core;

namespace Alrora.MessageViewers
{
    public class ExceptionToStringConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Exception ex = value as Exception;
            return (ex != null) ? ex.GetExceptionChain(true) :string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
