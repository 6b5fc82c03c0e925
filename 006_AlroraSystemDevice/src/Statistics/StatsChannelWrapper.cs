/*
 * Pairs a Channel with a checked flag for list binding, raising PropertyChanged through NotifyBase
 * only when a setter receives a different value.
 */
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.SystemDevice.Statistics
{
    public class StatsChannelWrapper : NotifyBase
    {
        #region Public Properties

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                    return;

                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public Channel Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                // Compared by reference, so an equal but distinct Channel instance still counts as
                // a change.
                if (ReferenceEquals(_channel, value))
                    return;

                _channel = value;
                RaisePropertyChanged("Channel");
            }
        }

        public string Name
        {
            get
            {
                // System channels display their group's repository catalog instead of their own
                // name; Channel must be set before Name is read.
                return (Channel.IsSystemEntity) ? (Channel.ChannelGroup.Repository.Catalog) : (Channel.Name);
            }
        }

        #endregion Public Properties

        #region Fields

        private bool _isChecked;
        private Channel _channel;

        #endregion Fields
    }
}
