/*
 * Tags a method with an order, an optional flag, a description and a default method body as text.
 * All four are fixed at construction and read back through properties, and a method can carry at
 * most one of these attributes.
 */
namespace Alrora.Share
{
    [System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = false)]
    public class DynamicFunctionAttribute : System.Attribute
    {
        private readonly int _order;
        private readonly bool _isOptional;
        private readonly string _defaultMethodBody;
        private readonly string _description;

        /// <summary>
        /// The argument order differs from the field order: description comes before
        /// defaultMethodBody.
        /// </summary>
        public DynamicFunctionAttribute(int order, bool isOptional, string description, string defaultMethodBody)
        {
            _order = order;
            _isOptional = isOptional;
            _description = description;
            _defaultMethodBody = defaultMethodBody;
        }

        public int Order => _order;
        public bool IsOptional => _isOptional;
        public string DefaultMethodBody => _defaultMethodBody;
        public string Description => _description;
    }
}
