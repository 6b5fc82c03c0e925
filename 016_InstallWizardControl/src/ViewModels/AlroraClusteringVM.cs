/*
 * Wizard tab for the clustering mode step: it can always move forward or back. Its next tab is the
 * configuration options tab, which receives this view model as its predecessor. The view is
 * created on first access and reused after that.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Share.Logger;
using InstallWizardControl.Tabs;

namespace InstallWizardControl.ViewModels {
    public class AlroraClusteringVM : TabVmBase {
        static readonly ILogger Logger = LogManager.GetLogger ("AlroraClusteringVM");

        AlroraClusteringUI m_ClusterUi;

        public AlroraClusteringVM (TabVmBase baseVm) : base (baseVm) { }

        public override bool CanMoveNext {
            get { return true; }
        }

        public override bool CanMovePrev {
            get { return true; }
        }

        public override string Title {
            get { return "Alrora Clustering Mode"; }
        }

        /// <summary>
        /// Builds the next tab inside a thread-pool task, so the caller awaits it instead of
        /// blocking.
        /// </summary>
        public override Task<TabVmBase> GetNextTab () {
            return Task.Run<TabVmBase> (delegate {
                Logger.Info ("Setting the next tab to 'Configuration Options'.");
                return new AlroraConfigOptionsVM (this);
            });
        }

        public override UserControl TabUI {
            get { return m_ClusterUi ?? (m_ClusterUi = new AlroraClusteringUI (this)); }
        }
    }
}
