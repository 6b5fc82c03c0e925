namespace EnvDTE100{ using System; using System.Collections; using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

/// <summary>
///   <para>This interface represents solution scope and extensions defined for CPS based solutions.</para>
/// </summary>
[ComImport]
[Guid("CDA7305C-78B6-4D9D-90AD-93EBE71F9341")]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface Solution4 : 
            EnvDTE90.Solution3, 
            EnvDTE80.Solution2, 
            EnvDTE._Solution, 
            IEnumerable {
        
        /// <summary>
        ///   <para>Closes the active Visual Studio IDE solution, optionally saving it first.</para>
        /// </summary>
        /// <param name="SaveFirst">
        ///   <para>Determines whether or not to save the solution.</para>
        /// </param>
        [DispId(18)]
         void Close([In] [Optional] [DefaultParameterValue(true)] bool SaveFirst);
        
        /// <summary>
        ///   <para>Gets the projects contained in the solution.</para>
        /// </summary>
        [DispId(41)]
         EnvDTE.Projects Projects { 
            // Enumerable project collection; its order is used when falling back to the first
            // project.
            [DispId(41)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; 
        } 
        
        /// <summary>
        ///   <para>Adds new project given project template and project name.</para>
        /// </summary>
        /// <param name="FileName">
        ///   <para>Project template file name.</para>
        /// </param>
        /// <param name="Destination">
        ///   <para>The root location where the project will live, excluding the specified project name.</para>
        /// </param>
        /// <param name="ProjectName">
        ///   <para>New Project name. Cannot be an empty string.</para>
        /// </param>
        /// <param name="SolutionName">
        ///   <para>Optional. Sets the name of the solution only if the solution does not already exist.</para>
        /// </param>
        /// <param name="Exclusive">
        ///   <para>Optional. true to create the items in the selected project; false to create the items in a subproject under the selected project.</para>
        /// </param>
        /// <param name="Options">
        ///   <para>Option flags determine how projects are created. Flags can be combined to achive specific options.</para>
        ///   <para>
        ///     <ul>
        ///       <li>AddToSolution = 0x1,</li>
        ///       <li>ShowOptionsPage = 0x2,</li>
        ///     </ul>
        ///   </para>
        /// </param>
        [DispId(300)]
        [return: MarshalAs(UnmanagedType.Interface)]
         EnvDTE.Project AddFromTemplateEx([In] [MarshalAs(UnmanagedType.BStr)] string FileName, [In] [MarshalAs(UnmanagedType.BStr)] string Destination, [In] [MarshalAs(UnmanagedType.BStr)] string ProjectName, [In] [MarshalAs(UnmanagedType.BStr)] string SolutionName, [In] [Optional] [DefaultParameterValue(true)] bool Exclusive, [In] [Optional] [DefaultParameterValue(0u)] uint Options);
    } 
} 
