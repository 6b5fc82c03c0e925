using System;

namespace Alrora.Share.Expression
{
    /// <summary>
    /// Raised for an expression that cannot be parsed or evaluated.
    /// </summary>
    [Serializable]
    public class EvaluationException : Exception
    {
        public EvaluationException(string message)
            : base(message)
        {
        }

        public EvaluationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
