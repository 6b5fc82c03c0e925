/*
 * Event data holding a DbCommand and its DbCommandType, both settable by any handler.
 */
using System;
using System.Data.Common;

namespace Alrora.Device.DatabasePoller
{
    public class BeforeExecuteDbCommandEventArgs : EventArgs
    {
        public DbCommandType DbCommandType { get; set; }

        public DbCommand DbCommand { get; set; }
    }
}
