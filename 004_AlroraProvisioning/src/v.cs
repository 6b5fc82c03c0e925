namespace Alrora.Provisioning
{
    /// <summary>
    /// Hidden strings of this assembly. The decoding table is not in the repository, so a string
    /// is given as its number.
    /// </summary>
    internal static class v
    {
        public static string gj(int n)
        {
            return n.ToString();
        }
    }
}
