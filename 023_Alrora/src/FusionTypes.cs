using System;
using System.Runtime.InteropServices;

/// <summary>
/// Which cache CreateAssemblyEnum walks.
/// </summary>
[Flags]
internal enum AssemblyEnumFlags
{
	ASM_CACHE_ZAP = 1,
	ASM_CACHE_GAC = 2,
	ASM_CACHE_DOWNLOAD = 4
}

/// <summary>
/// How CreateAssemblyNameObject reads its text; PARSE_DISPLAY_NAME takes a full display name.
/// </summary>
[Flags]
internal enum AssemblyNameFlags
{
	PARSE_DISPLAY_NAME = 1
}

/// <summary>
/// The fusion assembly cache; nothing here calls its methods.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
internal interface IAssemblyCache
{
}

/// <summary>
/// One install reference of a cached assembly, laid out as the native FUSION_INSTALL_REFERENCE so
/// Marshal.PtrToStructure can fill it.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public class InstallReference
{
	private int cbSize;
	private int flags;
	private Guid guidScheme;
	[MarshalAs(UnmanagedType.LPWStr)]
	private string identifier;
	[MarshalAs(UnmanagedType.LPWStr)]
	private string description;

	public InstallReference(Guid guid, string id, string data)
	{
		cbSize = 2 * IntPtr.Size + 16 + (id.Length + data.Length) * 2;
		flags = 0;
		guidScheme = guid;
		identifier = id;
		description = data;
	}

	public Guid GuidScheme
	{
		get { return guidScheme; }
	}

	public string Identifier
	{
		get { return identifier; }
	}

	public string Description
	{
		get { return description; }
	}
}
