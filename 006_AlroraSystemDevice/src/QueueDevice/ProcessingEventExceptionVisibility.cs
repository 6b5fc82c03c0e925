namespace Alrora.SystemDevice.QueueDevice
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	/// <summary>
	/// Converts ProcessingEventExceptionToVisibility.
	/// </summary>
	/// <seealso cref="System.Windows.Data.IValueConverter" />
	[ValueConversion(typeof(string), typeof(Visibility))]
	public class ProcessingEventExceptionVisibility : IValueConverter
	{
		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>Visibility for expander button</returns>
		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			// The cast throws if the bound value is not a string or null.
			string hasException = (string)value;
			if (!String.IsNullOrEmpty(hasException))
			{
				// The parameter picks the element: "Expander" is visible when there is exception
				// text, "Collapsed" when there is none. A null parameter throws.
				if (parameter.ToString() == "Expander")
				{
					return Visibility.Visible;
				}
			}
			if (String.IsNullOrEmpty(hasException))
			{
				if (parameter.ToString() == "Collapsed")
				{
					return Visibility.Visible;
				}
			}
			// Any other parameter, or a non-matching state, collapses the element.
			return Visibility.Collapsed;
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; converting back is not supported.
			throw new NotSupportedException();
		}
	}
}
