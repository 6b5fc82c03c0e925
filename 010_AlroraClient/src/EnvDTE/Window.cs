namespace EnvDTE
{
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport, Guid("0BEAB46B-4C07-4F94-A8D7-1626020E4E53"), TypeIdentifier, DefaultMember("Caption")]
    public interface Window
    {
        bool Visible { [DispId(0x6a)] get; [DispId(0x6a)] [param: In] set; }
        [DispId(0x83)]
        void Activate();
    }
}
