/*
 * A WPF UserControl base that raises property-change notifications through several overloads and
 * provides helpers for running work on the control's Dispatcher and showing error dialogs. Event
 * args for named properties that pass the property check are cached in one static dictionary
 * shared by every instance and subclass, guarded by a lock. The overloads that take a name plus
 * flags check the name against public properties in DEBUG builds, then call AfterPropertyChanged
 * once subscribers have run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Alrora.Core
{
    public class UserControlBase : UserControl, INotifyPropertyChanged
    {
        private const string FORMAT_invalidPropertyName =
            "{0} is not a public property of {1}";

        /// <summary>
        /// Keyed only by property name, so two classes with a property of the same name share one
        /// args object. Entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, EldetorPropertyChangedEventArgs>
            propertyArgsDictionary = new Dictionary<string, EldetorPropertyChangedEventArgs>();

        private static readonly object lockObject = new object();

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public static EldetorPropertyChangedEventArgs GetPropertyChangedEventArgs(
            string propertyName)
        {
            if (String.IsNullOrEmpty(propertyName))
                throw new ArgumentException(
                    "propertyName cannot be null or empty.");

            EldetorPropertyChangedEventArgs args;

            // The dictionary is static, so the lock keeps lookups and adds from different threads
            // apart.
            lock (lockObject)
            {
                // The first request for "Title" creates and stores the args. Every later request
                // returns that same instance, which always has triggersDirty set to true.
                if (!propertyArgsDictionary.TryGetValue(propertyName, out args))
                    propertyArgsDictionary.Add(
                        propertyName,
                        args = new EldetorPropertyChangedEventArgs(propertyName, triggersDirty: true));
            }

            return args;
        }

        /// <summary>
        /// Only the overloads taking a name plus flags call this, and only when the name is
        /// non-empty and the check is not skipped.
        /// </summary>
        protected virtual void AfterPropertyChanged(string propertyName) { }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the delegate first means a subscriber leaving between the null check and the
            // call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(bool triggersDirty,
            [CallerMemberName] string propertyName = "")
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new EldetorPropertyChangedEventArgs(propertyName, triggersDirty));
            }
        }

        protected void RaisePropertyChanged(string propertyName, bool ignorePropertyExistsCheck, bool makesChannelDirty)
        {
            var handler = PropertyChanged;

            if (handler == null)
                return;

            // An empty name must skip the cache, because GetPropertyChangedEventArgs throws on
            // empty input.
            if (ignorePropertyExistsCheck || String.IsNullOrEmpty(propertyName))
            {
                handler(this, new EldetorPropertyChangedEventArgs(propertyName, makesChannelDirty));
                return;
            }

            DisplayPropertyName(propertyName);

            // Cached args always carry triggersDirty true, so a false flag needs a new instance.
            EldetorPropertyChangedEventArgs args = makesChannelDirty
                ? GetPropertyChangedEventArgs(propertyName)
                : new EldetorPropertyChangedEventArgs(propertyName, makesChannelDirty);

            handler(this, args);
            AfterPropertyChanged(propertyName);
        }
        
        protected void RaisePropertyChanged(string propertyName, bool ignorePropertyExistsCheck = false)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                // This path raises plain PropertyChangedEventArgs and skips AfterPropertyChanged.
                if (ignorePropertyExistsCheck || String.IsNullOrEmpty(propertyName))
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                    return;
                }

                DisplayPropertyName(propertyName);

                var args = GetPropertyChangedEventArgs(propertyName);
                handler(this, args);

                AfterPropertyChanged(propertyName);
            }
        }
        protected void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Calls to this method are compiled out unless DEBUG is defined. The method looks up a
        /// public property by name through reflection.
        /// </summary>
        [Conditional("DEBUG")]
        private void DisplayPropertyName(string propertyName)
        {
            var type = this.GetType();
            var property = type.GetProperty(propertyName);

            var missing = property == null;

            if (missing)
            {
                var error = String.Format("{0} is not a public property of {1}", propertyName, type.FullName);
            }
        }

        /// <summary>
        /// The dialog title is the exception's short type name, for example
        /// "InvalidOperationException".
        /// </summary>
        public void DisplayErrorDialog(Exception ex) => DisplayErrorDialog(ex.GetExceptionChain(false), ex.GetType().Name);

        public void DisplayErrorDialog(string ex, string title = "Operation Failed")
        {
            // Routed through DispatchAsync so this can be called from any thread.
            DispatchAsync(() => MessageDialog.Show(ex, title, true, MessageDialogStyle.Ok, true));
        }

        /// <summary>
        /// async void means callers return at once and cannot await completion of the action.
        /// </summary>
        public async void DispatchAsync(Action action)
        {
            await this.Dispatcher.InvokeAsync(action);
        }

        public void Dispatch(Action action)
        {
            // Runs inline on the UI thread. Otherwise it blocks until the Dispatcher has run the
            // action.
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
                // Background priority lets higher-priority dispatcher work, such as input and
                // rendering, go first. A cancelled operation is silently dropped.
                await this.Dispatcher.InvokeAsync(action, DispatcherPriority.Background);
            }
            catch (TaskCanceledException) { }
        }
    }
}
