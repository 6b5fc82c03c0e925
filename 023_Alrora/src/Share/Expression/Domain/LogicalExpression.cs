namespace Alrora.Share.Expression.Domain
{
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using Antlr.Runtime.Tree;

	/// <summary>
	/// Base of every expression node. Create turns the tree built by ExpressionEvaluatorParser into
	/// these nodes.
	/// </summary>
	public abstract class LogicalExpression
	{
		public abstract void Accept(LogicalExpressionVisitor visitor);

		/// <summary>
		/// Builds the expression for a parser tree; an empty tree (empty expression text) gives null.
		/// </summary>
		public static LogicalExpression Create(CommonTree ast)
		{
			if (ast == null)
				return null;
			if (ast.IsNil)
				return ast.ChildCount == 0 ? null : Create((CommonTree)ast.GetChild(0));

			switch (ast.Type)
			{
				case ExpressionEvaluatorParser.OR:
					return new OrExpression(Child(ast, 0), Child(ast, 1));
				case ExpressionEvaluatorParser.AND:
					return new AndExpression(Child(ast, 0), Child(ast, 1));
				case ExpressionEvaluatorParser.EQUALS:
					return Binary(BinaryExpressionType.Equal, ast);
				case ExpressionEvaluatorParser.NOTEQUALS:
					return Binary(BinaryExpressionType.NotEqual, ast);
				case ExpressionEvaluatorParser.GT:
					return Binary(BinaryExpressionType.Greater, ast);
				case ExpressionEvaluatorParser.GTEQ:
					return Binary(BinaryExpressionType.GreaterOrEqual, ast);
				case ExpressionEvaluatorParser.LT:
					return Binary(BinaryExpressionType.Lesser, ast);
				case ExpressionEvaluatorParser.LTEQ:
					return Binary(BinaryExpressionType.LesserOrEqual, ast);
				case ExpressionEvaluatorParser.PLUS:
					return Binary(BinaryExpressionType.Plus, ast);
				case ExpressionEvaluatorParser.MINUS:
					return Binary(BinaryExpressionType.Minus, ast);
				case ExpressionEvaluatorParser.MULT:
					return Binary(BinaryExpressionType.Times, ast);
				case ExpressionEvaluatorParser.DIV:
					return Binary(BinaryExpressionType.Div, ast);
				case ExpressionEvaluatorParser.MOD:
					return Binary(BinaryExpressionType.Modulo, ast);
				case ExpressionEvaluatorParser.POW:
					return Binary(BinaryExpressionType.Pow, ast);
				case ExpressionEvaluatorParser.NULLCOALESCE:
					return Binary(BinaryExpressionType.NullCoalesce, ast);
				case ExpressionEvaluatorParser.NOT:
					return new UnaryExpression(UnaryExpressionType.Not, Child(ast, 0));
				case ExpressionEvaluatorParser.NEGATE:
					return new UnaryExpression(UnaryExpressionType.Negate, Child(ast, 0));
				case ExpressionEvaluatorParser.CONDITION:
					// cond ? a : b has the ':' token as its third child.
					return new ConditionExpression(Child(ast, 0), Child(ast, 1), Child(ast, 3));
				case ExpressionEvaluatorParser.IN:
					return In(ast);
				case ExpressionEvaluatorParser.NOT_IN:
					return new UnaryExpression(UnaryExpressionType.Not, In(ast));
				case ExpressionEvaluatorParser.LIKE:
					return Compare(StringCompareExpressionType.Like, ast);
				case ExpressionEvaluatorParser.NOT_LIKE:
					return new UnaryExpression(UnaryExpressionType.Not, Compare(StringCompareExpressionType.Like, ast));
				case ExpressionEvaluatorParser.REGEX:
					return Compare(StringCompareExpressionType.Regex, ast);
				case ExpressionEvaluatorParser.NOT_REGEX:
					return new UnaryExpression(UnaryExpressionType.Not, Compare(StringCompareExpressionType.Regex, ast));
				case ExpressionEvaluatorParser.CONTAINS:
					return Compare(StringCompareExpressionType.Contains, ast);
				case ExpressionEvaluatorParser.NOT_CONTAINS:
					return new UnaryExpression(UnaryExpressionType.Not, Compare(StringCompareExpressionType.Contains, ast));
				case ExpressionEvaluatorParser.IS_NULL:
					// A missing value reads as null or empty text, which only an empty match accepts.
					return new StringCompareExpression(StringCompareExpressionType.Regex, Child(ast, 0), "^$");
				case ExpressionEvaluatorParser.NOT_NULL:
					return new UnaryExpression(UnaryExpressionType.Not, new StringCompareExpression(StringCompareExpressionType.Regex, Child(ast, 0), "^$"));
				case ExpressionEvaluatorParser.TABLE:
					return Table(ast);
				case ExpressionEvaluatorParser.IDENT:
					return new Function(ast.Text, Enumerable.Range(0, ast.ChildCount).Select(i => Child(ast, i)).ToArray());
				case ExpressionEvaluatorParser.HL7PATH:
					return new HL7PathExpression(ast.Text);
				case ExpressionEvaluatorParser.INTEGER:
					return new Value(ast.Text, ValueType.Integer);
				case ExpressionEvaluatorParser.FLOAT:
					return new Value(ast.Text, ValueType.Float);
				case ExpressionEvaluatorParser.DATETIME:
					return new Value(ast.Text, ValueType.DateTime);
				case ExpressionEvaluatorParser.BOOLEAN:
					// ALWAYS and NEVER are the boolean literals the conditions default to.
					var text = ast.Text.ToUpperInvariant();
					return new Value((text == "TRUE" || text == "ALWAYS") ? bool.TrueString : bool.FalseString, ValueType.Boolean);
				case ExpressionEvaluatorParser.STRING:
					return new Value(Unquote(ast.Text), ValueType.String);
				case ExpressionEvaluatorParser.NULL:
					return new Value(null, ValueType.String);
				default:
					throw new EvaluationException(string.Format("Unexpected '{0}' at line {1}, position {2}.", ast.Text, ast.Line, ast.CharPositionInLine));
			}
		}

		private static LogicalExpression Child(ITree ast, int index)
		{
			if (index >= ast.ChildCount)
				throw new EvaluationException(string.Format("'{0}' at line {1}, position {2} is missing an operand.", ast.Text, ast.Line, ast.CharPositionInLine));
			return Create((CommonTree)ast.GetChild(index));
		}

		private static BinaryExpression Binary(BinaryExpressionType type, ITree ast)
		{
			return new BinaryExpression(type, Child(ast, 0), Child(ast, 1));
		}

		private static StringCompareExpression Compare(StringCompareExpressionType type, ITree ast)
		{
			return new StringCompareExpression(type, Child(ast, 0), Unquote(ast.GetChild(1).Text));
		}

		/// <summary>x IN ('a','b') and IN(x,'a','b'): the first child is the value, the rest the list.</summary>
		private static InExpression In(ITree ast)
		{
			var expression = new InExpression(Child(ast, 0));
			for (int i = 1; i < ast.ChildCount; i++)
			{
				var item = ast.GetChild(i);
				expression.Add(item.Type == ExpressionEvaluatorParser.STRING ? Unquote(item.Text) : item.Text);
			}
			return expression;
		}

		/// <summary>TABLE(x, 'in'->'out', ?->'default'): each '->' holds the key (or '?') and the value.</summary>
		private static MapExpression Table(ITree ast)
		{
			var expression = new MapExpression(Child(ast, 0));
			for (int i = 1; i < ast.ChildCount; i++)
			{
				var row = ast.GetChild(i);
				var key = row.GetChild(0);
				var value = Unquote(row.GetChild(1).Text);
				if (key.Type == ExpressionEvaluatorParser.CONDITION)
					expression.DefaultValue = value;
				else
					expression.Add(Unquote(key.Text), value);
			}
			return expression;
		}

		/// <summary>Strips the quotes of a string literal and resolves its backslash escapes.</summary>
		private static string Unquote(string text)
		{
			if (text == null || text.Length < 2 || text[0] != '\'' || text[text.Length - 1] != '\'')
				return text;
			var result = new StringBuilder(text.Length);
			for (int i = 1; i < text.Length - 1; i++)
			{
				var c = text[i];
				if (c == '\\' && i + 1 < text.Length - 1)
				{
					c = text[++i];
					switch (c)
					{
						case 'n': c = '\n'; break;
						case 'r': c = '\r'; break;
						case 't': c = '\t'; break;
					}
				}
				result.Append(c);
			}
			return result.ToString();
		}
	}
}
