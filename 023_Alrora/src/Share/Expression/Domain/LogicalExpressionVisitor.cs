/*
 * Declares one Visit overload per expression node type, so each node's Accept can select the
 * overload for its own type, and every concrete visitor must handle all node kinds.
 */
namespace Alrora.Share.Expression.Domain
{
    public abstract class LogicalExpressionVisitor
    {
        /// <summary>
        /// Catch-all for the base type, reached when an argument's static type is only
        /// LogicalExpression.
        /// </summary>
        public abstract void Visit(LogicalExpression expression);
        public abstract void Visit(BinaryExpression expression);
        public abstract void Visit(AndExpression expression);
        public abstract void Visit(OrExpression expression);
        public abstract void Visit(UnaryExpression expression);
        public abstract void Visit(Value expression);
        public abstract void Visit(HL7PathExpression expression);
        public abstract void Visit(ConditionExpression expression);
        public abstract void Visit(MapExpression expression);
        public abstract void Visit(InExpression expression);
        public abstract void Visit(StringCompareExpression expression);
        public abstract void Visit(Function function);
        public abstract void Visit(Parameter function);
    }
}
