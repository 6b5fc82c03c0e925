/*
 * Enumerates Windows operating system versions, with Unknown as the zero default.
 */
namespace Alrora.Client
{
    public enum OS
    {
        Unknown = 0,
        XP = 1,
        Server2003 = 2,
        Vista = 3,
        Server2008 = 4,
        Windows7 = 5,
        Server2008R2 = 6,
        Windows8 = 7,
        Server2012 = 8
    }
}
