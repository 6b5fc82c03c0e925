using System;

namespace Alrora.Core
{
    /// <summary>
    /// Raised before a channel is saved; any subscriber can veto the save through CancelSave.
    /// </summary>
    public class ChannelSaveEventArgs : EventArgs
    {
        public bool CancelSave { get; set; }
    }

    /// <summary>
    /// Channel states travel as the names of ChannelState values.
    /// </summary>
    public class ChannelStateChangedEventArgs : EventArgs
    {
        public ChannelStateChangedEventArgs(string oldChannelState, string newChannelState)
        {
            OldChannelState = oldChannelState;
            NewChannelState = newChannelState;
        }

        public string OldChannelState { get; private set; }
        public string NewChannelState { get; private set; }
    }

    /// <summary>
    /// Tells a device interface whether its channel is the one currently shown.
    /// </summary>
    public class ChannelUiScopeChangedEventArgs : EventArgs
    {
        public bool IsInScope { get; set; }
    }
}
