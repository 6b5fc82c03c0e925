/*
 * WPF binding helpers for the device editor. One converter sizes an expander's content from its
 * expanded state and height. Another turns a list of port numbers into one-per-line text and back.
 * A validation rule checks that text line by line. The rule and ConvertBack split the text the
 * same way, so text that passes the rule converts back without losing any lines.
 */
using System;

using System.Collections.Generic;

using System.Globalization;

using System.Linq;

using System.Text;


using System.Windows.Controls;

using System.Windows.Data;




namespace Alrora.Device.InboundHL7Device
{
    public class ExpanderHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter acts only for a double target with a bool and a double as inputs.
            // Expanded with height 200 gives 194. Collapsed gives NaN, which lets Height size
            // automatically. Anything else gives UnsetValue.
            if (targetType == typeof(double))
            {
                bool? isExpanded = value[0] as bool?;

                double? height = value[1] as double?;

                if (isExpanded.HasValue && height.HasValue)
                {
                    if (isExpanded.Value)
                        return height.Value - 6.0;
                    else
                        return double.NaN;
                }
            }

            return System.Windows.DependencyProperty.UnsetValue;
        }


        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class PortsListToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            StringBuilder bldr = new StringBuilder();
            // Each port is followed by a line break, so [80, 443] becomes "80", a break, "443" and
            // a final break.
            foreach (int port in (List<int>)value)
            {
                bldr.Append(port);
                bldr.AppendLine();
            }

            return bldr.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<int> ports = new List<int>();

            string input = (string)value;

            // Splitting on both '\r' and '\n' and dropping empty entries handles CRLF and trailing
            // breaks. Lines that are not integers are skipped here, not reported.
            foreach (var portString in input.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int port;
                if (int.TryParse(portString, out port))
                    ports.Add(port);
            }

            return ports;
        }
    }


    public class PortsListToStringValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            List<int> ports = new List<int>();

            string input = (string)value;

            // The first line that is not an integer fails the whole text. Empty text has no lines
            // and passes.
            foreach (var portString in input.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int port;
                if (int.TryParse(portString, out port))
                    ports.Add(port);
                else
                    return new ValidationResult(false, "Failed to convert string to list of ports.");
            }

            return new ValidationResult(true, null);
        }
    }
}
