namespace EnvDTE
{
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    // The solution, projects, process and IDE root interfaces the other embedded copies name as
    // types or bases; only the members called are declared.
    [ComImport, Guid("26F6CC4B-7A48-4E4D-8AF5-9E960232E05F"), TypeIdentifier]
    public interface Solution : _Solution, IEnumerable
    {
    }

    [ComImport, Guid("E3EC0ADD-31B3-461F-8303-8A5E6931257A"), DefaultMember("Item"), TypeIdentifier]
    public interface Projects : IEnumerable
    {
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("5C5A0070-F396-4E37-A82A-1B767E272DF9"), DefaultMember("Name"), TypeIdentifier]
    public interface Process
    {
    }

    [ComImport, Guid("04A72314-32E9-48E2-9B87-A63603454F3E"), DefaultMember("Name"), TypeIdentifier]
    public interface _DTE
    {
    }
}
