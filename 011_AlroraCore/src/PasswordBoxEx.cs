using System.Windows.Controls;

namespace Alrora.Core
{
    /// <summary>
    /// A control wrapping a PasswordBox; the owner reads SecurePassword and listens to
    /// PasswordChanged through the PasswordBox property.
    /// </summary>
    public class PasswordBoxEx : UserControl
    {
        public PasswordBoxEx()
        {
            PasswordBox = new PasswordBox();
            Content = PasswordBox;
        }

        public PasswordBox PasswordBox { get; private set; }
    }
}
