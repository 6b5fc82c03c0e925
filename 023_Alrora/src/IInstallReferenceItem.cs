/*
 * GetReference hands back raw unmanaged data as an nint, returning the HRESULT; callers read that
 * memory themselves.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[Guid("582dac66-e678-449f-aba6-6faaec8a9394")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IInstallReferenceItem
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetReference(out nint referenceData, int flags, nint reserved);
}
