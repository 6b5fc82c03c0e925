/*
 * Event data that carries a settable DataTable of results to handlers.
 */
namespace Alrora.Device.DatabasePoller
{
    using System;
    using System.Data;

    public class AfterResultsReceivedEventArgs : EventArgs
    {
        public DataTable DataTable { get; set; }
    }
}
