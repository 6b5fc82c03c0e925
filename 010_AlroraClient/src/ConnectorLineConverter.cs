/*
 * Multi-value converter that picks, from a tracked set of connector lines, the first line that
 * either has no application server or has one equal to the bound server. It returns UnsetValue
 * when either input has the wrong type.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client {
	public class ConnectorLineConverter : MarkupExtension, IMultiValueConverter {
		private static ConnectorLineConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new ConnectorLineConverter());
		}

		public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var lines = value[0] as SafeTracker<ConnectorLine>;
			var appServer = value[1] as ApplicationServer;
			if (lines == null || appServer == null) return DependencyProperty.UnsetValue;
			// Order decides the result: a line without a server that comes before a matching line
			// wins. The result is null when no line qualifies.
			return lines.FirstOrDefault(l => l.ApplicationServer == null || l.ApplicationServer == appServer);
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
