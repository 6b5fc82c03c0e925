/*
 * A WPF window that hosts a TransformViewModel's custom code control and its toolbar. Ctrl+S saves
 * the owner channel, and the window closes when the application's main window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrora.Device.TransformDevice
{
    public partial class BaseFunctionsEditor : Window
    {
        private readonly TransformViewModel vm;

        public BaseFunctionsEditor()
            : base()
        {
            InitializeComponent();

            // Either Ctrl key plus S starts SaveChannelAsync(false) without awaiting it and marks
            // the key handled. The handler relies on vm, which only the TransformViewModel
            // constructor assigns.
            this.PreviewKeyDown += ((object s, KeyEventArgs e) =>
                {
                    bool leftCtrlPressed = e.KeyboardDevice.IsKeyDown(Key.LeftCtrl);
                    bool rightCtrlPressed = e.KeyboardDevice.IsKeyDown(Key.RightCtrl);
                    
                    
                    if (leftCtrlPressed || rightCtrlPressed)
                    {
                        if (e.Key == Key.S)
                        {
                            this.vm.DeviceUIParams.OwnerChannel.SaveChannelAsync(false);
                            e.Handled = true;
                        }
                    }
                });


            // Without a running Application no close hook is attached, so the window then lives
            // independently.
            if(Application.Current != null)
                Application.Current.MainWindow.Closing += ((object o, System.ComponentModel.CancelEventArgs arg) =>
                    {
                        this.Close();
                    });
        }

        public BaseFunctionsEditor(TransformViewModel vm)
            : this()
        {
            this.vm = vm;
            this.customCodeControl.Content = vm.CustomCodeControl;
            this.customCodeToolbar.Content = vm.CustomCodeControl.Toolbar;
        }
    }
}
