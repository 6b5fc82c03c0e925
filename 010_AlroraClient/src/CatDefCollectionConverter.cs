/*
 * Value converter that flattens a device definition category into one list holding its
 * subcategories followed by its device definitions, for use as an items source; ProvideValue gives
 * XAML one shared instance.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using Alrora.Share.Entity;

namespace Alrora.Client {
	public class CatDefCollectionConverter : MarkupExtension, IValueConverter {
		private static CatDefCollectionConverter _converter = null;

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return _converter ?? (_converter = new CatDefCollectionConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var categories = value as DeviceDefinitionCategory;
			// Any other value, null included, yields an empty collection instead of null.
			if (categories == null) return new CompositeCollection();

			return new CompositeCollection {
				new CollectionContainer{Collection = categories.SubCategories},
				new CollectionContainer{Collection = categories.DeviceDefinitions}
			};
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
