namespace Alrora.SystemDevice.QueueDevice
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	/// <summary>
	/// Converts MessageRetention in Int to string.
	/// </summary>
	/// <seealso cref="System.Windows.Data.IValueConverter" />
	[ValueConversion(typeof(int), typeof(string))]
	public class MessageRetentionToIntConverter : IValueConverter
	{
		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>The value as a string, or an empty string if the value is null.</returns>
		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			// A null retention displays as an empty text box.
			if (value == null)
			{
				return "";
			}

			return value.ToString();
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			// Non-string input yields null.
			string retentionValue = value as string;
			if (retentionValue != null)
			{
				string retistring = retentionValue;

				// Blank or whitespace text maps back to null rather than zero.
				if (String.IsNullOrWhiteSpace(retistring))
				{
					return null;
				}

				int retValue;
				// Parsing uses the current thread culture, not the culture argument.
				if (Int32.TryParse(retistring, out retValue))
				{
					return retValue;
				}

				// Unparseable text is returned unchanged as a string, so the binding sees a value
				// of the wrong type.
				return value;
			}

			return null;
		}
	}
}
