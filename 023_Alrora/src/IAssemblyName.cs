/*
 * Imported COM assembly-name interface. Being IUnknown-based, it is called by vtable slot, so its
 * declaration order must match the native layout. Reserved fills a slot so that GetName and later
 * methods stay aligned; removing or reordering any member shifts every call after it. PreserveSig
 * returns each HRESULT as an int. Buffers are caller-supplied StringBuilders or raw pointers, with
 * sizes passed by ref.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
internal interface IAssemblyName
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int SetProperty(int propertyId, nint propertyValue, int propertySize);

	/// <summary>
	/// propertySize is passed by ref, so the callee can write a size back to the caller.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetProperty(int propertyId, nint propertyValue, ref int propertySize);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int FinalizeName();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetDisplayName(StringBuilder displayName, ref int displayNameLength, int displayFlags);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int Reserved(ref Guid refIid, object unknown1, object unknown2, string unknown3, long unknown4, nint unknown5, int unknown6, out nint unknown7);

	/// <summary>
	/// Takes the length before the buffer, the reverse of GetDisplayName's argument order.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetName(ref int nameLength, StringBuilder name);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int GetVersion(out int versionHigh, out int versionLow);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int IsEqual(IAssemblyName name, int compareFlags);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	int Clone(out IAssemblyName name);
}
