/*
 * Gives servers the same searchable drop-down as the group and channel pickers. A PopupButton
 * opens a panel where the filter box gets focus with empty text. Arrow keys in the box move the
 * selection in serversList, and letter, space and backspace keys pressed in the list go on editing
 * ServerFilter. Enter or a mouse release writes the highlighted entry to SelectedServer, closes
 * the popup and defers clearing the filter to a later dispatcher pass.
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
    /// Interaction logic for serverpopup.xaml
    /// </summary>
    public partial class ServerPopup : UserControl
    {
        public ServerPopup()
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
        /// Written only by the Enter and mouse-release handlers, from serversList.SelectedItem. The
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty SelectedServerProperty =
            DependencyProperty.Register("SelectedServer", typeof(ServerVm), typeof(ServerPopup), 
            new PropertyMetadata(null));

        public ServerVm SelectedServer
        {
            get { return (ServerVm)GetValue(SelectedServerProperty); }
            set { SetValue(SelectedServerProperty, value); }
        }

        public static readonly DependencyProperty ServersProperty =
            DependencyProperty.Register("Servers", typeof(ICollectionView), typeof(ServerPopup),
            new PropertyMetadata(null));

        public ICollectionView Servers
        {
            get { return (ICollectionView)GetValue(ServersProperty); }
            set { SetValue(ServersProperty, value); }
        }

        public static readonly DependencyProperty ServerFilterProperty =
            DependencyProperty.Register("ServerFilter", typeof(String), typeof(ServerPopup),
            new PropertyMetadata(""));

        public String ServerFilter
        {
            get { return (String)GetValue(ServerFilterProperty); }
            set { SetValue(ServerFilterProperty, value); }
        }

        public static readonly DependencyProperty MyPropertyProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(ServerPopup), 
            new PropertyMetadata(Brushes.Transparent));

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(MyPropertyProperty); }
            set { SetValue(MyPropertyProperty, value); }
        }

        #region ContentMargin magic
        /// <summary>
        /// Zero on all sides unless a caller sets it.
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty =
            DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(ServerPopup),
            new PropertyMetadata(new Thickness(0, 0, 0, 0)));

        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }
        #endregion

        /// <summary>
        /// If the sender is a Border and its width grew past MinWidth, that width becomes the new
        /// floor. For example, 200 after 160 raises the floor to 200, and a later 170 changes
        /// nothing.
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
                // Reads the current highlight first. The popup then closes, and the filter is
                // cleared afterwards by the queued action.
                this.SelectedServer = (ServerVm)this.serversList.SelectedItem;
                this.popBtn.IsPopupOpen = false;
                // Queued rather than run inline, so ServerFilter is emptied only after this key
                // event and the popup close have finished.
                this.Dispatcher.BeginInvoke(new Action(() =>
                 {
                     this.ServerFilter = string.Empty;
                 }));
            }
        }

        private void Filter_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Up && e.Key != Key.Down) return;
            // VerticalOffset is truncated to an int and used as the first visible row's index.
            var panel = WPFHelpers.FindVisualChild<VirtualizingStackPanel>(serversList); var offset = (int)panel.VerticalOffset;
            var item = (ListBoxItem)serversList.ItemContainerGenerator.ContainerFromIndex(offset);
            if (item == null) return;
            // The rows that fit are the list height divided by the row height, rounded down. For
            // example, 100 / 30 gives 3 rows, so with offset 7 the last visible index is 9.
            var maxIndex = offset + (int)(serversList.ActualHeight / item.ActualHeight) - 1;
            if ((serversList.SelectedIndex >= offset) && (serversList.SelectedIndex <= maxIndex))
            {
                // Steps from the visible selection; a list of one item keeps its index. Example:
                // selection 8 with Up becomes 7.
                offset = serversList.SelectedIndex;
                if (serversList.Items.Count > 1)
                {
                    if (e.Key == Key.Up)
                        --offset;
                    else
                        ++offset;
                }
                item = (ListBoxItem)serversList.ItemContainerGenerator.ContainerFromIndex(offset);
            }
            else if (e.Key == Key.Up)
            {
                offset = maxIndex;
                item = (ListBoxItem)serversList.ItemContainerGenerator.ContainerFromIndex(offset);
                if (item == null) return;
            }
            // With Down and an off-screen selection, the offset is still the top visible row, so
            // that row is selected.
            serversList.SelectedIndex = offset;
            if (item != null) item.Focus();
            // Stops the filter box from also handling the arrow key after focus has moved into the
            // list.
            e.Handled = true;
        }

        private void ServersList_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                // Trims one character from the end, leaving an empty filter empty: "web" becomes
                // "we".
                this.ServerFilter = this.ServerFilter.Substring(0, Math.Max(this.ServerFilter.Length - 1, 0));
            }
            else
            {
                char c;
                // Only Space or a key whose name is one character, such as S, gets past here.
                // Names like D2 fail to parse.
                if (char.TryParse(e.Key.ToString(), out c) || e.Key == Key.Space)
                {
                    if (e.Key == Key.Space)
                    {
                        filterBox.Text = filterBox.Text + " ";
                        e.Handled = true;
                    }
                    else if (char.IsLetterOrDigit(c))
                    {
                        filterBox.Text = filterBox.Text + c.ToString(System.Globalization.CultureInfo.InvariantCulture).ToLower();
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Mouse release commits exactly as Enter does in Parent_OnPreviewKeyDown.
        /// </summary>
        private void ServersList_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.SelectedServer = (ServerVm)this.serversList.SelectedItem;
            this.popBtn.IsPopupOpen = false;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ServerFilter = string.Empty;
            }));
        }

        /// <summary>
        /// Passes through to popBtn's transparency mode and stores nothing on this control.
        /// </summary>
        public bool IsTransparent
        {
            get { return this.popBtn.IsTransparencyModeEnabled; }
            set { this.popBtn.IsTransparencyModeEnabled = value; }
        }
    }
}
