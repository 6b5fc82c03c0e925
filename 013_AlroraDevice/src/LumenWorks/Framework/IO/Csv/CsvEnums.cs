/*
 * Option sets for CSV missing fields, parse errors and trimming.
 */
using System;

namespace LumenWorks.Framework.IO.Csv
{
	public enum MissingFieldAction
	{
		ParseError = 0,
		ReplaceByEmpty = 1,
		ReplaceByNull = 2,
	}

	public enum ParseErrorAction
	{
		RaiseEvent = 0,
		AdvanceToNextLine = 1,
		ThrowException = 2,
	}

	/// <summary>
	/// All equals UnquotedOnly | QuotedOnly (1 | 2 = 3).
	/// </summary>
	[Flags]
	public enum ValueTrimmingOptions
	{
		None = 0,
		UnquotedOnly = 1,
		QuotedOnly = 2,
		All = 3,
	}
}
