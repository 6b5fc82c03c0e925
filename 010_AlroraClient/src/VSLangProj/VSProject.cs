/*
 * Declares the VSLangProj object that GenerateProject gets from Project.Object, used for its
 * references, its EnvDTE project items and web references.
 */
using System.Runtime.InteropServices;
using EnvDTE;

namespace VSLangProj
{
    [ComImport]
    [GuidAttribute("2CFB826F-F6BF-480D-A546-95A0381CC411")]
    [TypeIdentifier]
    public interface VSProject
    {

        [DispId(1)]
        VSLangProj.References References { [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; } 

        [DispId(4)]
        EnvDTE.Project Project { [DispId(4)] [return: MarshalAs(UnmanagedType.Interface)] get; }



        /// <summary>
        /// Used for configured references that carry a service URL.
        /// </summary>
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Interface)]
        EnvDTE.ProjectItem AddWebReference([In, MarshalAs(UnmanagedType.BStr)] string bstrUrl);
    }
}
