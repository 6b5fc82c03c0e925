using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.XPath;
using Antlr.Runtime.Tree;
using Alrora.Core;
using Alrora.Core.HL7;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.DirectoryServices.AccountManagement;

namespace Alrora.Share.Expression
{
    /// <summary>
    /// Arguments used for evaluating a function.
    /// </summary>
    public class FunctionArgs : EventArgs
    {
        public FunctionArgs()
        {
            // Starts as an empty array, so callers can read Length without a null check.
            Parameters = new object[] { };
        }

        /// <summary>
        /// Gets or sets the result of the function evaluation.
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// Gets or sets the parameters passed to the function.
        /// </summary>
        public object[] Parameters { get; set; }
    }

    /// <summary>
    /// Represents a column as specified in the select part of the query.
    /// </summary>
    public class QueryColumn
    {
        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        public HL7Path Path { get; set; }

        /// <summary>
        /// Gets or sets the associated tag of the column.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets orsets the column alias.
        /// </summary>
        public string Alias { get; set; }
        
        /// <summary>
        /// The value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Set for every non-star column. When present, it is used instead of Path to produce
        /// Value.
        /// </summary>
        public ExpressionEvaluator ExpressionEvaluator { get; set; }
    }

    /// <summary>
    /// Represents a query result for a single message.
    /// </summary>
    public class QueryResult
    {
        /// <summary>
        /// MatchCount is set with a pre-increment in ExecuteQuery, so the first match gives 1.
        /// </summary>
        public QueryResult()
        {
            Columns = new List<QueryColumn>();
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public Alrora.Core.IMessage Message { get; set; }

        /// <summary>
        /// Gets or sets the message index.
        /// </summary>
        public int MessageIndex { get; set; }

        /// <summary>
        /// Gets or sets the match count. This is the 0-based number of messages for which a result was returned.
        /// </summary>
        public int MatchCount { get; set; }
        /// <summary>
        /// Gets the columns.
        /// </summary>
        public IList<QueryColumn> Columns { get; private set; }
    }

    /// <summary>
    /// Represents a query that can be executed against a <see cref="MessageCollection"/>.
    /// </summary>
    [Serializable]
    public class HL7Query : ISerializable
    {
        /// <summary>
        /// Wraps the where clause.
        /// </summary>
        private ExpressionEvaluator where;

        /// <summary>
        /// Wraps the select clause.
        /// </summary>
        private string select;

        /// <summary>
        /// Abstract syntax tree for parsed expression.
        /// </summary>
        private CommonTree ast;

        /// <summary>
        /// Exception thrown during parsing.
        /// </summary>
        private Exception parseException;

        /// <summary>
        /// Gets the top clause.
        /// </summary>
        private int top;

        /// <summary>
        /// Holds the result.
        /// </summary>
        private readonly QueryResult result = new QueryResult();

        /// <summary>
        /// Initializes a new instance of the <see cref="HL7Query"/> class.
        /// </summary>
        public HL7Query()
        {
            Errors = new StringBuilder();
            Messages = new StringBuilder();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HL7Query"/> class.
        /// </summary>
        /// <param name="expression">The expression.</param>
        public HL7Query(string expression)
            : this()
        {
            Select = expression;
        }

        /// <summary>
        /// Private ctor needed for deserialization.
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        private HL7Query(SerializationInfo info, StreamingContext context)
            : this()
        {
            // Only the select text is stored. The parsed tree, filter, columns, top and into name
            // are rebuilt by reparsing on deserialization.
            Select = info.GetString("Select");
        }

        /// <summary>
        /// Populates a SerializationInfo with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Select", Select);
        }

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this query expression is empty.
        /// </summary>
        public bool IsEmpty
        {
            // True whenever there is no where clause, even if columns were selected.
            get { return where == null; }
        }

        /// <summary>
        /// To the string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (ast == null)
                return string.Empty;
            return ast.ToStringTree();
        }

        /// <summary>
        /// Gets or sets the filter expression
        /// </summary>
        public string Select
        {
            get { return select; }
            set
            {
                // ast and Top are reset on every assignment, even when the text is unchanged. Top
                // returns to unlimited until a top clause sets it again.
                ast = null;
                Top = int.MaxValue;

                if (select != value)
                {
                    select = value;
                    where = null;
                    Columns.Clear();
                    IntoTableName = null;

                    // A changed value must not be null, because Length is read here. An empty
                    // string leaves where null, so the query matches every message.
                    if (select.Length > 0)
                    {
                        ast = Parse(select);
                        // Each top-level clause is handled in tree order. Columns, where, top and
                        // into each fill their own field.
                        foreach (CommonTree c in ast.Children)
                            PreProcess(c);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the query columns.
        /// </summary>
        public IList<QueryColumn> Columns
        {
            get { return result.Columns; }
        }

        /// <summary>
        /// Gets the maximum number of items that should be returned.
        /// </summary>
        public int Top
        {
            get { return top; }
            private set { top = value; }
        }

        /// <summary>
        /// Gets or sets the message collection that should be evaluated.
        /// </summary>
        public MessageCollection MessageCollection { get; set; }

        /// <summary>
        /// Error message StringBuilder
        /// </summary>
        public StringBuilder Errors { get; private set; }

        /// <summary>
        /// Gets or sets the information message that is passed back to the view
        /// </summary>
        public StringBuilder Messages { get; private set; }

        /// <summary>
        /// Gets the name of the into table.
        /// </summary>
        public string IntoTableName { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Adds a query column.
        /// </summary>
        /// <param name="path">The path.</param>
        public void AddQueryColumn(HL7Path path, string alias)
        {
            Columns.Add(new QueryColumn
            {
                Path = path,
                Alias = alias
            });
        }

        /// <summary>
        /// Executes the query.
        /// </summary>
        /// <param name="whereOnly">If set to <c>true</c> only the where expression is evaluated.</param>
        /// <param name="progressHandler">The progress handler.</param>
        /// <returns>
        /// A collection of matching HL7 paths.
        /// </returns>
        public IEnumerable<QueryResult> ExecuteQuery(bool whereOnly, EventHandler<StatusEventArgs> progressHandler)
        {
            // The query runs lazily, so clearing Errors happens on the first MoveNext and not when
            // ExecuteQuery is called; errors from a previous run stay readable until then.
            Errors.Length = 0;

            int matchingMessageCount = 0;
            int messageIndex = -1;
            int lastPercent = 0;

            HL7PathResolver resolver = new HL7PathResolver();
            CachingHL7Parser parser = new CachingHL7Parser();
            resolver.Resolver = parser;

            StatusEventArgs statusArgs = new StatusEventArgs("Executing query...", 0, int.MaxValue);
            MessageCollection messageCollection = MessageCollection;

            foreach (var message in messageCollection)
            {
                ++messageIndex;
                bool passintestevaluator = false;

                try
                {
                    parser.Message = message.Data;
                    resolver.Reset();

                    if (where == null)
                    {
                        passintestevaluator = true;
                    }
                    else
                    {
                        // A message can match through any combination of repeating segments or
                        // fields. The filter is retried on each resolver.Next() position, up to
                        // 5000 attempts, and stops at the first true result.
                        const int repeatSize = 5000;
                        int repeatCounter = repeatSize;
                        do
                        {
                            var evaluated = where.Evaluate(resolver);
                            // A filter that yields anything but a bool counts as a per-message
                            // error, not as false, so it is logged in Errors.
                            if (!(evaluated is bool))
                                throw new Exception(string.Format("Exception evaluting expression, expected bool got: {0}", evaluated));

                            passintestevaluator = (bool)evaluated;

                            if (passintestevaluator)
                                break;
                        }
                        while ((--repeatCounter) > 0 && resolver.Next());
                    }

                    if (passintestevaluator)
                    {
                        foreach (QueryColumn column in Columns)
                        {
                            if (column.ExpressionEvaluator != null)
                            {
                                column.Value = column.ExpressionEvaluator.Evaluate(resolver);
                            }
                            else if (column.Path != HL7Path.Empty)
                            {
                                column.Value = resolver[column.Path];
                            }
                        }
                    }
                }
                catch (HL7PathResolverException)
                {
                    // Path resolver failures are rethrown and end the whole enumeration. Any other
                    // exception only skips the current message.
                    throw;
                }
                catch (Exception ex)
                {
                    passintestevaluator = false;
                    // Entries are appended with no separator, so several failing messages run
                    // together in one string.
                    Errors.AppendFormat("Exception evaluating expression: {0} (message index: {1})", ex.Message, messageIndex);
                }

                if (passintestevaluator)
                {
                    result.MessageIndex = messageIndex;
                    result.MatchCount = ++matchingMessageCount;
                    result.Message = message;
                    // The same QueryResult instance and its QueryColumn objects are yielded for
                    // every match and overwritten for the next one, so a caller must copy
                    // MessageIndex, Message and column values before advancing the enumerator.
                    yield return result;

                    // The limit is checked after yielding, so the Top-th match is still returned.
                    // With no top clause, Top is int.MaxValue and this never ends the loop early.
                    if (matchingMessageCount >= Top)
                        break;
                }

                if (progressHandler != null)
                {
                    // This is based on the zero-based index, so the first message reports 0. For
                    // example, index 50 of 200 messages gives 25.
                    statusArgs.PercentComplete = (int)((double)messageIndex * 100 / messageCollection.Count);
                    // The handler is called, and StopRequested checked, only when the whole-number
                    // percentage changes. At most about 100 callbacks happen per run.
                    if (statusArgs.PercentComplete != lastPercent)
                    {
                        lastPercent = statusArgs.PercentComplete;
                        progressHandler(this, statusArgs);
                        if (statusArgs.StopRequested)
                            break;
                    }
                }
            }
        }

        private static EvaluationException ErrorHandler(Antlr.Runtime.BaseRecognizer recognizer, Antlr.Runtime.RecognitionException e)
        {
            return new EvaluationException(string.Format(@"{0}: {1}",
                recognizer.GetErrorHeader(e),
                recognizer.GetErrorMessage(e, recognizer.TokenNames)));
        }

        /// <summary>
        /// Parses the specified select.
        /// </summary>
        /// <param name="select">The select.</param>
        protected CommonTree Parse(string select)
        {
            ExpressionEvaluatorLexer lexer = new ExpressionEvaluatorLexer(new CaseInsensitiveStringStream(select));
            // Parser and lexer errors do not throw at once. Only the last reported error is kept
            // and thrown after SelectStatement returns.
            lexer.OnError += (_) => { parseException = ErrorHandler(lexer, _); };
            ExpressionEvaluatorParser parser = new ExpressionEvaluatorParser(new Antlr.Runtime.CommonTokenStream(lexer));
            parser.OnError += (_) => { parseException = ErrorHandler(parser, _); };

            parseException = null;
            var result = parser.SelectStatement();

            if (parseException != null)
                throw parseException;

            return result.Tree;
        }

        /// <summary>
        /// Preprocesses
        /// </summary>
        private void PreProcess(CommonTree tree)
        {
            switch (tree.Type)
            {
                case ExpressionEvaluatorParser.EXPLIST:
                    PreProcess((BaseTree)tree);
                    // Every collected column, not only those from this clause, must have a
                    // positive segment repeat, or the whole query is rejected.
                    var invalidColumn = Columns.FirstOrDefault(c => c.Path.SegmentRepeat <= 0);
                    if (invalidColumn != null)
                        throw new InvalidOperationException(string.Format("Invalid column path: {0}", invalidColumn.Path));
                    break;
                case ExpressionEvaluatorParser.ANY:
                case ExpressionEvaluatorParser.EOF:
                    // ignore
                    break;
                case ExpressionEvaluatorParser.WHERE:
                    PreProcessWhere(tree);
                    break;
                case ExpressionEvaluatorParser.TOP:
                    PreProcessTop(tree);
                    break;
                case ExpressionEvaluatorParser.INTO:
                    if (tree.ChildCount > 0)
                    {
                        var t = (CommonTree)tree.Children[0];
                        // Only the first child is used as the target table name.
                        IntoTableName = t.Text;
                    }
                    break;
                default:
                    // Any clause type not listed above makes the statement invalid.
                    throw new Exception(string.Format("Invalid node {0} in the query.", tree.Token));
            }
        }

        private void PreProcess(BaseTree tree)
        {
            if (tree.Children != null)
            {
                foreach (CommonTree child in tree.Children)
                {
                    if (child.Type == ExpressionEvaluatorParser.AS)
                    {
                        // An AS clause has the expression as its first child and the alias as its
                        // second.
                        var expr = (CommonTree)child.Children[0];
                        var alias = (CommonTree)child.Children[1];
                        QueryColumn q = new QueryColumn
                        {
                            Path = expr.Type == ExpressionEvaluatorParser.HL7PATH ? GetPath(expr) : HL7Path.Empty,
                            Alias = alias.Text.Trim('\''),
                            ExpressionEvaluator = new ExpressionEvaluator((CommonTree)child.Children[0])
                        };
                        result.Columns.Add(q);
                    }
                    else if (child.Type == ExpressionEvaluatorParser.MULT)
                    {
                        // A star column has no evaluator and an empty path, so ExecuteQuery leaves
                        // its Value untouched.
                        AddQueryColumn(HL7Path.Empty, null);
                    }
                    else
                    {
                        var q = new QueryColumn
                        {
                            ExpressionEvaluator = new ExpressionEvaluator(child),
                            Path = child.Type == ExpressionEvaluatorParser.HL7PATH ? GetPath(child) : HL7Path.Empty
                        };

                        result.Columns.Add(q);
                    }
                }
            }
        }

        /// <summary>
        /// Preprocesses the filter.
        /// </summary>
        private void PreProcessWhere(CommonTree tree)
        {
            if (tree.ChildCount > 0)
            {
                where = new ExpressionEvaluator((CommonTree)tree.Children[0]);
            }
        }

        /// <summary>
        /// Preprocesses the top clause.
        /// </summary>
        private void PreProcessTop(BaseTree tree)
        {
            if (tree.Children != null)
            {
                foreach (CommonTree child in tree.Children)
                {
                    if (child.Type == ExpressionEvaluatorParser.INTEGER)
                    {
                        // If several numbers appear, the last one wins. int.Parse throws for
                        // values beyond the int range.
                        Top = int.Parse(child.Text);
                    }
                }
            }
        }

        private IEnumerable<ITree> GetChildren(ITree tree, int type)
        {
            for (int i = 0; i < tree.ChildCount; ++i)
            {
                var child = tree.GetChild(i);
                if (child.Type == type)
                    yield return child;
            }
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <param name="tree">The tree.</param>
        /// <returns></returns>
        private static HL7Path GetPath(ITree tree)
        {
            HL7Path result;

            if (!HL7Path.TryParse(tree.Text, out result))
            {
                // Line and position come from the token, so the message points into the original
                // select text.
                throw new Exception(string.Format(@"Path ""{0}"" at line {1}, position {2} is invalid",
                    tree.Text, tree.Line, tree.CharPositionInLine));
            }

            return result;
        }

        #endregion Private Methods
    }
}
