/*
 * Declares COM interfaces and enums that let managed code work with a development environment's
 * automation objects: add files and folders to a project's items, read and write named properties,
 * open, add to and close a solution, and show or activate a window. Each interface is tied to its
 * COM counterpart by its Guid. Each member carries the dispatch id the COM side uses for it. The
 * enum values are fixed numbers passed to COM unchanged.
 */
namespace EnvDTE
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// TypeIdentifier plus the Guid lets this local declaration count as the same type as the
    /// same-Guid interface in another assembly, so objects from the automation host can be cast to
    /// it.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("8E2F1269-185E-43C7-8899-950AD2769CCF"), DefaultMember("Item")]
    public interface ProjectItems : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard COM new-enumerator id. The custom marshaler wraps the returned
        /// IEnumVARIANT as an IEnumerator, so foreach can walk the collection.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
        [DispId(0xca)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ProjectItem AddFromFile([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// When Kind is omitted, the fixed kind string written here is passed as the BSTR.
        /// </summary>
        [DispId(0xce)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ProjectItem AddFolder([MarshalAs(UnmanagedType.BStr)] string Name, [MarshalAs(UnmanagedType.BStr)] string Kind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}");
        [DispId(0xcf)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ProjectItem AddFromFileCopy([MarshalAs(UnmanagedType.BStr)] string FilePath);
    }

    [ComImport, TypeIdentifier, Guid("4CC8CCF5-A926-4646-B17F-B4940CAED472"), DefaultMember("Item")]
    public interface Properties : IEnumerable
    {
        /// <summary>
        /// Index and result go through a VARIANT. Any value the caller can box can therefore be
        /// passed as the index.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        Property Item([MarshalAs(UnmanagedType.Struct), In] object index);
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }

    [ComImport, TypeIdentifier, Guid("7B988E06-2581-485E-9322-04881E0600D0"), DefaultMember("Value")]
    public interface Property
    {
        /// <summary>
        /// Value is marshalled both ways as a VARIANT. Reads return a boxed object the caller must
        /// cast, and writes accept any boxable value.
        /// </summary>
        object Value { [DispId(0)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(0)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        string Name { [DispId(40)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, Guid("26F6CC4B-7A48-4E4D-8AF5-9E960232E05F"), DefaultMember("Item"), TypeIdentifier]
    public interface _Solution : IEnumerable
    {
        /// <summary>
        /// Omitting Exclusive passes false.
        /// </summary>
        [DispId(0x10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Project AddFromFile([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] bool Exclusive = false);
        [DispId(0x11)]
        void Open([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(0x12)]
        void Close([In] bool SaveFirst = false);
        Projects Projects { [DispId(0x29)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("0BEAB46B-4C07-4F94-A8D7-1626020E4E53"), TypeIdentifier, DefaultMember("Caption")]
    public interface Window
    {
        bool Visible { [DispId(0x6a)] get; [DispId(0x6a)] [param: In] set; }
        [DispId(0x83)]
        void Activate();
    }

    /// <summary>
    /// No member has the value zero, so default(dbgBreakpointConditionType) matches no named
    /// condition. The same holds for the other two enums here.
    /// </summary>
    [TypeIdentifier("80cc9f66-e7d8-4ddd-85b6-d9e6cd0e93e2", "EnvDTE.dbgBreakpointConditionType"), Guid("2A594772-C146-11D2-8AD1-00C04F79E479")]
    public enum dbgBreakpointConditionType
    {
        dbgBreakpointConditionTypeWhenTrue = 1,
        dbgBreakpointConditionTypeWhenChanged = 2
    }

    [Guid("E940C60A-C68F-11D2-8AD6-00C04F79E479"), TypeIdentifier("80cc9f66-e7d8-4ddd-85b6-d9e6cd0e93e2", "EnvDTE.dbgDebugMode")]
    public enum dbgDebugMode
    {
        dbgDesignMode = 1,
        dbgBreakMode = 2,
        dbgRunMode = 3
    }

    [Guid("3A3329CE-C146-11D2-8AD1-00C04F79E479"), TypeIdentifier("80cc9f66-e7d8-4ddd-85b6-d9e6cd0e93e2", "EnvDTE.dbgHitCountType")]
    public enum dbgHitCountType
    {
        dbgHitCountTypeNone = 1,
        dbgHitCountTypeEqual = 2,
        dbgHitCountTypeGreaterOrEqual = 3,
        dbgHitCountTypeMultiple = 4
    }
}
