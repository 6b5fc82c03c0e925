using Alrora.Core;
using Alrora.Share.Expression;

namespace Alrora.Share
{
    /// <summary>
    /// Hands out expression evaluators through the service locator (IExpressionEvaluatorProvider).
    /// </summary>
    public class ExpressionProvider : IExpressionEvaluatorProvider
    {
        public IExpressionEvaluator ExpressionEvaluator
        {
            get { return new ExpressionEvaluator(); }
        }
    }
}
