using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;

namespace Alrora.Share
{
    /// <summary>
    /// Base class for all velrevan devices.
    /// </summary>
    public abstract class VelreVanBaseDevice : BaseDevice
    {
        #region Constructors
        /// <summary>
        /// Constructs a new device.
        /// </summary>
        protected VelreVanBaseDevice() : base()
        {
        }
        #endregion

        #region Properties
        private ILogger _Logger;
        /// <summary>
        /// Returns the logger, based on the message channel's logger.
        /// </summary>
        public ILogger Logger
        {
            get
            {
                // The logger is resolved on first read and then cached. It is the channel's logger
                // if that is an ILogger, otherwise a named logger from LogManager. Later changes
                // to MessageChannel do not replace it.
                ILogger logger = _Logger;
                if (logger == null)
                {
                    IMessageChannelDevice messageChannel = this.MessageChannel;
                    logger = ((messageChannel != null) ? (messageChannel.Logger as ILogger) : null);
                    _Logger = (logger ?? LogManager.GetLogger(StringResources.cxw(26855)));
                }
                return _Logger;
            }
        }
        #endregion
    }
}
