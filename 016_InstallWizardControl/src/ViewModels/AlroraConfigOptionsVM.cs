/*
 * Shows whether the three configured Alrora ports (primary service, health check and external
 * queue) can be used, as text and a colour bound by the tab's UI. Each Determine method first asks
 * whether the "AlroraV14" service is running. If it is, and the port still matches the value
 * captured when this view model was built, the port is reported as "Alrora Running" without
 * probing. Otherwise the port is probed by opening and closing a throwaway WCF host on it, first
 * over http and then over net.tcp. Success sets a green "Available" message, and any exception
 * sets a red "Not Available!" one.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using Alrora.Share;
using Alrora.Core;
using System.Threading.Tasks;
using Alrora.Share.Logger;
using InstallWizardControl.Tabs;

namespace InstallWizardControl.ViewModels
{
    public class AlroraConfigOptionsVM : TabVmBase
    {
        /// <summary>
        /// Port values from Configuration at construction time. Each Determine method compares the
        /// current setting against its snapshot. For example, if the primary port was 8080 and the
        /// service is running, it reports "Alrora Running" while the setting stays 8080. If the
        /// setting becomes 8081, the port is probed.
        /// </summary>
        private readonly int m_OriginalPort;
        private readonly int m_OriginalHcPort;
        private readonly int m_OriginalEqPort;
        private static readonly ILogger Logger = LogManager.GetLogger("AlroraConfigOptionsVM");
        /// <summary>
        /// Created on the first read of TabUI and reused after that, so the view holds one instance
        /// for the tab's lifetime.
        /// </summary>
        private AlroraConfigOptionsUI m_EldetorOptions;
        /// <summary>
        /// These starting texts and green brushes show until the matching Determine method first
        /// runs and overwrites them.
        /// </summary>
        private string m_PortAvailability = "Checking Port Availability...";
        private string m_HealthCheckPortAvailability = "Checking Port Availability...";
        private Brush m_PortAvailabilityBrush = Brushes.Green;
        private Brush m_HealthCheckPortAvailabilityBrush = Brushes.Green;
        private string m_ExternalQueuePortAvailability = "Checking Port Availability...";
        private Brush m_ExternalQueuePortAvailabilityBrush = Brushes.Green;

        #region Public Producers/Constructors
        /// <summary>
        /// The snapshots are taken here, so changes made on this tab count as "changed" while
        /// earlier values count as the running service's own ports.
        /// </summary>
        public AlroraConfigOptionsVM(TabVmBase prevTab)
            : base(prevTab)
        {
            m_OriginalPort = Configuration.AlroraServicePrimaryPort;
            m_OriginalHcPort = Configuration.AlroraHealthCheckPort;
            m_OriginalEqPort = Configuration.ExternalQueueServicePort;
        }

        /// <summary>
        /// Navigation is allowed both ways whatever the port checks report; a red result does not
        /// block the wizard.
        /// </summary>
        public override bool CanMoveNext { get { return true; } }
        public override bool CanMovePrev { get { return true; } }

        /// <summary>
        /// Provides the label text for this tab item
        /// </summary>
        public override string Title { get { return "Alrora Configuration Options"; } }

        /// <summary>
        /// The next tab is built on a thread-pool task. An ExternalQueue license skips the Services
        /// tab and goes straight to InstallTasks; every other product type goes to Services.
        /// </summary>
        public override Task<TabVmBase> GetNextTab()
        {
            return Task.Run(() => {
                if (LicenseInfo.Product == Alrora.License.ProductType.ExternalQueue)
                {
                    Logger.Info("Setting next tab to 'Install tasks'.");
                    return (TabVmBase)new InstallTasksVM(this);
                }
                else
                {
                    Logger.Info("Setting next tab to 'Services'.");
                    return (TabVmBase)new ServicesVM(this);
                }
            });
        }

        /// <summary>
        /// The UI is given this view model, so its bindings read the availability properties below.
        /// </summary>
        public override UserControl TabUI { get { return m_EldetorOptions ?? (m_EldetorOptions = new AlroraConfigOptionsUI(this)); } }
        #endregion

        #region Public Properties/Indexers
        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually differs, so repeating a
        /// check with the same outcome causes no UI refresh.
        /// </summary>
        public string PortAvailability
        {
            get
            {
                return m_PortAvailability;
            }
            set
            {
                if (m_PortAvailability != value)
                {
                    m_PortAvailability = value;
                    RaisePropertyChanged("PortAvailability");
                }
            }
        }
        public string HealthCheckPortAvailability
        {
            get
            {
                return m_HealthCheckPortAvailability;
            }
            set
            {
                if (m_HealthCheckPortAvailability != value)
                {
                    m_HealthCheckPortAvailability = value;
                    RaisePropertyChanged("HealthCheckPortAvailability");
                }
            }
        }
        public Brush PortAvailabilityBrush
        {
            get
            {
                return m_PortAvailabilityBrush;
            }
            set
            {
                // Brushes are compared with Equals rather than by text, and the change is raised
                // only when they differ.
                if (!Equals(m_PortAvailabilityBrush, value))
                {
                    m_PortAvailabilityBrush = value;
                    RaisePropertyChanged("PortAvailabilityBrush");
                }
            }
        }
        public Brush HealthCheckPortAvailabilityBrush
        {
            get
            {
                return m_HealthCheckPortAvailabilityBrush;
            }
            set
            {
                if (!Equals(m_HealthCheckPortAvailabilityBrush, value))
                {
                    m_HealthCheckPortAvailabilityBrush = value;
                    RaisePropertyChanged("HealthCheckPortAvailabilityBrush");
                }
            }
        }

        public string ExternalQueuePortAvailability
        {
            get
            {
                return m_ExternalQueuePortAvailability;
            }
            set
            {
                if (m_ExternalQueuePortAvailability != value)
                {
                    m_ExternalQueuePortAvailability = value;
                    RaisePropertyChanged("ExternalQueuePortAvailability");
                }
            }
        }
        public Brush ExternalQueuePortAvailabilityBrush
        {
            get
            {
                return m_ExternalQueuePortAvailabilityBrush;
            }
            set
            {
                if (!Equals(m_ExternalQueuePortAvailabilityBrush, value))
                {
                    m_ExternalQueuePortAvailabilityBrush = value;
                    RaisePropertyChanged("ExternalQueuePortAvailabilityBrush");
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Updates PortAvailability and its brush for Configuration.AlroraServicePrimaryPort. A
        /// failed probe and a failed service-status query both land in the same catch, so either
        /// one shows as "Not Available!".
        /// </summary>
        public void DeterminePortAvailability()
        {
            try
            {
                Logger.InfoFormat("Checking port availability: {0}", Configuration.AlroraServicePrimaryPort);

                // The status of the "AlroraV14" service is read again on every check, so it
                // reflects a service started or stopped after this step opened.
                var svcCommStatus = ServiceInstaller.GetServiceStatus("AlroraV14");
                var wasRunning = svcCommStatus == SERVICE_STATE.SERVICE_RUNNING;
                // The probe is skipped only when both conditions hold. A running service that has
                // kept its original port would make the probe fail, because that port is already
                // in use. A stopped service, or a changed port, gets a real probe.
                if (wasRunning && m_OriginalPort == Configuration.AlroraServicePrimaryPort)
                {
                    PortAvailability = "Alrora Running";
                    PortAvailabilityBrush = Brushes.Green;
                    Logger.Info("Alrora service running, skipping port availability check.");
                    return;
                }

                // Returns normally only if both protocols could bind the port; otherwise it throws
                // and control jumps to the catch, skipping the green result below.
                GetPortAvailability(Configuration.AlroraServicePrimaryPort);

                PortAvailability = string.Format("Port {0} Available", Configuration.AlroraServicePrimaryPort);
                PortAvailabilityBrush = Brushes.Green;
                Logger.InfoFormat("Port {0} Available.", Configuration.AlroraServicePrimaryPort);
            }
            catch (Exception e)
            {
                PortAvailability = string.Format("Port {0} Not Available!", Configuration.AlroraServicePrimaryPort);
                PortAvailabilityBrush = Brushes.Red;
                // The failure is logged at Info level, with the exception, rather than as an
                // error.
                Logger.InfoFormat("Port not {0} available: {1}", Configuration.AlroraServicePrimaryPort, e);
            }
        }

        /// <summary>
        /// Same flow as DeterminePortAvailability, applied to Configuration.AlroraHealthCheckPort
        /// and the health-check properties. It also asks about the "AlroraV14" service, so a
        /// running service with an unchanged health-check port is reported as running.
        /// </summary>
        public void DetermineHealthCheckPortAvailability()
        {
            try
            {
                Logger.InfoFormat("Checking healthcheck port availability: {0}", Configuration.AlroraHealthCheckPort);

                var svcCommStatus = ServiceInstaller.GetServiceStatus("AlroraV14");
                var wasRunning = svcCommStatus == SERVICE_STATE.SERVICE_RUNNING;
                if (wasRunning && m_OriginalHcPort == Configuration.AlroraHealthCheckPort)
                {
                    HealthCheckPortAvailability = "Alrora Running";
                    HealthCheckPortAvailabilityBrush = Brushes.Green;
                    Logger.Info("Alrora service running, skipping healthcheck port availability check.");
                    return;
                }

                GetPortAvailability(Configuration.AlroraHealthCheckPort);

                HealthCheckPortAvailability = string.Format("Port {0} Available", Configuration.AlroraHealthCheckPort);
                HealthCheckPortAvailabilityBrush = Brushes.Green;
                Logger.InfoFormat("Healthcheck port {0} Available.", Configuration.AlroraHealthCheckPort);
            }
            catch (Exception e)
            {
                HealthCheckPortAvailability = string.Format("Port {0} Not Available!", Configuration.AlroraHealthCheckPort);
                HealthCheckPortAvailabilityBrush = Brushes.Red;
                Logger.InfoFormat("Healthcheck port not {0} available: {1}", Configuration.AlroraHealthCheckPort, e);
            }
        }

        /// <summary>
        /// Same flow again for Configuration.ExternalQueueServicePort. The running-service shortcut
        /// still checks the "AlroraV14" service, not a separate queue service.
        /// </summary>
        public void DetermineExternalQueuePortAvailability()
        {
            try
            {
                Logger.InfoFormat("Checking external queue port availability: {0}", Configuration.ExternalQueueServicePort);

                var svcCommStatus = ServiceInstaller.GetServiceStatus("AlroraV14");
                var wasRunning = svcCommStatus == SERVICE_STATE.SERVICE_RUNNING;
                if (wasRunning && m_OriginalEqPort == Configuration.ExternalQueueServicePort)
                {
                    ExternalQueuePortAvailability = "Alrora Running";
                    ExternalQueuePortAvailabilityBrush = Brushes.Green;
                    Logger.Info("Alrora service running, skipping external queue port availability check.");
                    return;
                }
                GetPortAvailability(Configuration.ExternalQueueServicePort);

                ExternalQueuePortAvailability = string.Format("Port {0} Available", Configuration.ExternalQueueServicePort);
                ExternalQueuePortAvailabilityBrush = Brushes.Green;
                Logger.InfoFormat("External queue port {0} Available.", Configuration.ExternalQueueServicePort);
            }
            catch (Exception e)
            {
                ExternalQueuePortAvailability = string.Format("Port {0} Not Available!", Configuration.ExternalQueueServicePort);
                ExternalQueuePortAvailabilityBrush = Brushes.Red;
                Logger.InfoFormat("External queue port not {0} available: {1}", Configuration.ExternalQueueServicePort, e);
            }
        }

        /// <summary>
        /// A port counts as available only when it can be opened for http and then for net.tcp. If
        /// the http attempt throws, net.tcp is never tried and the exception goes to the caller.
        /// </summary>
        void GetPortAvailability(int port)
        {
            GetPortAvailabilityInternal(port, "http");
            GetPortAvailabilityInternal(port, "net.tcp");
        }

        /// <summary>
        /// Throws whenever the port cannot be opened. Callers treat the exception itself as the
        /// "not available" signal.
        /// </summary>
        void GetPortAvailabilityInternal(int port, string protocol)
        {
            // The base address decides the scheme and port the host listens on. The "/Alrora"
            // path and the "PortTestService" endpoint name only give the test host somewhere to
            // register.
            var uriAdd = new Uri(string.Format("{0}://localhost:{1}/Alrora", protocol, port));
            // PortTestService is the implementation hosted; its single operation does nothing and
            // is never called here.
            var serviceHost = new System.ServiceModel.ServiceHost(typeof(PortTestService), uriAdd);
            // Lowercasing makes the protocol match below case-insensitive. The URI above has
            // already been built from the caller's original text.
            protocol = protocol.ToLowerInvariant();
            if (protocol == "http")
            {
                // The http host gets a WSHttpBinding endpoint plus a metadata behavior with HTTP
                // GET enabled, on the same base address.
                serviceHost.AddServiceEndpoint(typeof(IPortTest), new System.ServiceModel.WSHttpBinding(), "PortTestService");
                var smb = new System.ServiceModel.Description.ServiceMetadataBehavior { HttpGetEnabled = true };
                serviceHost.Description.Behaviors.Add(smb);
            }
            else if (protocol == "net.tcp")
            {
                // The net.tcp host gets only a NetTcpBinding endpoint, with no metadata behavior.
                serviceHost.AddServiceEndpoint(typeof(IPortTest), new System.ServiceModel.NetTcpBinding(), "PortTestService");
            }

            Logger.InfoFormat("Attempting registration of dummy port checking service on: {0}", port);
            // Open is where the listener actually binds the port and where a port conflict raises
            // an exception. Close runs right after, so a successful probe releases the port before
            // the next probe or the real service needs it.
            serviceHost.Open();
            serviceHost.Close();
        }
        #endregion

        #region Service Contract for port checking
        /// <summary>
        /// The contract exists only so the probe host has an endpoint to expose. Nothing here calls
        /// the PortTest operation.
        /// </summary>
        [System.ServiceModel.ServiceContract]
        public interface IPortTest
        {
            [System.ServiceModel.OperationContract]
            void PortTest();
        }

        public class PortTestService : IPortTest
        {
            public void PortTest()
            {
            }
        }
        #endregion
    }
}
