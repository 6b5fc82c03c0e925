/*
 * Shows a plugin's input message type, or its output type when the parameter is the text out, as
 * the short name after the last dot of the stored type name.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Share.Entity;

namespace Alrora.Client {
	public class DeviceInOutMessageTypeConverter : MarkupExtension, IValueConverter {
		private static DeviceInOutMessageTypeConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new DeviceInOutMessageTypeConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var device = value as Plugin;
			if (device == null) return "<Unknown>";

			if (parameter != null && parameter.ToString() == "out") {
				var outData = device.OutDataTypeName;
				// With no dot, LastIndexOf gives -1, so the whole name is kept; a null name shows
				// as empty text. For example, A.B.Msg becomes Msg.
				return outData != null ? outData.Substring(outData.LastIndexOf('.') + 1) : "";
			}
			
			var inData = device.InDataTypeName;
			return inData != null ? inData.Substring(inData.LastIndexOf('.') + 1) : "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
