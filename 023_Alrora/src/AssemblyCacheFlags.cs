/*
 * A flag set holding a single bit, Gac, valued 2.
 */
using System;

[Flags]
internal enum AssemblyCacheFlags
{
	Gac = 2
}
