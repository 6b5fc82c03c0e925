/*
 * Evaluates a parsed expression tree by double dispatch: each node's Accept calls back into the
 * matching Visit overload here, which evaluates its children first and then leaves its own value
 * in the shared _result field for the caller to read. Values stay untyped objects and are coerced
 * with Convert at each operator, so strings, decimals, doubles, ints and booleans mix freely.
 * Named parameters come from the Parameters table or the EvaluateParameter event, and functions go
 * first to the EvaluateFunction event, then to a built-in set. HL7 paths and HL7 functions read
 * the message through HL7PathResolver.
 */
namespace Alrora.Share.Expression.Domain
{
 using System;
 using System.Data;
 using System.Linq;
 using System.Collections;
 using System.Collections.Generic;
 using System.Security;
 using Alrora.Core;
 using Alrora.Core.HL7;
 using System.Text;
 using Alrora.Share;

 /// <summary>
 /// Visitor for evaluate expression.
 /// </summary>
 public partial class EvaluationVisitor : LogicalExpressionVisitor
 {
  /// <summary>
  /// number format info.
  /// </summary>
  private readonly System.Globalization.NumberFormatInfo _usNumberFormat;

  /// <summary>
  /// init evaluate visitor.
  /// </summary>
  public EvaluationVisitor()
  {
   // Float literals are parsed with this format rather than the thread's culture, so the decimal
   // separator comes only from the resource setting while integer and date literals still use the
   // current culture.
   this._usNumberFormat = new System.Globalization.NumberFormatInfo();
   this._usNumberFormat.NumberDecimalSeparator = Alrora.Share.Properties.Resources.Evaluation_Decimal_Separator;
  }

  /// <summary>
  /// <see cref="Alrora.Core.HL7.IPathResolver"/>
  /// </summary>
  private Alrora.Core.HL7.IPathResolver _hl7pr;

  /// <summary>
  /// result of evaluation.
  /// </summary>
  protected object _result;

  /// <summary>
  /// Handler chain for custom functions; Visit(Function) consults it before any built-in, and
  /// Visit(Parameter) lends it to nested evaluators.
  /// </summary>
  private EvaluateFunctionHandler _EvaluateFunction;

  /// <summary>
  /// Handler chain asked for parameter values that are missing from the Parameters table.
  /// </summary>
  private EvaluateParameterHandler _EvaluateParameter;

  /// <summary>
  /// parameter of evaluation.
  /// </summary>
  private System.Collections.Hashtable _parameters = new System.Collections.Hashtable();

  /// <summary>
  /// Source of HL7 field values for path expressions; GetMessage also unwraps it to reach the whole
  /// message for the HL7 functions.
  /// </summary>
  public Alrora.Core.HL7.IPathResolver HL7PathResolver
  {
   get { return this._hl7pr; }
   set { this._hl7pr = value; }
  }

  /// <summary>
  /// get result of evaluation.
  /// </summary>
  public object Result
  {
   get { return _result; }
  }

  /// <summary>
  /// get or set parameters of evaluation.
  /// </summary>
  public System.Collections.Hashtable Parameters
  {
   // The table is read by reference on every parameter visit and is also handed to nested
   // ExpressionEvaluator parameters, so they see the same entries.
   get { return _parameters; }
   set { _parameters = value; }
  }

  /// <summary>
  /// evalute an expression.
  /// </summary>
  private object EvaluateExpression(LogicalExpression expression)
  {
   // Every Visit overload writes its value into _result, so reading it straight after Accept
   // yields this subtree's value; one instance can therefore run only one evaluation at a time.
   expression.Accept(this);
   return _result;
  }

  public
   override void Visit(LogicalExpression expression)
  {
   // Reached only when a node type has no overload of its own here, so each concrete node type
   // needs a dedicated Visit.
   throw new System.Exception(Alrora.Share.Properties.Resources.Evaluation_Write_Derive);
  }

  public
   override void Visit(AndExpression expression)
  {
   // Short-circuit: when the left side converts to false, the right side is never evaluated.
   expression.LeftExpression.Accept(this);
   if (!Convert.ToBoolean(_result))
   {
    _result = false;
    return;
   }

   expression.RightExpression.Accept(this);
   // The right value is converted as well, so the result is always a bool; for example a string
   // "True" becomes true.
   _result = Convert.ToBoolean(_result);

  }

  public
   override void Visit(OrExpression expression)
  {
   // Short-circuit mirror of And: a true left side skips the right side entirely.
   expression.LeftExpression.Accept(this);
   if (Convert.ToBoolean(_result))
   {
    _result = true;
    return;
   }
   expression.RightExpression.Accept(this);
   _result = Convert.ToBoolean(_result);
  }

  public
   override void Visit(BinaryExpression expression)
  {
   // Both operands are evaluated before the operator is inspected, so none of the binary operators
   // short-circuits.
   expression.LeftExpression.Accept(this);
   object left = _result;
   expression.RightExpression.Accept(this);
   object right = _result;
   switch (expression.Type)
   {
    case BinaryExpressionType.NullCoalesce: {
      // Works on string forms: null and "" both count as empty, and the result is always a string,
      // e.g. null combined with 5 yields "5".
      var val = Convert.ToString(left);
      _result = string.IsNullOrEmpty(val) ? Convert.ToString(right) : val;
     }
     break;
    case BinaryExpressionType.Div:
     // Arithmetic runs in decimal, so 1 / 3 gives a decimal and a zero divisor throws rather than
     // producing infinity.
     _result = Convert.ToDecimal(left) / Convert.ToDecimal(right);
     break;
    case BinaryExpressionType.Equal:
     // Comparisons pass the left operand's string form together with the raw right value to
     // CompareString and test only the sign of its result.
     _result = CompareString(Convert.ToString(left), right) == 0;
     break;
    case BinaryExpressionType.Greater:
     _result = CompareString(Convert.ToString(left), right) > 0;
     break;
    case BinaryExpressionType.GreaterOrEqual:
     _result = CompareString(Convert.ToString(left), right) >= 0;
     break;
    case BinaryExpressionType.Lesser:
     _result = CompareString(Convert.ToString(left), right) < 0;
     break;
    case BinaryExpressionType.LesserOrEqual:
     _result = CompareString(Convert.ToString(left), right) <= 0;
     break;
    case BinaryExpressionType.Minus:
     _result = Convert.ToDecimal(left) - Convert.ToDecimal(right);
     break;
    case BinaryExpressionType.Modulo:
     _result = Convert.ToDecimal(left) % Convert.ToDecimal(right);
     break;
    case BinaryExpressionType.NotEqual:
     _result = CompareString(Convert.ToString(left), right) != 0;
     break;
    // Concatenation when the left value is a string: "a" + 1 gives "a1", and a null right side
    // adds nothing; the break inside the block leaves the whole switch.
    case BinaryExpressionType.Plus: {
      var lStr = left as string;
      if (lStr != null) {
       var rStr = right != null ? right.ToString() : string.Empty;
       _result = lStr + rStr;
       break;
      }
     }

     // Left is not a string here; a non-string right means numeric addition (1 + 2 gives 3 as
     // decimal), while a string right concatenates, so 1 + "a" gives "1a".
     if ((right as string) == null) {
      _result = Convert.ToDecimal(left) + Convert.ToDecimal(right);
     } else {
      string leftStr;
      if (left == null)
       leftStr = string.Empty;
      else
       leftStr = left.ToString();

      string rightStr = (string)right;
      _result = leftStr + rightStr;
     }
     break;
    case BinaryExpressionType.Times:
     _result = Convert.ToDecimal(left) * Convert.ToDecimal(right);
     break;
    case BinaryExpressionType.Pow:
     // Unlike the other arithmetic operators, power runs in double and returns a double.
     _result = Math.Pow(Convert.ToDouble(left), Convert.ToDouble(right));
     break;
    case BinaryExpressionType.In:
     break;
   }
  }

  public
   override void Visit(UnaryExpression expression)
  {
   expression.Expression.Accept(this);
   switch (expression.Type)
   {
    case UnaryExpressionType.Not:
     // Any value Convert.ToBoolean accepts can be negated, including the strings "true" and
     // "false".
     _result = !Convert.ToBoolean(_result);
     break;
    case UnaryExpressionType.Negate:
     // Negation goes through decimal, so an int operand comes back as a decimal.
     _result = -Convert.ToDecimal(_result);
     break;
   }
  }

  public
   override void Visit(Value expression)
  {
   switch (expression.Type)
   {
    case ValueType.Boolean:
     _result = bool.Parse(expression.Text);
     break;
    case ValueType.DateTime:
     // Drops the first and last characters of the literal text, the delimiters around the date,
     // before parsing with the current culture.
     _result = DateTime.Parse(expression.Text.Substring(1, expression.Text.Length - 2));
     break;
    case ValueType.Float:
     _result = decimal.Parse(expression.Text, _usNumberFormat);
     break;
    case ValueType.Integer:
     // Integer literals become int, not decimal, which is why AFTER and BEFORE can check for an
     // int second argument.
     _result = int.Parse(expression.Text);
     break;
    case ValueType.String:
     _result = expression.Text;
     break;
   }
  }

  public override void Visit(HL7PathExpression expression)
  {
   Alrora.Core.HL7.IPathResolver resolver = this.HL7PathResolver;
   // Path expressions cannot be evaluated without a resolver; set HL7PathResolver before
   // evaluating any expression that contains one.
   if (resolver == null)
    throw new System.Exception("Unable to evaluate, no HL7 path resolver defined");

   string val;
   // The value is whatever TryGet writes to val; its boolean return is not consulted, so a path it
   // cannot resolve yields that output value.
   this.HL7PathResolver.TryGet(expression.HL7Path, out val);
   _result = val;
  }

  public
   override void Visit(ConditionExpression expression)
  {
   expression.LogicalExpression.Accept(this);
   // Only a real bool selects a branch; a string such as "true" or a number is rejected, and only
   // the chosen branch is evaluated.
   if (_result is bool)
   {
    if ((bool)_result)
     expression.TrueReturn.Accept(this);
    else
     expression.FalseReturn.Accept(this);
    return;
   }
   throw new EvaluateException(String.Format(Alrora.Share.Properties.Resources.Evaluation_Condition_Bool, _result == null ? "null" : _result.GetType().Name));
  }

  public
   override void Visit(MapExpression expression)
  {
   expression.LogicalExpression.Accept(this);
   // The inner value must already be a string; no conversion is tried, so a number raises
   // EvaluateException naming its type.
   if (_result is string)
    _result = expression.Evaluate((string)_result);
   else
    throw new EvaluateException(String.Format(Alrora.Share.Properties.Resources.Evaluation_Map_String, _result == null ? "null" : _result.GetType().Name));
  }

  public override void Visit(InExpression expression)
  {
   expression.LogicalExpression.Accept(this);
   // Same string requirement as Map; the node's own IsMatch produces the result.
   if (_result is string)
    _result = expression.IsMatch((string)_result);
   else
    throw new EvaluateException(String.Format(Alrora.Share.Properties.Resources.Evaluation_In_String, _result == null ? "null" : _result.GetType().Name));
  }

  public override void Visit(StringCompareExpression expression)
  {
   expression.LeftExpression.Accept(this);
   // Null becomes the empty string and any other value its ToString form, so unlike In and Map
   // this never rejects a type.
   var str = _result == null ? string.Empty : _result.ToString();
   _result = expression.IsMatch(str);
  }

  public override void Visit(Function function)
  {
   // Every argument is evaluated once up front so an EvaluateFunction handler receives ready
   // values.
   object[] parameters = new object[function.Expressions.Length];
   for (int i = 0; i < parameters.Length; i++)
    parameters[i] = EvaluateExpression(function.Expressions[i]);

   FunctionArgs args = new FunctionArgs() { Parameters = parameters };
   OnFunction(function.Identifier, args);
   // A non-null handler result overrides any built-in of the same name; the built-ins below
   // evaluate their argument expressions again instead of reusing the parameters array.
   if (args.Result != null)
   {
    this._result = args.Result;
    return;
   }

   // Names match without regard to case, e.g. "abs" and "Abs" both reach ABS.
   switch (function.Identifier.ToUpper())
   {
    case "ABS":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_ABS);
     // ABS keeps decimal precision, while most other math functions here convert to and return
     // double.
     _result = Math.Abs(Convert.ToDecimal(EvaluateExpression(function.Expressions[0])));
     break;
    case "ACOS":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_ACOS);
     _result = Math.Acos(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "ASIN":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_ASIN);
     _result = Math.Asin(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "ATAN":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_ATAN);
     _result = Math.Atan(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "CEILING":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_CEILING);
     _result = Math.Ceiling(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "COS":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_COS);
     _result = Math.Cos(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "EXP":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_EXP);
     _result = Math.Exp(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "FLOOR":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FLOOR);
     _result = Math.Floor(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "IEEEREMAINDER":
     if (function.Expressions.Length != 2)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_IEEERemainder);
     _result = Math.IEEERemainder(Convert.ToDouble(EvaluateExpression(function.Expressions[0])),
                                  Convert.ToDouble(EvaluateExpression(function.Expressions[1])));
     break;
    case "LOG":
     if (function.Expressions.Length != 2)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_Log);
     _result = Math.Log(Convert.ToDouble(EvaluateExpression(function.Expressions[0])),
                        Convert.ToDouble(EvaluateExpression(function.Expressions[1])));
     break;
    case "LOG10":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_Log10);
     _result = Math.Log10(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "POW":
     if (function.Expressions.Length != 2)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_POW);
     _result = Math.Pow(Convert.ToDouble(EvaluateExpression(function.Expressions[0])),
                        Convert.ToDouble(EvaluateExpression(function.Expressions[1])));
     break;
    case "ROUND":
     if (function.Expressions.Length != 2)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_Round);
     _result = Math.Round(Convert.ToDouble(EvaluateExpression(function.Expressions[0])),
                          Convert.ToInt16(EvaluateExpression(function.Expressions[1])));
     break;
    case "SIGN":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SIGN);
     _result = Math.Sign(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "SIN":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SIN);
     _result = Math.Sin(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "SQRT":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SQRT);
     _result = Math.Sqrt(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "TAN":
     if (function.Expressions.Length != 1)
      throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_TAN);
     _result = Math.Tan(Convert.ToDouble(EvaluateExpression(function.Expressions[0])));
     break;
    case "MAX": {
      if (function.Expressions.Length != 2)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_MAX);
      decimal left = Convert.ToDecimal(EvaluateExpression(function.Expressions[0]));
      decimal right = Convert.ToDecimal(EvaluateExpression(function.Expressions[1]));
      // MAX and MIN compare as decimal, so a mix of int and string numbers such as 3 and "7"
      // compares numerically.
      _result = Math.Max(left, right);
      break;
     }
    case "MIN": {
      if (function.Expressions.Length != 2)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_MIN);
      decimal left = Convert.ToDecimal(EvaluateExpression(function.Expressions[0]));
      decimal right = Convert.ToDecimal(EvaluateExpression(function.Expressions[1]));
      _result = Math.Min(left, right);
      break;
     }
    case "IIF": {
      if (function.Expressions.Length != 3)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_IIF);
      // Both branch expressions are evaluated before the choice, unlike ConditionExpression, which
      // evaluates only the taken branch.
      var condition = Convert.ToBoolean(EvaluateExpression(function.Expressions[0]));
      var trueValue = EvaluateExpression(function.Expressions[1]);
      var falseValue = EvaluateExpression(function.Expressions[2]);
      _result = condition ? trueValue : falseValue;
      break;
     }
    case "TRIM":
     // TRIM, LTRIM and RTRIM share one helper, which picks the trim direction from the identifier
     // again.
     _result = Trim(function);
     break;
    case "LTRIM":
     _result = Trim(function);
     break;
    case "RTRIM":
     _result = Trim(function);
     break;
    case "LEN":
     {
      if (function.Expressions.Length != 1)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_LEN);
      // The argument must already be a string; an int such as 5 is not converted and throws.
      var s = EvaluateExpression(function.Expressions[0]) as string;
      if (s == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier);
      _result = s.Length;
     }
     break;
    case "INDEXOF":
     {
      if (function.Expressions.Length != 2)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_INDEXOF);
      var s = EvaluateExpression(function.Expressions[0]) as string;
      if (s == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier);
      var indexWhat = EvaluateExpression(function.Expressions[1]) as string;
      if (indexWhat == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SecondParam, function.Identifier);
      // Ordinal search, returning -1 when the text is absent.
      _result = s.IndexOf(indexWhat, StringComparison.Ordinal);
     }
     break;
    case "AFTER":
     {
      if (function.Expressions.Length != 2)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_AFTER);
      // The value is taken from _result after the call, which holds the same value
      // EvaluateExpression returns.
      EvaluateExpression(function.Expressions[0]);
      var s = _result as string;
      if (s == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier);
      _result = EvaluateExpression(function.Expressions[1]);
      var afterWhat = _result as string;
      if (afterWhat != null)
      {
       // Uses the last occurrence: "a/b/c" after "/" finds index 3, pos becomes 4 and the result
       // is "c"; when absent, -1 + 1 = 0 is below the length 1 and the result is empty.
       var pos = s.LastIndexOf(afterWhat, StringComparison.Ordinal);
       pos += afterWhat.Length;
       _result = pos < afterWhat.Length ? String.Empty : s.Substring(pos, s.Length - pos);
      }
      else if (_result is int && (int)_result > 0)
      {
       // An int count keeps that many characters from the end, clamped to the string: "abcdef"
       // with 2 gives "ef", with 10 the whole string.
       int newLen = (int)_result;
       if (newLen > s.Length) newLen = s.Length;
       _result = s.Substring(s.Length - newLen, newLen);
      }
      else
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SecondParam, function.Identifier);
     }
     break;
    case "BEFORE":
     {
      if (function.Expressions.Length != 2)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_BEFORE);
      EvaluateExpression(function.Expressions[0]);
      var s = _result as string;
      if (s == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier);
      _result = EvaluateExpression(function.Expressions[1]);
      var beforeWhat = _result as string;
      if (beforeWhat != null)
       _result = s.IndexOf(beforeWhat, StringComparison.Ordinal) < 0 ? string.Empty : s.Substring(0, s.IndexOf(beforeWhat, StringComparison.Ordinal));
      else if (_result is int && (int)_result > 0)
      {
       int newLen = (int)_result;
       if (newLen > s.Length) newLen = s.Length;
       // An int count keeps that many leading characters, clamped: "abcdef" with 2 gives "ab".
       _result = s.Substring(0, newLen);
      }
      else
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SecondParam, function.Identifier);
     }
     break;
    case "SPLIT":
     {
      if (function.Expressions.Length != 3)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SPLIT);
      var s = EvaluateExpression(function.Expressions[0]) as string;
      if (s == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier);

      string[] sa = null;
      int pos = 0;
      // For an empty input the separator and index arguments are never evaluated and the result is
      // an empty string.
      if (s.Length > 0)
      {
       var splitChars = EvaluateExpression(function.Expressions[1]) as string;
       if (string.IsNullOrEmpty(splitChars))
        throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SecondParam, function.Identifier);

       var posstr = EvaluateExpression(function.Expressions[2]);
       try
       {
        // A negative index throws inside the try, so the catch replaces that exception with the
        // secondary third-parameter message.
        pos = Convert.ToInt32(posstr);
        if (pos < 0)
         throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_ThirdParam, function.Identifier);
       }
       catch
       {
        throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_ThirdParamSecondary, function.Identifier);
       }
       // Each character of the separator string is its own delimiter: "a,b;c" split on ",;" at 2
       // gives "c", and an index past the last piece gives an empty string.
       sa = s.Split(splitChars.ToCharArray());
      }

      if (sa != null && sa.Length > pos)
       _result = sa[pos];
      else
       _result = String.Empty;
     }
     break;
    case "SUBSTR":
     {
      if (function.Expressions.Length != 3)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SUBSTR);
      var s = EvaluateExpression(function.Expressions[0]) as string;
      if (s == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier);
      var startstr = EvaluateExpression(function.Expressions[1]);
      int start;
      try
      {
       start = Convert.ToInt32(startstr);
      }
      catch
      {
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SecondParam, function.Identifier);
      }
      var lenstr = EvaluateExpression(function.Expressions[2]);
      int len;
      try
      {
       len = Convert.ToInt32(lenstr);
      }
      catch
      {
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_ThirdParam, function.Identifier);
      }
      // A negative start or length returns the input unchanged instead of failing.
      if (start < 0 || len < 0)
      {
       _result = s;
      }
      else
      {
       // Start and length are clamped to the string: "hello" from 3 for 10 gives s1 = 3, l1 =
       // min(10, 2) = 2, so "lo"; a start of 9 clamps to 5 and yields "".
       var s1 = Math.Min(start, s.Length);
       var l1 = Math.Min(len, s.Length - s1);
       _result = s.Substring(s1, l1);
      }
     }
     break;
    case "REPLACE":
     {
      if (function.Expressions.Length != 3)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_REPLACE);
      var s = EvaluateExpression(function.Expressions[0]) as string;
      if (s == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier);
      var sstr = EvaluateExpression(function.Expressions[1]) as string;
      if (sstr == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SecondParam, function.Identifier);
      var dstr = EvaluateExpression(function.Expressions[2]) as string;
      if (dstr == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_ThirdParam, function.Identifier);
      // Replaces every occurrence; string.Replace throws when the search text is empty.
      _result = s.Replace(sstr, dstr);
     }
     break;
    case "REMOVE":
     {
      if (function.Expressions.Length < 2)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_REMOVE);
      var s1 = EvaluateExpression(function.Expressions[0]) as string;
      if (s1 == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier);
      var sbr = new StringBuilder(s1);
      // Removals run in argument order on the updated text: "aabb" minus "ab" gives "ab", then
      // minus "a" gives "b".
      for (int i = 1; i < function.Expressions.Length; i++)
      {
       var sstr = EvaluateExpression(function.Expressions[i]) as string;
       if (sstr == null)
        throw new ArgumentException(string.Format(Alrora.Share.Properties.Resources.Evaluation_Function_ParamNr, i), function.Identifier);
       sbr.Replace(sstr, "");
      }
      _result = sbr.ToString();
     }
     break;
    case "COALESCE":
     {
      if (function.Expressions.Length < 1)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_COALESCE);
      // Arguments are evaluated lazily left to right and the first non-empty string form wins, so
      // later arguments are not evaluated and numbers come back as strings, e.g. null, "", 4 gives
      // "4".
      foreach (var expr in function.Expressions)
      {
       var val = Convert.ToString(EvaluateExpression(expr));
       if (!string.IsNullOrEmpty(val))
       {
        _result = val;
        return;
       }
      }
      _result = string.Empty;
     }
     break;
    case "KEEP":
     {
      if (function.Expressions.Length != 2)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_KEEP);
      // Only a non-empty string first argument is filtered; an empty string stays empty and a
      // non-string leaves the result null, and the second argument is then never evaluated.
      function.Expressions[0].Accept(this);
      var sstr = _result as string;
      if (!string.IsNullOrEmpty(sstr))
      {
       function.Expressions[1].Accept(this);
       var kstr = _result as string;
       if (string.IsNullOrEmpty(kstr))
        throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_KEEPsecond);
       var sbr = new StringBuilder(sstr.Length);
       foreach (var c in sstr)
       {
        // Keeps characters of the first string that appear anywhere in the second, in their
        // original order: "a1b2" with "0123456789" gives "12".
        if (kstr.Any(ch => ch == c))
         sbr.Append(c);
       }
       if (sbr.Length != sstr.Length)
        sstr = sbr.ToString();
      }
      _result = sstr;
     }
     break;
    case "NOW":
     {
      if (function.Expressions.Length > 1)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_NOW);
      string format = Alrora.Share.Properties.Resources.Evaluation_Common_DateTimeStdFormat;
      if (function.Expressions.Length == 1)
      {
       function.Expressions[0].Accept(this);
       format = _result as string;
       if (format == null)
        throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier);
      }
      // Formats the local current time, with the format argument optional and the resource format
      // used when it is omitted.
      _result = DateTime.Now.ToString(format);
     }
     break;
    case "SETMSH":
     {
      if (function.Expressions.Length < 1)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_SetMSH);
      var message = GetMessage();
      // Without a message behind the resolver, SETMSH ends here and the message is not touched.
      if (message == null)
       break;

      foreach (var expr in function.Expressions)
      {
       expr.Accept(this);
       var pathStr = _result == null ? string.Empty : _result.ToString();
       Alrora.Core.HL7.HL7Path path;
       if (!Alrora.Core.HL7.HL7Path.TryParse(pathStr, out path))
        throw new ArgumentException(string.Format(Alrora.Share.Properties.Resources.Evaluation_Function_SetMSH_Path, _result));
       // Each argument must parse as an HL7 path, and the segment part of each is appended to the
       // message's segments, one per argument in order.
       message.Segments.Append(path.Segment, false);
      }
      // SETMSH yields null, since it is used for its effect on the message.
      _result = null;
     }
     break;
    case "GETBYNAME":
     {
      if (function.Expressions.Length != 1)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_GETBYNAME);

      function.Expressions[0].Accept(this);
      var path = new HL7Path(_result as string);
      // The argument must name a whole segment, not a field or component inside one.
      if (!path.IsSegmentPath)
       throw new ArgumentException(string.Format(Alrora.Share.Properties.Resources.Evaluation_Function_GetByName_Path, _result));
      var message = GetMessage();
      string segStr = message == null ? string.Empty : message[path];
      // The segment text loses its final character, and a missing message or empty segment gives
      // an empty string.
      _result = segStr.Length > 0 ? segStr.Substring(0, segStr.Length - 1) : string.Empty;
     }
     break;
    case "HL7ESCAPE":
     {
      if (function.Expressions.Length != 1)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_HL7_ESCAPE);
      function.Expressions[0].Accept(this);
      var str = _result as string;
      // A null or empty input returns the argument value as evaluated, without looking up a
      // message.
      if (string.IsNullOrEmpty(str))
       break;

      var msg = GetMessage();
      // Escaping uses the encoding characters of the current message, so the output depends on the
      // message being evaluated.
      _result = msg.EncodingCharacters.EscapeValue(str);
     }
     break;
    case "HL7UNESCAPE":
     {
      if (function.Expressions.Length != 1)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_HL7_UNESCAPE);
      function.Expressions[0].Accept(this);
      var str = _result as string;
      if (string.IsNullOrEmpty(str))
       break;

      var msg = GetMessage();
      _result = msg.EncodingCharacters.UnescapeValue(str);
     }
     break;
    case "EXISTS":
     {
      if (function.Expressions.Length < 2)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_Exists);

      // The first argument is inspected as a syntax node, never evaluated, so it has to be written
      // as a literal HL7 path.
      var hl7Path = function.Expressions[0] as HL7PathExpression;
      if (hl7Path == null)
       throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Function_Exists_HL7Path, "EXISTS");

      for (int i = 1; i < function.Expressions.Length; i++)
      {
       function.Expressions[i].Accept(this);
       // Non-string candidates are skipped rather than rejected.
       var value = _result as string;
       if (value == null)
        continue;

       var message = GetMessage();
       var fieldNames = message.Find(hl7Path.HL7Path);
       // Exact ordinal match against every value the path finds; the first hit returns true and
       // later candidates are not evaluated.
       if (fieldNames.Any(f => string.CompareOrdinal(f.Value, value) == 0))
       {
        _result = true;
        return;
       }
      }
      _result = false;
     }
     break;
    default:
     throw new ArgumentException(string.Format(Alrora.Share.Properties.Resources.Evaluation_Function_NotFound, function.Identifier), function.Identifier);
   }

  }

  private Alrora.Core.HL7.HL7Message GetMessage()
  {
   // The resolver may be the message itself or an Alrora.Core.HL7PathResolver wrapping one;
   // anything else yields null.
   var message = this.HL7PathResolver as Alrora.Core.HL7.HL7Message;

   if (message == null)
   {
    var resolver = this.HL7PathResolver as Alrora.Core.HL7PathResolver;
    if (resolver != null)
     message = resolver.Resolver as Alrora.Core.HL7.HL7Message;
   }

   return message;
  }

  public event EvaluateFunctionHandler EvaluateFunction
  {
   add
   {
    // Lock-free subscription: the new delegate chain is built from a snapshot, and CompareExchange
    // stores it only if the field still holds that snapshot; otherwise the loop retries with the
    // value another thread stored.
    EvaluateFunctionHandler mEvaluateFunction = this._EvaluateFunction;
    EvaluateFunctionHandler initialValue;
    do
    {
     initialValue = mEvaluateFunction;
     EvaluateFunctionHandler newValue = (EvaluateFunctionHandler)Delegate.Combine(initialValue, value);
     mEvaluateFunction = System.Threading.Interlocked.CompareExchange(ref this._EvaluateFunction, newValue, initialValue);
    }
    while (mEvaluateFunction != initialValue);
   }
   remove
   {
    EvaluateFunctionHandler mEvaluateFunction = this._EvaluateFunction;
    EvaluateFunctionHandler initialValue;
    do
    {
     initialValue = mEvaluateFunction;
     // Same compare-and-retry loop as add, with Delegate.Remove taking the handler out of the
     // snapshot chain.
     EvaluateFunctionHandler newValue = (EvaluateFunctionHandler)Delegate.Remove(initialValue, value);
     mEvaluateFunction = System.Threading.Interlocked.CompareExchange(ref this._EvaluateFunction, newValue, initialValue);
    }
    while (mEvaluateFunction != initialValue);
   }
  }

  private string Trim(Function function)
  {
   // Accepts one or two arguments: the text, then an optional string whose characters are trimmed.
   if (function.Expressions.Length < 1 || function.Expressions.Length > 2)
    throw new ArgumentException(string.Format(Alrora.Share.Properties.Resources.Evaluation_Function_TRIM, function.Identifier));

   var s = EvaluateExpression(function.Expressions[0]) as string;
   if (s == null)
    throw new ArgumentException(string.Format(Alrora.Share.Properties.Resources.Evaluation_Function_FirstParam, function.Identifier), function.Identifier);

   // Left null when no second argument is given, so the trim calls strip white space.
   char[] tchars = null;
   if (function.Expressions.Length > 1)
   {
    var tstr = EvaluateExpression(function.Expressions[1]) as string;
    if (tstr == null)
     throw new ArgumentException(string.Format(Alrora.Share.Properties.Resources.Evaluation_Function_SecondParam, function.Identifier), function.Identifier);
    tchars = tstr.ToCharArray();
   }

   // Dispatches again on the identifier, since TRIM, LTRIM and RTRIM all arrive through this one
   // helper.
   switch (function.Identifier.ToUpper())
   {
    case "LTRIM":
     return s.TrimStart(tchars);
    case "RTRIM":
     return s.TrimEnd(tchars);
    case "TRIM":
     return s.Trim(tchars);
   }

   return s;
  }

  private void OnFunction(string functionName, FunctionArgs functionArgs)
  {
   // Every subscribed handler runs in subscription order against the same args, so a later handler
   // can overwrite the Result set by an earlier one.
   if (_EvaluateFunction != null)
    _EvaluateFunction(functionName, functionArgs);
  }
  
  public
   override void Visit(Parameter parameter)
  {
   // Table entries take precedence; the EvaluateParameter event is asked only for names that are
   // not keys in Parameters.
   if (_parameters.Contains(parameter.Name))
   {
    var expression = _parameters[parameter.Name] as ExpressionEvaluator;
    if (expression != null)
    {
     // A nested evaluator stored as a parameter shares this visitor's parameter table and is
     // evaluated against the same resolver, so parameters can be defined by other expressions.
     expression.Parameters = _parameters;
     expression.EvaluateFunction += _EvaluateFunction;
     // Handlers are lent to the nested evaluator only for this call; the finally block
     // unsubscribes them even when evaluation throws, so it keeps no references to them
     // afterwards.
     expression.EvaluateParameter += _EvaluateParameter;
     try
     {
      _result = expression.Evaluate(this.HL7PathResolver);
     }
     finally
     {
      expression.EvaluateFunction -= _EvaluateFunction;
      expression.EvaluateParameter -= _EvaluateParameter;
     }
    }
    else
     _result = _parameters[parameter.Name];
   }
   else
   {
    ParameterArgs args = new ParameterArgs();
    OnParameter(parameter.Name, args);
    // Null from the handlers counts as not found, so a handler cannot supply null as a parameter
    // value.
    if (args.Result == null)
     throw new ArgumentException(Alrora.Share.Properties.Resources.Evaluation_Parameters_NotFound, parameter.Name);
    _result = args.Result;
   }
  }

  public event EvaluateParameterHandler EvaluateParameter
  {
   add
   {
    EvaluateParameterHandler mEvaluateParameter = this._EvaluateParameter;
    EvaluateParameterHandler initialValue;
    do
    {
     initialValue = mEvaluateParameter;
     // Same lock-free compare-and-retry subscription as EvaluateFunction, applied to the parameter
     // handler chain.
     EvaluateParameterHandler newValue = (EvaluateParameterHandler)Delegate.Combine(initialValue, value);
     mEvaluateParameter = System.Threading.Interlocked.CompareExchange(ref this._EvaluateParameter, newValue, initialValue);
    }
    while (mEvaluateParameter != initialValue);
   }
   remove
   {
    EvaluateParameterHandler mEvaluateParameter = this._EvaluateParameter;
    EvaluateParameterHandler initialValue;
    do
    {
     initialValue = mEvaluateParameter;
     EvaluateParameterHandler newValue = (EvaluateParameterHandler)Delegate.Remove(initialValue, value);
     // Removal retries until the snapshot it started from is still current when it stores the
     // shorter chain.
     mEvaluateParameter = System.Threading.Interlocked.CompareExchange(ref this._EvaluateParameter, newValue, initialValue);
    }
    while (mEvaluateParameter != initialValue);
   }
  }

  private void OnParameter(string parameterName, ParameterArgs parameterArgs)
  {
   // Each handler sees the same ParameterArgs, and Visit(Parameter) reads the final Result after
   // all of them have run.
   if (_EvaluateParameter != null)
    _EvaluateParameter(parameterName, parameterArgs);
  }
 }
}
