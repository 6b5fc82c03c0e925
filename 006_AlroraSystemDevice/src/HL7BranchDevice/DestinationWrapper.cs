using System;
using Alrora.Core;

namespace Alrora.SystemDevice.HL7BranchDevice
{
	/// <summary>
	///     Destination Wrapper
	/// </summary>
	public class DestinationWrapper : NotifyBase
	{
		private int _queueIndex;
		private string _queueName;
		private Guid _deviceKey;
		private IClientChannel _ownerChannel;

		/// <summary>
		/// QueueName, DeviceKey and OwnerChannel raise no change notice, so bindings to them do not
		/// update after they are set.
		/// </summary>
		public string QueueName
		{
			get { return _queueName; }
			set { _queueName = value; }
		}

		/// <summary>
		///     DeviceID of the destination.
		/// </summary>
		public Guid DeviceKey
		{
			get { return _deviceKey; }
			set { _deviceKey = value; }
		}

		/// <summary>
		///     Indicates if this destination is one of the system destinations
		/// </summary>
		public bool IsSystemDestination
		{
			// True only for the three reserved keys held on HL7BranchDeviceConfiguration; any
			// other DeviceKey, including Guid.Empty unless it matches one of them, counts as a
			// user destination.
			get { return DeviceKey == HL7BranchDeviceConfiguration.ERRORQUEUE || DeviceKey == HL7BranchDeviceConfiguration.FILTERQUEUE || DeviceKey == HL7BranchDeviceConfiguration.PASSTHROUGHOPTION; }
		}

		/// <summary>
		///     Current queue index (in the destinations collection)
		/// </summary>
		public int QueueIndex
		{
			get { return _queueIndex; }
			set
			{
				// Raises a change notice only on a real change, so bound views are not refreshed
				// when the index is reassigned to the same position.
				if (_queueIndex != value)
				{
					_queueIndex = value;
					RaisePropertyChanged("QueueIndex");
				}
			}
		}

		/// <summary>
		///     Parent channel that owns the queue.
		/// </summary>
		public IClientChannel OwnerChannel
		{
			get { return _ownerChannel; }
			set { _ownerChannel = value; }
		}

	}
}
