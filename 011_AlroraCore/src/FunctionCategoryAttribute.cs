/*
 * Tags a method with any number of category names; the setter is internal, so only this assembly
 * can change them.
 */
using System;

namespace Alrora.Core
{
    [AttributeUsage(AttributeTargets.Method)]
    public class FunctionCategoryAttribute : Attribute
    {
        public FunctionCategoryAttribute(params string[] categories)
        {
            this.Categories = categories;
        }

        public string[] Categories { get; internal set; }
    }
}
