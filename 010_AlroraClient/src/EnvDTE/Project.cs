namespace EnvDTE{ using System; using System.Collections; using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;


/// <summary>
///   <para>Represents the interface for a project.</para>
/// </summary>
[ComImport]
[Guid("866311E6-C887-4143-9833-645F5B93F6F1")]
    [DefaultMember("Name")]
    [TypeIdentifier()]
    public interface Project { 
        
        /// <summary>
        ///   <para>Returns the object's items.</para>
        /// </summary>
        /// <returns>
        ///   <para>The ProjectItems collection for this object.</para>
        /// </returns>
        [DispId(202)]
         EnvDTE.ProjectItems ProjectItems { 
            // Getter DispIds must match the property DispIds for dispatch to reach the IDE.
            [DispId(202)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; 
        } 
        
        /// <summary>
        ///   <para>Implements the _Project.Object property.</para>
        /// </summary>
        /// <returns>
        ///   <para>An automation object from the project.</para>
        /// </returns>
        [DispId(205)]
         object Object { 
            // Marshalled as IDispatch, so the result is a late-bound object that callers cast to a
            // language-specific project interface.
            [DispId(205)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get; 
        } 
        
        /// <summary>
        ///   <para>Saves the project.</para>
        /// </summary>
        /// <param name="FileName">
        ///   <para>Optional. Name of the file to be saved. Used when a project file is to be saved under a new name.</para>
        /// </param>
        [DispId(215)]
        void Save([MarshalAs(UnmanagedType.BStr)] [Optional] [DefaultParameterValue("")] string FileName);
    } 
} 
