using System.Windows.Controls;

namespace Alrora.Core.Controls
{
    /// <summary>
    /// Base of the simple input controls that form templates (Razor, see Share's RazorEngine) can
    /// place.
    /// </summary>
    public class BaseWpfControl : UserControl
    {
    }

    /// <summary>
    /// A text box for templates.
    /// </summary>
    public class WpfTextEditor : BaseWpfControl
    {
        private readonly TextBox m_TextBox = new TextBox();

        public WpfTextEditor()
        {
            Content = m_TextBox;
        }

        public string Text
        {
            get { return m_TextBox.Text; }
            set { m_TextBox.Text = value; }
        }
    }

    /// <summary>
    /// A check box for templates.
    /// </summary>
    public class WpfCheckbox : BaseWpfControl
    {
        private readonly CheckBox m_CheckBox = new CheckBox();

        public WpfCheckbox()
        {
            Content = m_CheckBox;
        }

        public bool? IsChecked
        {
            get { return m_CheckBox.IsChecked; }
            set { m_CheckBox.IsChecked = value; }
        }
    }
}
