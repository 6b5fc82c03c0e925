/*
 * Creates a T inside the given AppDomain, found by T's assembly and full type name, and returns
 * the result cast to T.
 */
using System;

namespace Alrora.Share
{
    public static class AppDomainExtensions
    {
        public static T CreateInstanceAndUnwrap<T>(this AppDomain appDomain)
        {
            var assemblyType = typeof(T);

            return (T)appDomain.CreateInstanceAndUnwrap(assemblyType.Assembly.FullName, assemblyType.FullName);
        }
    }
}
