namespace EnvDTE80{ using System; using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;



/// <summary>
/// Embedded DTE2 subset. Quit, Solution and Debugger are reached through these DispIds, so adding a
/// member requires its exact DispId from the IDE type library.
/// </summary>
[ComImport]
[Guid("2EE1E9FA-0AFE-4348-A89F-ED9CB45C99CF")]
    [TypeIdentifier()]
    public interface DTE2 : 
            EnvDTE._DTE {

        EnvDTE.Window MainWindow { [DispId(0xcc)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        
    /// <summary>
    ///   <para>Causes Visual Studio to close.</para>
    /// </summary>
    /// 
        [DispId(207)]
         void Quit();
        
        /// <summary>
        ///   <para>Provides access to the Visual Studio IDE solution object's methods and properties.</para>
        /// </summary>
        /// <returns>
        ///   <para>The Visual Studio solution. This object has no inherent user-interface component. A solution is a container for projects.</para>
        /// </returns>
        [DispId(209)]
    EnvDTE.Solution Solution { 
            // Returns the solution object even when no solution is open; its FullName is then
            // empty.
            [DispId(209)]
            [return: MarshalAs(UnmanagedType.Interface)]
    get; 
        } 

        /// <summary>
        /// IndexerName exposes the parameterised Properties getter as a C# indexer keyed by
        /// category and page.
        /// </summary>
        [IndexerName("Properties")]
        EnvDTE.Properties this[[MarshalAs(UnmanagedType.BStr)] string Category, [MarshalAs(UnmanagedType.BStr)] string Page] { [DispId(0xd4)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Setting SuppressUI to true keeps the IDE from showing modal prompts during automation.
        /// </summary>
        bool SuppressUI { [DispId(0xf3)] get; [DispId(0xf3)] [param: In] set; }
        
        /// <summary>
        ///   <para>Gets the Debugger object that provides access to debugging code, suspending execution to examine variables, and stepping through code.</para>
        /// </summary>
        /// <returns>
        ///   <para>Returns the Debugger object that provides access to debugging code, suspending execution to examine variables, and stepping through code.</para>
        /// </returns>
        [DispId(244)]
    EnvDTE.Debugger Debugger { 
            // Gives access to the processes the debugger is attached to through LocalProcesses.
            [DispId(244)]
            [return: MarshalAs(UnmanagedType.Interface)]
    get; 
        } 
    } 
} 
