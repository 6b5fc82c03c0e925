/*
 * Shortens a repository's catalog name to the part after its last underscore, so X_Y_Z shows Z and
 * a trailing underscore gives empty text. With no underscore, or only a leading one, the whole
 * catalog is kept; values that are not repositories show a placeholder.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client{
	public class RepoCatalogNameConverter : MarkupExtension, IValueConverter {
		private static RepoCatalogNameConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new RepoCatalogNameConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var repo = value as Repository;
			if (repo != null) {
				var lastIndexOfLabel = repo.Catalog.LastIndexOf('_');
				if (lastIndexOfLabel <= 0) return repo.Catalog;
				return repo.Catalog.Substring(lastIndexOfLabel + 1);
			}
			return "<Unknown>";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
