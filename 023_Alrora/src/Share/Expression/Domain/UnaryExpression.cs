/*
 * Applies a UnaryExpressionType to one operand expression; both can be replaced after
 * construction, and Accept passes the node to the visitor.
 */
namespace Alrora.Share.Expression.Domain
{
	public class UnaryExpression : LogicalExpression
	{
		public UnaryExpression(UnaryExpressionType type, LogicalExpression expression)
		{
			this.Type = type;
			this.Expression = expression;
		}

		public LogicalExpression Expression { get; set; }
		public UnaryExpressionType Type { get; set; }

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
