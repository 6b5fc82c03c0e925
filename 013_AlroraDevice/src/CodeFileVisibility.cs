/*
 * Multi-value converter that filters a CodeFile collection for display according to a flag. It
 * expects exactly the collection and a bool, and answers any other input with
 * DependencyProperty.UnsetValue so the binding falls back. It works one way only.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using ActiproSoftware.Text.Languages.CSharp;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.Xml.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

using Alrora.Core;
using Alrora.Share;
using System.Security.Cryptography.X509Certificates;
using Alrora.Device.TransformDevice;
using ActiproSoftware.Text.Languages.Xml;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.Device.Razor;

namespace Alrora.Device
{
	public class CodeFileVisibility : System.Windows.Data.IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values.Length == 2)
			{
				var cfs = values[0] as ObservableCollectionOfINotifyPropertyChanged<CodeFile>;
				if (cfs == null) return System.Windows.DependencyProperty.UnsetValue;

				if (!(values[1] is Boolean)) return System.Windows.DependencyProperty.UnsetValue;

				var showBP = (bool)values[1];

				// With the flag set, internal files stay visible; service-code, entity and
				// entity-list files are hidden in both cases. For example, an internal file that
				// is none of those three shows only when the flag is true.
				if (showBP)
				{
					// The result is a lazy sequence, evaluated each time the target enumerates it.
					return cfs.Where(e => !(e.IsServiceCode || e.IsEntity || e.IsEntityListFile));
				}
				else
				{
					return cfs.Where(e => !e.IsInternal && !e.IsServiceCode && !e.IsEntity && !e.IsEntityListFile);
				}
			}
			else
			{
				return System.Windows.DependencyProperty.UnsetValue;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
