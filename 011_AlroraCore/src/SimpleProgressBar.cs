using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Core
{
    /// <summary>
    /// A small progress indicator for the ProgressBars strip: Progress runs from 0 to 1, and with
    /// CanCancel a Cancel button cancels CancellationTokenSource, which the running job watches.
    /// </summary>
    public class SimpleProgressBar : UserControl
    {
        private readonly ProgressBar m_ProgressBar = new ProgressBar { Minimum = 0, Maximum = 1, Width = 120, Height = 14, VerticalAlignment = VerticalAlignment.Center };
        private readonly Button m_CancelButton = new Button { Content = "Cancel", Margin = new Thickness(4, 0, 0, 0), Visibility = Visibility.Collapsed };
        private readonly CancellationTokenSource m_CancellationTokenSource = new CancellationTokenSource();

        public SimpleProgressBar()
        {
            m_CancelButton.Click += (o, e) =>
            {
                m_CancelButton.IsEnabled = false;
                m_CancellationTokenSource.Cancel();
            };

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(m_ProgressBar);
            panel.Children.Add(m_CancelButton);
            Content = panel;
        }

        public CancellationTokenSource CancellationTokenSource => m_CancellationTokenSource;

        /// <summary>
        /// 0 to 1.
        /// </summary>
        public double Progress
        {
            get { return Dispatcher.CheckAccess() ? m_ProgressBar.Value : Dispatcher.Invoke(() => m_ProgressBar.Value); }
            set
            {
                if (Dispatcher.CheckAccess()) m_ProgressBar.Value = value;
                else Dispatcher.Invoke(() => m_ProgressBar.Value = value);
            }
        }

        public bool CanCancel
        {
            get { return m_CancelButton.Visibility == Visibility.Visible; }
            set { m_CancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
