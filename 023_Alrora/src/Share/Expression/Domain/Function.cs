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
			// Names match case-insensitively under the invariant culture, so "startswith" resolves
			// to StartsWith. Add throws on a duplicate, and that includes names differing only in
			// case, which would fail type initialisation.
			Dictionary<string, ArityRange> functions = new Dictionary<string, ArityRange>(StringComparer.InvariantCultureIgnoreCase);
			functions.Add("StartsWith", new ArityRange(1, 1));
			functions.Add("EndsWith", new ArityRange(1, 1));
			functions.Add("Left", new ArityRange(1, 1));
			functions.Add("Right", new ArityRange(1, 1));
			functions.Add("ToInt", new ArityRange(1, 1));
			functions.Add("ToLower", new ArityRange(1, 1));
			functions.Add("ToString", new ArityRange(1, 1));
			functions.Add("ToUpper", new ArityRange(1, 1));
			functions.Add("Insert", new ArityRange(2, 2));
			functions.Add("Replace", new ArityRange(2, 2));
			functions.Add("Substring", new ArityRange(1, 1));
			functions.Add("Concat", new ArityRange(2, 2));
			functions.Add("IndexOf", new ArityRange(2, 2));
			functions.Add("Now", new ArityRange(1, 1));
			functions.Add("Today", new ArityRange(1, 1));
			functions.Add("AddDays", new ArityRange(1, 1));
			functions.Add("AddMonths", new ArityRange(1, 1));
			functions.Add("AddYears", new ArityRange(2, 2));
			functions.Add("Day", new ArityRange(2, 2));
			functions.Add("DayOfWeek", new ArityRange(3, 3));
			functions.Add("DayOfYear", new ArityRange(1, 2));
			functions.Add("Hour", new ArityRange(1, 2));
			functions.Add("Minute", new ArityRange(1, 2));
			functions.Add("Month", new ArityRange(1, 1));
			functions.Add("ChangeTimeZone", new ArityRange(2, 2));
			functions.Add("Randomize", new ArityRange(2, 2));
			functions.Add("Round", new ArityRange(2, 2));
			functions.Add("ValueAndUnit", new ArityRange(3, 3));
			functions.Add("Set", new ArityRange(3, 3));
			functions.Add("Get", new ArityRange(3, 3));
			// int.MaxValue as the maximum means there is no upper limit.
			functions.Add("Clear", new ArityRange(2, int.MaxValue));
			functions.Add("SetString", new ArityRange(1, int.MaxValue));
			functions.Add("SetInt", new ArityRange(2, 2));
			functions.Add("SetLong", new ArityRange(0, 1));
			functions.Add("GetString", new ArityRange(1, int.MaxValue));
			functions.Add("GetInt", new ArityRange(1, 1));
			functions.Add("GetLong", new ArityRange(1, 1));
			functions.Add("Concat2", new ArityRange(1, 1));
			functions.Add("Concat3", new ArityRange(2, int.MaxValue));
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
				// The message depends on the range. Clear with 1 argument gives "requires at least
				// 2 parameter". DayOfYear with 3 gives "between 1 and 2".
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
