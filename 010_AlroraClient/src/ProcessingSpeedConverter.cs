/*
 * Shows a MessageProcessingScale value as its enum name with every underscore replaced by a slash,
 * so a name such as A_B would read A/B. Other values, null included, show empty text.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client{
	public class ProcessingSpeedConverter : MarkupExtension, IValueConverter {
		private static ProcessingSpeedConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new ProcessingSpeedConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (value is MessageProcessingScale)
				return ((MessageProcessingScale)value).ToString().Replace("_", "/");
			return "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
