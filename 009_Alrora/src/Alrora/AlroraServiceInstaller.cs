/*
 * Describes how the application installs as a Windows service. The RunInstaller attribute lets an
 * install tool find this installer, which adds a process installer and a service installer to its
 * Installers collection.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Configuration;


namespace Alrora
{
    [System.ComponentModel.RunInstaller(true)]
    public class AlroraServiceInstaller : Installer
    {
        private IContainer components = null;

        public AlroraServiceInstaller()
        {
            InitializeComponent();

            // LocalSystem needs no credentials, so Username and Password stay null.
            var processInstaller = new ServiceProcessInstaller
            {                     
                Account = ServiceAccount.LocalSystem,
                Password = null,
                Username = null
            };

            // The Automatic start type starts the service when the system boots.
            var serviceInstaller = new ServiceInstaller
            {
                ServiceName = "Alrora",
                Description = "Manages communication channels and acts as an intermediary for the distribution of physical device requests.",
                StartType = ServiceStartMode.Automatic
            };

            base.Installers.Add(processInstaller);
            base.Installers.Add(serviceInstaller);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
