/*
 * Implements the message channel contract with inert behavior. Posting builds a TestMessageContext
 * but delivers nothing, device lookups return empty lists, type registration is ignored and the
 * channel always reports itself as a client channel. Only Name, InProcessMessageCount and Status
 * hold state, and callers set them freely. IsRunning is derived from Status, and logging goes to a
 * NullLogger owned by the instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core.HL7;

namespace Alrora.Core
{
    [DataContract]
    public class NullMessage
    {
    }

    public class NullMessageChannel : IMessageChannel
    {
        private readonly NullLogger logger = new NullLogger();
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string ChannelName
        {
            get { return "Not Set"; }
        }

        public bool IsClientChannel
        {
            get { return true; }
        }

        /// <summary>
        /// This mirrors IsClientChannel, so it is always true as well.
        /// </summary>
        public bool IsClientMessageChannel
        {
            get { return IsClientChannel; }
        }

        /// <summary>
        /// No message factories: a null channel serializes nothing.
        /// </summary>
        public IMessageFactoryProvider MessageFactory
        {
            get { return null; }
        }

        public ILog Logger
        {
            get { return logger; }
        }

        private int inProcessMessageCount;

        public int InProcessMessageCount
        {
            get { return inProcessMessageCount; }
            set { inProcessMessageCount = value; }
        }

        private ChannelState status;

        public ChannelState Status
        {
            get { return status; }
            set { status = value; }
        }

        public bool IsRunning
        {
            // Starting counts as running, so IsRunning turns true as soon as Status is set to
            // Starting.
            get { return Status == ChannelState.Starting || Status == ChannelState.Running; }
        }

        /// <summary>
        /// This blocks the calling thread for the full timeout, ignores the channel's
        /// CancellationToken and always returns true.
        /// </summary>
        public bool Sleep(int millisecondsTimeout)
        {
            System.Threading.Thread.Sleep(millisecondsTimeout);
            return true;
        }

        /// <summary>
        /// This returns a fresh context for the message without queuing it anywhere.
        /// </summary>
        public IMessageContext PostMessageOnChannel(object message)
        {
            return new TestMessageContext(message);
        }

        public IMessageContext CreateMessageContext(object message = null)
        {
            return new TestMessageContext(message);
        }

        public void PostOnChannel(IMessageContext messageContext)
        {
        }

        public CancellationToken CancellationToken
        {
            // CancellationToken.None can never be cancelled, so waits on it never end through
            // cancellation.
            get { return CancellationToken.None; }
        }
        
        public async Task PostOnChannelAsync(IMessageContext messageContext)
        {
        }

        public List<T> GetDevices<T>() where T : IDevice
        {
            return new List<T>();
        }

        public void RegisterMessageType(Type messageType, IMessageFactory factory = null)
        {
        }
    }
}
