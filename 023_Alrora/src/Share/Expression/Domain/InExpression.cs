/*
 * Holds the tested expression and a set of keys filled through Add; IsMatch reports whether a
 * given key is in that set.
 */
namespace Alrora.Share.Expression.Domain
{
	using System;
	using System.Collections.Generic;

	public class InExpression : LogicalExpression
	{
		public InExpression(LogicalExpression logicalExpression)
		{
			this.LogicalExpression = logicalExpression;
		}
		
		/// <summary>
		/// Keys compare ignoring case under the current culture, and adding a duplicate leaves the
		/// set unchanged.
		/// </summary>
		private readonly HashSet<string> items = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
		public void Add(string key)
		{
			items.Add(key);
		}
		public bool IsMatch(string key)
		{
			return items.Contains(key);
		}

		public LogicalExpression LogicalExpression { get; private set; }
		
		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
