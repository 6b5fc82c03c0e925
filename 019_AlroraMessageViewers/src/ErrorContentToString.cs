/*
 * Turns a bound collection of WPF validation errors or of exceptions into the text of its first
 * entry, for display in the UI. Empty collections, null and any other value type all produce an
 * empty string. Only Convert is meant for use.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Alrora.MessageViewers
{
    public class ErrorContentToString : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var collection = value as ReadOnlyObservableCollection<ValidationError>;
                if (collection != null)
                {
                    // Only the first error is shown. An empty collection gives an empty string
                    // rather than null, so the target text clears.
                    return collection.Count > 0 ? collection[0].ErrorContent.ToString() : "";
                }
                var collection1 = value as ObservableCollection<Exception>;
                if (collection1 != null)
                {
                    return collection1.Count > 0 ? collection1[0].Message : "";
                }

            }
            // Null and unrecognised types also end here.
            return "";

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException();
        }

        #endregion

    }
}
