using System;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// AlroraPlugin type coming from alrora.share
    /// </summary>
    [Flags]
    public enum AlroraPluginType
    {
        /// <summary>
        /// Flag values, so a plugin can be both Alrora and Queue (value 3).
        /// </summary>
        NotSet=0,
        Alrora=1,
        Queue=2
    }
}
