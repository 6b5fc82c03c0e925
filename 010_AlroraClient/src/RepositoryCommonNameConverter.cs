/*
 * Derives a short database name by removing the configuration repository's catalog and an
 * underscore from it. The configuration repository is the first one in the bound list flagged as
 * the configuration database.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client {
	public class RepositoryCommonNameConverter : MarkupExtension, IMultiValueConverter {
		private static RepositoryCommonNameConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new RepositoryCommonNameConverter());
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
			var databaseName = values[0] as string;
			var repos = values[1] as SafeObservable<Repository>;

			// A missing name shows ?, while a missing list or configuration repository leaves the
			// name unchanged.
			if (databaseName == null) return "?";
			if (repos == null) return databaseName;

			var configurationRepo = repos.FirstOrDefault(q => q.IsConfigurationDatabase);
			if (configurationRepo == null) return databaseName;

			// Replace removes every occurrence, not just a prefix. With catalog Cfg, Cfg_Sales
			// becomes Sales, while a name that is exactly Cfg_ becomes blank and falls back to the
			// full name.
			var name = databaseName.Replace(configurationRepo.Catalog + "_", "");

			if (!string.IsNullOrWhiteSpace(name)) {
				return name;
			}

			return databaseName;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
