/*
 * Two multi-binding converters turn a Guid key into a display name by looking it up in an
 * observable collection passed as the second binding value. One yields an application server's
 * machine name, the other a repository catalog name. Both return "?" when the key is unset, the
 * collection is missing, no item matches, or any step throws, so the view gets text instead of an
 * exception. Each class hands out one lazily created static instance from ProvideValue.
 */
using Alrora.Share.Entity;
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using Alrora.Core;
using Alrora.Share;
using NLog;

namespace Alrora.Client
{
    public class ApplicationServerKeyToName : MarkupExtension, IMultiValueConverter
    {
        private static ApplicationServerKeyToName _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new ApplicationServerKeyToName());
        }

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The catch also covers a first value that is not a Guid and a binding with fewer than
            // two values.
            try
            {
                if (value[0] == System.Windows.DependencyProperty.UnsetValue)
                    return "?";

                Guid appServerKey = (Guid)value[0];
                var appServers = value[1] as SafeObservable<ApplicationServer>;

                if (appServers == null)
                    return "?";

                var appServer = appServers.FirstOrDefault(a => a.ApplicationServerKey == appServerKey);
                if (appServer == null)
                    return "?";

                return appServer.MachineName;
            }
            catch
            {
                return "?";
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class RepositoryKeyToName : MarkupExtension, IMultiValueConverter
    {
        private static RepositoryKeyToName _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new RepositoryKeyToName());
        }

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value[0] == System.Windows.DependencyProperty.UnsetValue)
                    return "?";

                var qDbKey = (Guid)value[0];
                var repositories = value[1] as SafeObservable<Repository>;

                if (repositories == null)
                    return "?";

                var repository = repositories.FirstOrDefault(q => q.RepositoryKey == qDbKey);
                if (repository == null)
                    return "?";

                // The configuration database's catalog acts as a prefix: with configuration
                // catalog "Main", "Main_Sales" shows as "Sales". Replace drops every occurrence,
                // so "Main_A_Main_B" shows as "A_B".
                var cfgRepository = repositories.FirstOrDefault(q => q.IsConfigurationDatabase);
                if (cfgRepository == null)
                    return repository.Catalog;

                var name = repository.Catalog.Replace(cfgRepository.Catalog + "_", "");
                // A name that becomes blank, such as "Main_", falls back to the full catalog. The
                // configuration repository "Main" contains no "Main_" and stays unchanged.
                return string.IsNullOrWhiteSpace(name) ? repository.Catalog : name;
            }
            catch
            {
                return "?";
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
