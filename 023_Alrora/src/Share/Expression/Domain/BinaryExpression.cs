namespace Alrora.Share.Expression.Domain
{
	/// <summary>
	/// An operator with two operands, e.g. 2 * 3; Type names the operator.
	/// </summary>
	public class BinaryExpression : LogicalExpression
	{
		public BinaryExpression(BinaryExpressionType type, LogicalExpression leftExpression, LogicalExpression rightExpression)
		{
			this.Type = type;
			this.LeftExpression = leftExpression;
			this.RightExpression = rightExpression;
		}

		public LogicalExpression LeftExpression { get; set; }
		public LogicalExpression RightExpression { get; set; }
		public BinaryExpressionType Type { get; set; }

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
