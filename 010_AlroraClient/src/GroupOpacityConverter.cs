/*
 * Multi-binding converter that reports whether a channel belongs to the selected group by
 * comparing two group keys. It returns a bool and keeps one lazily created static instance for
 * every XAML use.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    public class GroupOpacityConverter : MarkupExtension, IMultiValueConverter
    {
        private static GroupOpacityConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new GroupOpacityConverter());
        }
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var selectedGroupKey = value[0];
            var channelGroupKey = value[1];

            // Null, unset or non-Guid values give false, so a missing key never counts as a match.
            if (!(selectedGroupKey is Guid) || !(channelGroupKey is Guid))
                return false;

            // Object.Equals compares the boxed Guids by value, not by reference.
            return Object.Equals(selectedGroupKey, channelGroupKey);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
