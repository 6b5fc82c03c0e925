namespace Alrora.Client
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// The name of the property a lambda reads, e.g. GetPropertyName((Channel c) => c.Name) is
    /// "Name"; used to compare and raise property names without string literals.
    /// </summary>
    public static class ReflectionUtil
    {
        public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> property)
        {
            return Util.MemberName(property.Body);
        }
    }

    public static class Util
    {
        public static string GetPropertyName<T>(Expression<Func<T, object>> property)
        {
            return MemberName(property.Body);
        }

        internal static string MemberName(Expression body)
        {
            // A value-type property is boxed to object, which wraps the member access in a Convert.
            var unary = body as UnaryExpression;
            if (unary != null)
                body = unary.Operand;
            var member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The expression does not read a property.");
            return member.Member.Name;
        }
    }
}
