/*
 * Declares P/Invoke entry points into fusion.dll for the global assembly cache. Each returns an
 * int HRESULT and hands its result back through an out parameter. The enumerator classes treat a
 * negative HRESULT as failure, pass it to Marshal.ThrowExceptionForHR, and pass IntPtr.Zero for
 * the reserved pointers.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Native entry points of the fusion library, used to work with the global assembly cache.
/// </summary>
internal class FusionNative
{
	/// <summary>
	/// AssemblyCacheEnum passes a null name object here to enumerate the whole cache.
	/// </summary>
	[DllImport("fusion.dll", EntryPoint = "CreateAssemblyEnum")]
	internal static extern int CreateAssemblyEnum(out IAssemblyEnum assemblyEnum, IntPtr context, IAssemblyName assemblyName, AssemblyEnumFlags flags, IntPtr reserved);

	/// <summary>
	/// The name is marshalled as a null-terminated UTF-16 string.
	/// </summary>
	[DllImport("fusion.dll", EntryPoint = "CreateAssemblyNameObject")]
	internal static extern int CreateAssemblyNameObject(out IAssemblyName assemblyNameObject, [MarshalAs(UnmanagedType.LPWStr)] string assemblyName, AssemblyNameFlags flags, IntPtr reserved);

	[DllImport("fusion.dll", EntryPoint = "CreateAssemblyCache")]
	internal static extern int CreateAssemblyCache(out IAssemblyCache assemblyCache, int reserved);

	/// <summary>
	/// The enumerator class passes 0 for flags.
	/// </summary>
	[DllImport("fusion.dll", EntryPoint = "CreateInstallReferenceEnum")]
	internal static extern int CreateInstallReferenceEnum(out IInstallReferenceEnum installReferenceEnum, IAssemblyName assemblyName, int flags, IntPtr reserved);
}
