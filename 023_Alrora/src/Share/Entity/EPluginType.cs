using System;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// Kind flags of a stored plug-in: the product's own plug-ins, and those kept when a user adds
    /// or removes plug-ins.
    /// </summary>
    [Flags]
    public enum EPluginType
    {
        None = 0,
        AlroraPlugin = 1,
        ExcludeFromRemovalWhenUserAddsOrRemoves = 2
    }
}
