namespace EnvDTE{ using System; using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

/// <summary>
///   <para>Represents the interface for the solution object.</para>
/// </summary>
[ComImport]
[Guid("26F6CC4B-7A48-4E4D-8AF5-9E960232E05F")]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface _Solution : 
        IEnumerable {

        [DispId(0x10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Project AddFromFile([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] bool Exclusive = false);
        [DispId(0x11)]
        void Open([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(0x12)]
        void Close([In] bool SaveFirst = false);
        
        /// <summary>
        ///   <para>Retrieves the solution's full name.</para>
        /// </summary>
        /// <returns>
        ///   <para>A read-only string value that represents the full path and file name of the solution file.</para>
        /// </returns>
        [DispId(28)]
        string FullName { 
            // Read-only, and empty when no solution is saved, so such an instance never matches a
            // path comparison.
            [DispId(28)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; 
        } 

        Projects Projects { [DispId(0x29)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    } 
} 
