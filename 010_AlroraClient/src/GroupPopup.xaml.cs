/*
 * Provides the same filtered drop-down picker as ChannelPopup, but for groups: a PopupButton hosts
 * a filter box and the groupsList. Opening the popup clears and focuses the filter box, and arrow
 * keys there move the list selection. Typing while the list has focus keeps extending GroupFilter.
 * Enter or a mouse release stores the highlighted item in SelectedGroup, closes the popup and then
 * clears the filter. It also adds an AppServerTextVisible flag that this code only stores.
 */
using Alrora.Core;
using Alrora.Device;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Markup;
using System.Diagnostics.CodeAnalysis;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for grouppopup.xaml
    /// </summary>
    public partial class GroupPopup : UserControl
    {
        public GroupPopup()
        {
            this.InitializeComponent();
            this.popBtn.PopupOpened += (o, e) =>
            {
                filterBox.Clear();
                filterBox.Focus();
            };
        }

        public PopupButton PopupButton
        {
            get { return popBtn; }
        }

        /// <summary>
        /// Holds the committed group. Nothing in this class writes it except the Enter and
        /// mouse-release handlers, which copy the list's SelectedItem into it.
        /// </summary>
        public static readonly DependencyProperty SelectedGroupProperty =
            DependencyProperty.Register("SelectedGroup", typeof(GroupVm), typeof(GroupPopup), 
            new PropertyMetadata(null));

        public GroupVm SelectedGroup
        {
            get { return (GroupVm)GetValue(SelectedGroupProperty); }
            set { SetValue(SelectedGroupProperty, value); }
        }

        public static readonly DependencyProperty GroupsProperty =
            DependencyProperty.Register("Groups", typeof(ICollectionView), typeof(GroupPopup), 
            new PropertyMetadata(null));

        public ICollectionView Groups
        {
            get { return (ICollectionView)GetValue(GroupsProperty); }
            set { SetValue(GroupsProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so the Substring call in the Backspace
        /// branch works on the first keystroke.
        /// </summary>
        public static readonly DependencyProperty GroupFilterProperty =
            DependencyProperty.Register("GroupFilter", typeof(String), typeof(GroupPopup),
            new PropertyMetadata(""));

        public String GroupFilter
        {
            get { return (String)GetValue(GroupFilterProperty); }
            set { SetValue(GroupFilterProperty, value); }
        }

        /// <summary>
        /// Backs the BorderBrush property below under the registered name "BorderBrush", with a
        /// transparent default.
        /// </summary>
        public static readonly DependencyProperty MyPropertyProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(GroupPopup), 
            new PropertyMetadata(Brushes.Transparent));

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(MyPropertyProperty); }
            set { SetValue(MyPropertyProperty, value); }
        }

        #region ContentMargin magic
        public static readonly DependencyProperty ContentMarginProperty =
            DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(GroupPopup),
            new PropertyMetadata(new Thickness(0, 0, 0, 0)));

        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }
        #endregion

        /// <summary>
        /// Defaults to false. Its getter and setter only read and write the stored value.
        /// </summary>
        public static readonly DependencyProperty AppServerTextVisibleProperty =
            DependencyProperty.Register("AppServerTextVisible", typeof(bool), typeof(GroupPopup),
            new PropertyMetadata(false));

        public bool AppServerTextVisible
        {
            get { return (bool)GetValue(AppServerTextVisibleProperty); }
            set { SetValue(AppServerTextVisibleProperty, value); }
        }

        /// <summary>
        /// Keeps the largest width seen as the border's minimum, so a narrower layout later cannot
        /// shrink it.
        /// </summary>
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Border b = sender as Border;
            if (b == null) return;
            if (e.WidthChanged)
            {
                if (e.NewSize.Width > b.MinWidth)
                    b.MinWidth = e.NewSize.Width;
            }
        }

        private void Parent_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // The selection is captured before the deferred filter reset runs, so the
                // committed group is the one highlighted when Enter was pressed.
                this.SelectedGroup = (GroupVm)this.groupsList.SelectedItem;
                this.popBtn.IsPopupOpen = false;
                this.Dispatcher.BeginInvoke(new Action(() =>
                 {
                     this.GroupFilter = string.Empty;
                 }));
            }
        }

        private void Filter_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Up && e.Key != Key.Down) return;
            // Treats the panel's vertical offset as the index of the top visible row.
            var panel = WPFHelpers.FindVisualChild<VirtualizingStackPanel>(groupsList); 
            var offset = (int)panel.VerticalOffset;
            var item = (ListBoxItem)groupsList.ItemContainerGenerator.ContainerFromIndex(offset);
            // No realized container at that index, as with an empty list, ends the handler with
            // the arrow key left unhandled.
            if (item == null) return;
            // Example: offset 4, list height 90 and row height 30 give 4 + 3 - 1 = 6, so rows 4 to
            // 6 count as visible.
            var maxIndex = offset + (int)(groupsList.ActualHeight / item.ActualHeight) - 1;
            if ((groupsList.SelectedIndex >= offset) && (groupsList.SelectedIndex <= maxIndex))
            {
                offset = groupsList.SelectedIndex;
                if (groupsList.Items.Count > 1)
                {
                    if (e.Key == Key.Up)
                        --offset;
                    else
                        ++offset;
                }
                item = (ListBoxItem)groupsList.ItemContainerGenerator.ContainerFromIndex(offset);
            }
            else if (e.Key == Key.Up)
            {
                // Only Up reaches this branch. It selects the bottom visible row but gives up if
                // that row has no realized container.
                offset = maxIndex;
                item = (ListBoxItem)groupsList.ItemContainerGenerator.ContainerFromIndex(offset);
                if (item == null) return;
            }
            // Setting the index and focusing the row container moves keyboard focus from the
            // filter box into the list. Marking the key handled keeps the filter box from also
            // acting on the arrow.
            groupsList.SelectedIndex = offset;
            if (item != null) item.Focus();
            e.Handled = true;
        }

        private void GroupsList_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                // Backspace edits GroupFilter directly, while letters and space are appended to
                // filterBox.Text.
                this.GroupFilter = this.GroupFilter.Substring(0, Math.Max(this.GroupFilter.Length - 1, 0));
            }
            else
            {
                char c;
                if (char.TryParse(e.Key.ToString(), out c) || e.Key == Key.Space)
                {
                    if (e.Key == Key.Space)
                    {
                        filterBox.Text = filterBox.Text + " ";
                        e.Handled = true;
                    }
                    else if (char.IsLetterOrDigit(c))
                    {
                        // Key.G yields "G", which is lowercased to "g" using invariant-culture
                        // conversion before being appended.
                        filterBox.Text = filterBox.Text + c.ToString(System.Globalization.CultureInfo.InvariantCulture).ToLower();
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Commits the selection on mouse release in the same order as the Enter handler.
        /// </summary>
        private void GroupsList_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.SelectedGroup = (GroupVm)this.groupsList.SelectedItem;
            this.popBtn.IsPopupOpen = false;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.GroupFilter = string.Empty;
            }));
        }

        /// <summary>
        /// A plain CLR wrapper around the button's transparency mode, not a dependency property, so
        /// it cannot be the target of a binding.
        /// </summary>
        public bool IsTransparent
        {
            get { return this.popBtn.IsTransparencyModeEnabled; }
            set { this.popBtn.IsTransparencyModeEnabled = value; }
        }
    }
}
