/*
 * Pairs a left and right expression for a Like comparison; the node holds no matching logic
 * itself, and Accept hands it to the visitor.
 */
namespace Alrora.Share.Expression.Domain
{
	public class LikeExpression : LogicalExpression
	{
		public LikeExpression(LogicalExpression leftExpression, LogicalExpression rightExpression)
		{
			this.LeftExpression = leftExpression;
			this.RightExpression = rightExpression;
		}
		
		public LogicalExpression LeftExpression { get; set; }
		public LogicalExpression RightExpression { get; set; }

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
