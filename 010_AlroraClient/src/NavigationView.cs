/*
 * Keeps a back/forward history of views, each holding a description, an optional item key and an
 * action that restores it. AddView records a view on the dispatcher's thread, drops any forward
 * entries past the current index and skips a view whose key matches the last entry. The back,
 * forward and jump commands move m_Index and run the chosen view's action with m_SkipViewAdd set,
 * so AddView calls made during that action are ignored. Exceptions from these navigations are
 * caught and shown in a message dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Client
{
	public class NavigationCollection : ObservableCollection<NavigationView>
	{
		/// <summary>
		/// Position of the current view in the list; it stays 0 both while the list is empty and
		/// after the first add.
		/// </summary>
		private Int32 m_Index;
		private readonly Dispatcher m_Dispatcher;
		/// <summary>
		/// True only while a history entry's action runs, so that AddView calls it triggers neither
		/// truncate nor extend the history.
		/// </summary>
		private Boolean m_SkipViewAdd;
		private RelayCommand m_MoveBackCommand;
		private RelayCommand m_MoveForwardCommand;

		public NavigationCollection(Dispatcher dispatcher)
		{
			m_Dispatcher= dispatcher;
		}

		public void AddView(String description, Guid? itemKey, Action navTo)
		{
			// Off the dispatcher thread the add is queued with BeginInvoke, so the view is not yet
			// in the list when AddView returns.
			if (m_Dispatcher.CheckAccess())
			{
				AddViewInternal(description, itemKey, navTo);
			}
			else
			{
				m_Dispatcher.BeginInvoke(new Action(() => { AddViewInternal(description, itemKey, navTo); }));
			}
		}

		private void AddViewInternal(String description, Guid? itemKey, Action navTo)
		{
			if(m_SkipViewAdd)
			{
				return;
			}

			// The check is against the last entry, not the entry at m_Index, and a null itemKey is
			// never treated as the same view.
			if(Count > 0)
			{
				NavigationView rv = this[Count - 1];
				Guid? thisKey = rv.ItemKey;
				// Same view?
				if ( itemKey.HasValue && (thisKey == itemKey) )
				{
					return;
				}
			}

			// Remove anything above this
			while(Count > m_Index + 1)
			{
				RemoveAt(Count - 1);
			}

			// Add this view
			Add( new NavigationView(description, itemKey, navTo) );
			m_Index= Count - 1;
		}

		public ICommand MoveBackCommand
		{
			get
			{
				return m_MoveBackCommand
					??
					(
						m_MoveBackCommand = new RelayCommand
						(
							p =>
							{
								MoveBackOne();
							},
							p =>
							{
								// Enabled only when there is an entry before the current one.
								return m_Index > 0;
							}
						)
					);
			}
		}

		private void MoveBackOne()
		{
			try
			{
				if (m_Index <= 0)
				{
					return;
				}

				// The index moves before NavigateTo runs, so if the action throws, m_Index stays
				// at the new position and the error is shown.
				m_Index--;
				NavigationView view = this[m_Index];
				m_SkipViewAdd= true;
				try
				{
					view.NavigateTo();
				}
				finally
				{
					m_SkipViewAdd = false;
				}
			}
			catch(Exception exception)
			{
				DisplayError(exception);
			}
		}

		public ICommand MoveForwardCommand
		{
			get
			{
				return m_MoveForwardCommand
					??
					(
						m_MoveForwardCommand = new RelayCommand
						(
							p =>
							{
								MoveForwardOne();
							},
							p =>
							{
								// Enabled only when there is an entry after the current one.
								return m_Index < Count - 1;
							}
						)
					);
			}
		}

		private void MoveForwardOne()
		{
			try
			{
				if (m_Index >= Count - 1)
				{
					return;
				}

				m_Index++;
				NavigationView view = this[m_Index];
				m_SkipViewAdd = true;
				try
				{
					view.NavigateTo();
				}
				finally
				{
					m_SkipViewAdd = false;
				}
			}
			catch(Exception exception)
			{
				DisplayError(exception);
			}
		}

		public void JumpToView(NavigationView view)
		{
			try
			{
				// NavigationView does not override Equals, so the lookup matches by reference, and
				// a view that is not in the list is ignored.
				var idx = IndexOf(view);
				if(idx < 0)
				{
					return;
				}
				
				// Like moving back or forward, a jump sets m_SkipViewAdd, so views that re-register
				// during NavigateTo are not added again.
				m_Index = idx;
				m_SkipViewAdd = true;
				try
				{
					view.NavigateTo();
				}
				finally
				{
					m_SkipViewAdd = false;
				}
			}
			catch(Exception exception)
			{
				DisplayError(exception);
			}
		}

		private void DisplayError(Exception ex)
		{
			MessageDialog.ShowFormat( "Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.GetExceptionChain() );
		}
	}

	public class NavigationView
	{
		public NavigationView(String description, Guid? itemKey, Action navTo)
		{
			Description = description;
			NavigateToAction= navTo;
			// Records the UTC time at which the entry was created.
			AddedStamp= DateTime.UtcNow;
			ItemKey= itemKey;
		}

		public String Description { get; private set; }

		private Action NavigateToAction { get; set; }

		public DateTime AddedStamp { get; private set; }

		public Guid? ItemKey { get; private set; }

		public void NavigateTo()
		{
			NavigateToAction();
		}
	}
}
