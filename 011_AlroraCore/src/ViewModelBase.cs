using System;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Linq.Expressions;
using Alrora.Core;
using System.Windows.Input;
using System.Linq;

namespace Alrora.Core
{
	[Serializable]
    public class ViewModelBase : NotifyBase
    {
		/// <summary>
		/// Used by the async dispatch helpers to report exceptions. It must be assigned before any
		/// dispatched action fails.
		/// </summary>
		public static ILog DispatchLogger		= null;

        public ViewModelBase()
        {
			// This is necessary in order to design in expression blend.  Dispatcher is not available in blend.  
			_dispatcher = System.Windows.Application.Current != null
				? System.Windows.Application.Current.Dispatcher
				: Dispatcher.CurrentDispatcher;
        }

		/// <summary>
		/// Fire-and-forget: the action is queued on the captured dispatcher and the caller never
		/// waits. A cancelled dispatch is ignored. Any other exception is logged through
		/// DispatchLogger rather than rethrown, because an async void method has no caller to
		/// receive it.
		/// </summary>
		public async void DispatchAsync(Action action)
		{
			try
			{
				await _dispatcher.InvokeAsync(action);
			}
			catch (TaskCanceledException) { }
			catch( Exception ex)
			{
				DispatchLogger.Write(EventSeverity.Error, 0, "An unhandled exception was thrown in a dispatched code block: {0}", ex.GetExceptionChain());
			}
		}
		
		/// <summary>
		/// Same as DispatchAsync, but at Background priority, so the action runs only after work of
		/// higher priority on that dispatcher.
		/// </summary>
		public async void DispatchBackground(Action action)
		{
			try
			{
				await _dispatcher.InvokeAsync(action, DispatcherPriority.Background);
			}
			catch (TaskCanceledException) { }
			catch (Exception ex)
			{
				DispatchLogger.Write(EventSeverity.Error, 0, "An unhandled exception was thrown in a dispatched code block: {0}", ex.GetExceptionChain());
			}
		}
		
		/// <summary>
		/// Runs the action inline when already on the dispatcher thread, and otherwise blocks until
		/// the dispatcher has run it. Only a cancelled dispatch is swallowed; other exceptions
		/// reach the caller.
		/// </summary>
		public  void Dispatch(Action action)
		{
			try
			{
				if (Dispatcher.CheckAccess())
				{
					action();
				}
				else
				{
					_dispatcher.Invoke(action);
				}
			}
			catch (TaskCanceledException)
			{ }
			
		}
        
		
		public T Dispatch<T>(Func<T> func)
		{
			// If queuing an item on the main thread, invoke the method directly to avoid the slight performance hit that Dispatcher.Invoke
			// will cause.  This is a huge optimization normally, but if combined with a lot of Dispatcher.BeginInvoke calls, the BeginInvokes
			// can make the Invokes wait for a long time.
			if (Dispatcher.CheckAccess())
			{
				return func();
			}
			else
			{
				return _dispatcher.Invoke(func);
			}
		}

		/// <summary>
		/// On the dispatcher thread the function runs at once and the task is already complete when
		/// it is returned; otherwise the result arrives when the dispatcher runs it.
		/// </summary>
		public async Task<T> DispatchAsync<T>(Func<T> func)
		{
			if ( Dispatcher.CheckAccess() )
			{
				return func();
			}
			else
			{
				return await _dispatcher.InvokeAsync( func );
			}
		}
		
		/// <summary>
		/// Gets the dispatcher for this object
		/// </summary>
		protected Dispatcher Dispatcher
		{
			get {return _dispatcher;}
		}

	    private readonly System.Windows.Threading.Dispatcher _dispatcher;
        private bool? m_DialogResult;
		private RelayCommand m_CancelOrCloseDialogCommand;


		/// <summary>
		/// When a child window is shown as a dialog, this can be used to close the window.
		/// </summary>
		public bool? DialogResult
		{
			get { return m_DialogResult; }
			set
			{
				if (m_DialogResult != value)
				{
					m_DialogResult = value;
					RaisePropertyChanged("DialogResult");
				}
			}
		}

        public virtual ICommand CancelOrCloseDialogCommand
        {
            get
            {
                // Created on first use and then reused, so every binding shares one command
                // instance. It can always execute.
                return m_CancelOrCloseDialogCommand ??
                  (m_CancelOrCloseDialogCommand = new RelayCommand(_ => { DialogResult = false; }, _ => true));
            }
        }

        /// <summary>
        /// Displays an exception to the user
        /// </summary>
        /// <param name="ex"></param>
        public void DisplayErrorDialog(Exception ex)
        {
            this.DisplayErrorDialog(ex.GetExceptionChain());
        }

        /// <summary>
        /// Displays a message to the user
        /// </summary>
        /// <param name="ex"></param>
        public void DisplayErrorDialog(string ex)
        {
            // Wrapped in Dispatch because the dialog must be shown on the dispatcher thread, while
            // this method can be called from any thread.
            Dispatch(() => MessageDialog.Show(ex, "Operation Failed", true, MessageDialogStyle.Ok, true));
        }

        /// <summary>
        /// Displays a message to the user
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="p">Provides formatting information for replacement text in ex</param>
        public void DisplayErrorDialog(string ex, params object[] p)
        {
            // The text is a composite format string. Literal braces in the message must be
            // doubled, or string.Format throws a FormatException.
            this.DisplayErrorDialog(string.Format(ex, p));
        }

		/// <summary>
		/// The open window of type T, or the application's main window when none is open; used as
		/// the owner of dialogs this view model opens.
		/// </summary>
		public Window GetOwner<T>() where T : Window
		{
			var application = Application.Current;
			if (application == null) return null;
			return (Window)application.Windows.OfType<T>().FirstOrDefault() ?? application.MainWindow;
		}

		/// <summary>
		/// Invalidates the WPF command manager so that all can-execute commands
		/// notify that they may have changed
		/// </summary>
		public void InvalidateRequerySuggested()
		{
			// Queued rather than run inline, so the requery happens on the dispatcher thread
			// whichever thread calls this.
			this.DispatchAsync(CommandManager.InvalidateRequerySuggested);
		}
    }
}
