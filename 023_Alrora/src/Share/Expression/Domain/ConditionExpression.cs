/*
 * A conditional node holding a test expression and the expressions for its true and false
 * outcomes.
 */
namespace Alrora.Share.Expression.Domain
{
    public class ConditionExpression : LogicalExpression
    {
        public ConditionExpression(LogicalExpression logicalExpression, LogicalExpression trueReturn, LogicalExpression falseReturn)
        {
            this.LogicalExpression = logicalExpression;
            this.TrueReturn = trueReturn;
            this.FalseReturn = falseReturn;
        }

        public LogicalExpression LogicalExpression { get; private set; }
        public LogicalExpression TrueReturn { get; private set; }
        public LogicalExpression FalseReturn { get; private set; }

        /// <summary>
        /// Passing this selects the ConditionExpression overload; the child expressions are not
        /// visited here, so the visitor must walk them itself.
        /// </summary>
        public override void Accept(LogicalExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
