/*
 * A BinaryExpression fixed to the Or type; Accept dispatches to the visitor's overload for
 * OrExpression.
 */
namespace Alrora.Share.Expression.Domain
{
	public class OrExpression : BinaryExpression
	{
		public OrExpression(LogicalExpression leftExpression, LogicalExpression rightExpression)
			: base(BinaryExpressionType.Or, leftExpression, rightExpression)
		{
		}
		
		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
