using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Alrora.Share
{
	// Summary:
	//     Provides a managed equivalent of the IInstallReferenceEnum COM interface, which enumerates
	//     install references to assemblies in the global assembly cache.
	public class AssemblyCacheInstallReferenceEnum
	{
		private IInstallReferenceEnum m_installRefEnum;

		/// <summary>
		/// Enumerates install references to assemblies in the global assembly cache.
		/// </summary>
		/// <param name="assemblyName">
		/// The name of the assembly whose install references in the global assembly
		/// cache are enumerated.
		/// </param>
		public AssemblyCacheInstallReferenceEnum(string assemblyName)
		{
			IAssemblyName assemblyNameObject = null;

			// Unlike AssemblyCacheEnum, there is no null check here, so the argument always goes
			// to the parser.
			int hr = FusionNative.CreateAssemblyNameObject(out assemblyNameObject, assemblyName, AssemblyNameFlags.PARSE_DISPLAY_NAME, IntPtr.Zero);
            if (hr >= 0)
            {
                hr = FusionNative.CreateInstallReferenceEnum(out this.m_installRefEnum, assemblyNameObject, 0, IntPtr.Zero);
            }
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
		}

		/// <summary>
		/// Retrieves the next install reference to an assembly in the global assembly
		/// cache.
		/// </summary>
		/// <returns>
		/// The next install reference to an assembly in the global assembly cache if there is one; otherwise,
		/// null.
		/// </returns>
		public InstallReference GetNextReference()
		{
			IInstallReferenceItem referenceItem = null;
            // The end of the list is signalled by a failed HRESULT, not a null item. Only that
            // code returns null; any other failure throws.
            int hr = m_installRefEnum.GetNextInstallReferenceItem(out referenceItem, 0, IntPtr.Zero);
            if (hr < 0)
            {
                // HRESULT of ERROR_NO_MORE_ITEMS
                if (hr == -2147024637)
                {
                    return null;
                }
                Marshal.ThrowExceptionForHR(hr);
            }
            IntPtr referenceData = IntPtr.Zero;
            // The placeholder values are overwritten when PtrToStructure copies the native
            // reference into this instance. That call requires InstallReference to be a class with
            // a defined layout.
            InstallReference installReference = new InstallReference(Guid.Empty, string.Empty, string.Empty);
            hr = referenceItem.GetReference(out referenceData, 0, IntPtr.Zero);
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
            Marshal.PtrToStructure(referenceData, installReference);
            return installReference;
		}
	}
}
