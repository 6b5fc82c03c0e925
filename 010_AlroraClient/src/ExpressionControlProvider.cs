/*
 * Supplies expression support: every read of either property constructs a new ExpressionEvaluator
 * or ExpressionViewerControl, so callers never share instances.
 */
using Alrora.Core;
using Alrora.Device;
using Alrora.Share.Expression;

namespace Alrora.Client
{
   public class ExpressionControlProvider : IExpressionEvaluatorControlProvider
   {
      public IExpressionEvaluator ExpressionEvaluator
      {
         get { return new ExpressionEvaluator(); }
      }

      public IExpressionEvaluatorControl ExpressionControl
      {
         get { return new ExpressionViewerControl(); }
      }
   }
}
