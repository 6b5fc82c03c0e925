/*
 * Bit flags for licensed features; Free is zero, so it means no flag set.
 */
using System;

namespace Alrora.License
{
	[Flags]
	public enum FeatureType : int
	{
		Free = 0x00000000,
		Standard = 0x00000001,
		Professional = 0x00000002,
		Anonymizer = 0x00000004,
		Enterprise = 0x00000008
	}
}
