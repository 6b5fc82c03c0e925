namespace EnvDTE 
{ 
    using System; 
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;


    /// <summary>
    /// Type-embedded subset of the DTE debugger interface. Only the members declared here can be
    /// called, and each DispId must match the IDE's type library.
    /// </summary>
    [ComImport]
    [Guid("338FB9A0-BAE5-11D2-8AD1-00C04F79E479")]
    [TypeIdentifier]
    public interface Debugger { 
        
        /// <summary>
        ///   <para>Implements the _Debugger.LocalProcesses property.</para>
        /// </summary>
        /// <returns>
        ///   <para>The set of processes that the debugger is currently debugging.</para>
        /// </returns>
        [DispId(113)]
         EnvDTE.Processes LocalProcesses { 
            // The accessor repeats the DispId because COM dispatches on the getter method.
            [DispId(113)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; 
        } 
    } 
} 
