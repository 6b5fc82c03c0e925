/*
 * A literal leaf holding raw text tagged with a ValueType; both stay settable after construction.
 */
namespace Alrora.Share.Expression.Domain
{
	public class Value : LogicalExpression
	{
		public Value(string text, ValueType type)
		{
			this.Text = text;
			this.Type = type;
		}
		
		public string Text { get; set; }
		public ValueType Type { get; set; }

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
