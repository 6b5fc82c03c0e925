/*
 * Hosts a chart (plotter) and its draggable legend for device statistics and forwards user actions
 * to a StatisticsViewModel, which builds the graph. The configured constructor creates the view
 * model and binds it. Loading starts its refresh timer and draws the graph; unloading stops the
 * timer. Mouse press, move and release handlers track a drag gesture and redraw when it ends. The
 * zoom buttons, mouse wheel and mode checkbox also redraw, using the view model's current
 * AutoScaleY setting.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Alrora.Core;
using Microsoft.Research.DynamicDataDisplay;

namespace Alrora.SystemDevice.Statistics
{
    /// <summary>
    /// Interaction logic for StatisticsUI.xaml
    /// </summary>
    public partial class StatisticsUI : UserControl, IEmbeddedHelpFile, IDeviceInfoControls
    {
        readonly StatisticsViewModel m_viewModel;

        /// <summary>
        /// Set by any mouse move over the plotter; together with m_clicked it marks a
        /// press-drag-release gesture, and both are reset on every release.
        /// </summary>
        bool m_moved;
        bool m_clicked = false;
        /// <summary>
        /// Guards plotter_Loaded so the context menu items are removed once, since WPF can raise
        /// Loaded again when the plotter re-enters the visual tree.
        /// </summary>
        bool m_loaded = false;
        string m_sCachePath;
        public StatisticsUI()
        {
            InitializeComponent();
        }
        
        public StatisticsUI(StatisticsConfiguration config, IDeviceUIParams deviceUIParams)
            : this()
        {
            m_viewModel = new StatisticsViewModel(config, plotter, Legend, deviceUIParams);
            this.DataContext = m_viewModel;
            // Channels are fetched before the control is shown; the graph itself is first drawn
            // only when Loaded fires.
            m_viewModel.GetChannels();
            Loaded +=
                delegate
                {
                    m_viewModel.RefreshTimer.Start();
                    m_viewModel.CreateGraph(m_viewModel.AutoScaleY);
                };

            plotter.Loaded += plotter_Loaded;

            Unloaded += (s, e) =>
            {
                if (m_viewModel != null)
                {
                    m_viewModel.RefreshTimer.Stop();
                }
            };
        }

        private void plotter_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_clicked = true;
        }

        private void plotter_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a press followed by movement triggers a redraw; a plain click does not.
            // BeginInvoke queues the rebuild to run after the current input event has finished
            // dispatching.
            if (m_clicked && m_moved && Dispatcher != null)
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    m_viewModel.CreateGraph(m_viewModel.AutoScaleY);
                }));

            m_clicked = false;
            m_moved = false;
        }

        private void plotter_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            m_moved = true;
            // While the button is held, every move asks the view model to re-chart; the full
            // rebuild waits for release.
            if (m_clicked)
                m_viewModel.ScheduleReChart();
            m_viewModel.MouseMoved();
        }

        private void plotter_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Dispatcher != null)
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    m_viewModel.ScheduleReChart();
                    m_viewModel.CreateGraph(m_viewModel.AutoScaleY);
                }));
        }

        private void plotter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the legend inside the plotter after a resize. Example: plotter width 400,
            // legend width 150, left margin 300 gives 450 > 400, so left becomes 250. If the
            // legend is wider than the plotter, Math.Max pins it at 0.
            if (Legend.Margin.Left + Legend.ActualWidth > plotter.ActualWidth)
            {
                Legend.Margin = new Thickness(
                    Math.Max(plotter.ActualWidth - Legend.ActualWidth, 0),
                    Legend.Margin.Top,
                    Legend.Margin.Right,
                    Legend.Margin.Bottom);
            }
            if (Legend.Margin.Top + Legend.ActualHeight > plotter.ActualHeight)
            {
                Legend.Margin = new Thickness(
                    Legend.Margin.Left,
                    Math.Max(plotter.ActualHeight - Legend.ActualHeight, 0),
                    Legend.Margin.Right,
                    Legend.Margin.Bottom);
            }
        }

        void zoomOut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewPort = plotter.Viewport;
            // The two zoom handlers differ only in this coefficient (2.0 here, 0.5 below). Each
            // rebuilds the graph at once rather than through the dispatcher.
            double zoomInCoeff = 2.0;
            
            viewPort.Zoom(zoomInCoeff);
            m_viewModel.ScheduleReChart();
            m_viewModel.CreateGraph(m_viewModel.AutoScaleY);
        }

        void zoomIn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewPort = plotter.Viewport;
            double zoomInCoeff = 0.5;
            viewPort.Zoom(zoomInCoeff);
            m_viewModel.ScheduleReChart();
            m_viewModel.CreateGraph(m_viewModel.AutoScaleY);
        }

        private void printButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passes the selected metric's name along with the plotter to the print helper.
            Utilities.PrintHelper.Print(plotter, m_viewModel.SelectedMetric.Name);
        }

        
        /// <summary>
        /// The help file is located through FileName and Keyword; this method always returns null.
        /// </summary>
        public System.IO.Stream GetHelpFile()
        {
            return null;
        }

        public string FileName
        {
            get { return "ClientHelp.html"; }
        }

        public string Keyword
        {
            get { return "systemdevice_statistics"; }
        }

        public string CachePath
        {
            get { return m_sCachePath; }
            set { m_sCachePath = value; }
        }

        private void cmdPopOutStats_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewModel != null)
            {
                // Each click opens a new window and adds another Closing handler to the main
                // window, so every pop-out closes with it.
                PopOutStats popOutStats = new PopOutStats(m_viewModel.DeviceUIParams);
                popOutStats.Show();

                if (Application.Current != null)
                {
                    
                    Application.Current.MainWindow.Closing += delegate(object Sender, System.ComponentModel.CancelEventArgs ce)
                    {
                        // MainWindow is closing, close the popOutStats window as well
                        popOutStats.Close();
                    };

                }
            }
        }

        public FrameworkElement DeviceInfobarControl
        {
            // The as cast yields null when the ButtonBar resource is not a FrameworkElement.
            get { return this.Resources["ButtonBar"] as FrameworkElement;  }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            StatsChannelWrapper origDataContext = ((CheckBox)sender).DataContext as StatsChannelWrapper;

            if (origDataContext != null)
            {
                StatsChannelWrapper channel = origDataContext;

                // Checked and any other routed event share this handler; the event name decides
                // between add and remove. The Contains checks keep SelectedChannels free of
                // duplicates.
                if (e.RoutedEvent.Name == "Checked")
                {
                    if (!m_viewModel.SelectedChannels.Contains(channel))
                    {
                        m_viewModel.SelectedChannels.Add(channel);
                    }
                }
                else if (m_viewModel.SelectedChannels.Contains(channel))
                {
                    m_viewModel.SelectedChannels.Remove(channel);
                }
            }
        }
        
        private void plotter_Loaded(object sender, RoutedEventArgs e)
        {
            //Remove unused MenuItems from the menu
            if (!m_loaded)
            {
                // Indices shift after each removal. With items a,b,c,d,e, removing 0 leaves
                // b,c,d,e; removing 2 drops d, then removing 2 again drops e. The original items
                // 0, 3 and 4 go, so at least five items must be present.
                plotter.DefaultContextMenu.StaticMenuItems.RemoveAt(0);
                plotter.DefaultContextMenu.StaticMenuItems.RemoveAt(2);
                plotter.DefaultContextMenu.StaticMenuItems.RemoveAt(2);
                m_loaded = true;
            }
        }
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Right and bottom margins are reset to 0, so only Left and Top position the legend.
            // Top is clamped at 0 but has no lower bound.
            var margin = new Thickness(Legend.Margin.Left + e.HorizontalChange, Legend.Margin.Top + e.VerticalChange, 0, 0);
            if (margin.Top < 0)
            {
                margin.Top = 0;
            }

            if (margin.Left < 0)
            {
                margin.Left = 0;
            }

            // The furthest left offset is the plotter's width plus its horizontal margins minus
            // the legend's width, so the legend's right edge cannot pass that span.
            double maxLeftAvailable =
                plotter.ActualWidth +
                plotter.Margin.Left +
                plotter.Margin.Right -
                Legend.ActualWidth;
            if (margin.Left > maxLeftAvailable)
            {
                margin.Left = maxLeftAvailable;
            }

            Legend.Margin = margin;
        }

        private void IsInArtifaxModeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
                // Switching this mode redraws with the current AutoScaleY setting.
                m_viewModel.CreateGraph(m_viewModel.AutoScaleY);
        }

    }
}
