/*
 * Implements IDeviceStatusProvider with a SetStatus that ignores every call.
 */
using System;
using Alrora.Core;

namespace Alrora.Client
{
	public class DummyDeviceStatusProvider : IDeviceStatusProvider
	{
		public void SetStatus(Guid deviceKey, RealtimeDeviceDisplayStatus displayStatus)
		{
		}
	}
}
