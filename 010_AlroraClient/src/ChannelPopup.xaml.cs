/*
 * Implements a drop-down channel picker made of a PopupButton, a filter text box and a channel
 * list. Opening the popup empties and focuses the filter box. Up and Down in the filter box move
 * the list selection, and letter, space and backspace keys pressed in the list keep editing the
 * filter. Enter or a mouse release copies the list's selected item into SelectedChannel, closes
 * the popup and later resets ChannelFilter to empty. The static constructor registers the
 * dependency properties before any instance reads them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls;
using Alrora.Core;
using Alrora.Device;

namespace Alrora.Client
{
    public partial class ChannelPopup : UserControl
    {
        public static readonly DependencyProperty SelectedChannelProperty;
        public static readonly DependencyProperty ChannelsProperty;
        public static readonly DependencyProperty ChannelFilterProperty;
        public static readonly DependencyProperty MyPropertyProperty;
        public static readonly DependencyProperty ContentMarginProperty;

        public ChannelPopup()
        {
            this.InitializeComponent();
            // Runs on every opening, so the text from the previous use is gone and keystrokes go
            // straight into the filter box.
            this.popBtn.PopupOpened += (o, e) =>
            {
                this.filterBox.Clear();
                this.filterBox.Focus();
            };
        }

        public PopupButton PopupButton
        {
            get
            {
                return this.popBtn;
            }
        }

        public ChannelVm SelectedChannel
        {
            get
            {
                return (ChannelVm) this.GetValue(ChannelPopup.SelectedChannelProperty);
            }
            set
            {
                this.SetValue(ChannelPopup.SelectedChannelProperty, value);
            }
        }

        public ICollectionView Channels
        {
            get
            {
                return (ICollectionView) this.GetValue(ChannelsProperty);
            }
            set
            {
                this.SetValue(ChannelsProperty, value);
            }
        }

        public string ChannelFilter
        {
            get
            {
                return (string) this.GetValue(ChannelFilterProperty);
            }
            set
            {
                this.SetValue(ChannelFilterProperty, value);
            }
        }

        public Brush BorderBrush
        {
            get
            {
                return (Brush) this.GetValue(ChannelPopup.MyPropertyProperty);
            }
            set
            {
                this.SetValue(ChannelPopup.MyPropertyProperty, value);
            }
        }

        public Thickness ContentMargin
        {
            get
            {
                return (Thickness) this.GetValue(ChannelPopup.ContentMarginProperty);
            }
            set
            {
                this.SetValue(ChannelPopup.ContentMarginProperty, value);
            }
        }

        /// <summary>
        /// Lets the border's MinWidth only grow. For example, widths of 120, 180 and then 150 leave
        /// MinWidth at 180, because the 150 change is not larger than the current minimum. Senders
        /// that are not a Border are ignored.
        /// </summary>
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Border border = sender as Border;
            if (border == null || !e.WidthChanged || e.NewSize.Width <= border.MinWidth)
                return;
            border.MinWidth = e.NewSize.Width;
        }

        private void Parent_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;
            this.SelectedChannel = (ChannelVm) this.ChannelsList.SelectedItem;
            this.popBtn.IsPopupOpen = false;
            // BeginInvoke queues the reset instead of running it now, so it happens after this
            // input event and the popup closing have been processed.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ChannelFilter = string.Empty;
            }));
        }

        private void Filter_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Up && e.Key != Key.Down)
                return;
            VirtualizingStackPanel virtualizingStackPanel = WPFHelpers.FindVisualChild<VirtualizingStackPanel>(this.ChannelsList);
            // The offset is cast to an int and used as the index of the first visible item. Its
            // container's height estimates how many rows fit, e.g. offset 10, list height 200 and
            // row height 20 give a last visible index of 10 + 10 - 1 = 19.
            int verticalOffset = (int) virtualizingStackPanel.VerticalOffset;
            ListBoxItem listBoxItem = (ListBoxItem) this.ChannelsList.ItemContainerGenerator.ContainerFromIndex(verticalOffset);
            if (listBoxItem == null)
                return;
            int lastVisibleIndex = verticalOffset + (int) (this.ChannelsList.ActualHeight / listBoxItem.ActualHeight) - 1;
            // If the selection is on screen, step one row from it; with a single item the index
            // stays where it is. For example, selection 15 with Down selects and focuses 16.
            if (this.ChannelsList.SelectedIndex >= verticalOffset && this.ChannelsList.SelectedIndex <= lastVisibleIndex)
            {
                verticalOffset = this.ChannelsList.SelectedIndex;
                if (this.ChannelsList.Items.Count > 1)
                {
                    if (e.Key == Key.Up)
                        --verticalOffset;
                    else
                        ++verticalOffset;
                }
                listBoxItem = (ListBoxItem) this.ChannelsList.ItemContainerGenerator.ContainerFromIndex(verticalOffset);
            }
            else if (e.Key == Key.Up)
            {
                // The selection is off screen and Up was pressed: jump to the last visible row (19
                // in the example). With Down, the first visible row at the original offset is
                // selected instead.
                verticalOffset = lastVisibleIndex;
                listBoxItem = (ListBoxItem) this.ChannelsList.ItemContainerGenerator.ContainerFromIndex(verticalOffset);
                if (listBoxItem == null)
                    return;
            }
            this.ChannelsList.SelectedIndex = verticalOffset;
            if (listBoxItem != null)
                listBoxItem.Focus();
            e.Handled = true;
        }

        private void ChannelsList_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                // Math.Max keeps an empty filter from giving a negative length: "abc" becomes
                // "ab", and "" stays "".
                this.ChannelFilter = this.ChannelFilter.Substring(0, Math.Max(this.ChannelFilter.Length - 1, 0));
            }
            else
            {
                char ch;
                // Key names such as A are one character and parse. Multi-character names such as
                // D1, NumPad1 or Tab fail, and the event is left unhandled unless the key is
                // Space.
                if (!char.TryParse(e.Key.ToString(), out ch) && e.Key != Key.Space)
                    return;
                if (e.Key == Key.Space)
                {
                    this.filterBox.Text += " ";
                    e.Handled = true;
                }
                else
                {
                    if (!char.IsLetterOrDigit(ch))
                        return;
                    this.filterBox.Text += ch.ToString(CultureInfo.InvariantCulture).ToLower();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Commits the choice in the same order as the Enter path: read the selection, close the
        /// popup, then clear the filter on a later dispatcher pass.
        /// </summary>
        private void ChannelsList_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.SelectedChannel = (ChannelVm) this.ChannelsList.SelectedItem;
            this.popBtn.IsPopupOpen = false;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ChannelFilter = string.Empty;
            }));
        }

        public bool IsTransparent
        {
            get
            {
                return this.popBtn.IsTransparencyModeEnabled;
            }
            set
            {
                this.popBtn.IsTransparencyModeEnabled = value;
            }
        }

        /// <summary>
        /// Runs once before the type is first used. ChannelFilter defaults to an empty string, so
        /// the Backspace trim has a string from the start, and ContentMargin defaults to zero on
        /// every side.
        /// </summary>
        static ChannelPopup()
        {
            SelectedChannelProperty = DependencyProperty.Register("SelectedChannel", typeof(ChannelVm), typeof(ChannelPopup), new PropertyMetadata((PropertyChangedCallback) null));
            ChannelsProperty = DependencyProperty.Register("Channels", typeof(ICollectionView), typeof(ChannelPopup), new PropertyMetadata((PropertyChangedCallback) null));
            ChannelFilterProperty = DependencyProperty.Register("ChannelFilter", typeof(string), typeof(ChannelPopup), new PropertyMetadata(""));
            MyPropertyProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof (ChannelPopup), new PropertyMetadata(Brushes.Transparent));
            ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(ChannelPopup), new PropertyMetadata(new Thickness(0.0, 0.0, 0.0, 0.0)));
        }
    }
}
