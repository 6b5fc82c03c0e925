namespace Alrora.Share.Expression.Domain
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Registry of built-in function names with the argument counts each accepts. Every node is
	/// checked against it when constructed, so a built tree never holds an unknown name or a wrong
	/// argument count.
	/// </summary>
	public class Function : LogicalExpression
	{
		private readonly static Dictionary<string, ArityRange> Functions;

		static Function()
		{
			// Names match case-insensitively under the invariant culture, so "len" resolves to
			// LEN. Add throws on a duplicate, and that includes names differing only in case,
			// which would fail type initialisation. These are the functions EvaluationVisitor
			// evaluates, with the argument counts it reads.
			Dictionary<string, ArityRange> functions = new Dictionary<string, ArityRange>(StringComparer.InvariantCultureIgnoreCase);
			foreach (var name in new[] { "ABS", "ACOS", "ASIN", "ATAN", "CEILING", "COS", "EXP", "FLOOR", "LOG10", "SIGN", "SIN", "SQRT", "TAN", "LEN", "GETBYNAME", "HL7ESCAPE", "HL7UNESCAPE" })
				functions.Add(name, new ArityRange(1, 1));
			foreach (var name in new[] { "IEEEREMAINDER", "LOG", "POW", "ROUND", "MAX", "MIN", "INDEXOF", "AFTER", "BEFORE", "KEEP" })
				functions.Add(name, new ArityRange(2, 2));
			foreach (var name in new[] { "IIF", "SPLIT", "SUBSTR", "REPLACE" })
				functions.Add(name, new ArityRange(3, 3));
			functions.Add("TRIM", new ArityRange(1, 2));
			functions.Add("LTRIM", new ArityRange(1, 2));
			functions.Add("RTRIM", new ArityRange(1, 2));
			functions.Add("NOW", new ArityRange(0, 1));
			// int.MaxValue as the maximum means there is no upper limit.
			functions.Add("REMOVE", new ArityRange(2, int.MaxValue));
			functions.Add("COALESCE", new ArityRange(1, int.MaxValue));
			functions.Add("SETMSH", new ArityRange(1, int.MaxValue));
			functions.Add("EXISTS", new ArityRange(2, int.MaxValue));
			Functions = functions;
		}
		
		public Function(string identifier, LogicalExpression[] expressions)
		{
			this.Identifier = identifier;
			this.Expressions = expressions;

			ArityRange functionDefinition;
			// A null identifier makes TryGetValue throw ArgumentNullException before the name
			// lookup.
			if (Functions.TryGetValue(identifier, out functionDefinition) == false)
			{
				throw new ArgumentException(string.Format("Function {0} does not exists", identifier));
			}
			// A null expressions array throws NullReferenceException here.
			if (expressions.Length < functionDefinition.MinArgs || expressions.Length > functionDefinition.MaxArgs)
			{
				// The message depends on the range. REMOVE with 1 argument gives "requires at least
				// 2 parameter". TRIM with 3 gives "between 1 and 2".
				if(functionDefinition.MaxArgs == int.MaxValue)
				{
					throw new ArgumentException(string.Format("Function {0} requires at least {1} parameter.", identifier, functionDefinition.MinArgs));
				}
				if (functionDefinition.MinArgs == functionDefinition.MaxArgs)
				{
					throw new ArgumentException(string.Format("Function {0} requires {1} parameter.", identifier, functionDefinition.MinArgs));
				}
				throw new ArgumentException(string.Format("Function {0} requires between {1} and {2} parameters.", identifier, functionDefinition.MinArgs, functionDefinition.MaxArgs));
			}
		}

		public string Identifier { get; set; }
		public LogicalExpression[] Expressions { get; set; }

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		/// <summary>
		/// Inclusive bounds on the argument count. MaxArgs of int.MaxValue marks an open-ended
		/// function.
		/// </summary>
		private class ArityRange
		{
			public ArityRange(int minParameterCount, int maxParameterCount)
			{
				this.MinArgs = minParameterCount;
				this.MaxArgs = maxParameterCount;
			}
	
			public int MinArgs { get; private set; }
			public int MaxArgs { get; private set; }
		}
	}
}
