using System.Windows;
using System.Windows.Controls;

namespace Alrora.Core
{
    /// <summary>
    /// A Yes/No confirmation window: shows MessageText, and ShowDialog returns true for Yes and
    /// false for No or when the window is closed.
    /// </summary>
    public class YesDialog : WindowBase
    {
        private readonly TextBlock m_Message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(12) };

        public YesDialog()
        {
            Title = "Confirm";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            WPFHelpers.SetWindowOwner(this);

            var yes = new Button { Content = "_Yes", Width = 75, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
            var no = new Button { Content = "_No", Width = 75, IsCancel = true };
            yes.Click += (o, e) => DialogResult = true;
            no.Click += (o, e) => DialogResult = false;

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(12, 0, 12, 12) };
            buttons.Children.Add(yes);
            buttons.Children.Add(no);

            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(m_Message);
            Content = panel;
        }

        public string MessageText
        {
            get { return m_Message.Text; }
            set { m_Message.Text = value; RaisePropertyChanged(nameof(MessageText)); }
        }
    }
}
