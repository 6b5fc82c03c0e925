using System.Runtime.InteropServices;

internal struct FusionAssemblyInfo
{
	public int AssemblyInfoSize;

	public int AssemblyFlags;

	public long AssemblySizeInKB;

	[MarshalAs(UnmanagedType.LPWStr)]
	public string CurrentAssemblyPath;

	public int PathBufferLength;
}
