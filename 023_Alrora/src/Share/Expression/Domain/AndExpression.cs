namespace Alrora.Share.Expression.Domain
{
	public class AndExpression : BinaryExpression
	{
		/// <summary>
		/// Fixes the operator to And, so callers supply only the operands.
		/// </summary>
		public AndExpression(LogicalExpression leftExpression, LogicalExpression rightExpression)
			: base(BinaryExpressionType.And, leftExpression, rightExpression)
		{
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
