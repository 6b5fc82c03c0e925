/*
 * Pairs a plugin with a channel and adds a checked flag for that pair. The flag raises an
 * IsChecked change notification only when its value actually changes, so a bound checkbox can
 * track each pair.
 */
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    public class PluginChannelWrapper : NotifyBase
    {
        public PluginChannelWrapper(Plugin plugin, ChannelVm channel)
        {
            Plugin = plugin;
            Channel = channel;
        }

        public Plugin Plugin { get; private set; }
        public ChannelVm Channel { get; private set; }

        private bool m_IsChecked;
        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                if (m_IsChecked != value)
                {
                    m_IsChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }
        }
        
    }
}
