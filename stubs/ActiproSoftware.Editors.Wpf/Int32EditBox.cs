// Stand-in for the editors library's Int32EditBox (ActiproSoftware.Windows.Controls.Editors):
// a TextBox whose Value is the whole number typed (null when the text is no number).
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors")]

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class Int32EditBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(Int32EditBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((Int32EditBox)o).ShowValue((int?)e.NewValue)));

        private bool updating;

        public Int32EditBox()
        {
            TextChanged += (s, e) =>
            {
                if (updating) return;
                int value;
                updating = true;
                Value = int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value) ? value : (int?)null;
                updating = false;
            };
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void ShowValue(int? value)
        {
            if (updating) return;
            updating = true;
            Text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
            updating = false;
        }
    }
}
