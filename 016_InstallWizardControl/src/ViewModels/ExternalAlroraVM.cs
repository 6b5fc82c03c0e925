/*
 * Wizard tab for entering the host and port of an external service endpoint. Every change rebuilds
 * a net.tcp URI with a fixed service path. That URI is written into the shared configuration and
 * shown as text. It starts from any URI already configured, always allows moving both ways and
 * leads to the install tasks tab.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Share;
using InstallWizardControl.Tabs;

namespace InstallWizardControl.ViewModels
{
    public class ExternalAlroraVM : TabVmBase
    {
        private static readonly ILogger Logger = Alrora.Share.Logger.LogManager.GetLogger("ExternalAlroraVM");
        private ExternalAlroraUI m_Ui;
        private string m_Host;
        private string m_Uri;
        /// <summary>
        /// Default port, kept unless the configuration or the user supplies another.
        /// </summary>
        private int m_Port = 8081;

        public ExternalAlroraVM(TabVmBase baseVm)
            : base(baseVm)
        {
            if (Configuration.ExternalAlroraUri != null)
            {
                Host = Configuration.ExternalAlroraUri.Host;
                Port = Configuration.ExternalAlroraUri.Port;
            }
        }

        public override bool CanMoveNext
        {
            get
            {
                return true;
            }
        }

        public override bool CanMovePrev
        {
            get
            {
                return true;
            }
        }

        public override string Title
        {
            get
            {
                return "Alrora Services (Advanced)";
            }
        }

        /// <summary>
        /// Builds a new install tasks tab on a thread-pool task, with this tab as its predecessor.
        /// </summary>
        public override Task<TabVmBase> GetNextTab()
        {
            return Task.Run(() => 
            {
                Logger.Info("Setting next tab to 'Install Tasks'.");
                return (TabVmBase) new InstallTasksVM(this); 
            });
        }

        public override UserControl TabUI
        {
            get { return m_Ui ?? (m_Ui = new ExternalAlroraUI(this)); }
        }

        public string Host
        {
            get { return m_Host; }
            set 
            { 
                if (m_Host != value)
                {
                    m_Host = value;
                    RaisePropertyChanged("Host");
                    SetUri();
                }
            }
        }

        public int Port
        {
            get { return m_Port; }
            set
            {
                if (m_Port != value)
                {
                    m_Port = value;
                    RaisePropertyChanged("Port");
                    SetUri();
                }
            }
        }

        public string Uri
        {
            get { return m_Uri; }
            set
            {
                if (m_Uri != value)
                {
                    m_Uri = value;
                    RaisePropertyChanged("Uri");
                }
            }
        }

        /// <summary>
        /// UriBuilder throws for a port outside -1..65535 or a host it cannot parse. The display
        /// then shows the failure text, and Configuration.ExternalAlroraUri keeps its previous
        /// value.
        /// </summary>
        private void SetUri()
        {
            try
            {
                var host = new UriBuilder("net.tcp", Host, Port, "AlroraV14/0/ChannelService.svc");
                Configuration.ExternalAlroraUri = host.Uri;

                Uri = host.Uri.ToString();
            }
            catch
            {
                Uri = "Uri Generation Failed";
            }
        }
    }
}
