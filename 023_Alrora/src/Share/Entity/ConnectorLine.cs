using Alrora.Core;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// The line drawn in the client between a channel group and the application server it runs on;
    /// a line without a server applies to every server.
    /// </summary>
    public class ConnectorLine : NotifyBase
    {
        private ApplicationServer m_ApplicationServer;

        public ApplicationServer ApplicationServer
        {
            get { return m_ApplicationServer; }
            set
            {
                if (m_ApplicationServer == value) return;
                m_ApplicationServer = value;
                RaisePropertyChanged("ApplicationServer");
            }
        }
    }
}
