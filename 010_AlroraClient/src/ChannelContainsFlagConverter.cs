/*
 * Multi-binding converter that tells a XAML view whether a channel's flags include a given flag.
 * It returns a bool and treats an unset binding value as false. ProvideValue lazily creates one
 * static instance, so every markup use shares this stateless converter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    public class ChannelContainsFlagConverter : MarkupExtension, IMultiValueConverter
    {
        private static ChannelContainsFlagConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new ChannelContainsFlagConverter());
        }

        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value[0] must be unset or a ChannelFlags; this cast throws on anything else.
            if (value[0] == DependencyProperty.UnsetValue)
                return false;

            var flagValue = (ChannelFlags)value[0];

            if (value[1] == DependencyProperty.UnsetValue)
                return false;

            var channelFlagsValue = (ChannelFlags)value[1];

            // HasFlag is true only if every bit of flagValue is also set: flag 0b010 against
            // channel flags 0b110 gives true, and against 0b100 gives false. A zero flag always
            // gives true.
            return channelFlagsValue.HasFlag(flagValue);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
