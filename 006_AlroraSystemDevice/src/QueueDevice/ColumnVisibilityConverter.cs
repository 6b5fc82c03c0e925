namespace Alrora.SystemDevice.QueueDevice
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	/// <summary>
	/// Converts CaptureMessageProperties to Visibility.
	/// </summary>
	/// <seealso cref="System.Windows.Data.IValueConverter" />
	[ValueConversion(typeof(string), typeof(Visibility))]
	public partial class ColumnVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// A column is shown when its captured property text is not empty.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return string.IsNullOrEmpty(value as string) ? Visibility.Collapsed : Visibility.Visible;
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			// One-way only; converting back is not supported.
			throw new NotSupportedException();
		}
	}
}
