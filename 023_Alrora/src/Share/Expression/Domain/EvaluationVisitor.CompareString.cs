namespace Alrora.Share.Expression.Domain
{
 using System;
 using System.Globalization;

 public partial class EvaluationVisitor
 {
  /// <summary>
  /// Compares a value with an operand: as numbers when both read as numbers, otherwise as text
  /// ignoring case. A null operand compares as empty text.
  /// </summary>
  private int CompareString(string left, object right)
  {
   var rightText = right == null ? string.Empty : Convert.ToString(right, CultureInfo.InvariantCulture);
   decimal leftNumber, rightNumber;
   if (decimal.TryParse(left, NumberStyles.Number, CultureInfo.InvariantCulture, out leftNumber)
       && decimal.TryParse(rightText, NumberStyles.Number, CultureInfo.InvariantCulture, out rightNumber))
    return leftNumber.CompareTo(rightNumber);
   return string.Compare(left, rightText, StringComparison.OrdinalIgnoreCase);
  }
 }
}
