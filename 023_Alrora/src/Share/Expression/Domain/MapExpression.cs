/*
 * Holds an inner expression and a case-insensitive lookup table filled through Add; Evaluate turns
 * a key into its mapped value or a fallback.
 */
namespace Alrora.Share.Expression.Domain
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;

	public class MapExpression : LogicalExpression
	{
		private readonly Dictionary<string, string> items = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

		public MapExpression(LogicalExpression logicalExpression)
		{
			this.LogicalExpression = logicalExpression;
		}

		public string DefaultValue { get; set; }

		public void Add(string key, string val)
		{
			// The first value for a key wins: a later Add with the same key, in any case, is
			// ignored instead of throwing.
			if (items.ContainsKey(key) == false)
				items.Add(key, val);
		}

		public string Evaluate(string key)
		{
			string value;
			if (items.TryGetValue(key, out value))
			{
				return value;
			}
			// With no DefaultValue, an unmapped "x" returns "x" itself.
			return this.DefaultValue ?? key;
		}

		public LogicalExpression LogicalExpression { get; private set; }

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
