using System.Reflection;

namespace Alrora.Core.Extensions
{
    public static class MethodBaseExtensions
    {
        /// <summary>
        /// The method's name qualified by its declaring type, e.g. "Alrora.Service.Program.Main".
        /// </summary>
        public static string GetFullName(this MethodBase method)
        {
            return method.DeclaringType == null ? method.Name : method.DeclaringType.FullName + "." + method.Name;
        }
    }
}
