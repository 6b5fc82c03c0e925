/*
 * Turns a DateTime into the TimeSpan that has passed since it, measured against the current UTC
 * clock, and serves one shared instance when used as a markup extension.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alrora.Client
{
    public class ElapsedConverter : MarkupExtension, IValueConverter
    {
        static private ElapsedConverter _converter;

        // this allows us to use it as: Converter={local:ElapsedConverter}
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Creates the cached instance on first use and reuses it afterwards.
            return _converter ?? (_converter = new ElapsedConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var d = value as DateTime?;

            // Null or any non-DateTime value gives null.
            if (!d.HasValue) return null;

            // For example, 10:00 with UtcNow at 10:05 gives 00:05:00.
            return DateTime.UtcNow.Subtract(d.Value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
