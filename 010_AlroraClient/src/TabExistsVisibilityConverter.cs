/*
 * Multi-binding converter that shows an element only when a tab's name differs from a given name.
 * It returns Collapsed for a match or for missing input, and Visible otherwise. One lazily created
 * static instance serves every XAML use.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    public class TabExistsVisibilityConverter : MarkupExtension, IMultiValueConverter
    {
        private static TabExistsVisibilityConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new TabExistsVisibilityConverter());
        }

        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any first value is turned into text and trimmed, so a name " Logs " matches a tab
            // named "logs" case-insensitively and collapses the element.
            var tabName = (value[0] != null)? value[0].ToString().Trim() : null;
            var tab = value[1] as TabVm;

            if (tabName == null || tab == null)
                return Visibility.Collapsed;

            if(string.Compare(tab.TabEntity.Name, tabName, StringComparison.InvariantCultureIgnoreCase) == 0)
                return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
