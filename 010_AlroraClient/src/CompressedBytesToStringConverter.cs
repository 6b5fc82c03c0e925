/*
 * Value converter that shows a compressed byte array as formatted JSON text through the Core
 * decompression and JSON formatting helpers. One shared static instance serves every XAML use.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alrora.Client
{
    public class CompressedBytesToStringConverter : MarkupExtension, IValueConverter
    {
        private static CompressedBytesToStringConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new CompressedBytesToStringConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-array or zero-length input shows as an empty string and never reaches the
            // decompressor.
            if (!(value is byte[]) || ((byte[])value).Length == 0)
                return string.Empty;

            bool truncated;
            return Alrora.Core.JsonFormatter.FormatJson(Alrora.Core.Compression.Decompress((byte[])value, -1), out truncated, 100000);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The reverse direction expects a DateTime and returns its time of day; any other
            // value throws InvalidCastException.
            return ((DateTime)value).TimeOfDay;
        }
    }
}
