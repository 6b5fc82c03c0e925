/*
 * Returns a boxed true only when the bound value is a Plugin, so XAML can tell plugin items apart
 * from other items; null and every other type give false. ProvideValue hands XAML one shared
 * instance.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Share.Entity;

namespace Alrora.Client{
	public class IsDeviceDefinitionConverter : MarkupExtension, IValueConverter {
		private static IsDeviceDefinitionConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new IsDeviceDefinitionConverter());
		}

	    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is Plugin;

	    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
