namespace EnvDTE80
{
    using EnvDTE;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("8B5E2BFD-4642-4EFE-8AF4-0B2DA9AAA23C")]
    public interface Debugger2 : Debugger
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x3eb)]
        Processes GetProcesses([MarshalAs(UnmanagedType.Interface), In] Transport pTransport, [In, MarshalAs(UnmanagedType.BStr)] string TransportQualifier);
        Transports Transports { [DispId(0x44d)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("8CEA6D39-EBEE-4DE9-B282-B5CECE9C9861"), TypeIdentifier]
    public interface Engine
    {
        string Name { [DispId(100)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, Guid("9F998C5E-549E-4C74-9FD8-B3A93D85A248"), DefaultMember("Item"), TypeIdentifier]
    public interface Engines : IEnumerable
    {
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("95AC1923-6EAA-427C-B43E-6274A8CA6C95"), DefaultMember("Name"), TypeIdentifier]
    public interface Process2 : EnvDTE.Process
    {
        int ProcessID { [DispId(100)] get; }
        [DispId(0x3e9)]
        void Attach2([MarshalAs(UnmanagedType.Struct), Optional, In, DefaultParameterValue("")] object Engines);
    }

    [ComImport, TypeIdentifier, Guid("C977EAED-9E6C-4122-9D28-9D5EAE2BDC33")]
    public interface Transport
    {
        Engines Engines { [DispId(0x66)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("EA47C3D9-FD41-4402-BDC6-7F07D0C8E3FC"), DefaultMember("Item"), TypeIdentifier]
    public interface Transports : IEnumerable
    {
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Transport Item([MarshalAs(UnmanagedType.Struct), In] object index);
    }
}
