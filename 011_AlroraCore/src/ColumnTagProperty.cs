/*
 * Registers an attached string property named ColumnTag that any DependencyObject can carry, read
 * and written through the static accessors below; its default value is null.
 */
using System.Windows;

namespace Alrora.Core
{
	/// <summary>
	/// Container for the attached ColumnTag property.
	/// </summary>

	public class ColumnTagProperty : DependencyObject
	{
		public static readonly DependencyProperty ColumnTag =
			DependencyProperty.RegisterAttached("ColumnTag", typeof(string), typeof(ColumnTagProperty),
				new FrameworkPropertyMetadata(null));

		public static string GetColumnTag(DependencyObject o)
		{
			return (string)o.GetValue(ColumnTag);
		}

		public static void SetColumnTag(DependencyObject o, string value)
		{
			o.SetValue(ColumnTag, value);
		}
	}
}
