/*
 * Code-behind for a WPF control that lists groups and passes its events to the GroupsUiVm found in
 * DataContext, picking it up again on every DataContext change. Selection, double-click, focus and
 * key events are turned into view-model property writes. When the view model raises OnGroupAdded,
 * the group name text box is focused with its text selected. Escape and Down keys move between the
 * filter box and the list. Most handlers do nothing while no view model is set.
 */
using System.Linq;
using Alrora.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrora.Client
{
	public partial class GroupsUi : UserControlBase
	{
        /// <summary>
        /// Null while DataContext is not a GroupsUiVm, so handlers check it before use.
        /// </summary>
        private GroupsUiVm m_Vm;
        public GroupsUi()
        {
            InitializeComponent();
            DataContextChanged += (o, e) =>
                {
                    m_Vm = DataContext as GroupsUiVm;
                    if (m_Vm != null)
                    {
                        m_Vm.OnGroupAdded += (o2, e2) =>
                            {
                                // The focus change is queued through DispatchAsync instead of
                                // running inside the event handler.
                                DispatchAsync(()=>
                                {
                                    this.GroupNameTextBox.Focus();
                                    this.GroupNameTextBox.SelectAll();
                                });
                            };
                    }
                };
            //bugfix - VirtualizingStackPanel recycles Group items and so they lose their InvalidateHasChannels state value
            //workaround - always invalidate group channels when becoming visible if group itself is selected
            IsVisibleChanged += (o, e) =>
                {
                    if (m_Vm != null && m_Vm.SelectedGroup != null && (bool)e.NewValue)
                    {
                        m_Vm.SelectedGroup.InvalidateHasChannels();
                    }
                };
        }

        private void GroupsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            if (m_Vm == null || lb == null)
            {
                return;
            }

            // Copies the list's full multi-selection into the view model as a new list. Scrolling
            // happens only for a single selection, when SelectedGroup names the one item to bring
            // into view.
            m_Vm.SelectedGroups = lb.SelectedItems.Cast<GroupVm>().ToList();
            if (m_Vm.SelectedGroups.Count == 1)
            {
                lb.ScrollIntoView(m_Vm.SelectedGroup);
            }
        }

        private void Group_DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            if (m_Vm == null || m_Vm.SelectedServer == null) { return; }
            // Makes the group current on the selected server, and is ignored when no server is
            // selected.
            m_Vm.SelectedServer.SelectedGroup = m_Vm.SelectedGroup;
        }

        private void FilterTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (m_Vm != null)
                {
                    m_Vm.GroupsFilter = "";
                }
            }
            else if (e.Key == Key.Down)
            {
                // The panel's VerticalOffset is read as the index of the top visible item, so an
                // offset of 12.0 selects item 12.
                var firstItem = (int) this.GroupsListBox.FindVisualChild<VirtualizingStackPanel>().VerticalOffset;
                var item =
                    (ListBoxItem) this.GroupsListBox.ItemContainerGenerator.ContainerFromIndex(firstItem);
                // The container can be null if it has not been generated yet. The key press is
                // then left unhandled.
                if (item == null)
                {
                    return;
                }
                this.GroupsListBox.SelectedIndex = firstItem;
                item.Focus();
                e.Handled = true;
            }
        }

        private void GroupsListBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape || m_Vm == null)
            {
                return;
            }
            // Escape in the list clears the filter and sends focus back to the filter box, undoing
            // the Down-key move.
            m_Vm.GroupsFilter = "";
            this.FilterTextBox.Focus();
        }

        private void GroupNameTextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (m_Vm == null)
            {
                return;
            }
            // Mirrors the text box focus into the view model, and the lost-focus handler resets
            // it.
            m_Vm.IsGroupNameFocused = true;
        }

        private void GroupNameTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (m_Vm == null)
            {
                return;
            }
            m_Vm.IsGroupNameFocused = false;
        }
	}
}
