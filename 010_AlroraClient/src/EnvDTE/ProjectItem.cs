namespace EnvDTE{ using System; using System.Collections; using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;


/// <summary>
///   <para>Represents an item in a project.</para>
/// </summary>
[ComImport]
[Guid("0B48100A-473E-433C-AB8F-66B9739AB620")]
    [TypeIdentifier()]
    public interface ProjectItem {

        /// <summary>
        ///   <para>Returns the full path of a file associated with the item.</para>
        /// </summary>
        [IndexerName("FileNames")]
        string this[[In] short index] {
            // The index is a short; files are addressed from 0 here, and the call site reads entry
            // 0 to get the item's path on disk.
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        ///   <para>Gets or sets the name of the item.</para>
        /// </summary>
        string Name {
            // DispId 0 makes Name the default dispatch member; getter and setter share it.
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        ///   <para>Gets the properties of the item.</para>
        /// </summary>
        EnvDTE.Properties Properties {
            // Properties are looked up by name through Properties.Item.
            [DispId(56)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        ///   <para>Gets the items below this item.</para>
        /// </summary>
        EnvDTE.ProjectItems ProjectItems {
            // Child items; for folders this is where files are added.
            [DispId(203)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        ///   <para>Removes the item from the project.</para>
        /// </summary>
        [DispId(206)]
        void Remove();
    }
}


namespace EnvDTE{ using System; using System.Collections; using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;


/// <summary>
///   <para>Represents the items in a project.</para>
/// </summary>
[ComImport]
[Guid("8E2F1269-185E-43C7-8899-950AD2769CCF")]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface ProjectItems : 
        IEnumerable {

        /// <summary>
        /// DispId -4 with the enumerator marshaler lets foreach walk project items, as the code
        /// does when searching for Device.cs.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        
        /// <summary>
        ///   <para>Adds a project item.</para>
        /// </summary>
        /// <param name="FileName">
        ///   <para>The file name of the item to add. If the file name has a relative path, it must be relative to the parent object. If the object has no parent, the file must be relative to the current directory.</para>
        /// </param>
        /// <returns>
        ///   <para>A ProjectItem object.</para>
        /// </returns>
        [DispId(202)]
        [return: MarshalAs(UnmanagedType.Interface)]
         EnvDTE.ProjectItem AddFromFile([In] [MarshalAs(UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        ///   <para>Adds a subproject project item.</para>
        /// </summary>
        /// <param name="Name">
        ///   <para>The folder's name.</para>
        /// </param>
        /// <param name="Kind">
        ///   <para>Optional. Kind of item. Accepts a GUID string representing a Kind property value, or one of the following wizard names: "{13cdc9d8-ddf5-4dad-9039-0995c11f9b1e}" (Class); "{0748043c-2540-4ef6-83a4-869eb31d5a81}" (Form); "{b4f97281-0dbd-4835-9ed8-7dfb966e87ff}" (Global Application Class); "{5b87adea-4d07-465d-abdd-eaa20a216268}" (Global Application Configuration); "{b5f9650b-8fed-4e72-9fec-7142d9f26362}" (Global Application Resx); "{357c1ae9-f917-41a3-9206-49f59426037f}" (Inherited Dialog) "{28836733-9cf5-4338-b14c-d80c4349ff81}" (Inherited Form); "{7f708c6c-d7bf-4009-a382-bc31bb70fa0f}" (Inherited User Control); "{bb7353fe-39cb-44ca-98bc-145c93cae61a}" (Interface); "{e6e1e252-ddce-40c5-9c10-70f4ee7d3146}" (MDI Parent Form); "{6bb55b60-94cf-4a6d-83b1-9c05e6d7ee8d}" (Module); "{c7ad6bad-1250-4877-8288-e0d115b8229e}" (Text File); "{fd70c40e-67c8-4b3b-bbe6-ce0e894f8046}" (User Control); "{63df189c-D0a6-4c1c-b9Dc-E5Dd8dce715f}" (User-Defined Type); "{3d9887b7-c34f-4dfd-8aa9-20cf5b74484f}" (WMI Event); "{7daa9c8f-5c8d-4b5d-98ef-c485fefd2c7f}" (WMI Provider); or "{00f645d3-9ac9-4e9c-9db2-3af0a0eb8601}" (Windows Service). You can also use the appropriate wizard name or the Kind string as defined in your .vsdir file for items you've created yourself. To add a folder to a project, or to add a folder in place of an existing subproject, pass 0 or "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}".All applications must use AddFolder item using folder Kind string for Visual Studio 2002 compatibility.If this parameter is omitted the folder is added using Kind of 0.</para>
        /// </param>
        /// <returns>
        ///   <para>If successful, returns an object representing the new subproject project item.</para>
        /// </returns>
        [DispId(206)]
        [return: MarshalAs(UnmanagedType.Interface)]
         EnvDTE.ProjectItem AddFolder([MarshalAs(UnmanagedType.BStr)] string Name, [MarshalAs(UnmanagedType.BStr)] [Optional] [DefaultParameterValue("{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")] string Kind);
        
        /// <summary>
        ///   <para>Adds a new item to the project, based on an existing file, and copies the file to the project's current storage location.</para>
        /// </summary>
        /// <param name="FilePath">
        ///   <para>File name of the item to add.</para>
        /// </param>
        /// <returns>
        ///   <para>Returns an object representing the new project item.</para>
        /// </returns>
        [DispId(207)]
        [return: MarshalAs(UnmanagedType.Interface)]
         EnvDTE.ProjectItem AddFromFileCopy([MarshalAs(UnmanagedType.BStr)] string FilePath);
    } 
} 

namespace EnvDTE{ using System; using System.Collections; using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

/// <summary>
///   <para>A collection of properties related to a project item.</para>
/// </summary>
[ComImport]
[Guid("4CC8CCF5-A926-4646-B17F-B4940CAED472")]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface Properties : 
        IEnumerable {
        
        /// <summary>
        ///   <para>Retrieves a property member of a project item.</para>
        /// </summary>
        /// <param name="index">
        ///   <para>Index of the property to be retrieved. It can be a long value, or the name of the property item. To enumerate all properties of a particular project item, including property collections of that project item, use a For Each loop.</para>
        /// </param>
        /// <returns>
        ///   <para>A Property object representing the property.</para>
        /// </returns>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
         EnvDTE.Property Item([In] [MarshalAs(UnmanagedType.Struct)] object index);

        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    } 
} 

namespace EnvDTE{ using System; using System.Collections; using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

/// <summary>
///   <para>A name-value pair of a property on a <see langword="ProjectItem" />.</para>
/// </summary>
[ComImport]
[Guid("7B988E06-2581-485E-9322-04881E0600D0")]
    [DefaultMember("Value")]
    [TypeIdentifier()]
    public interface Property { 
        
        /// <summary>
        ///   <para>Value of the property. This is also the default member of the property.</para>
        /// </summary>
        /// <returns>
        ///   <para>An object that represents the value of the property.</para>
        /// </returns>
        [DispId(0)]
         object Value { 
            // Value is the default member (DispId 0), read and written as a VARIANT, so the
            // assigned object's runtime type decides the variant type sent to the IDE.
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get; 
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set; 
        } 

        string Name { [DispId(40)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    } 
} 
