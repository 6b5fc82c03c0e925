namespace EnvDTE80
{
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport, Guid("FA238614-FBB1-4314-A7F7-49AE8BB6C6BA"), DefaultMember("Item"), TypeIdentifier]
    public interface Solution2 : EnvDTE._Solution, IEnumerable
    {
    }
}

namespace EnvDTE90
{
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport, Guid("DF23915F-FDA3-4DD5-9CAA-2E1372C2BB16"), DefaultMember("Item"), TypeIdentifier]
    public interface Solution3 : EnvDTE80.Solution2, EnvDTE._Solution, IEnumerable
    {
    }
}
