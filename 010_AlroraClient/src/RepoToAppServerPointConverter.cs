/*
 * Multi-binding converter that gives the offset of a repository point as seen from an application
 * server control. It maps the point from the repository control's coordinates into the server
 * control's and returns one negated coordinate. One lazily created static instance serves every
 * XAML use.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    public class RepoToAppServerPointConverter : MarkupExtension, IMultiValueConverter
    {
        private static RepoToAppServerPointConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new RepoToAppServerPointConverter());
        }

        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var repoPoint = value[0];
            var appServerControl = value[1] as ApplicationServerControl;
            var repoControl = value[2] as RepositoryControl;

            // Returning UnsetValue makes the binding use its FallbackValue or the property default
            // instead of applying a number.
            if (!(repoPoint is Point) || appServerControl == null || repoControl == null)
                return DependencyProperty.UnsetValue;

            Point point = repoControl.TranslatePoint((Point)repoPoint, appServerControl);

            // Any non-null ConverterParameter selects Y; with none, X is used. A point that lands
            // at (150, 40) yields -150 or -40.
            return (parameter == null) ? -point.X : -point.Y;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
