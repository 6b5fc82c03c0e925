#region Systemusing

using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using Alrora.Share.Entity;

#endregion

namespace Alrora.SystemDevice.HL7BranchDevice
{
    public class DeviceKeyToChannelNameConverter : MarkupExtension, IMultiValueConverter
    {
        private static DeviceKeyToChannelNameConverter staticInstance;

        #region MarkupExtension

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return staticInstance ?? (staticInstance = new DeviceKeyToChannelNameConverter());
        }

        #endregion

        #region IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if ((values == null) || (values.Length == 0) || (values[0] == null))
                return null;

            if (values[0] is Guid)
            {
                Guid deviceKey = (Guid) values[0];
                Repository memoryRepository = DataLayerContextFactory.Read().Load<Repository>(new Guid("{42C3F149-480F-4DB9-8710-14AA2E0CF11A}"));

                foreach (var channel in memoryRepository.Channels)
                {
                    if (channel.Devices.Any(e => e.DeviceKey == deviceKey))
                        return channel.Name;
                }

                return "Can't Find";
            }

            return "Invalid Code";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
