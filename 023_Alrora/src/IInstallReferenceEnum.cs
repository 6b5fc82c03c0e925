/*
 * Imported COM enumerator that yields one install reference item per call. PreserveSig returns
 * results as the int, not as exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("56b1a988-7c0c-4aa2-8639-c3eb5a90226f")]
internal interface IInstallReferenceEnum
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetNextInstallReferenceItem(out IInstallReferenceItem item, int flags, nint reserved);
}
