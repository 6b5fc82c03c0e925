/*
 * Imported COM interface bound by its IID. PreserveSig makes each method return the raw HRESULT
 * instead of throwing, so callers must check the returned int. The assembly name comes back
 * through an out parameter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("21b8916c-f28e-11d2-a473-00c04f8ef448")]
internal interface IAssemblyEnum
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetNextAssembly(nint reserved, out IAssemblyName name, int flags);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int Reset();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int Clone(out IAssemblyEnum assemblyEnum);
}
