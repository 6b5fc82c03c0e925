/*
 * Tab view models form a chain in which each tab holds its predecessor and all tabs share one
 * InstallVM, through which the configuration, license and detected install state are reached.
 * Subclasses supply the title, the view and an asynchronous step that produces the next tab.
 */
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using System.Threading.Tasks;
using Alrora.License;

namespace InstallWizardControl.ViewModels
{
    public abstract class TabVmBase : ViewModelBase
    {
        private readonly TabVmBase m_PrevTab;
        private readonly InstallVM m_BaseVm;

        public abstract string Title { get; }
        public abstract System.Windows.Controls.UserControl TabUI { get; }
        public abstract Task<TabVmBase> GetNextTab();

        public TabVmBase(TabVmBase prevTab)
        {
            m_PrevTab = prevTab;
            // prevTab must not be null here, since its InstallVM is the one shared.
            m_BaseVm = prevTab.BaseVm;
        }

        public TabVmBase(TabVmBase prevTab, InstallVM baseVm)
        {
            m_PrevTab = prevTab;
            // A null baseVm falls back to the previous tab's, in which case prevTab must not be
            // null.
            m_BaseVm = baseVm ?? prevTab.BaseVm;
        }

        public TabVmBase(InstallVM installVm)
        {
            // Starts a chain with no predecessor, so CanMovePrev is false unless a subclass
            // overrides it.
            m_BaseVm = installVm;
        }

        public virtual bool CanMoveNext { get { return true; } }
        public virtual bool CanMovePrev { get { return m_PrevTab != null; } }

        public virtual TabVmBase PrevTab { get { return m_PrevTab; } }

        public virtual System.Windows.Visibility NextButtonVisibility { get { return System.Windows.Visibility.Visible; } }
        public virtual System.Windows.Visibility PrevButtonVisibility { get { return System.Windows.Visibility.Visible; } }

        public InstallVM BaseVm { get { return m_BaseVm; } }
        public InstallConfiguration Configuration { get { return m_BaseVm.Configuration; } }

        /// <summary>
        /// Writes through to the shared InstallVM, so every tab sees the new license, but the
        /// change event is raised on this tab only.
        /// </summary>
        public LicenseInfo LicenseInfo { get { return m_BaseVm.LicenseInfo; } set { if (m_BaseVm.LicenseInfo != value) { m_BaseVm.LicenseInfo = value; RaisePropertyChanged("LicenseInfo"); } } }
        public InstallationDetail InstallState { get { return m_BaseVm.InstallState; } }
    }
}
