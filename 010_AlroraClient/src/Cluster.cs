/*
 * Keeps the layout values a cluster's visual needs, derived from the application servers it holds.
 * Adding or removing a server hooks or unhooks its PropertyChanged, recomputes FirstAppServer by
 * machine name and queues a background recalculation, and a TopOffset change on any hooked server
 * recalculates at once. CalculateOffsets derives ClusterTop, ClusterHeight and StatsOffset, and
 * setting StatsBlockHeight recenters StatsOffset. The double setters ignore changes of one unit or
 * less, so small layout jitter raises no notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Threading;

namespace Alrora.Client
{
    public class Cluster : ViewModelBase
    {
        public Guid ClusterKey { get; set; }

        /// <summary>
        /// Created lazily on the first read of ApplicationServers, together with its
        /// CollectionChanged handler, so the handler is attached exactly once.
        /// </summary>
        private SafeObservable<ApplicationServer> m_ApplicationServers;

        public SafeObservable<ApplicationServer> ApplicationServers
        {
            get
            {
                if (m_ApplicationServers == null)
                {
                    m_ApplicationServers = SafeObservable<ApplicationServer>.CreateSafeObservable(Dispatcher, null); // Specify null since we will add things later

                    m_ApplicationServers.CollectionChanged += (o, e) =>
                        {
                            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                            {
                                // Each added server is subscribed so that a later TopOffset change
                                // recomputes the layout even when the collection itself does not
                                // change.
                                e.NewItems.Cast<ApplicationServer>().ForEach(a => a.PropertyChanged += OnAppServerChanged);
                            }
                            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                            {
                                e.OldItems.Cast<ApplicationServer>().ForEach(a => a.PropertyChanged -= OnAppServerChanged);
                            }

                            // Recomputed on every collection change: the lowest MachineName wins,
                            // and an empty collection gives null.
                            FirstAppServer = ApplicationServers.OrderBy(a => a.MachineName).FirstOrDefault();

                            // Queued at Background priority, so the calculation runs after
                            // higher-priority dispatcher work rather than inside the collection
                            // event.
                            Dispatcher.BeginInvoke(new Action(RefreshPlacement), DispatcherPriority.Background);
                        };
                }

                return m_ApplicationServers;
            }
        }

        private ApplicationServer m_FirstAppServer;

        public ApplicationServer FirstAppServer
        {
            get { return m_FirstAppServer; }
            set
            {
                if (m_FirstAppServer != value)
                {
                    m_FirstAppServer = value;
                    RaisePropertyChanged("FirstAppServer");
                }
            }
        }

        /// <summary>
        /// Sorted wrapper over the same ApplicationServers collection for binding, so additions
        /// appear in MachineName order.
        /// </summary>
        private ICollectionView m_ApplicationServersView;

        public ICollectionView ApplicationServersView
        {
            get
            {
                if (m_ApplicationServersView == null)
                {
                    m_ApplicationServersView = new ListCollectionView(ApplicationServers);
                    m_ApplicationServersView.SortDescriptions.Add(new SortDescription("MachineName", ListSortDirection.Ascending));
                }

                return m_ApplicationServersView;
            }
        }

        private StatisticEntity m_Statistic;

        public StatisticEntity Statistic
        {
            // Built on the first read and then kept, so a ClusterKey set afterwards does not
            // change its name.
            get { return m_Statistic ?? (m_Statistic = new StatisticEntity(string.Format("Cluster {0}", ClusterKey))); }
        }

        private void OnAppServerChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TopOffset")
            {
                CalculateOffsets();
            }
        }

        private void RefreshPlacement()
        {
            CalculateOffsets();
        }

        /// <summary>
        /// Walks servers in MachineName order. With two servers of TopOffset 10 and 20 and
        /// IconHeight 50: sum = (20+90) + (40+90) = 240, ClusterTop = 10, ClusterHeight = 240 −
        /// (10+20) + 8 = 218, and with StatsBlockHeight 30 StatsOffset = 10 + 109 − 15 = 104. With
        /// no servers ClusterTop keeps its old value and ClusterHeight becomes 8 minus that value.
        /// </summary>
        private void CalculateOffsets()
        {
            double sum = 0;
            double lastOffset = 0;
            bool first = true;
            foreach (var a in ApplicationServers.OrderBy(a => a.MachineName))
            {
                if (first)
                {
                    ClusterTop = a.TopOffset; // The first cluster top starts where the first server control top starts
                    first = false;
                }

                sum += (a.TopOffset * 2) + (a.IconHeight + 40);
                lastOffset = a.TopOffset;
            }

            // Subtracts the first server's top and the last server's offset from the running sum,
            // then adds a fixed 8.
            ClusterHeight = (sum - (ClusterTop + lastOffset)) + 8;

            StatsOffset = ClusterTop + ClusterHeight / 2 - StatsBlockHeight / 2;
        }

        private double m_ClusterTop;

        public double ClusterTop
        {
            get { return m_ClusterTop; }
            set
            {
                // Changes of one unit or less are dropped, here and in the other three double
                // setters, so a stored value can differ from the computed one by up to that
                // amount.
                if (Math.Abs(m_ClusterTop - value) > 1)
                {
                    m_ClusterTop = value;
                    RaisePropertyChanged("ClusterTop");
                }
            }
        }

        private double m_ClusterHeight;

        public double ClusterHeight
        {
            get { return m_ClusterHeight; }
            set
            {
                if (Math.Abs(m_ClusterHeight - value) > 1)
                {
                    m_ClusterHeight = value;
                    RaisePropertyChanged("ClusterHeight");
                }
            }
        }

        private double m_StatsBlockHeight;

        public double StatsBlockHeight
        {
            get { return m_StatsBlockHeight; }
            set
            {
                if (Math.Abs(m_StatsBlockHeight - value) > 1)
                {
                    m_StatsBlockHeight = value;
                    RaisePropertyChanged("StatsBlockHeight");

                    // A new stats block height recenters the block on the cluster's vertical
                    // middle, using the current ClusterTop and ClusterHeight.
                    StatsOffset = ClusterTop + ClusterHeight / 2 - StatsBlockHeight / 2;
                }
            }
        }

        private double m_StatsOffset;

        public double StatsOffset
        {
            get { return m_StatsOffset; }
            set
            {
                if (Math.Abs(m_StatsOffset - value) > 1)
                {
                    m_StatsOffset = value;
                    RaisePropertyChanged("StatsOffset");
                }
            }
        }
    }
}
