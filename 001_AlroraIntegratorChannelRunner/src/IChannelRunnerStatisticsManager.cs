/*
 * Contract for notifications about a channel's state changes and the times a payload batch is
 * pulled or pushed.
 */
using System;
using Alrora.Core;

namespace Alrora.Integrator.ChannelRunner
{
    interface IChannelRunnerStatisticsManager
    {
        void StateChanged(Guid channelGuid, ChannelState sourceChannelState, ChannelState targetChannelState);
        void PayloadPulled(Guid channelGuid, int batchId, DateTime pulledDate);
        void PayloadPushed(Guid channelGuid, int batchId, DateTime pushedDate);
    }

}
