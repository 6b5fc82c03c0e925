/*
 * A WPF viewer control that shows a LargeMessageSummary and can ask it to load the full message.
 * The Message dependency property holds the displayed object, and the control binds to itself.
 * LoadFullMessageCommand calls the summary's LoadDelegate and blocks repeat runs while a load is
 * pending. When the load finishes, it raises MessageChanged on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;

namespace Alrora.MessageViewers
{
	public partial class LargeMessageSummaryViewer : UserControlBase, IMessageViewer
	{
		#region Fields

		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(object), typeof(LargeMessageSummaryViewer), new UIPropertyMetadata(null, MessagePropertyChanged));
		private static readonly Logger Logger = LogManager.GetLogger("LargeMessageSummaryViewer");

		/// <summary>
		/// Set before the load starts and cleared in its continuation, so CanExecute stays false
		/// while a load is pending.
		/// </summary>
		private bool m_IsLoadingFullMessage;
		private RelayCommand m_LoadFullMessageCommand;
		private List<Type> m_HandledTypes;

		#endregion // Fields

		#region ctor

		public LargeMessageSummaryViewer()
		{
			InitializeComponent();
			// The control is its own binding source, so its XAML binds straight to these
			// properties.
			DataContext = this;
		}

		public LargeMessageSummaryViewer(object message)
			: this()
		{
			this.Message = message;
		}

		#endregion  // ctor

		#region IMessageViewer Members

		/// <summary>
		/// Returns a new, empty viewer with no Message, not a copy of this one.
		/// </summary>
		public FrameworkElement Create()
		{
			return new LargeMessageSummaryViewer();
		}

		public string AsString
		{
			get
			{
				if (this.Message == null)
					return string.Empty;

				return Serialization.Serialize(this.Message, true);
			}
		}

		public ICommand LoadFullMessageCommand
		{
			get
			{
				// The command is created on first access and then reused.
				return this.m_LoadFullMessageCommand ?? (this.m_LoadFullMessageCommand =
				new RelayCommand(async p =>
					{
						// If Message is any other type, the command does nothing.
						LargeMessageSummary lms = Message as LargeMessageSummary;
						if (lms == null)
							return;
						this.m_IsLoadingFullMessage = true;
						// ContinueWith runs whether the load succeeds or faults, so the flag is
						// always reset.
						await lms.LoadDelegate(lms.Message, true).ContinueWith(r =>
							{
								this.m_IsLoadingFullMessage = false;
								// The continuation may run off the UI thread, so the event is
								// raised through Dispatch.
								Dispatch(() =>
									{
										if (MessageChanged != null)
											MessageChanged(this, new EventArgs());
									}
								);
							}
						);
					}, p => !this.m_IsLoadingFullMessage)
				);
			}
		}

		#endregion

		#region Public Properties

		public object Message
		{
			get { return GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); RaisePropertyChanged(string.Empty); }
		}

		private static void MessagePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		#endregion

		public bool IsReadOnly
		{
			// The setter ignores its value, so the viewer is always read-only.
			get { return true; }
			set { }
		}

		public event EventHandler MessageChanged;

		public void Dispose()
		{
		}

		public List<Type> HandledTypes
		{
			get
			{
				return m_HandledTypes ?? (m_HandledTypes = new List<Type>
					{
						typeof(LargeMessageSummary),
					});
			}
		}

		public bool IsViewerForString(string message)
		{
			// This viewer never takes plain string input.
			return false;
		}

		public IMessageViewer SynchronizeSelectionWith { get; set; }

		public object CompareTo { get; set; }
	}
}
