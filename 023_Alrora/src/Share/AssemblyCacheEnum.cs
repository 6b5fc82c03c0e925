using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;

namespace Alrora.Share
{
	// Summary:
	//     Provides a managed equivalent of the IAssemblyEnum COM interface, which enumerates
	//     the assemblies in the global assembly cache.
	[ComVisible(false)]
	public class AssemblyCacheEnum
	{
		// VERSION | CULTURE | PUBLIC_KEY_TOKEN | PROCESSORARCHITECTURE | RETARGET
		private const int DisplayNameFlags = (int)AssemblyDisplayFlags.Default;

		private IAssemblyEnum m_assemblyEnum;
		private bool m_done;

		/// <summary>
		/// Enumerates the assemblies in the global assembly cache.
		/// </summary>
		/// <param name="assemblyName">
		/// The simple name of the assemblies to search for in the global assembly
		/// cache, or null if you want to enumerate the entire global cache.
		/// </param>
		public AssemblyCacheEnum(string assemblyName)
		{
			// Stays null when no name is given, so the enumerator gets no filter and walks the
			// whole cache.
			IAssemblyName assemblyNameObject = null;

			int hr = 0;
			if (assemblyName != null)
			{
				hr = FusionNative.CreateAssemblyNameObject(out assemblyNameObject, assemblyName, AssemblyNameFlags.PARSE_DISPLAY_NAME, IntPtr.Zero);
			}

			// If either step fails, hr is left negative and is raised once below.
			if (hr >= 0)
			{
				hr = FusionNative.CreateAssemblyEnum(out this.m_assemblyEnum, IntPtr.Zero, assemblyNameObject, AssemblyEnumFlags.ASM_CACHE_GAC, IntPtr.Zero);
			}
			if (hr < 0)
			{
				Marshal.ThrowExceptionForHR(hr);
			}
		}

		/// <summary>
		/// Retrieves the next assembly in the global assembly cache.
		/// </summary>
		/// <returns>
		/// The next assembly in the global assembly cache if an assembly is found; otherwise,
		/// null.
		/// </returns>
		public string GetNextAssembly()
		{
			int hr = 0;
			IAssemblyName assemblyName = null;
			// Once the native enumerator yields no assembly, m_done stays true. Every later
			// call then returns null without calling the enumerator again.
			while (!this.m_done)
			{
				hr = this.m_assemblyEnum.GetNextAssembly(IntPtr.Zero, out assemblyName, 0);
				if (hr < 0)
				{
					Marshal.ThrowExceptionForHR(hr);
				}
				if (assemblyName != null)
				{
					return this.GetName(assemblyName);
				}
				this.m_done = true;
			}
			return null;
		}

		private string GetName(IAssemblyName assemblyName)
		{
			// The buffer size and capacity must agree. Capacity is passed to the native call by
			// reference.
			StringBuilder displayName = new StringBuilder(1024);
			int capacity = 1024;
            int hr;
            hr = assemblyName.GetDisplayName(displayName, ref capacity, DisplayNameFlags);
			if (hr < 0)
			{
				Marshal.ThrowExceptionForHR(hr);
			}
			return displayName.ToString();
		}
	}
}
