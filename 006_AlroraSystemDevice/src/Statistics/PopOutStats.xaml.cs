using Alrora.Core;

namespace Alrora.SystemDevice.Statistics
{
    /// <summary>
    /// Interaction logic for PopOutStats.xaml
    /// </summary>
    public partial class PopOutStats
    {
        private readonly IDeviceUIParams _iDeviceUiParams;
        private StatisticsUI _statsUi;

        /// <summary>
        /// StatisticsUI
        /// </summary>
        public StatisticsUI StatsUI
        {
            // Built on first read so the constructor has already stored the device parameters
            // passed to StatisticsUI.
            get { return _statsUi ?? (_statsUi = new StatisticsUI(new StatisticsConfiguration(),_iDeviceUiParams)); }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PopOutStats"/> class.
        /// </summary>
        public PopOutStats(IDeviceUIParams deviceUIParams)
        {
            InitializeComponent();
            _iDeviceUiParams = deviceUIParams;
            // The window binds to itself so the XAML can reach StatsUI.
            DataContext = this;
            // Closes this window when the main window starts closing; skipped when no WPF
            // application is running.
            if (System.Windows.Application.Current != null) System.Windows.Application.Current.MainWindow.Closing += (e, s) => Close();
        }
    }
}
