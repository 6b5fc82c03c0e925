/*
 * Attaches one read-only description string to a method; AllowMultiple is unset, so a method takes
 * at most one.
 */
using System;

namespace Alrora.Core
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class FunctionDescription : Attribute
    {
        readonly string description;

        public FunctionDescription(string description)
        {
            this.description = description;
        }

        public string Description
        {
            get { return description; }
        }
    }
}
