using System;

namespace Alrora.Share
{
    /// <summary>
    /// Keys of the channel groups every installation has. The system group (and its execution
    /// group) is the seeded row with the empty key.
    /// </summary>
    public static class VelreVanDefaults
    {
        public static readonly Guid SystemGroup = Guid.Empty;
        public static readonly Guid DefaultExecutionGroup = Guid.Empty;
        public static readonly Guid SystemTab = new Guid("5B1D0B7E-6F43-4C51-9A0B-2E7C1B6A0001");
        public static readonly Guid DefaultGroup = new Guid("5B1D0B7E-6F43-4C51-9A0B-2E7C1B6A0002");
        public static readonly Guid AllGroup = new Guid("5B1D0B7E-6F43-4C51-9A0B-2E7C1B6A0003");
        public static readonly Guid AllTab = new Guid("5B1D0B7E-6F43-4C51-9A0B-2E7C1B6A0004");
    }
}
