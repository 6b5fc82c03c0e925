/*
 * Flag values combine: ChannelRunner | Integrator equals 3, and None means none.
 */
using System;

namespace Alrora.Integrator.Common
{
	[Flags]
	public enum RestartProcessType
	{
		None = 0,
		ChannelRunner = 1,
		Integrator = 2,
		Updater = 4,
		Mongo = 8,
	}
}
