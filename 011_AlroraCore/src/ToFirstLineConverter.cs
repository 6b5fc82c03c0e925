/*
 * A XAML markup-extension converter that cuts a bound string at its first newline; non-strings
 * pass through, and one shared instance serves every use.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alrora.Core
{
    public class ToFirstLineConverter : MarkupExtension, IValueConverter
    {
        private static ToFirstLineConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new ToFirstLineConverter());
        }

		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string s = value as string;
			if (s == null) return value;
			int nIndex = s.IndexOf ('\n');
			// Example: "ab\ncd" gives "ab"; no newline (-1) or a leading one (0) returns the whole
			// string, and a "\r" before "\n" is kept.
			if (nIndex < 1) return s;
			return s.Substring (0, nIndex);
		}

		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
