/*
 * Returns true when the bound value is a plugin whose Flags, cast to DeviceDefinitionFlags,
 * include RemoteDevice. Other bits set alongside it do not change the result, and non-plugins and
 * null give false.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Share.Entity;
using Alrora.Core;

namespace Alrora.Client{
	public class IsNonProcessingDeviceConverter : MarkupExtension, IValueConverter {
		private static IsNonProcessingDeviceConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new IsNonProcessingDeviceConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var plugin = value as Plugin;
			return plugin != null && ((DeviceDefinitionFlags)plugin.Flags).HasFlag(DeviceDefinitionFlags.RemoteDevice);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
