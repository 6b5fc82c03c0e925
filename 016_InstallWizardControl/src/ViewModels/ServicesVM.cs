/*
 * Wizard tab for services options. On creation it defaults the advanced services data source to
 * the main database server. It then checks for the advanced services database script beside the
 * entry executable and switches advanced services off when that script is missing. Both directions
 * are always allowed and the next tab is install tasks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Share;
using InstallWizardControl.Tabs;

namespace InstallWizardControl.ViewModels
{
    public class ServicesVM : TabVmBase
    {
        private static readonly ILogger Logger = Alrora.Share.Logger.LogManager.GetLogger("ServicesVM");
        private bool m_HasAdvancedServicesScripts;
        private ServicesUI m_AdvServUi;

        public ServicesVM(TabVmBase prevTab)
            : base(prevTab)
        {
            // Null or whitespace counts as unset.
            if (String.IsNullOrWhiteSpace(Configuration.AdvancedServicesDataSource))
            {
                Configuration.AdvancedServicesDataSource = Configuration.AlroraDatabaseAccount.DataSource;
            }

            try
            {
                // Looks for createdatabase.sql in a subfolder of the entry assembly's directory.
                // If the check throws, for example because GetEntryAssembly returns null, the flag
                // stays false, AdvancedServicesEnabled is left as it was, and only a warning is
                // logged.
                HasAdvancedServicesScripts = File.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                    "Alrora.AdvancedServices", "createdatabase.sql"));

                if (!HasAdvancedServicesScripts && Configuration.AdvancedServicesEnabled)
                {
                    Configuration.AdvancedServicesEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WarnFormat(5788, "Unable to determine advanced services script availability: {0}", ex.GetExceptionChain());
            }
        }

        public bool HasAdvancedServicesScripts
        {
            get { return m_HasAdvancedServicesScripts; }
            set
            {
                if (m_HasAdvancedServicesScripts != value)
                {
                    m_HasAdvancedServicesScripts = value;
                    RaisePropertyChanged("HasAdvancedServicesScripts");
                }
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
                return "Services Options";
            }
        }

        /// <summary>
        /// A new install tasks tab is created on each call, with this tab as its predecessor.
        /// </summary>
        public override Task<TabVmBase> GetNextTab()
        {
            return Task.Run(() => 
            { 
                Logger.Info("Setting next tab to 'Install tasks'.");
                return (TabVmBase)new InstallTasksVM(this); 
            });
        }

        /// <summary>
        /// The UI control is created once and reused.
        /// </summary>
        public override UserControl TabUI
        {
            get { return m_AdvServUi ?? (m_AdvServUi = new ServicesUI(this)); }
        }
    }
}
