/*
 * Binds the configuration options view model and keeps its port availability checks current. All
 * three checks run when the control loads. After that, each check reruns only when its own port
 * property changes while the control is loaded.
 */
namespace InstallWizardControl.Tabs
{
    using System.Windows;
    using System.Windows.Controls;

    using Alrora.Core;

    using InstallWizardControl.ViewModels;

    /// <summary>
    /// Interaction logic for AlroraConfigOptionsUI.xaml
    /// </summary>
    public partial class AlroraConfigOptionsUI : UserControl
    {
        /// <summary>
        /// Determines whether th window as been loaded..
        /// </summary>
        private bool m_IsLoaded = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlroraConfigOptionsUI"/> class.
        /// </summary>
        /// <param name="vm">The view model.</param>
        public AlroraConfigOptionsUI(AlroraConfigOptionsVM vm)
        {
            InitializeComponent();

            DataContext = vm;

            // m_IsLoaded gates the PropertyChanged handler below, so port edits made before load
            // or after unload trigger no checks.
            Loaded += (o, e) =>
                {
                    m_IsLoaded = true;
                    vm.DeterminePortAvailability();
                    vm.DetermineHealthCheckPortAvailability();
                    vm.DetermineExternalQueuePortAvailability();
                };

            // Clearing the flag stops checks while the control is off screen; the next Loaded runs
            // all three checks again.
            Unloaded += (o, e) =>
                {
                    m_IsLoaded = false;
                };

            // The handler matches literal property names, so each check is tied to the exact
            // string compared here.
            vm.Configuration.PropertyChanged += (o, e) =>
                {
                    if (m_IsLoaded && e.PropertyName == "AlroraServicePrimaryPort")
                    {
                        vm.DeterminePortAvailability();
                    }
                    if (m_IsLoaded && e.PropertyName == "AlroraHealthCheckPort")
                    {
                        vm.DetermineHealthCheckPortAvailability();
                    }

                    if (m_IsLoaded && e.PropertyName == "ExternalQueueServicePort")
                    {
                        vm.DetermineExternalQueuePortAvailability();
                    }
                };
        }        
    }
}
