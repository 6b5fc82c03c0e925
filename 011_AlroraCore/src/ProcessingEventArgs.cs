/*
 * Event data for processing a message context across devices. Set replaces every value except
 * MessageContext in one call, so one instance can be updated in place as processing moves on.
 */
using System;

namespace Alrora.Core
{
	public class ProcessingEventArgs : EventArgs
	{
		/// <summary>
		/// Leaves Device null, Retries zero and every flag false until Set is called.
		/// </summary>
		public ProcessingEventArgs(IMessageContext messageContext) {
			this.MessageContext = messageContext;
		}

		public ProcessingEventArgs(IMessageContext messageContext, IDevice device) {
			this.MessageContext = messageContext;
			this.Device = device;
		}

		public void Set(IDevice device, int retries, bool hasErrors, bool lastDeviceReached, bool processingCompleted) {
			this.Device = device;
			this.Retries = retries;
			this.HasError = hasErrors;
			this.LastDeviceReached = lastDeviceReached;
			this.ProcessingCompleted = processingCompleted;
		}

		public IMessageContext MessageContext { get; private set; }
		public bool HasError { get; private set; }
		public bool LastDeviceReached { get; private set; }
		public bool ProcessingCompleted { get; private set; }
		public IDevice Device { get; private set; }
		public int Retries { get; private set; }

	}
}
