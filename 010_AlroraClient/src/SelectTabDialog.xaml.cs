/*
 * A dialog that lists the server's groups so the user can pick a tab, with the dialog as its own
 * data context. The constructor ticks the server's selected group, which the sort then puts first,
 * and Closing unticks it again. Picking a tab through TabSelectedCommand stores it in TargetTab
 * and closes with a true result. The clone button also returns true but leaves TargetTab unset.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Client
{
	/// <summary>
	/// Interaction logic for SelectTabDialog.xaml
	/// </summary>
	public partial class SelectTabDialog : WindowBase
	{
		private readonly ServerVm m_Server;
		private IEditableCollectionView m_GroupsView;
		private string m_GroupFilter;
		private bool m_AllowMultiple;

		#region Ctor

		public SelectTabDialog()
		{
			// The wait cursor stays from construction until Loaded clears it.
			Mouse.OverrideCursor = Cursors.Wait;
			InitializeComponent();
			DataContext = this;
			Loaded += (o, e) => 
				Mouse.OverrideCursor = null;

			Closing += (o, e) =>
				{
					if (m_Server.SelectedGroup != null)
						m_Server.SelectedGroup.IsChecked = false;
				};
		}

		public SelectTabDialog(ServerVm serverVm, bool allowMultiple) : this()
		{
			m_Server = serverVm;
			AllowMultiple = allowMultiple;
			if (m_Server.SelectedGroup != null)
				m_Server.SelectedGroup.IsChecked = true;
		}
	
		#endregion

		public IEditableCollectionView GroupsView
		{
			get
			{
				if (m_GroupsView == null)
				{
					// Built on first use; checked groups sort first, then groups are ordered by
					// name.
					var view = new ListCollectionView(m_Server.Groups);
					view.SortDescriptions.Add(new SortDescription("IsChecked", ListSortDirection.Descending));
					view.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));
					// Shows only groups with more than three tabs whose name contains the filter,
					// ignoring case; a blank filter lets every name through. For example, "lab"
					// matches "Main Lab".
					view.Filter = g => ((GroupVm)g).Tabs.Count > 3 && (string.IsNullOrWhiteSpace(GroupFilter) || ((GroupVm) g).GroupEntity.Name.IndexOf(GroupFilter, StringComparison.InvariantCultureIgnoreCase) >= 0);
					m_GroupsView = view;
				}
				return m_GroupsView;
			}
		}

		public string GroupFilter
		{
			get { return m_GroupFilter; }
			set
			{
				if (m_GroupFilter != value)
				{
					m_GroupFilter = value;
					RaisePropertyChanged("GroupFilter");
					// Putting each group through edit and commit makes the editable view run its
					// filter and sort again for the new text.
					m_Server.Groups.ForEach(g => GroupsView.EditItem(g));
					GroupsView.CommitEdit();
				}
			}
		}

		public bool AllowMultiple
		{
			get { return m_AllowMultiple; }
			set
			{
				if (m_AllowMultiple != value)
				{
					m_AllowMultiple = value;
					RaisePropertyChanged("AllowMultiple");
				}
			}
		}

		private RelayCommand m_TabSelectedCommand;
		public ICommand TabSelectedCommand
		{
			get { return m_TabSelectedCommand ?? (m_TabSelectedCommand = new RelayCommand(SelectTab, p => true)); }
		}

		private void SelectTab(object p)
		{
			var tab = p as TabVm;
			if (tab == null)
				return;

			TargetTab = tab;
			DialogResult = true;
			Close();
		}
			
		public TabVm TargetTab { get; private set; }

		#region Button handlers

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Clone_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		#endregion
	}
}
