/*
 * Gives the display name for a channel view model: an ordinary channel shows its own name, while a
 * system channel shows the name of its server, reached through its tab and group.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client{
	public class ChannelNameConverter : MarkupExtension, IValueConverter {
		private static ChannelNameConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new ChannelNameConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var channel = value as ChannelVm;
			if (channel != null) {
				return (!channel.ChannelEntity.IsSystemEntity) ? channel.ChannelName : channel.Tab.Group.Server.ServerEntity.Name;
			}
			// Values that are not channels, null included, show a placeholder.
			return "<Unknown>";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
