/*
 * Describes one named parameter of a method; AllowMultiple allows one per parameter, and Inherited
 * = false keeps it off overriding methods.
 */
using System;

namespace Alrora.Core
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public sealed class ParameterDescription : Attribute
    {
        readonly string paramDescription;
        readonly string paramName;

        /// <summary>
        /// Arguments come name first, then description, the reverse of the field declarations.
        /// </summary>
        public ParameterDescription(string paramName, string paramDescription)
        {
            this.paramDescription = paramDescription;
            this.paramName = paramName;
        }

        public string ParamDescription
        {
            get { return paramDescription; }
        }

        public string ParamName
        {
            get { return paramName; }
        }
    }
}
