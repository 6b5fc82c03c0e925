/*
 * Lists the backup kinds, with None as the default value.
 */
using Alrora.Core;
using Alrora.Share;

namespace Alrora.SystemDevice.DatabaseMaintenance
{
    public enum BackupMode
    {
        None,
        FULL,
        DIFF,
        LOG
    };
}
