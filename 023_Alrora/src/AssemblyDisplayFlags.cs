/*
 * Default 0xA7 is all five other bits ORed: 1|2|4|0x20|0x80.
 */
using System;

[Flags]
internal enum AssemblyDisplayFlags
{
	Version = 1,
	Culture = 2,
	PublicKeyToken = 4,
	ProcessorArchitecture = 0x20,
	Retarget = 0x80,
	Default = 0xA7
}
