/*
 * Names a parameter in the expression tree; the node stores only that name.
 */
namespace Alrora.Share.Expression.Domain
{
	public class Parameter : LogicalExpression
	{
		public Parameter(string name)
		{
			this.Name = name;
		}

		public string Name { get; set; }
		
		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
