/*
 * Wraps one expression string: the text is parsed with an ANTLR lexer and parser into a syntax
 * tree, turned into a LogicalExpression, and then run against an IPathResolver by a single
 * EvaluationVisitor held for the instance's lifetime. Setting Expression parses at once unless
 * parsing is suspended. Errors are stored in ValidationError rather than thrown, and Evaluate
 * rethrows them. OnParsingExpression handlers can rewrite the text or reject it before parsing.
 * Empty text falls back to DefaultExpression.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections;

using Alrora.Core;

using Antlr.Runtime.Tree;
using Antlr.Runtime;

using Alrora.Share.Expression.Domain;
using Alrora.Core.HL7;

namespace Alrora.Share.Expression
{
    [DataContractAttribute()]
    public class ExpressionEvaluator : IExpressionEvaluator, INotifyPropertyChanged
    {
        #region Private Fields

        private LogicalExpression logical;
        private string expression;
        private Exception validationError;
        private readonly EvaluationVisitor evaluator = new EvaluationVisitor();

        public event EventHandler<ParsingExpressionEventArgs> OnParsingExpression;

        #endregion

        #region Constructors
        public ExpressionEvaluator()
        {
            this.Parameters = new Hashtable();
            evaluator.EvaluateFunction += this.EvaluateFunction;
            evaluator.EvaluateParameter += this.EvaluateParameter;

            // This architecture allows us to access external parameters.
            evaluator.Parameters = this.Parameters;
        }

        public ExpressionEvaluator(String expression)
            : this()
        {
            this.Expression = expression;
        }

        /// <summary>
        /// Initialize a new instance of the ExpressionEvaluator class with the given Antlr.Runtime.Tree.CommonTree node.
        /// </summary>
        /// <param name="ast">Antlr.Runtime.Tree.CommonTree node.</param>
        public ExpressionEvaluator(CommonTree ast)
            : this()
        {
            // Only the tree is set here, so Expression stays null and IsEmpty reports true even
            // though Evaluate can run.
            this.logical = LogicalExpression.Create(ast);
        }
        #endregion
        public bool IsEmpty
        {
            get
            {
                return String.IsNullOrWhiteSpace(this.expression);
            }
        }

        /// <summary>
        /// While true, the Expression setter stores the text and clears the tree but does not
        /// parse, so Evaluate fails until ResumeParsing or ParseExpression runs.
        /// </summary>
        bool isSuspendParsing { get; set; }
        public void SuspendParsing()
        {
            isSuspendParsing = true;
        }

        public void ResumeParsing()
        {
            // Parses once for any text set while suspended; exceptions are swallowed because
            // syntax errors are already recorded in ValidationError.
            isSuspendParsing = false;
            try {
                ParseExpression(); } catch { }
        }

        private string defaultExpression;
        [DataMemberAttribute()]
        public string DefaultExpression
        {
            get { return defaultExpression; }
            set { defaultExpression = value; }
        }

        /// <summary>
        /// Gets or sets whether this is Logical Condititional expresion?
        /// If yes;
        /// ExpressionType Must be boolean
        /// Otherwise ExpressionType Error
        /// </summary>
        private bool isCondition;
        [DataMemberAttribute()]
        public bool IsCondition
        {
            get { return isCondition; }
            set { isCondition = value; }
        }

        private bool caseSensitive = false;
        [DataMemberAttribute()]
        public bool CaseSensitive
        {
            get { return caseSensitive; }
            set { caseSensitive = value; }
        }


        #region Public Properties
        /// <summary>
        /// Gets or sets the Expression string.
        /// The Expression is parsed after it has been set, unless parsing is suspended.
        /// </summary>
        [DataMemberAttribute()]
        public string Expression
        {
            get
            {
                return expression;
            }

            set
            {
                // Null becomes empty and whitespace is trimmed, so "  a > 1 " is stored as "a >
                // 1".
                var expr = (string.IsNullOrEmpty(value) ? string.Empty : value).Trim();

                if (expression == expr)
                {
                    return;
                }

                // Assigning empty text to an instance that never had one leaves expression null,
                // which is the only state in which Evaluate applies DefaultExpression.
                if (expression == null && string.IsNullOrEmpty(expr))
                {
                    return;
                }

                expression = expr;

                // The old tree is dropped before the suspended check, so a suspended instance
                // cannot evaluate stale logic.
                logical = null;
                if (isSuspendParsing)
                {
                    return;
                }

                ParseExpression();
                // Raised only on the parsing path, not when the setter returns early because
                // parsing is suspended.
                RaisePropertyChanged("IsEmpty");
            }
        }

        /// <summary>
        /// Parses the Expression and sets ValidationError when the parsing fails.
        /// </summary>
        public void ParseExpression()
        {
            ValidationError = null;

            string expr = expression;
            // A handler may hand back rewritten text, which is parsed while the stored expression
            // stays unchanged; a non-empty Error aborts before any parsing.
            if (OnParsingExpression != null)
            {
                ParsingExpressionEventArgs e = new ParsingExpressionEventArgs() { Expression = expression };
                OnParsingExpression(this, e);
                expr = e.Expression;
                if (!string.IsNullOrEmpty(e.Error))
                {
                    ValidationError = new Exception(e.Error);
                    return;
                }
            }

            // Empty text falls back to DefaultExpression, or to the empty string when that is null
            // too.
            CommonTree tree = (!string.IsNullOrEmpty(expr) ? Parse(expr) : Parse(DefaultExpression ?? string.Empty));
            // Parse reports lexer and parser problems through its OnError callbacks into
            // ValidationError instead of throwing.
            if (ValidationError != null)
            {
                return;
            }

            try
            {
                logical = LogicalExpression.Create(tree);
            }
            catch (Exception ex)
            {
                ValidationError = ex;
                return;
            }

            RaisePropertyChanged("ExpressionType");

            // With no text and no default, the tree is still built from the empty string but the
            // expression is marked invalid.
            if (string.IsNullOrEmpty(expression))
            {
                if (string.IsNullOrEmpty(DefaultExpression))
                {
                    ValidationError = new Exception("The Expression string is empty");
                    return;
                }
            }
            if (IsCondition)
            {
                // ExpressionType actually runs the expression against an empty message, so a
                // condition is only accepted if that trial run returns a Boolean.
                if (ExpressionType != typeof(Boolean))
                {
                    ValidationError = new Exception("Error evaluating condition");
                    return;
                }
            }
        }

        public Exception ValidationError
        {
            get
            {
                return validationError;
            }
            set
            {
                // Reference comparison: "Validate" is raised only when a different exception
                // instance, or null, replaces the current one.
                Exception error = this.validationError;
                if (error == value)
                {
                    return;
                }

                validationError = value;
                RaisePropertyChanged("Validate");
            }
        }

        /// <summary>
        /// Gets the Expression value type.
        /// </summary>
        public Type ExpressionType
        {
            get
            {
                if (logical == null)
                {
                    return null;
                }


				try
				{
                    // The type is found by evaluating against the shared empty HL7Message; a
                    // stored ValidationError, a thrown exception or a null result all give null.
                    object result = Evaluate(emptyPathResolver);

                    return ((result != null) ? result.GetType() : null);
				}
				catch
				{
				}

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the expression parameters.
        /// </summary>
        Hashtable parameters;
        public Hashtable Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }

        /// <summary>
        /// Creates an EvaluationException describing an error that has occurred during the expression parsing.
        /// </summary>
        static EvaluationException OnError(BaseRecognizer parser, RecognitionException errorObject)
        {
            // The header from the recognizer gives the error position and the message gives the
            // reason, joined by a space.
            return new EvaluationException(String.Format("{0} {1}", parser.GetErrorHeader(errorObject), parser.GetErrorMessage(errorObject, parser.TokenNames)));
        }

        /// <summary>
        /// Parse the given expression.
        /// </summary>
        /// <param name="expression">String to parse into a syntax tree.</param>
        protected CommonTree Parse(string expression)
        {
            // Without case sensitivity the lexer reads through CaseInsensitiveStringStream instead
            // of a plain ANTLRStringStream.
            ExpressionEvaluatorLexer lexer = new ExpressionEvaluatorLexer(this.CaseSensitive ? 
                (ICharStream)new ANTLRStringStream(expression) : new CaseInsensitiveStringStream(expression));
            ExpressionEvaluatorParser evaluatorParser = new ExpressionEvaluatorParser(new CommonTokenStream(lexer));

            // Each error reported during the run overwrites ValidationError, so the last one
            // reported is the one kept.
            lexer.OnError += error => this.ValidationError = OnError(lexer, error);
            evaluatorParser.OnError += error => this.ValidationError = OnError(evaluatorParser, error);

            // Cleared before the parser runs, so only errors from this parse remain afterwards.
            this.ValidationError = null;

            // A tree is returned even when errors were reported, so callers must check
            // ValidationError before using it.
            var expr = evaluatorParser.Expression();
            return expr.Tree;
        }
        /// <summary>
        /// One static resolver is shared by all instances and used only to probe the result type.
        /// </summary>
        static readonly IPathResolver emptyPathResolver = new HL7Message();

        /// <summary>
        /// Evaluates the given expression for the given HL7Message.
        /// </summary>
        /// <param name="hl7PathResolver">HL7Message to evaluate this expression.</param>
        /// <returns>The evaluated expression.</returns>
        public Object Evaluate(IPathResolver hl7PathResolver)
        {
            if (logical == null)
            {
                // The default is applied lazily and only when Expression was never set; assigning
                // it goes through the setter and so parses it, unless parsing is suspended.
                if (this.Expression == null && !string.IsNullOrEmpty(DefaultExpression))
                {
                    this.Expression = DefaultExpression;
                }
            }

            // A stored parse or validation error is rethrown on every call until the expression is
            // parsed again successfully.
            if (ValidationError != null)
            {
                throw ValidationError;
            }

            // The tree is still missing when parsing is suspended or tree building failed without
            // an error being recorded.
            if (logical == null)
            {
                ValidationError = new Exception("Expression is not exist.");
                throw ValidationError;
            }
            // The visitor and its resolver are shared state, so one instance cannot run two
            // evaluations at the same time; the result is read from the visitor after Accept.
            evaluator.HL7PathResolver = hl7PathResolver;
            logical.Accept(evaluator);
			return evaluator.Result;
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            // Returns null when no expression text was ever set, for example after the tree
            // constructor.
            return this.Expression;
        }
        #endregion


        #region Private Callback Methods

        /// <summary>
        /// Evaluate the external function regarding to the given function name and
        /// argument value.
        /// </summary>
        /// <exception cref="EvaluationException">
        /// The given function name does not exist.
        /// </exception>
        public event EvaluateFunctionHandler EvaluateFunction;

        /// <summary>
        /// Evaluates the external parameter referenced by the name.
        /// </summary>
        /// <exception cref="EvaluationException">
        /// The parameter referenced by the given name does not exist.
        /// </exception>
        public event EvaluateParameterHandler EvaluateParameter;
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The delegate is copied to a local so that the null check and the call use the same
            // handler list.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
    }


    /// <summary>
    /// Carries the text into OnParsingExpression handlers; they may replace Expression, or set
    /// Error to a non-empty message to stop parsing and have it become the ValidationError.
    /// </summary>
    public class ParsingExpressionEventArgs : EventArgs
    {
        private string expression;
        public string Expression
        {
            get { return expression; }
            set { expression = value; }
        }
        private string error;
        public string Error
        {
            get { return error; }
            set { error = value; }
        }
    }
}
