/*
 * Marks a class with the using directives and referenced assembly names given to its constructor,
 * and hands both arrays back unchanged through read-only properties. A class can carry at most one
 * of these attributes.
 */
namespace Alrora.Share
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public class DynamicClassAttribute : System.Attribute
    {
        private readonly string[] _using;
        private readonly string[] _referencedAssemblies;

        public DynamicClassAttribute(string[] usingDirectives, string[] referencedAssemblies)
        {
            _using = usingDirectives;
            _referencedAssemblies = referencedAssemblies;
        }

        public string[] Using => _using;

        public string[] ReferencedAssemblies => _referencedAssemblies;
    }
}
