using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Alrora.Share.Entity;

namespace Alrora.SystemDevice.QueueDevice
{
    using Device = Alrora.Share.Entity.Device;

    public class DeviceIdToNameConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var deviceId = value[0];
            var devices = value[1] as IEnumerable<Device>;
            var channels = value[2] as IEnumerable<Channel>;

            if (!(deviceId is Guid) || devices == null || channels == null) return "Unknown";
            
            var device = devices.FirstOrDefault(e => e.DeviceKey == (Guid)deviceId);
            if (parameter == null && device != null)
                return device.DeviceDisplayName;

            foreach (var channel in channels)
            {
                device = channel.Devices.FirstOrDefault(e => e.DeviceKey == (Guid)deviceId);
                if (device != null)
                    return channel.Name;
            }

            return "Unknown";
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ProcessingHistoryBackgroundConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        static ProcessingHistoryBackgroundConverter _instance;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new ProcessingHistoryBackgroundConverter());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int) return ((int)value) % 2 == 1;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
