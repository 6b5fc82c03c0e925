using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using System.ComponentModel;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for RepositoryControl.xaml
    /// </summary>
    public partial class RepositoryControl : UserControlBase
    {
        private Repository m_Repository;
        private ApplicationServer m_ApplicationServer;
        private ApplicationServerControl m_ApplicationServerControl;
        private ServerVm m_Server;

        public RepositoryControl()
        {
            InitializeComponent();

            // All references are resolved when the DataContext is set, which assumes the control
            // already sits inside an ApplicationServerControl and a ServersUi.
            DataContextChanged += (o, e) =>
                {
                    Repository repository = this.DataContext as Repository;
                    if (repository == null)
                    {
                        return;
                    }
                    m_Repository = repository;
                    m_ApplicationServerControl = (ApplicationServerControl)WPFHelpers.GetParentOfType(this, typeof(ApplicationServerControl));
                    m_ApplicationServer = (ApplicationServer)m_ApplicationServerControl.DataContext;
                    m_Server = ((ServersUiVm)((ServersUi)WPFHelpers.GetParentOfType(this, typeof(ServersUi))).DataContext).SelectedServer; // ServersUi shows its view model's selected server

                    // Registered so that the servers view can reach every repository control;
                    // removed again on Unloaded.
                    m_Server.MainWindowVm.ServersUiVm.RepoControls.Add(this);

                    // The connector end point depends on the positions of sibling repositories, so
                    // it is recomputed after layout whenever the list changes.
                    m_Server.Repositories.CollectionChanged += (o2, e2) =>
                                         {
                                             Dispatcher.BeginInvoke(new Action(() => RaisePropertyChanged("EndPoint")), System.Windows.Threading.DispatcherPriority.Background);
                                         };
                };

            Unloaded += (o, e) =>
                {
                    if (m_Server.MainWindowVm.ServersUiVm.RepoControls.Contains(this))
                    {
                        m_Server.MainWindowVm.ServersUiVm.RepoControls.Remove(this);
                    }
                };
        }


        public ApplicationServer ApplicationServer
        {
            get { return m_ApplicationServer; }
        }


        private ICollectionView m_GroupsView;

        /// <summary>
        /// Built lazily and kept; RebuildGroupsView drops it so that the next access builds it
        /// again.
        /// </summary>
        public ICollectionView GroupsView
        {
            get
            {
                if (m_GroupsView == null)
                {
                    m_GroupsView = new ListCollectionView(m_Server.Groups);
                    m_GroupsView.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));

                    m_GroupsView.Filter = f =>
                        {
                            GroupVm g = (GroupVm)f;

                            // Shows only live, non-system groups of this repository on this
                            // application server; a name ending in "[DELETED]" also counts as
                            // deleted.
                            return (g.GroupEntity.ApplicationServer == ApplicationServer) // Only groups associated with this application server
                                   && g.GroupEntity.RepositoryKey == m_Repository.RepositoryKey // Only groups associated with this repository
                                   && !g.GroupEntity.IsSystemGroup
                                   && !g.GroupEntity.IsDeleted
                                   && !g.GroupEntity.Name.EndsWith("[DELETED]");
                        };
                }

                return m_GroupsView;
            }
        }

        public void RebuildGroupsView()
        {
            m_GroupsView = null;
            RaisePropertyChanged("GroupsView");
        }

        private void Database_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ServersUiVm serversVm = m_Server.MainWindowVm.ServersUiVm;

            m_Server.MainWindowVm.ServersUiVm.SelectionType = ServerUiSelection.Repository;
            serversVm.SelectedServer = m_Server;
            serversVm.SelectedApplicationServer = m_ApplicationServer;
            serversVm.SelectedRepository = m_Repository;
            serversVm.SelectedRepositoryControl = this;

            // Handled so that the parent application server's click handler does not replace the
            // repository selection.
            e.Handled = true;
        }


        /// <summary>
        /// The connector starts 8 units in from the left, halfway down the control.
        /// </summary>
        public Point StartPoint
        {
            get { return new Point(8, ActualHeight / 2); }
        }

        /// <summary>
        /// Connector end relative to this control, aimed at the vertical middle of the application
        /// server icon.
        /// </summary>
        public Point EndPoint
        {
            get
            {
                if (m_Repository.IsDeleted)
                {
                    return new Point(0, 0); // We are being removed so don't show the connectors anymore
                }
                else
                {
                    double appServerHalfHeight = m_ApplicationServerControl.ActualHeight / 2;
                    Point repositoriesListboxTopPoint = m_ApplicationServerControl.RepositoriesListbox.TranslatePoint(new Point(0, 0), m_ApplicationServerControl);

                    // Search for the control actually representing the item
                    FrameworkElement container = (FrameworkElement)m_ApplicationServerControl.RepositoriesListbox.ItemContainerGenerator.ContainerFromItem(m_Repository);
                    // No container means the item is no longer produced by the list, so the
                    // connector collapses to the origin.
                    if (container == null)
                    {
                        return new Point(0, 0); // We are being removed so don't show the connectors anymore
                    }

                    Point containerTopPoint = container.TranslatePoint(new Point(0, 0), m_ApplicationServerControl.RepositoriesListbox);

                    //           appserver top point + listbox top point + half repositorycontrol height - server half height
                    double totalY = repositoriesListboxTopPoint.Y + containerTopPoint.Y + ActualHeight / 2 - appServerHalfHeight;

                    // Has to be in the opposite Y direction of the panel where it is anchored; this control is to the right of the repositories so the connector first starts to the left
                    return new Point(-48, ActualHeight / 2 - totalY);
                }
            }
        }
    }
}
