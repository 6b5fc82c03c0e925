/*
 * Holds the service interface version, which always reads as zero.
 */
namespace Alrora.Share
{
    public static class ServiceInterfaceVersion
    {
        public static int CurrentVersion
        {
            get
            {
                return 0;
            }
        }
    }
}
