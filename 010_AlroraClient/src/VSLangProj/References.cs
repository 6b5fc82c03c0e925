namespace VSLangProj { using System; using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

/// <summary>
/// 
///     References object.
///     The collection of all references for the project.
/// 
/// </summary> 
    [ComImport]
    [GuidAttribute("B8758EE4-0553-4BC9-8432-440449D35C14")]
    [DefaultMemberAttribute("Item")]
    [TypeIdentifier]
    public interface References : 
            IEnumerable {
        
        /// <summary>
        /// 
        /// 	Adds new item.
        /// 
        /// </summary> 
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Interface)]
         Reference Add([In] [MarshalAs(UnmanagedType.BStr)] string bstrPath);
    }
}
