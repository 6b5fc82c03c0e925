/*
 * Declares COM interfaces for a language project's automation object. From a VSProject, code can
 * reach the EnvDTE.Project behind it, add a web reference from a URL, or add an assembly reference
 * by path through its References collection.
 */
namespace VSLangProj
{
    using EnvDTE;
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, DefaultMember("Item"), Guid("B8758EE4-0553-4BC9-8432-440449D35C14")]
    public interface References : IEnumerable
    {
        /// <summary>
        /// The path goes across as a BSTR. The new Reference comes back as an interface pointer.
        /// </summary>
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Reference Add([In, MarshalAs(UnmanagedType.BStr)] string bstrPath);
    }

    [ComImport, Guid("2CFB826F-F6BF-480D-A546-95A0381CC411"), TypeIdentifier]
    public interface VSProject
    {
        References References { [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        EnvDTE.Project Project { [DispId(4)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(7)]
        ProjectItem AddWebReference([MarshalAs(UnmanagedType.BStr), In] string bstrUrl);
    }
}
