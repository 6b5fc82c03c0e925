/*
 * Turns a plugin into its display name. When the converter parameter is the text Description, it
 * gives the plugin's description instead, with the class name in parentheses for user plugins.
 * Anything that is not a plugin shows a selection prompt.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Share.Entity;

namespace Alrora.Client {
	public class DeviceDefinitionToString : MarkupExtension, IValueConverter {
		private static DeviceDefinitionToString _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new DeviceDefinitionToString());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var plugin = value as Plugin;
			if (plugin == null) return "<Select Device>";

			// The parameter is matched exactly and case-sensitively.
			return parameter != null && parameter.ToString() == "Description" ?
				string.Format("{0}{1}", plugin.Description, plugin.IsUserPlugin ? " (" + plugin.PluginClassName + ")" : "") :
				plugin.DisplayName;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
