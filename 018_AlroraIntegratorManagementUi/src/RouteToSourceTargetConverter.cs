/*
 * Multi-value binding converter that turns a route and the remote-agent collection into an "end >>
 * channel" label for one end of the route. As a markup extension, it hands every use one shared
 * static instance. The agent is found by the route channel's remote agent key. A parameter of
 * "source" labels the origin end, and any other value labels the destination.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alrora.Integrator.Entity;


namespace Alrora.Integrator.ManagementUi
{
	public class RouteToSourceTargetConverter: MarkupExtension, IMultiValueConverter
	{
		private static RouteToSourceTargetConverter _converter;

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new RouteToSourceTargetConverter());
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			Route route = values[0] as Route;
			ObservableCollection<RemoteAgent> collection = values[1] as ObservableCollection<RemoteAgent>;

			// Returning UnsetValue lets the binding fall back instead of showing a wrong label
			// while either value is missing.
			if (route == null || collection == null)
				return DependencyProperty.UnsetValue;

			RemoteAgent match = collection.FirstOrDefault(i => i.RemoteAgentKey == route.Channel.RemoteAgentKey);
			string integratorSiteDescription = match == null ? "Unknown Integrator" : match.SiteName;

			// For example, a RemoteAgentToDataCenter route gives "SiteName >> ChannelName" for
			// "source" and "Alrora >> AlroraChannelName" otherwise. Other directions swap the two.
			if(parameter.ToString() == "source")
				return route.RouteDirectionType == RouteDirection.RemoteAgentToDataCenter ? $"{integratorSiteDescription} >> {route.Channel.ChannelName}" : $"Alrora >> {route.AlroraChannelName}";
			else
				return route.RouteDirectionType == RouteDirection.RemoteAgentToDataCenter ? $"Alrora >> {route.AlroraChannelName}" : $"{integratorSiteDescription} >> {route.Channel.ChannelName}";
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// Conversion is one-way only.
			throw new NotSupportedException();
		}
	}
}
