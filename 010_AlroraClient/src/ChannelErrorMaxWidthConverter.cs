/*
 * Turns a bound width into a maximum width by subtracting 106 without going below 724, and returns
 * an unbounded width when the value cannot be cast to double.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client {
	public class ChannelErrorMaxWidthConverter : MarkupExtension, IValueConverter {
		private static ChannelErrorMaxWidthConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new ChannelErrorMaxWidthConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			try {
				var v = (double)value;
				// For example 1000 gives 894, while 800 gives 694, which is raised to 724.
				return Math.Max(724, v - 106);
			}
			catch {
				return Double.PositiveInfinity;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
