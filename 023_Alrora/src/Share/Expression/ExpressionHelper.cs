/*
 * Callback types for resolving functions and parameters by name and for reporting ANTLR parse
 * errors.
 */
namespace Alrora.Share.Expression
{
    public delegate void EvaluateFunctionHandler(string name, FunctionArgs args);

    public delegate void EvaluateParameterHandler(string name, ParameterArgs args);

    public delegate void RecognitionErrorDelegate(Antlr.Runtime.RecognitionException ex);
}
