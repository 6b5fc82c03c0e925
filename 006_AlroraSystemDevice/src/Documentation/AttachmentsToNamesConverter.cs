using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace Alrora.SystemDevice.Documentation
{
    public class AttachmentsToNamesConverter : MarkupExtension, IValueConverter
    {
        private static AttachmentsToNamesConverter converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new AttachmentsToNamesConverter());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var attachments = value as ObservableCollection<Alrora.Share.Entity.Attachment>;
            if(attachments != null)
            {
                var sb = new StringBuilder();
                foreach (var attachment in attachments)
                {
                    sb.Append(attachment.Name + ", ");
                }
                if (sb.Length > 2)
                {
                    return sb.Remove(sb.Length - 2, 2).ToString();
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
