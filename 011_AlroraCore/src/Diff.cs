/*
 * One diff fragment: an operation with either inserted or deleted text, or an offset and length
 * for equal runs.
 */
using System;
using System.Windows;

namespace Alrora.Core
{
	public class Diff
	{
		public Operation operation;
		public string text;
		public int offset;
		public int length;
	
		/// <summary>
		/// Trailing whitespace is trimmed for display; equality uses the untrimmed field.
		/// </summary>
		public string Text { get { return text.TrimEnd(); } }
		public Operation Operation { get { return operation; } }

		// Constructor for inserts and deletes 
		public Diff(Operation operation, string text)
		{
			this.operation = operation;
			this.text = text;
		}

		// Constructor for Equals
		public Diff(Operation operation, int offset, int length)
		{
			this.operation = operation;
			this.offset = offset;
			this.length = length;
		}
	
		public override string ToString() { string prettyText = text.Replace('\n', '¶'); return "Diff(" + operation + ",\"" + prettyText + "\")"; }
		public override bool Equals(Object obj)
		{
			// If parameter is null return false.
			if(obj == null)
			{
				return false;
			}

			Diff diff = obj as Diff;
			if((Object)diff == null)
			{
				return false;
			}

			// Offset and length take no part in equality, so two equal-run diffs with the same
			// operation and null text compare equal.
			return (diff.operation == operation) && (diff.text == text);
		}
		public bool Equals(Diff obj) { if(obj == null) { return false; } return (obj.operation == operation) && (obj.text == text); }
		/// <summary>
		/// Agrees with Equals by hashing only text and operation, with null text contributing 0.
		/// </summary>
		public override int GetHashCode(){ return (text == null ? 0 : text.GetHashCode()) ^ operation.GetHashCode(); }
	}
}
