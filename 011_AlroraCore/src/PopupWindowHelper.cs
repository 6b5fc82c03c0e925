using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Alrora.Core
{
    public partial class PopupWindowHelper : UserControl
    {
        #region Private Members

        private Window _popupWindow;
        private Window _mainWindow;
        private Window _ownerWindow;
        private WindowState _ownerState;
        /// <summary>
        /// True means the popup is docked under ParentElement and follows the owner window; any
        /// move of the popup, such as a drag, clears it, and RefreshPopupLocation sets it again.
        /// </summary>
        private bool _needsRepositioning = true;
        /// <summary>
        /// Set only when the popup was hidden because ParentElement unloaded, so only that hide is
        /// undone when the element loads again.
        /// </summary>
        private bool _hiddenWithParent;
        private DateTime _timeResized;
        #endregion

        #region Dependency Properties
        public static readonly DependencyProperty ParentElementProperty =
            DependencyProperty.Register("ParentElement", typeof(FrameworkElement), typeof(PopupWindowHelper),
                new UIPropertyMetadata(new PropertyChangedCallback(OnParentElementChanged)));

        public static readonly DependencyProperty HorizontalPopupAlignmentProperty =
            DependencyProperty.Register("HorizontalPopupAlignment", typeof(HorizontalAlignment), typeof(PopupWindowHelper),
                new UIPropertyMetadata(HorizontalAlignment.Left));
        #endregion

        #region Ctor
        public PopupWindowHelper()
        {
            InitializeComponent();
            // Marks presses on the helper handled so they do not bubble up to the popup window's
            // left-button handler that starts DragMove; the images still get their button-up
            // clicks.
            MouseDown += (o, e) => e.Handled = true;
            Loaded += InitPopupWindowHelper;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Element below which the popup window is placed.
        /// </summary>
        public FrameworkElement ParentElement
        {
            get { return (FrameworkElement)GetValue(ParentElementProperty); }
            set { SetValue(ParentElementProperty, value); }
        }

        /// <summary>
        /// Horizontal alignment of the popup window relative to the parent element.
        /// </summary>
        public HorizontalAlignment HorizontalPopupAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalPopupAlignmentProperty); }
            set { SetValue(HorizontalPopupAlignmentProperty, value); }
        }
        #endregion

        #region Events
        /// <summary>
        /// Hooks the parent element so the popup is hidden and shown again along with it.
        /// </summary>
        /// <param name="d">Helper instance.</param>
        /// <param name="e">Event args.</param>
        private static void OnParentElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;

            var element = (FrameworkElement)e.NewValue;
            var helper = (PopupWindowHelper)d;

            element.Unloaded += (o, args) =>
            {
                if (helper._popupWindow != null && helper._popupWindow.IsVisible)
                {
                    helper._hiddenWithParent = true;
                    helper._popupWindow.Hide();
                }
            };

            element.Loaded += (o, args) =>
            {
                if (helper._hiddenWithParent && helper._popupWindow != null)
                {
                    helper._hiddenWithParent = false;
                    helper._popupWindow.Show();
                }
            };
        }

        /// <summary>
        /// Event handler for the reposition image.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnRepositionImageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ParentElement != null)
                RefreshPopupLocation();
        }

        /// <summary>
        /// Event handler for the close image.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnCloseImageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_popupWindow == null)
                return;

            _popupWindow.Hide();
            // Cleared so a later reload of ParentElement does not show the popup again after the
            // user closed it.
            _hiddenWithParent = false;

            if (_ownerWindow != null)
                _ownerWindow.Focus();
        }

        /// <summary>
        /// Event handler for helper button Loaded event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void InitPopupWindowHelper(object sender, RoutedEventArgs e)
        {
            // Loaded can fire many times; the null check hooks the window only once, and if no
            // parent Window is found yet the next Loaded tries again.
            if (_popupWindow == null)
            {
                _popupWindow = WPFHelpers.GetParentOfType(this, typeof(Window), false) as Window;
                if (_popupWindow == null)
                    return;

                RefreshPopupLocation();
                _timeResized = DateTime.Now;
                _popupWindow.MouseLeftButtonDown += OnMouseLeftDown;
                _popupWindow.LocationChanged += OnPopupWindowLocationChanged;

                _ownerWindow = Application.Current.MainWindow;
                if (_ownerWindow != null)
                {
                    _ownerWindow.LocationChanged += OnOwnerWindowLocationChanged;
                    _ownerWindow.StateChanged += OnOwnerWindowStateChanged;
                    _popupWindow.IsVisibleChanged += OnPopupWindowIsVisibleChanged;
                }

                _popupWindow.Deactivated += OnPopupWindowDeactivated;
            }

            if (Application.Current != null && _mainWindow == null)
            {
                _mainWindow = Application.Current.MainWindow;

                _mainWindow.Closed += OnMainWindowClosed;
                if (_popupWindow != null)
                    _popupWindow.PreviewKeyDown += OnPopupPreviewKeyDown;
            }
        }

        private void OnMouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            // Moving the window raises LocationChanged, which undocks the popup.
            _popupWindow.DragMove();
        }

        /// <summary>
        /// Event handler for tracking popup window location change event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnPopupWindowLocationChanged(object sender, EventArgs e)
        {
            _needsRepositioning = false;
        }

        /// <summary>
        /// Event handler for tracking owner window location change event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnOwnerWindowLocationChanged(object sender, EventArgs e)
        {
            // Follows the owner only while the popup is still docked.
            if (_needsRepositioning)
                RefreshPopupLocation();
        }

        /// <summary>
        /// Event handler for tracking owner window state change event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnOwnerWindowStateChanged(object sender, EventArgs e)
        {
            if (_ownerWindow.WindowState == WindowState.Minimized)
            {
                // Remembers the popup's state so it can be restored along with the owner; it
                // starts as Normal.
                _ownerState = _popupWindow.WindowState;
                _popupWindow.WindowState = WindowState.Minimized;
                return;
            }

            _popupWindow.WindowState = _ownerState;

            if (_needsRepositioning)
                RefreshPopupLocation();
        }

        /// <summary>
        /// Event handler for tracking popup window visibility change event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnPopupWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = _popupWindow.IsVisible;

            if (isVisible && _needsRepositioning)
                RefreshPopupLocation();
        }

        /// <summary>
        /// Event handler for tracking popup window deactivated event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnPopupWindowDeactivated(object sender, EventArgs e)
        {
            // Auto-hides on deactivation only while docked, so a dragged popup stays open. Hiding
            // is queued so it runs after the deactivation has been processed.
            if (_popupWindow.IsLoaded && _needsRepositioning)
                Dispatcher.BeginInvoke(new Action(HidePopup));
        }

        /// <summary>
        /// Event handler for tracking main window closed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnMainWindowClosed(object sender, EventArgs e)
        {
            // Closes the popup together with the main window so it is not left open on its own.
            _popupWindow.Close();
        }

        /// <summary>
        /// Event handler for helper button PreviewKeyDown event of the popup window.
        /// Pass CTRL + S and CTRL + ALT + S to the main window (for quick save).
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnPopupPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl and S are checked, so Ctrl+Alt+S is forwarded as well.
            var ctrlDown = e.KeyboardDevice.IsKeyDown(Key.LeftCtrl);
            var ctrlRightDown = e.KeyboardDevice.IsKeyDown(Key.RightCtrl);

            if (e.Key == Key.S && (ctrlDown || ctrlRightDown))
            {
                // A new args object is needed because the original is already routing through the
                // popup; the copy is raised as PreviewKeyDown on the main window and the original
                // is marked handled.
                var newEvent = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key)
                {
                    RoutedEvent = Keyboard.PreviewKeyDownEvent
                };

                _mainWindow.RaiseEvent(newEvent);

                e.Handled = true;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Places the popup window below the parent element.
        /// </summary>
        private void RefreshPopupLocation()
        {
            if (_popupWindow == null || ParentElement == null)
                return;

            if (!_popupWindow.IsVisible)
                return;

            // Restored to Normal before placing; this runs even when ParentElement is hidden and
            // the method returns below.
            _popupWindow.WindowState = WindowState.Normal;

            if (!ParentElement.IsVisible)
                return;

            // Screen point of the parent's bottom-left corner.
            var point = ParentElement.PointToScreen(new Point(0, ParentElement.ActualHeight));

            // Stretch matches no case and leaves the position unchanged.
            switch (HorizontalPopupAlignment)
            {
                case HorizontalAlignment.Left:
                    _popupWindow.Left = point.X;
                    _popupWindow.Top = point.Y;
                    break;
                case HorizontalAlignment.Right:
                    // Right edges line up: with point.X 100, parent width 80 and popup width 200,
                    // Left is -20 and both right edges sit at 180.
                    _popupWindow.Left = point.X - _popupWindow.ActualWidth + ParentElement.ActualWidth;
                    _popupWindow.Top = point.Y;
                    break;
                case HorizontalAlignment.Center:
                    // Centres line up: with the same numbers Left is 40 and both centres sit at
                    // 140.
                    _popupWindow.Left = point.X - _popupWindow.ActualWidth / 2 + ParentElement.ActualWidth / 2;
                    _popupWindow.Top = point.Y;
                    break;
            }

            // Must follow the Left/Top assignments, because they raise LocationChanged, which
            // clears the flag.
            _needsRepositioning = true;
        }

        /// <summary>
        /// Hides the popup window.
        /// </summary>
        private void HidePopup()
        {
            _popupWindow.Hide();
        }
        #endregion
    }
}
