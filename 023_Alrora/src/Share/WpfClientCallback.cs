/*
 * Receives operational statistics pushed over a WCF duplex channel and hands the raw status bytes
 * to OnOperationalStatusReceived subscribers; since the callback behavior ignores the
 * synchronization context and allows concurrent calls, handlers run on thread-pool threads.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.License;
using Alrora.Queue.Entity;
using Alrora.Share.Entity;
using Alrora.Share.Statistics;

namespace Alrora.Share
{
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class WpfClientCallback : IChannelServiceClient, IChannelService, IExtensibleDataObject
    {
        public EventHandler<StatisticsReceivedEventArgs> OnOperationalStatusReceived;

        #region IExtensibleDataObject Methods
        /// <summary>
        /// Holds data members the serializer could not map, so they survive a round trip.
        /// </summary>
        private ExtensionDataObject extensionDataObject = null;

        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataObject; }
            set { this.extensionDataObject = value; }
        }
        #endregion

        public Task UpdateStatisticsAsync(Guid instanceKey, byte[] opStatusBytes)
        {
            // With no subscriber, the returned task completes without doing anything.
            return Task.Run(() =>
            {
                if (OnOperationalStatusReceived != null)
                {
                    OnOperationalStatusReceived(this, new StatisticsReceivedEventArgs(opStatusBytes));
                }
            });
        }

    }
}
