namespace Alrora.Client
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Shows the plug-in name of a device key; the lookup (through the selected server's
    /// statistics) is set by the main window.
    /// </summary>
    public class DeviceKeyToPluginNameConverter : IValueConverter
    {
        public static readonly DeviceKeyToPluginNameConverter Instance = new DeviceKeyToPluginNameConverter();

        public Func<Guid, string> GetPluginNameByDeviceKeyFunc { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Guid) || GetPluginNameByDeviceKeyFunc == null)
                return null;
            return GetPluginNameByDeviceKeyFunc((Guid)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows the name of the channel holding a device key; the lookup is set by the main window.
    /// </summary>
    public class DeviceKeyToChannelNameConverter : IValueConverter
    {
        public static readonly DeviceKeyToChannelNameConverter Instance = new DeviceKeyToChannelNameConverter();

        public Func<Guid, string> GetChannelNameByDeviceKeyFunc { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Guid) || GetChannelNameByDeviceKeyFunc == null)
                return null;
            return GetChannelNameByDeviceKeyFunc((Guid)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
