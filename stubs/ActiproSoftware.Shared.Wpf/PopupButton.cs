// Stand-in for the shared library's PopupButton (ActiproSoftware.Windows.Controls.PopupButton):
// a button that opens its PopupContent in a popup below it when clicked.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.Controls")]

namespace ActiproSoftware.Windows.Controls
{
    public class PopupButton : Button
    {
        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(PopupButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((PopupButton)o).popup.IsOpen = (bool)e.NewValue));

        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register("PopupContent", typeof(object), typeof(PopupButton),
            new PropertyMetadata(null, (o, e) => ((PopupButton)o).popup.Child = e.NewValue as UIElement ?? new ContentPresenter { Content = e.NewValue }));

        public static readonly RoutedEvent PopupOpenedEvent = EventManager.RegisterRoutedEvent("PopupOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupButton));

        private readonly Popup popup;

        public PopupButton()
        {
            popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            popup.Opened += (s, e) => RaiseEvent(new RoutedEventArgs(PopupOpenedEvent, this));
            popup.Closed += (s, e) => IsPopupOpen = false;
        }

        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        public object PopupContent
        {
            get { return GetValue(PopupContentProperty); }
            set { SetValue(PopupContentProperty, value); }
        }

        /// <summary>The popup is drawn with transparency allowed.</summary>
        public bool IsTransparencyModeEnabled
        {
            get { return popup.AllowsTransparency; }
            set { popup.AllowsTransparency = value; }
        }

        public event RoutedEventHandler PopupOpened
        {
            add { AddHandler(PopupOpenedEvent, value); }
            remove { RemoveHandler(PopupOpenedEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            IsPopupOpen = !IsPopupOpen;
        }
    }
}
