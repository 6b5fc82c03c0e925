/*
 * Declares the EnvDTE process collection that Debugger.LocalProcesses returns; AttachVs walks it
 * with foreach to find a process by id.
 */
namespace EnvDTE{ using System; using System.Collections; using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;



/// <summary>
///   <para>Represents the collection of processes.</para>
/// </summary>
[ComImport]
[Guid("9F379969-5EAC-4A54-B2BC-6946CFFB56EF")]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface Processes : 
        IEnumerable {

        /// <summary>
        /// DispId -4 marks the COM enumerator; the marshaler wraps it as an IEnumerator so foreach
        /// works.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
