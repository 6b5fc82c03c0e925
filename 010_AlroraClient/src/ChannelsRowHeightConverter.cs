/*
 * Multi-value converter that picks the height of the channels row from the window height, the tab
 * strip height, the channel list, three window-state flags and a supplied minimized height. The
 * checks run in a fixed order. The first flag gives Auto, the visible flag gives a star share, and
 * the maximized flag gives the supplied height. Otherwise the row is capped at half the window
 * minus the tabs and 28 pixels, but only when the channels need more than that.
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
	public class ChannelsRowHeightConverter : MarkupExtension, IMultiValueConverter {
		private static ChannelsRowHeightConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new ChannelsRowHeightConverter());
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				var channels = values[2] as SafeObservable<ChannelVm>;
				// A null or unset value in any slot returns Auto before any cast runs.
				if (channels == null || values.Any(v => v == null || v == DependencyProperty.UnsetValue)) return GridLength.Auto;

				var mainWindowHeight = (double)values[0];
				var tabsHeight = (double)values[1];
				var isMax = (bool)values[3];
				var minimizedHeight = (GridLength)values[4];
				var isMin = (bool)values[5];
				var isVisible = (bool)values[6];

				if (isMin)
					return GridLength.Auto;

				if (isVisible)
				{
					Console.WriteLine("Star");
					return new GridLength(1, GridUnitType.Star);
				}

				if (isMax)
					return minimizedHeight;

				var targetAreaHeight = mainWindowHeight / 2 - (tabsHeight + /*statusbar height and tabs margin*/ 28);
				var channelList = channels.Where(c => !c.ChannelEntity.IsDeleted).ToList();
				var expandedChannelCount = channelList.Count(c => c.IsExpanded);
				var normalChannelCount = channelList.Count - expandedChannelCount;

				// Each collapsed channel counts 30 pixels and each expanded one 130. For example 4
				// collapsed and 1 expanded need 250; with a 900 window and 40-pixel tabs the
				// target is 450 - 68 = 382, so Auto is kept.
				var requiredHeight = normalChannelCount * 30
									 + expandedChannelCount * 130;

                if (requiredHeight == 0) return GridLength.Auto;

				return requiredHeight > targetAreaHeight ? new GridLength(targetAreaHeight, GridUnitType.Pixel) : GridLength.Auto;
			}
			catch
			{
				// Any cast or indexing failure falls back to half the main window height minus 80
				// pixels.
				return new GridLength(Application.Current.MainWindow.ActualHeight / 2 - 80);
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
