namespace Alrora.Share.Expression.Domain
{
	using System;
	using System.Text.RegularExpressions;
	using System.Xml.Serialization;

	public class StringCompareExpression : LogicalExpression
	{
		private readonly Regex regex;
		private readonly string pattern;

		public StringCompareExpression(StringCompareExpressionType type, LogicalExpression leftExpression, string pattern)
		{
			this.Type = type;
			this.LeftExpression = leftExpression;
			this.pattern = pattern;
			// A RegEx pattern is always compiled ignoring case, and an invalid pattern throws
			// here.
			if (this.Type == StringCompareExpressionType.Regex)
			{
				this.regex = new Regex(this.pattern, RegexOptions.IgnoreCase);
			}
			else if(this.Type == StringCompareExpressionType.Like)
			{
				// Only a Like pattern with wildcards gets a regex, matching the whole value: % stands
				// for any run of characters and _ for one. One without, like every other type,
				// falls back to substring search.
				if (pattern.IndexOfAny(new[] { '%', '_' }) >= 0)//there were wildcards as % or _
				{
					this.regex = new Regex("^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				}
			}
		}

		public LogicalExpression LeftExpression { get; private set; }
		public StringCompareExpressionType Type { get; private set; }

		/// <summary>
		/// A null value throws, through Regex.IsMatch or through IndexOf.
		/// </summary>
		public bool IsMatch(string value)
		{
			if (this.regex != null)
			{
				return this.regex.IsMatch(value);
			}
			else
			{
				// This is a case-insensitive "contains" test on the stored pattern, not a
				// whole-string match.
				return value.IndexOf(this.pattern, StringComparison.InvariantCultureIgnoreCase) >= 0;
			}
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
