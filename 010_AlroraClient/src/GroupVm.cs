/*
 * Presents one channel group as a WPF view model. It wraps the group's child ChannelGroup entities
 * as TabVm tabs, adds a search tab and a hidden tab, and exposes sorted, filtered collection views
 * over the tabs and over the channels of every tab. Tabs enter through WrapAndAddTab, and adding
 * one to Tabs fires a handler that mirrors it into TabsWithAll, the server's TabsByKey map and the
 * aggregated Channels container; removing a tab undoes all three. Commands add, rename, remove and
 * reorder tabs and move channels between them, then persist the change through the server's
 * SaveTabsAsync or DeleteTabsAsync or through proxy calls. RefreshStatistics folds cached channel
 * statistics into the group's summary channel and into the running, paused and stopped counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
	public class GroupVm : ViewModelBase
	{
		#region Fields

		/// <summary>
		/// Exposed through LoadChannelsLock so callers loading this group's channels can
		/// synchronize on one shared object; nothing in this class locks on it.
		/// </summary>
		private readonly object m_LoadChannelsLock = new object();

		private readonly ChannelGroup m_GroupEntity;
		private readonly ServerVm m_ServerVm;
		private bool m_IsDuplicateName;
		private bool m_IsApplicationServerOffline;
		private bool m_IsRepositoryOffline;
		private bool m_AreChannelsLoaded;
		private bool m_AreChannelsLoading;
		private bool m_IsChecked;
		private bool m_IsSelected;
		private bool m_IsExpanded;
		private TabVm m_SelectedTab;
		/// <summary>
		/// Created on first read of Tabs, which also attaches the handler that keeps TabsWithAll,
		/// the server's tab map and Channels in step with it.
		/// </summary>
		private SafeTracker<TabVm> m_Tabs;
		/// <summary>
		/// Holds a leading synthetic All tab plus every tab in Tabs; after creation it is filled
		/// only by the Tabs change handler.
		/// </summary>
		private SafeObservable<TabVm> m_TabsWithAll;
		/// <summary>
		/// These view fields are each built lazily on first read of their property and then reused,
		/// so their sort and filter are fixed for the object's lifetime.
		/// </summary>
		private ListCollectionView m_DashboardTabsView;
		private ListCollectionView m_TabsView;
		private ListCollectionView m_TabsViewWithoutSystem;
		private ListCollectionView m_TabsWithImportableChannelsView;
		private ListCollectionView m_TabsWithChannelsView;
		private ListCollectionView m_TabsWithRunningChannelsView;
		public RelayCommand m_AddTabCommand;
		public RelayCommand m_RemoveTabCommand;
		public RelayCommand m_RenameTabCommand;
		private RelayCommand m_MoveToCommand;
		private RelayCommand m_MoveToTabCommand;
		private RelayCommand m_ManageTabsCommand;
		/// <summary>
		/// The three counts are written only by RefreshStatistics and stay at zero until it runs.
		/// </summary>
		private int m_RunningChannels;
		private int m_PausedChannels;
		private int m_StoppedChannels;
		private RelayCommand m_JumpToGroupCommand;
		/// <summary>
		/// Starts with AllChannel and gains the channel collection of each non-search tab as tabs
		/// are added.
		/// </summary>
		private ObservableContainer<ChannelVm> m_Channels;
		private ChannelVm m_AllChannel;
		private ICollectionView m_ChannelsViewWithAll;

		#endregion

		#region " Constructor "

		/// <summary>
		/// Tabs are built only for a top-level group (no ParentKey); a child group gets only the
		/// search and hidden tabs. The order matters: wrapped tabs must exist before
		/// CreateDefaultTabs so it can see an existing search or hidden tab, and HiddenTab must be
		/// set before the summary channel is attached to it.
		/// </summary>
		public GroupVm( ChannelGroup groupEntity, ServerVm serverVm )
		{
			m_ServerVm = serverVm;
			m_GroupEntity = groupEntity;

			if ( !groupEntity.ParentKey.HasValue )
			{
				// Wrap and add ViewModels to our Tabs collection, with each ChannelGroup in this collection being a Tab.
				foreach ( ChannelGroup tabEntity in groupEntity.Tabs )
					this.WrapAndAddTab( tabEntity );

				// When new ChannelGroups are added to the model we want to update the viewmodel
				groupEntity.Tabs.CollectionChanged += ( o, e ) =>
				{
					// Only Add actions are mirrored; removing an entity from groupEntity.Tabs does
					// not remove its TabVm here.
					if ( e.Action == NotifyCollectionChangedAction.Add )
					{
						// WrapAndAddTab ignores keys that are already wrapped, so an entity added
						// again produces no second tab.
						foreach ( ChannelGroup tabEntity in e.NewItems.Cast<ChannelGroup>() )
							this.WrapAndAddTab( tabEntity );
					}
				};
			}

			this.CreateDefaultTabs();

			// The All group gets no summary channel, and RefreshStatistics returns early for it
			// before it touches SummaryChannel.
			if ( !groupEntity.IsAllGroup )
			{
				// Every group's summary channel shares Channel.SummaryChannelKey; the group name
				// is carried as its Description.
				var summaryChannelEntity = new Channel
				{
					ChannelKey = Channel.SummaryChannelKey,
					Name = "Summary",
					Description = this.GroupEntity.Name,
					ChannelGroupKey = this.GroupEntity.ChannelGroupKey
				};
				// Placing the summary channel on the hidden tab keeps it out of TabsView,
				// TabsViewWithoutSystem and DashboardTabsView, which all filter hidden tabs away.
				this.SummaryChannel = new ChannelVm( summaryChannelEntity, this.HiddenTab );
				this.SummaryChannel.Tab = this.HiddenTab;
			}
		}

		/// <summary>
		/// SearchTab and HiddenTab are assigned only when this method creates them; if a wrapped
		/// tab already reports IsSearchTab or IsHiddenTab, the matching property stays null. The
		/// negative Sequence values sort these tabs ahead of user tabs numbered from 0.
		/// </summary>
		private void CreateDefaultTabs()
		{
			if ( !this.Tabs.Any( t => t.IsSearchTab ) )
				this.SearchTab = this.Tabs.AddWithReturn( new TabVm( new ChannelGroup { Name = "Search", Sequence = -2, ChannelGroupKey = TabVm.SearchTab }, this ) );
			if ( !this.Tabs.Any( t => t.IsHiddenTab ) )
				this.HiddenTab = this.Tabs.AddWithReturn( new TabVm( new ChannelGroup { Name = "Hidden Tab", Sequence = -1, ChannelGroupKey = TabVm.HiddenTab }, this ) );
		}

		public TabVm SearchTab { get; private set; }
		public TabVm HiddenTab { get; private set; }

		#endregion

		#region " Public Properties "

		public ChannelGroup GroupEntity
		{
			get { return m_GroupEntity; }
		}

		/// <summary>
		/// Used to avoid the "Default" group, i.e not used for adding new channels by default.
		/// </summary>
		public bool IsDefaultGroup
		{
			get { return this.GroupEntity.ChannelGroupKey == VelreVanDefaults.DefaultGroup; }
		}

		public bool IsAllGroup
		{
			get { return this.GroupEntity.ChannelGroupKey == VelreVanDefaults.AllGroup; }
		}

		public bool IsSystemGroup
		{
			get { return this.GroupEntity.ChannelGroupKey == VelreVanDefaults.SystemGroup; }
		}

		public ServerVm Server
		{
			get { return m_ServerVm; }
		}

		#region " IsDuplicateName "

		/// <summary>
		/// Like the other flag and count properties in this class, the setter raises
		/// PropertyChanged only when the value changes, so assigning the current value causes no
		/// binding refresh.
		/// </summary>
		public bool IsDuplicateName
		{
			get { return m_IsDuplicateName; }
			set
			{
				if ( m_IsDuplicateName != value )
				{
					m_IsDuplicateName = value;
					this.RaisePropertyChanged( "IsDuplicateName" );
				}
			}
		}

		#endregion

		#region " IsApplicationServerOffline "

		public bool IsApplicationServerOffline
		{
			get { return m_IsApplicationServerOffline; }
			set
			{
				if ( m_IsApplicationServerOffline != value )
				{
					m_IsApplicationServerOffline = value;
					this.RaisePropertyChanged( "IsApplicationServerOffline" );
				}
			}
		}

		#endregion

		#region " IsRepositoryOffline "

		public bool IsRepositoryOffline
		{
			get { return m_IsRepositoryOffline; }
			set
			{
				if ( m_IsRepositoryOffline != value )
				{
					m_IsRepositoryOffline = value;
					this.RaisePropertyChanged( "IsRepositoryOffline" );
				}
			}
		}

		#endregion

		#region " SummaryChannel "

		public ChannelVm SummaryChannel { get; private set; }
		
		#endregion

		#region " HasChannels "
		
		public bool HasChannels
		{
			get
			{
				// Any loaded channel that is neither a summary nor deleted counts.
				// Otherwise fall back to the statistics cache for this group.
				return this.Channels.Any( c => !c.ChannelEntity.IsSummaryChannel && !c.ChannelEntity.IsDeleted ) ||
				       this.Server.StatsCache.GetGroupStatistics( GroupEntity.ChannelGroupKey ).Any( c => !c.IsDeleted );
			}
		}

		/// <summary>
		/// HasChannels is computed rather than stored, so code that changes channels or the
		/// statistics cache must call this to make bindings read it again.
		/// </summary>
		public void InvalidateHasChannels()
		{
			RaisePropertyChanged( "HasChannels" );
		}

		#endregion

		public bool StatsCacheChanged { get; set; }

		public object LoadChannelsLock
		{
			get { return m_LoadChannelsLock; }
		}

		#region " AreChannelsLoaded "

		public bool AreChannelsLoaded
		{
			get { return m_AreChannelsLoaded; }
			set
			{
				if ( m_AreChannelsLoaded != value )
				{
					m_AreChannelsLoaded = value;
					RaisePropertyChanged( "AreChannelsLoaded" );
				}
			}
		}

		#endregion

		#region " AreChannelsLoading "

		public bool AreChannelsLoading
		{
			get { return m_AreChannelsLoading; }
			set
			{
				if ( m_AreChannelsLoading != value )
				{
					m_AreChannelsLoading = value;
					RaisePropertyChanged( "AreChannelsLoading" );
				}
			}
		}

		#endregion

		#region " IsChecked "

		public bool IsChecked
		{
			get { return m_IsChecked; }
			set
			{
				if ( m_IsChecked != value )
				{
					m_IsChecked = value;
					this.RaisePropertyChanged( "IsChecked" );
				}
			}
		}

		#endregion

		#region " IsSelected "

		public bool IsSelected
		{
			get { return m_IsSelected; }
			set
			{
				if ( m_IsSelected != value )
				{
					m_IsSelected = value;
					this.RaisePropertyChanged( "IsSelected" );
				}
			}
		}

		#endregion

		#region " IsExpanded "

		public bool IsExpanded
		{
			get { return m_IsExpanded; }
			set
			{
				if ( m_IsExpanded != value )
				{
					m_IsExpanded = value;
					this.RaisePropertyChanged( "IsExpanded" );
				}
			}
		}

		#endregion

		#region " FirstTab "

		public TabVm FirstTab
		{
			get
			{
				// Create a default Tab if we currently have none set up.
				TabVm tab = this.Tabs.OrderBy( t => t.TabEntity.Sequence ).FirstOrDefault( t => !t.IsSystemTab );
				if ( tab == null )
				{
					tab = this.WrapAndAddTab( new ChannelGroup
					{
                        ChannelGroupKey = Guid.NewGuid(),
						ParentKey = this.GroupEntity.ChannelGroupKey,
						Name = "Default",
						Sequence = 0,
                        IsNew = true,
                        RepositoryKey = this.GroupEntity.RepositoryKey,
                        ApplicationServerKey = this.GroupEntity.ApplicationServerKey
					});

					// Selecting the new tab runs the whole SelectedTab setter, including z-index
					// updates, before ResequenceTabs gives it its final number.
					this.SelectedTab = tab;
					this.ResequenceTabs();

                    // Not awaited, so the getter returns the new tab before the save finishes.
                    this.Server.SaveTabsAsync();
				}
				return tab;
			}
		}

		#endregion

		#region " SelectedTab "

		/// <summary>
		/// Setting a different tab does these steps in order: notify bindings, notify the main
		/// window's CurrentDevice, clear IsSelected on every tab, mark the new tab, choose a
		/// default channel if the tab has none, and then restack the tabs.
		/// </summary>
		public TabVm SelectedTab
		{
			get { return m_SelectedTab; }
			set
			{
				if ( m_SelectedTab != value )
				{
					m_SelectedTab = value;
					this.RaisePropertyChanged( "SelectedTab" );
					this.Server?.MainWindowVm.RaisePropertyChanged( "CurrentDevice" );

                    // Clearing every tab first leaves at most one tab flagged as selected.
                    this.Tabs.ForEach( t => t.IsSelected = false );

                    // A null selection leaves every tab deselected and skips the channel default
                    // and the z-index update.
                    if (this.SelectedTab == null)
                    {
                        return;
                    }

                    this.SelectedTab.IsSelected = true;

                    // Only an empty selection is filled, so a tab that already has a selected
                    // channel keeps it. The default is the non-system channel with the lowest
                    // Sequence.
                    if (this.SelectedTab.SelectedChannel == null && !this.SelectedTab.IsSystemTab)
                    {
                       ChannelVm selectedChannel = this.SelectedTab.Channels.
                           Where(c => !c.ChannelEntity.IsSystemEntity).
                           OrderBy(c => c.ChannelEntity.Sequence).
                           FirstOrDefault();

                       if (selectedChannel != null)
                       {
                           this.SelectedTab.SelectedChannel = selectedChannel;
                       }
                       else
                       {
                           // Reached when the tab has no non-system channel to select.
                           Server.MainWindowVm.RecordRightBarSelection();
                       }
                    }

					this.SetTabZIndexes();
				}
			}
		}

		#endregion

		/// <summary>
		/// The EditItem and CommitEdit pair makes each ListCollectionView apply its sort and filter
		/// again to this single item after its properties change, without refreshing the whole
		/// view. Only TabsView and TabsViewWithoutSystem are refreshed this way.
		/// </summary>
		public void RefreshViews( TabVm tabVm )
		{
			TabsView.EditItem( tabVm );
			TabsViewWithoutSystem.EditItem( tabVm );

			TabsView.CommitEdit();
			TabsViewWithoutSystem.CommitEdit();
		}

		#endregion

		#region " Tabs "

		public SafeTracker<TabVm> Tabs
		{
			get
			{
				if ( m_Tabs == null )
				{
					// The tracker is bound to this view model's Dispatcher.
					m_Tabs = SafeTracker<TabVm>.CreateSafeTracker( this.Dispatcher, null );

					m_Tabs.CollectionChanged += ( o, e ) =>
					{
						if ( e.Action == NotifyCollectionChangedAction.Add )
						{
							foreach ( TabVm item in e.NewItems )
							{
								this.TabsWithAll.Add( item );
								// The ContainsKey check keeps each key registered only once in the
								// server's map, even if the same tab key arrives twice.
								if ( this.Server != null && !this.Server.TabsByKey.ContainsKey( item.TabEntity.ChannelGroupKey ) )
								{
									this.Server.TabsByKey.Add( item.TabEntity.ChannelGroupKey, item );
								}

							    // The search tab's channels are kept out of the group's aggregate
							    // Channels container.
							    if ( !item.IsSearchTab )
							    {
                                    this.Channels.AddCollection( item.Channels );
							    }
							}
							if (this.Server != null)
								this.Server.MainWindowVm.MainWindow.OnTabCountChanged(this);
						}
						else if ( e.Action == NotifyCollectionChangedAction.Remove )
						{
							foreach ( TabVm item in e.OldItems )
							{
								this.TabsWithAll.Remove( item );
								if ( this.Server != null && this.Server.TabsByKey.ContainsKey( item.TabEntity.ChannelGroupKey ) )
								{
									this.Server.TabsByKey.Remove( item.TabEntity.ChannelGroupKey );
								}
                                this.Channels.RemoveCollection( item.Channels );
							}
							if (this.Server != null)
								this.Server.MainWindowVm.MainWindow.OnTabCountChanged(this);
						}

						// Raised after any change action, because an added or removed tab can
						// change which tab FirstTab returns.
						this.RaisePropertyChanged( "FirstTab" );
					};
				}

				return m_Tabs;
			}
		}

		#region " TabsWithAll "

		public SafeObservable<TabVm> TabsWithAll
		{
			get
			{
				// The All tab exists only here: it is not in Tabs, so it never enters TabsByKey or
				// Channels. Its Sequence of -99 sorts it first in DashboardTabsView.
				return m_TabsWithAll ??
				       (
				       m_TabsWithAll =
				       SafeObservable<TabVm>.CreateSafeObservable( this.Dispatcher, new TabVm[] { new TabVm( new ChannelGroup { Name = "All", Sequence = -99, ChannelGroupKey = VelreVanDefaults.AllTab }, this ) } )
				       );
			}
		}

		#endregion

		#region " DashboardTabsView "

		public IEditableCollectionView DashboardTabsView
		{
			get
			{
				if ( m_DashboardTabsView == null )
				{
					m_DashboardTabsView = new ListCollectionView( this.TabsWithAll );
					m_DashboardTabsView.SortDescriptions.Add( new SortDescription( "TabEntity.Sequence", ListSortDirection.Ascending ) );
					// Keeps the All tab plus every tab that is neither a system tab nor the hidden
					// tab.
					m_DashboardTabsView.Filter = t =>
					{
						TabVm tabVm = (TabVm)t;
						return tabVm.TabEntity.IsAllTab || (!tabVm.IsSystemTab && !tabVm.IsHiddenTab);
					};
				}
				return m_DashboardTabsView;
			}
		}

		#endregion

		#region " ResequenceTabs "

		/// <summary>
		/// Renumbers the non-system tabs 0, 1, 2 and so on in their current Sequence order. For
		/// example, user tabs at 0, 3 and 99999 become 0, 1 and 2. System tabs keep their own
		/// numbers and use up no slot.
		/// </summary>
		public void ResequenceTabs()
		{
		    int tabSequence = 0;
		    var tabs = Tabs.OrderBy( g => g.TabEntity.Sequence);
		    TabVm firstTab = null;
		    foreach (var tab in tabs)
		    {
		        if (!tab.IsSystemTab)
		        {
		            tab.TabEntity.Sequence = tabSequence++;
		        }
		        // IsFirstTab is cleared on every tab and then set on only the first tab that is
		        // neither search nor system.
		        tab.TabEntity.IsFirstTab = false;
		        if (!tab.IsSearchTab && !tab.IsSystemTab && firstTab == null)
		        {
		            firstTab = tab;
		        }
		        // The last tab in sorted order is marked, whatever its kind.
		        tab.TabEntity.InternalIsLast = tab == tabs.Last();
		    }
		    if (firstTab != null)
		    {
		        firstTab.TabEntity.IsFirstTab = true;
		    }
		}

		#endregion

		#region " TabsView "

		public IEditableCollectionView TabsView
		{
			get
			{
				if ( m_TabsView == null )
				{
					m_TabsView = new ListCollectionView( this.Tabs );
					m_TabsView.SortDescriptions.Add( new SortDescription( "TabEntity.Sequence", ListSortDirection.Ascending ) );
					m_TabsView.Filter = t =>
					{
						TabVm tabVm = (TabVm)t;
						// Hides system-channel, search and hidden tabs; plain system tabs still
						// appear here.
						return !tabVm.IsSystemChannelTab && !tabVm.IsSearchTab && !tabVm.IsHiddenTab;
					};
				}
				return m_TabsView;
			}
		}

		#endregion

		#region " TabsViewWithoutSystem "

		public IEditableCollectionView TabsViewWithoutSystem
		{
			get
			{
				if ( m_TabsViewWithoutSystem == null )
				{
					m_TabsViewWithoutSystem = new ListCollectionView( this.Tabs );
					m_TabsViewWithoutSystem.SortDescriptions.Add( new SortDescription( "TabEntity.Sequence", ListSortDirection.Ascending ) );
					m_TabsViewWithoutSystem.Filter = t =>
					{
						TabVm tabVm = (TabVm)t;
						// Unlike TabsView, this view also hides system tabs but keeps the search
						// tab.
						return !tabVm.IsSystemTab && !tabVm.IsSystemChannelTab && !tabVm.IsHiddenTab;
					};
				}
				return m_TabsViewWithoutSystem;
			}
		}

		#endregion

		#region " TabsWithImportableChannelsView "

		public IEditableCollectionView TabsWithImportableChannelsView
		{
			get
			{
				if ( m_TabsWithImportableChannelsView == null )
				{
					m_TabsWithImportableChannelsView = new ListCollectionView( this.Tabs );
					m_TabsWithImportableChannelsView.SortDescriptions.Add( new SortDescription( "TabEntity.Sequence", ListSortDirection.Ascending ) );
					m_TabsWithImportableChannelsView.Filter = t =>
					{
						var tab = (TabVm)t;
						// With no server attached, the filter rejects every tab.
						if (this.Server == null)
						{
							return false;
						}
						return !tab.IsSystemTab && !tab.IsHiddenTab && tab.ImportableChannels.Any();
					};
				}
				return m_TabsWithImportableChannelsView;
			}
		}

		#endregion

		#region " TabsWithChannelsView "

		public IEditableCollectionView TabsWithChannelsView
		{
			get
			{
				if ( m_TabsWithChannelsView == null )
				{
					m_TabsWithChannelsView = new ListCollectionView( this.Tabs );
					m_TabsWithChannelsView.SortDescriptions.Add( new SortDescription( "TabEntity.Sequence", ListSortDirection.Ascending ) );
					m_TabsWithChannelsView.Filter = o =>
					{
						TabVm t = ( TabVm )o;
						// Only real channels count: a tab that holds nothing but summary or system
						// entities does not qualify.
						return !t.IsSystemTab && !t.IsHiddenTab && t.Channels.Any( c => !c.ChannelEntity.IsSummaryChannel && !c.ChannelEntity.IsSystemEntity );
					};
				}
				return m_TabsWithChannelsView;
			}
		}

		#endregion

		#region " TabsWithRunningChannelsView "

		public IEditableCollectionView TabsWithRunningChannelsView
		{
			get
			{
				if ( m_TabsWithRunningChannelsView == null )
				{
					m_TabsWithRunningChannelsView = new ListCollectionView( this.Tabs );
					m_TabsWithRunningChannelsView.SortDescriptions.Add( new SortDescription( "TabEntity.Sequence", ListSortDirection.Ascending ) );
					m_TabsWithRunningChannelsView.Filter = o =>
					{
						TabVm t = ( TabVm )o;
						// Same as TabsWithChannelsView, but at least one qualifying channel must
						// also have an ActualState of Running.
						return !t.IsSystemTab && !t.IsHiddenTab && t.Channels.Any( c => !c.ChannelEntity.IsSummaryChannel && !c.ChannelEntity.IsSystemEntity && c.ChannelEntity.ActualState == ChannelState.Running );
					};
				}
				return m_TabsWithRunningChannelsView;
			}
		}

		#endregion

		#endregion

		#region " Tabs Helpers "

		/// <summary>
		/// Returns null when a tab with the same ChannelGroupKey is already wrapped, so callers can
		/// receive null instead of a tab.
		/// </summary>
		public TabVm WrapAndAddTab( ChannelGroup tabEntity )
		{
			// Don't re-wrap already wrapped objects
			if ( Tabs == null || !Tabs.All( t => t.TabEntity.ChannelGroupKey != tabEntity.ChannelGroupKey ) )
				return null;

			var vm = new TabVm( tabEntity, this );
			// Adding to Tabs runs the change handler first; the first and last flags are then
			// recomputed over the enlarged set.
			Tabs.Add( vm );
			this.SetFirstLastTab();
			return vm;
		}

		/// <summary>
		/// Finds the first and last tabs by Sequence among those that are neither system nor
		/// search, sets their flags and clears the flags on every other tab. If no such tab exists,
		/// the flags are left untouched.
		/// </summary>
		private void SetFirstLastTab()
		{
			var allTabs = Tabs.OrderBy(t => t.TabEntity.Sequence).Where(t => !t.IsSystemTab && !t.IsSearchTab).ToList();
			TabVm first = allTabs.FirstOrDefault();
			TabVm last = allTabs.LastOrDefault();
			if (first != null)
			{
				Tabs.Where(t => t != first).ForEach(t => t.TabEntity.IsFirstTab = false);
				first.TabEntity.IsFirstTab = true;
			}
			if (last != null)
			{
				Tabs.Where(t => t != last).ForEach(t => t.TabEntity.InternalIsLast = false);
				last.TabEntity.InternalIsLast = true;
			}
		}

		#endregion

		#region " AddTabCommand "

		public ICommand AddTabCommand
		{
			// The returned task is not awaited by the command; it is always enabled.
			get { return m_AddTabCommand ?? ( m_AddTabCommand = new RelayCommand( p => this.AddTabAsync(), p => true ) ); }
		}

		private async Task AddTabAsync()
		{
			await AddTabInternal();
		}

		/// <summary>
		/// Shows the add dialog, checks the name, creates and selects the tab, renumbers the tabs
		/// and saves. It returns the new tab, or null when the dialog is cancelled, the name is
		/// blank or a duplicate, or an exception is caught.
		/// </summary>
		public async Task<TabVm> AddTabInternal()
		{
			try
			{
				var frm = new AddRenameTab
				{
					TabName = this.GetNextTabName(),
					Owner = Application.Current.MainWindow
				};

				if ( frm.ShowDialog() == true )
				{
					if ( string.IsNullOrWhiteSpace( frm.TabName ) )
					{
						MessageDialog.Show( "Tab name empty.", "Empty", true, MessageDialogStyle.Ok, true );
						return null;
					}

					// Existing names are trimmed but the entered name is not, and case is ignored.
					// For example, an existing "Main " and an entered "main" count as a duplicate.
					if ( this.Tabs.Any( t => string.Compare( t.TabEntity.Name.Trim(), frm.TabName, StringComparison.OrdinalIgnoreCase ) == 0 ) )
					{
						MessageDialog.ShowFormat( "Duplicate", true, MessageDialogStyle.Ok, "Tab '{0}' already exists.", frm.TabName );
						return null;
					}

				    // A Sequence of 99999 sorts the new tab after all existing ones, so
				    // ResequenceTabs gives it the next number; with user tabs at 0, 1 and 2 it
				    // becomes 3.
				    var tab = WrapAndAddTab(new ChannelGroup()
				                            {
				                                ChannelGroupKey = Guid.NewGuid(),
				                                ParentKey = GroupEntity.ChannelGroupKey,
				                                Name = frm.TabName,
				                                Sequence = 99999,
				                                IsNew = true,
				                                RepositoryKey = GroupEntity.RepositoryKey,
				                                ApplicationServerKey = GroupEntity.ApplicationServerKey,
				                                ProcessInfo = GroupEntity.ProcessInfo
				                            });
				    SelectedTab = tab;
				    ResequenceTabs();

					// If this save throws, the catch shows the error and the method returns null,
					// while the new tab stays in Tabs.
					await Server.SaveTabsAsync();
				    return tab;
				}
			}
			catch ( Exception ex )
			{
				this.DisplayErrorDialog( ex );
			}
			return null;
		}

		/// <summary>
		/// Unlike AddTabInternal, this neither selects nor saves the new tab; any save is left to
		/// the caller.
		/// </summary>
		public void AddDefaultTab()
		{
			try
			{
				this.WrapAndAddTab(new ChannelGroup
				{
					ChannelGroupKey = Guid.NewGuid(),
					ParentKey = GroupEntity.ChannelGroupKey,
					Name = "Default",
					Sequence = 99999,
					IsNew = true,
					RepositoryKey = GroupEntity.RepositoryKey,
					ApplicationServerKey = GroupEntity.ApplicationServerKey
				});
				ResequenceTabs();
			}
			catch ( Exception ex )
			{
				this.DisplayErrorDialog( ex );
			}
		}

		/// <summary>
		/// Tries "New Tab 1" through "New Tab 49", ignoring case. If "New Tab 1" and "new tab 2"
		/// exist, the result is "New Tab 3". The plain "New Tab" is returned only when all 49 are
		/// taken.
		/// </summary>
		private string GetNextTabName()
		{
			for ( int i = 1; i < 50; i++ )
			{
				var tabName = string.Format( "New Tab {0}", i );
				if ( this.Tabs.All( t => string.Compare( t.TabEntity.Name, tabName, StringComparison.InvariantCultureIgnoreCase ) != 0 ) )
					return tabName;
			}
			return "New Tab";
		}

		#endregion

		#region " RemoveTabCommand "

		public ICommand RemoveTabCommand
		{
			get
			{
				// Because && binds tighter than ||, the command is enabled for a non-system TabVm
				// whose channels are all deleted, or whose statistic is deleted, including an
				// empty tab; in admin mode it is enabled for any parameter.
				return m_RemoveTabCommand ??
					( m_RemoveTabCommand = 
					    new RelayCommand( 
					        p => this.RemoveTabAsync( p as TabVm ), 
					        p => p is TabVm && 
					             ( ( ( TabVm )p ).Channels.All(c => c.ChannelEntity.IsDeleted || (c.ChannelStatistic.ChannelStatistic != null && c.ChannelStatistic.ChannelStatistic.IsDeleted)) && 
					             !( ( TabVm )p ).IsSystemTab ) || 
					             ( this.Server != null && this.Server.MainWindowVm.IsInAdminMode) )
				    );
			}
		}

		/// <summary>
		/// The tab is removed locally before the server delete, so the UI updates at once. On
		/// failure the tab is added back, which makes the handler register it again with its old
		/// Sequence, and ResequenceTabs is skipped.
		/// </summary>
		public async Task RemoveTabAsync( TabVm tab )
		{
			try
			{
				this.Tabs.Remove( tab );
                await this.Server.DeleteTabsAsync( new List<TabVm> { tab } );
                this.ResequenceTabs();
			}
			catch ( Exception ex )
			{
				this.DisplayErrorDialog( ex );

				// Revert the change by readding the item back
				this.Tabs.Add( tab );
			}
		}

		#endregion

		#region " RenameTabCommand "

		public ICommand RenameTabCommand
		{
			get
			{
				return m_RenameTabCommand ??
				       ( m_RenameTabCommand = 
				            new RelayCommand(p => this.RenameTabAsync(), p => this.SelectedTab != null && !this.SelectedTab.IsSystemTab));
			}
		}

		private async Task RenameTabAsync()
		{
			var frm = new AddRenameTab
			          {
			              TabName = this.SelectedTab.TabEntity.Name,
			              Owner = Application.Current.MainWindow
			          };
			if ( frm.ShowDialog() == true )
			{
				if ( string.IsNullOrWhiteSpace( frm.TabName ) )
				{
					MessageDialog.Show( "Tab name empty.", "Empty", true, MessageDialogStyle.Ok, true );
					return;
				}

				// The tab being renamed is excluded, so changing only the case of its own name
				// passes this check.
				if ( this.Tabs.Any( t => t != this.SelectedTab && string.Compare( t.TabEntity.Name.Trim(), frm.TabName, StringComparison.OrdinalIgnoreCase ) == 0 ) )
				{
					MessageDialog.ShowFormat( "Duplicate", true, MessageDialogStyle.Ok, "TabEntity {0} already exists.", frm.TabName );
					return;
				}

				// An unchanged name skips both the dirty flag and the save.
				if ( this.SelectedTab.TabEntity.Name != frm.TabName )
				{
					this.SelectedTab.TabEntity.Name = frm.TabName;
					this.SelectedTab.TabEntity.IsDirty = true;

					await this.Server.SaveTabsAsync();
				}
			}
		}

		#endregion

		#region " MoveToCommand "

		public ICommand MoveToCommand
		{
			get
			{
				return m_MoveToCommand ??
				       (m_MoveToCommand = new RelayCommand( p =>
				                                            { /* Do nothing, this opens a sub menu when right clicking on a channel to end up calling AddChannelsToTabCommand */ },
				                                            p => this.SelectedTab != null && !this.SelectedTab.IsHiddenTab && !this.SelectedTab.IsSearchTab && this.SelectedTab.HasVisibleChannels  ) );
			}
		}

		public ICommand MoveToTabCommand
		{
			get { return m_MoveToTabCommand ?? ( m_MoveToTabCommand = new RelayCommand( MoveToTabAsync, CanMoveToTab ) ); }
		}

		/// <summary>
		/// The target tab must not be hidden or search, and it cannot be the current tab of the
		/// server's selected group unless the channel operations dialog is open.
		/// </summary>
		bool CanMoveToTab(object param)
		{
			var tab = (TabVm) param;
			return tab != null 
				&& !tab.IsHiddenTab 
				&& !tab.IsSearchTab 
				&& (ChannelOperationsDialog.IsChannelOpDialogOpen || tab != this.Server.SelectedGroup.SelectedTab);
		}

		/// <summary>
		/// Moves every channel of the server's selected group's current tab into the target tab,
		/// then tells the server about the new sequences and group membership. Being async void, it
		/// handles its own exceptions.
		/// </summary>
		private async void MoveToTabAsync( object param )
		{
			try
			{
				var targetTab = param as TabVm;
				if (targetTab == null)
				{
					return;
				}

				ChannelVm first = null;
				// Moved channels continue after the target's highest Sequence. If the target holds
				// sequences 0 to 4, they become 5, 6 and so on; an empty target starts them at 0.
				int sequence = targetTab.Channels.Any() ? targetTab.Channels.Max( c => c.ChannelEntity.Sequence ) : -1;

				var selectedTab = this.Server.SelectedGroup.SelectedTab;

				// A snapshot is needed because the loop removes channels from
				// selectedTab.Channels.
				var channels = selectedTab.Channels.OrderBy( c => c.ChannelEntity.Sequence ).ToList();

				// Selection is suspended on both tabs for the bulk move and resumed once all
				// channels are moved.
				selectedTab.SuspendSelection();
				targetTab.SuspendSelection();

				foreach ( var channel in channels )
				{
					if ( first == null )
						first = channel;

					channel.ChannelEntity.Sequence = ++sequence;

					var originalName = channel.ChannelEntity.Name;
					// A name that clashes in the target is made unique, and only a renamed channel
					// is saved right away, before its move.
					channel.ChannelEntity.Name     = targetTab.GetUniqueChannelName( originalName );

				    if (originalName != channel.ChannelEntity.Name)
				    {
				        await channel.SaveChannelAsync( true );
				    }

				    selectedTab.Channels.Remove( channel );
					targetTab.Channels.Add( channel );
					channel.ChannelEntity.ChannelGroupKey = targetTab.TabEntity.ChannelGroupKey;
					channel.Tab                           = targetTab;
				}

				selectedTab.ResumeSelection();
				targetTab.ResumeSelection();

				Mouse.OverrideCursor = Cursors.AppStarting;

				// Both server calls run concurrently after the local move is complete. If either
				// throws, the catch only shows a message and the channels stay moved locally.
				await Task.WhenAll
				(
					// Update each channel's Sequence in it's new Tab
					this.Server.Proxy.SetChannelSequencesAsync( channels.ToDictionary( c => c.ChannelKey, c => c.ChannelEntity.Sequence ) ),

					// Set the channels to their new TabEntity in the model
					this.Server.Proxy.AddChannelsToChannelGroupAsync(new MoveChannelsRequest(
						selectedTab.TabEntity.ExecutionGroupKey,
						targetTab.TabEntity.ExecutionGroupKey,
						targetTab.TabEntity.ChannelGroupKey,
						channels.Select( c => c.ChannelKey ).ToList()
					))
				);

                // After a successful move, this group and the target tab are selected and the
                // first moved channel is selected and expanded.
                this.Server.SelectedGroup = this;
				this.SelectedTab = targetTab;
				if ( first != null )
				{
					targetTab.SelectedChannel = first;
					first.IsExpanded          = true;
				}
			}
			catch ( Exception ex )
			{
				Mouse.OverrideCursor = null;
				MessageDialog.ShowFormat( "Operation Failed", true, MessageDialogStyle.Ok, "Move to Tab failed: {0}", ex.GetExceptionChain( false ) );
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		#endregion

		/// <summary>
		/// Stacks tabs by their distance from the selected tab. With the selected tab at Sequence
		/// 2, tabs at 0, 1, 2 and 5 get 998, 999, 1000 and 997, so nearer tabs draw above farther
		/// ones.
		/// </summary>
		public void SetTabZIndexes()
		{
			if ( this.SelectedTab == null )
				return;

			var tabs = this.Tabs.OrderBy( t => t.TabEntity.Sequence ).ToList();
			int selectedSequence = SelectedTab.TabEntity.Sequence;
			foreach ( var t in tabs )
			{
				t.TabZIndex = 1000 - Math.Abs( t.TabEntity.Sequence - selectedSequence );
			}
		}

		#region " ManageTabsCommand "

		public ICommand ManageTabsCommand
		{
			get
			{
				return m_ManageTabsCommand ??
				       (m_ManageTabsCommand = new RelayCommand(p => this.ManageTabs(), p => true));
			}
		}

		private void ManageTabs()
		{
			// Opens the dialog modally, centered on the main window; the command is always
			// enabled.
			var frm = new TabsDialog( this );
			frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			frm.Owner = Application.Current.MainWindow;
			frm.ShowDialog();
		}

		#endregion

		#region " RunningChannels "

		public int RunningChannels
		{
			get { return m_RunningChannels; }
			set
			{
				if ( m_RunningChannels != value )
				{
					m_RunningChannels = value;
					this.RaisePropertyChanged( "RunningChannels" );
				}
			}
		}

		#endregion

		#region " PausedChannels "

		public int PausedChannels
		{
			get { return m_PausedChannels; }
			set
			{
				if ( m_PausedChannels != value )
				{
					m_PausedChannels = value;
					this.RaisePropertyChanged( "PausedChannels" );
				}
			}
		}

		#endregion

		#region " StoppedChannels "

		public int StoppedChannels
		{
			get { return m_StoppedChannels; }
			set
			{
				if ( m_StoppedChannels != value )
				{
					m_StoppedChannels = value;
					this.RaisePropertyChanged( "StoppedChannels" );
				}
			}
		}

		#endregion

		#region " RefreshStatistics "

		/// <summary>
		/// Rebuilds the summary channel's statistic from the cache and recounts channel states.
		/// Notifications are suspended during the rebuild, so bindings see one update instead of
		/// one per channel.
		/// </summary>
		public void RefreshStatistics()
		{
		    // All group doesn't have a summary channel
		    if ( this.GroupEntity.IsAllGroup )
		        return;

			// With no cache, the summary and the counts keep their previous values.
			if ( this.Server.StatsCache == null )
				return;

			// Clear summary
			this.SummaryChannel.ChannelStatistic.Statistic.SuspendNotifications();
			this.SummaryChannel.ChannelStatistic.Statistic.Reset();

			int running = 0;
			int stopped = 0;
			int paused  = 0;
			// Only statistics whose tab belongs to this group count; summary and deleted entries
			// are skipped.
			foreach ( ChannelStatisticVm c in this.Server.StatsCache.BindableChannelStatistics.Where( c => c.Tab != null && c.Tab.Group == this && !c.IsSummaryChannel && !c.ChannelStatistic.IsDeleted ) )
			{
				this.SummaryChannel.ChannelStatistic.Statistic.Aggregate( c.Statistic );

				// Paused takes precedence: a paused channel whose state code reads Running counts
				// only as paused. States other than Running and Stopped are counted in none of the
				// totals.
				if ( c.IsPaused )
				{
					++paused;
				}
				else if ( c.ChannelStatistic.ActualStateTypeCode == ChannelState.Running.ToString() )
				{
					++running;
				}
				else if ( c.ChannelStatistic.ActualStateTypeCode == ChannelState.Stopped.ToString() )
				{
					++stopped;
				}
			}
			PausedChannels = paused;
			RunningChannels = running;
			StoppedChannels = stopped;

			this.SummaryChannel.ChannelStatistic.Statistic.RefreshElapsedValues();
			this.SummaryChannel.ChannelStatistic.Statistic.ResumeNotifications();

            // Graph updates are queued through DispatchAsync and not waited on.
            DispatchAsync(() => this.SummaryChannel.ChannelStatistic.UpdateGraphs());
		}

		#endregion

		#region " JumpToGroupCommand "

		public ICommand JumpToGroupCommand
		{
			get
			{
				return m_JumpToGroupCommand ??
				       ( m_JumpToGroupCommand = new RelayCommand( p => this.JumpToGroup( p as GroupVm ), p => true ) );
			}
		}

		#endregion

		#region " Methods "

		/// <summary>
		/// Selects this server and the given group in the outer Channel tree, then selects the given group's first tab on it.
		/// </summary>
		/// <param name="groupVm">The group to jump to.</param>
		public void JumpToGroup( GroupVm groupVm )
		{
			if ( groupVm == null )
				return;

			// The server is selected before the group, so the group selection applies to the
			// server that is now current.
			this.Server.MainWindowVm.SelectedServer = this.Server;
			this.Server.SelectedGroup = groupVm;
			// The target group's FirstTab is selected, and reading FirstTab may
			// create a tab in that group.
			groupVm.SelectedTab = groupVm.FirstTab;
		}

		#region " LoadDescription "

		/// <summary>
		/// The call is skipped when the description is already loaded (unless forced) or the group
		/// is new. IsDirty is restored after the assignment, so loading a description never marks
		/// the group unsaved. On an exception the message becomes the Description and
		/// IsDescriptionLoaded stays false, so a later call retries.
		/// </summary>
		public void LoadDescription( bool forceLoad = false )
		{
			try
			{
				if ( this.IsDescriptionLoaded && !forceLoad )
					return;
				if ( this.GroupEntity.IsNew )
					return;
				var group = ( ( IChannelService )this.Server.Proxy ).GetGroup( this.GroupEntity.ChannelGroupKey );
				if ( group == null )
					return;
				bool isDirty = GroupEntity.IsDirty;
				this.GroupEntity.Description = group.Description;
				GroupEntity.IsDirty = isDirty;

				this.IsDescriptionLoaded = true;
			}
			catch ( Exception ex )
			{
				this.GroupEntity.Description = ex.Message;
			}
		}

		/// <summary>
		/// Follows the same skip, dirty-flag and error rules as LoadDescription, but fetches
		/// through the proxy's async call.
		/// </summary>
		public async Task LoadDescriptionAsync( bool forceLoad = false )
		{
			try
			{
				if ( this.IsDescriptionLoaded && !forceLoad )
					return;
				if ( this.GroupEntity.IsNew )
					return;

				var group = await this.Server.Proxy.GetGroupAsync(this.GroupEntity.ChannelGroupKey);
				if ( group == null )
					return;
				bool isDirty = GroupEntity.IsDirty;
				this.GroupEntity.Description = group.Description;
				GroupEntity.IsDirty = isDirty;

				this.IsDescriptionLoaded = true;
			}
			catch ( Exception ex )
			{
				this.GroupEntity.Description = ex.Message;
			}
		}

		public bool IsDescriptionLoaded { get; private set; }

		#endregion

		#endregion

		#region " Channels "

		public ObservableContainer<ChannelVm> Channels
		{
			get
			{
			    return m_Channels ?? ( m_Channels = new ObservableContainer<ChannelVm>( null ) { this.AllChannel } );
			}
		}

		public ChannelVm AllChannel
		{
			get
			{
			    // The All channel belongs to no tab and uses Channel.AllChannelKey.
			    return m_AllChannel ?? ( m_AllChannel = new ChannelVm( new Channel { Name = "All", ChannelKey = Channel.AllChannelKey, Flags = 2 }, null ) );
			}
		}

		public ICollectionView ChannelsViewWithAll
		{
			get
			{
				if ( m_ChannelsViewWithAll == null )
				{
					m_ChannelsViewWithAll = new ListCollectionView( this.Channels );
					// Sorting IsAllChannel in descending order puts the All channel (true) ahead
					// of every other channel (false); the rest are sorted by name.
					m_ChannelsViewWithAll.SortDescriptions.Add( new SortDescription( "ChannelEntity.IsAllChannel", ListSortDirection.Descending ) );
					m_ChannelsViewWithAll.SortDescriptions.Add( new SortDescription( "ChannelName", ListSortDirection.Ascending ) );
					m_ChannelsViewWithAll.Filter = c =>
					                               {
					                                   var channelVm = ( ChannelVm )c;
					                                   // System and summary channels are hidden; the All
					                                   // channel passes the filter.
					                                   return !channelVm.ChannelEntity.IsSystemEntity && !channelVm.ChannelEntity.IsSummaryChannel;
					                               };
				}
				return m_ChannelsViewWithAll;
			}
		}

		#endregion

		/// <summary>
		/// Lets controls without a template show the group's name.
		/// </summary>
		public override string ToString()
		{
			return this.GroupEntity.Name;
		}
	}
}
