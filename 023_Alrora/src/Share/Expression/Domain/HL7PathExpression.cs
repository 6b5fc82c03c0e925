/*
 * Wraps an HL7Path as a node of the expression tree, built from text or from a path already
 * parsed, and passes itself to the visitor.
 */
namespace Alrora.Share.Expression.Domain
{
	using Alrora.Core.HL7;
	using System;

	public class HL7PathExpression : LogicalExpression
	{
		public HL7PathExpression(string path)
		{
			HL7Path hl7path;
			// Text that TryParse rejects throws here, so this constructor never yields a node
			// without a parsed path.
			if(HL7Path.TryParse(path, out hl7path) == false)
			{
				throw new Exception(string.Format(@"""{0}"" is not a proper HL7Path!", path));
			}
			this.HL7Path = hl7path;
		}
		public HL7PathExpression(HL7Path path)
		{
			this.HL7Path = path;
		}

		public HL7Path HL7Path { get; private set; }
		
		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override string ToString()
		{
			return this.HL7Path.ToString();
		}
	}
}
