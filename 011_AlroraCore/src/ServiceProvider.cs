namespace Alrora.Core
{
    /// <summary>
    /// Static access to the process's service locator. The host sets the locator once at start-up
    /// through Initialize; until then, and for types with no binding, GetInstance returns null.
    /// </summary>
    public static class ServiceProvider
    {
        private static IServiceLocator s_Locator;

        public static void Initialize(IServiceLocator locator)
        {
            s_Locator = locator;
        }

        public static T GetInstance<T>() where T : class
        {
            var locator = s_Locator;
            return locator?.GetInstance<T>();
        }
    }
}
