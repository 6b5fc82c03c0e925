// Stand-in for the docking control suite (ActiproSoftware.Windows.Controls.Docking): the dock
// site is a plain panel, split containers stack their children, tool window containers are tab
// controls and tool windows are their tabs. Nothing floats.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Windows.Controls.Docking.Primitives;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking
{
    [ContentProperty("Child")]
    public class DockSite : Decorator
    {
        public static readonly RoutedEvent WindowStateChangedEvent = EventManager.RegisterRoutedEvent("WindowStateChanged", RoutingStrategy.Bubble, typeof(System.EventHandler<DockingWindowStateChangedEventArgs>), typeof(DockSite));

        /// <summary>Raised when a tool window of this site is docked or floated.</summary>
        public event System.EventHandler<DockingWindowStateChangedEventArgs> WindowStateChanged
        {
            add { AddHandler(WindowStateChangedEvent, value); }
            remove { RemoveHandler(WindowStateChangedEvent, value); }
        }

        /// <summary>Makes the window a floating tool window is shown in.</summary>
        protected virtual IRaftingWindow CreateRaftingWindow(RaftingHost raftingHost)
        {
            return new RaftingWindow(raftingHost);
        }
    }

    public class SplitContainer : StackPanel
    {
    }

    public class ToolWindowContainer : TabControl
    {
    }

    public class ToolWindow : TabItem
    {
        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public void Activate()
        {
            IsSelected = true;
        }

        /// <summary>Shown as a tab of its container.</summary>
        public bool IsOpen
        {
            get { return Visibility == System.Windows.Visibility.Visible; }
        }

        public void Open()
        {
            Visibility = System.Windows.Visibility.Visible;
        }

        public void Close()
        {
            Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>Whether a title bar is shown; kept for the callers (the stand-in draws none).</summary>
        public bool HasTitleBar { get; set; }

        public DockingWindowState State { get; private set; }

        /// <summary>Nothing floats in the stand-in: the window stays in its container and only its state changes.</summary>
        public void Float()
        {
            SetState(DockingWindowState.Floating);
        }

        public void Dock()
        {
            SetState(DockingWindowState.Docked);
        }

        private void SetState(DockingWindowState state)
        {
            var old = State;
            State = state;
            if (old != state)
                RaiseEvent(new DockingWindowStateChangedEventArgs(DockSite.WindowStateChangedEvent, this, old, state));
        }
    }

    public enum DockingWindowState
    {
        Docked,
        Floating,
    }

    public class DockingWindowStateChangedEventArgs : RoutedEventArgs
    {
        public DockingWindowStateChangedEventArgs(RoutedEvent routedEvent, object source, DockingWindowState oldValue, DockingWindowState newValue) : base(routedEvent, source)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DockingWindowState OldValue { get; private set; }

        public DockingWindowState NewValue { get; private set; }
    }
}

namespace ActiproSoftware.Windows.Controls.Docking.Primitives
{
    public interface IRaftingWindow
    {
        RaftingHost RaftingHost { get; }
    }

    public class RaftingHost : ContentControl
    {
    }

    public class RaftingWindow : Window, IRaftingWindow
    {
        public RaftingWindow(RaftingHost raftingHost)
        {
            RaftingHost = raftingHost;
            Content = raftingHost;
        }

        public RaftingHost RaftingHost { get; private set; }
    }
}
