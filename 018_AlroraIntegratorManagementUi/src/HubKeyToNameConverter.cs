/*
 * Turns a hub key and a hub collection, supplied through a multi-binding, into that hub's display
 * name. The class is its own markup extension, so XAML can use it inline, and ProvideValue hands
 * back one shared instance.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

using Alrora.Core;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.ManagementUi
{
    public class HubKeyToNameConverter : MarkupExtension, IMultiValueConverter
    {
        static HubKeyToNameConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new HubKeyToNameConverter());
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be a boxed Guid and values[1] a SafeObservable of hubs; any other
            // input, or a key that matches no hub, yields UnsetValue, so the binding falls back to
            // its fallback or default value.
            if (!(values[0] is Guid)) { return DependencyProperty.UnsetValue; }
            Guid hubKey = (Guid)values[0];
            SafeObservable<Integrator.Entity.Hub> hubs = values[1] as SafeObservable<Integrator.Entity.Hub>;
            if (hubs == null) { return DependencyProperty.UnsetValue; }
            Integrator.Entity.Hub hub = hubs.FirstOrDefault(h => h.HubKey == hubKey);
            if (hub == null) { return DependencyProperty.UnsetValue; }
            return hub.DisplayName;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings work; a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}
