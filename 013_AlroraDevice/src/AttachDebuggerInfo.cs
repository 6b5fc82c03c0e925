using System.Windows;
using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>Asks where to attach the debugger: to this client, or to the server through the remote debugger port.</summary>
    public class AttachDebuggerInfo : Window
    {
        private readonly CheckBox attachToClient = new CheckBox { Content = "Attach to the client", Margin = new Thickness(4) };
        private readonly TextBox port = new TextBox { Margin = new Thickness(4), Width = 80 };

        public AttachDebuggerInfo(CustomCodeControlViewModel viewModel)
        {
            Title = "Attach Debugger";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            attachToClient.IsChecked = viewModel.IsTargetingClient;
            port.Text = viewModel.RemoteDebuggingPort.ToString();
            var ok = new Button { Content = "OK", IsDefault = true, Width = 70, Margin = new Thickness(4) };
            ok.Click += (s, e) => { int p; if (int.TryParse(port.Text, out p) || attachToClient.IsChecked == true) DialogResult = true; };
            var cancel = new Button { Content = "Cancel", IsCancel = true, Width = 70, Margin = new Thickness(4) };
            var portRow = new StackPanel { Orientation = Orientation.Horizontal };
            portRow.Children.Add(new Label { Content = "Remote debugger port:" });
            portRow.Children.Add(port);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(attachToClient);
            panel.Children.Add(portRow);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public bool AttachToClient => attachToClient.IsChecked == true;

        public int RemoteDebuggerPort
        {
            get { int p; return int.TryParse(port.Text, out p) ? p : 0; }
        }
    }
}
