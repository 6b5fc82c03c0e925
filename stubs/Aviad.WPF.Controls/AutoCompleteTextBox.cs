// Stand-in for the WPF auto-complete text box: a TextBox that shows the items of ItemsSource in a
// popup list while typing and raises ItemsSelected when the user picks one.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Aviad.WPF.Controls
{
    public class ItemsSelectedEventArgs : RoutedEventArgs
    {
        public ItemsSelectedEventArgs(RoutedEvent routedEvent, IList selectedItems) : base(routedEvent)
        {
            SelectedItems = selectedItems;
        }

        public IList SelectedItems { get; private set; }
    }

    public delegate void ItemsSelectedEventHandler(object sender, ItemsSelectedEventArgs e);

    public class AutoCompleteTextBox : TextBox
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteTextBox), new PropertyMetadata(null, (o, e) => ((AutoCompleteTextBox)o).list.ItemsSource = (IEnumerable)e.NewValue));

        public static readonly RoutedEvent ItemsSelectedEvent = EventManager.RegisterRoutedEvent("ItemsSelected", RoutingStrategy.Bubble, typeof(ItemsSelectedEventHandler), typeof(AutoCompleteTextBox));

        private readonly Popup popup;
        private readonly ListBox list = new ListBox();

        public AutoCompleteTextBox()
        {
            popup = new Popup { Child = list, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            list.MouseDoubleClick += (s, e) => SelectCurrent();
            list.KeyDown += (s, e) => { if (e.Key == Key.Enter) SelectCurrent(); };
            TextChanged += (s, e) => { if (IsKeyboardFocusWithin && list.HasItems) popup.IsOpen = true; };
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public event ItemsSelectedEventHandler ItemsSelected
        {
            add { AddHandler(ItemsSelectedEvent, value); }
            remove { RemoveHandler(ItemsSelectedEvent, value); }
        }

        public void ClosePopup()
        {
            popup.IsOpen = false;
        }

        private void SelectCurrent()
        {
            if (list.SelectedItem == null) return;
            RaiseEvent(new ItemsSelectedEventArgs(ItemsSelectedEvent, new ArrayList { list.SelectedItem }));
        }
    }
}
