using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Alrora.Core
{
    /// <summary>
    /// Base of the product's dialogs and windows: a Window that raises PropertyChanged for its own
    /// bindable properties and offers the same dispatch and error-dialog helpers as
    /// UserControlBase.
    /// </summary>
    public class WindowBase : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void AfterPropertyChanged(string propertyName) { }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            AfterPropertyChanged(propertyName);
        }

        public void RaisePropertyChanged(bool triggersDirty, [CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new EldetorPropertyChangedEventArgs(propertyName, triggersDirty));
            AfterPropertyChanged(propertyName);
        }

        public void RaisePropertyChanged(string propertyName, bool ignorePropertyExistsCheck, bool makesChannelDirty)
        {
            PropertyChanged?.Invoke(this, new EldetorPropertyChangedEventArgs(propertyName, makesChannelDirty));
            AfterPropertyChanged(propertyName);
        }

        public void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The dialog title is the exception's type name.
        /// </summary>
        public void DisplayErrorDialog(Exception ex) => DisplayErrorDialog(ex.GetExceptionChain(false), ex.GetType().Name);

        public void DisplayErrorDialog(string ex, string title = "Operation Failed")
        {
            DispatchAsync(() => MessageDialog.Show(ex, title, true, MessageDialogStyle.Ok, true));
        }

        public async void DispatchAsync(Action action)
        {
            try
            {
                await Dispatcher.InvokeAsync(action);
            }
            catch (TaskCanceledException) { }
        }

        public void Dispatch(Action action)
        {
            if (Dispatcher.CheckAccess())
                action();
            else Dispatcher.Invoke(action);
        }

        public T Dispatch<T>(Func<T> func)
        {
            return Dispatcher.CheckAccess() ? func() : Dispatcher.Invoke(func);
        }

        public async void DispatchBackground(Action action)
        {
            try
            {
                await Dispatcher.InvokeAsync(action, DispatcherPriority.Background);
            }
            catch (TaskCanceledException) { }
        }
    }
}
