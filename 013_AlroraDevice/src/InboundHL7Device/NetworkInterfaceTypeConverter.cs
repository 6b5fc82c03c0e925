/*
 * Maps the NetworkInterface setting to and from booleans, one per option. The converter parameter,
 * parsed as an integer, picks the option a control stands for: 0 for all interfaces, 1 for a
 * specific interface.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrora.Device.InboundHL7Device
{
	public class NetworkInterfaceTypeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The parameter must be integer text, or int.Parse throws. For parameter 1 and value
			// SpecificInterface the result is true; any parameter other than 0 or 1 returns the
			// value unchanged.
			switch (int.Parse(parameter.ToString()))
			{
				case 0:
					switch ((NetworkInterfaces)value)
					{
						case NetworkInterfaces.AllInterfaces:
							return true;
						default:
							return false;
					}

				case 1:
					switch ((NetworkInterfaces)value)
					{
						case NetworkInterfaces.SpecificInterface:
							return true;

						default:
							return false;
					}
				default:
					return value;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unchecking one option selects the other: parameter 0 with false gives
			// SpecificInterface. Unknown parameters fall back to AllInterfaces.
			switch (int.Parse(parameter.ToString()))
			{
				case 0:
					if ((bool)value)
						return NetworkInterfaces.AllInterfaces;
					else
						return NetworkInterfaces.SpecificInterface;
				case 1:
					if ((bool)value)
						return NetworkInterfaces.SpecificInterface;
					else
						return NetworkInterfaces.AllInterfaces;
				default:
					return NetworkInterfaces.AllInterfaces;
			}
		}
	}
}
