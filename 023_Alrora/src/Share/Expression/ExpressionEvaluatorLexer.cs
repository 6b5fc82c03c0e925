using System;
using System.Collections.Generic;
using System.Text;
using Antlr.Runtime;

namespace Alrora.Share.Expression
{
    /// <summary>
    /// Lexer for the expression language; its token types are the ones ExpressionEvaluatorParser
    /// declares. Keywords are matched on the upper-case look-ahead of the stream (a
    /// CaseInsensitiveStringStream makes them case-insensitive). Strings are single-quoted with
    /// backslash escapes, dates are written between '#', HL7 paths look like PID-5.1 or OBX[2]-5.
    /// </summary>
    [CLSCompliant(false)]
    public class ExpressionEvaluatorLexer : Lexer
    {
        private static readonly Dictionary<string, int> Keywords = new Dictionary<string, int>
        {
            { "AND", ExpressionEvaluatorParser.AND },
            { "OR", ExpressionEvaluatorParser.OR },
            { "NOT", ExpressionEvaluatorParser.NOT },
            { "IN", ExpressionEvaluatorParser.IN },
            { "IS", ExpressionEvaluatorParser.IS },
            { "NULL", ExpressionEvaluatorParser.NULL },
            { "LIKE", ExpressionEvaluatorParser.LIKE },
            { "REGEX", ExpressionEvaluatorParser.REGEX },
            { "CONTAINS", ExpressionEvaluatorParser.CONTAINS },
            { "TABLE", ExpressionEvaluatorParser.TABLE },
            { "SELECT", ExpressionEvaluatorParser.SELECT },
            { "TOP", ExpressionEvaluatorParser.TOP },
            { "INTO", ExpressionEvaluatorParser.INTO },
            { "WHERE", ExpressionEvaluatorParser.WHERE },
            { "AS", ExpressionEvaluatorParser.AS },
            { "TRUE", ExpressionEvaluatorParser.BOOLEAN },
            { "FALSE", ExpressionEvaluatorParser.BOOLEAN },
            { "ALWAYS", ExpressionEvaluatorParser.BOOLEAN },
            { "NEVER", ExpressionEvaluatorParser.BOOLEAN },
        };

        public event RecognitionErrorDelegate OnError;

        public ExpressionEvaluatorLexer()
        {
        }

        public ExpressionEvaluatorLexer(ICharStream input)
            : this(input, new RecognizerSharedState())
        {
        }

        public ExpressionEvaluatorLexer(ICharStream input, RecognizerSharedState state)
            : base(input, state)
        {
        }

        public override string GrammarFileName
        {
            get { return global::hv.cxw(6103); }
        }

        public override void ReportError(RecognitionException e)
        {
            if (OnError != null)
            {
                OnError(e);
            }
        }

        public override void mTokens()
        {
            int c = input.LA(1);
            switch (c)
            {
                case ' ':
                case '\t':
                case '\r':
                case '\n':
                    while (IsWhiteSpace(input.LA(1)))
                        input.Consume();
                    state.type = ExpressionEvaluatorParser.WS;
                    Skip();
                    return;
                case '(': Single(ExpressionEvaluatorParser.OPEN); return;
                case ')': Single(ExpressionEvaluatorParser.CLOSE); return;
                case ',': Single(ExpressionEvaluatorParser.COMMA); return;
                case '+': Single(ExpressionEvaluatorParser.PLUS); return;
                case '*': Single(ExpressionEvaluatorParser.MULT); return;
                case '%': Single(ExpressionEvaluatorParser.MOD); return;
                case '^': Single(ExpressionEvaluatorParser.POW); return;
                case ':': Single(ExpressionEvaluatorParser.T__70); return;
                case '-':
                    if (input.LA(2) == '>') Double(ExpressionEvaluatorParser.T__69);
                    else Single(ExpressionEvaluatorParser.MINUS);
                    return;
                case '?':
                    if (input.LA(2) == '?') Double(ExpressionEvaluatorParser.NULLCOALESCE);
                    else Single(ExpressionEvaluatorParser.CONDITION);
                    return;
                case '=':
                    if (input.LA(2) == '=') Double(ExpressionEvaluatorParser.EQUALS);
                    else Single(ExpressionEvaluatorParser.EQUALS);
                    return;
                case '!':
                    if (input.LA(2) == '=') Double(ExpressionEvaluatorParser.NOTEQUALS);
                    else Single(ExpressionEvaluatorParser.NOT);
                    return;
                case '<':
                    if (input.LA(2) == '=') Double(ExpressionEvaluatorParser.LTEQ);
                    else if (input.LA(2) == '>') Double(ExpressionEvaluatorParser.NOTEQUALS);
                    else Single(ExpressionEvaluatorParser.LT);
                    return;
                case '>':
                    if (input.LA(2) == '=') Double(ExpressionEvaluatorParser.GTEQ);
                    else Single(ExpressionEvaluatorParser.GT);
                    return;
                case '&':
                    Match("&&");
                    state.type = ExpressionEvaluatorParser.AND;
                    return;
                case '|':
                    Match("||");
                    state.type = ExpressionEvaluatorParser.OR;
                    return;
                case '/':
                    if (input.LA(2) == '/')
                    {
                        while (input.LA(1) != CharStreamConstants.EndOfFile && input.LA(1) != '\n')
                            input.Consume();
                        state.type = ExpressionEvaluatorParser.LINE_COMMENT;
                        state.channel = TokenChannels.Hidden;
                    }
                    else if (input.LA(2) == '*')
                    {
                        Match("/*");
                        while (!(input.LA(1) == '*' && input.LA(2) == '/') && input.LA(1) != CharStreamConstants.EndOfFile)
                            MatchAny();
                        Match("*/");
                        state.type = ExpressionEvaluatorParser.COMMENT;
                        state.channel = TokenChannels.Hidden;
                    }
                    else Single(ExpressionEvaluatorParser.DIV);
                    return;
                case '\'':
                    mString();
                    return;
                case '#':
                    Match('#');
                    while (input.LA(1) != '#' && input.LA(1) != CharStreamConstants.EndOfFile)
                        MatchAny();
                    Match('#');
                    state.type = ExpressionEvaluatorParser.DATETIME;
                    return;
            }

            if (IsDigit(c))
            {
                while (IsDigit(input.LA(1)))
                    input.Consume();
                state.type = ExpressionEvaluatorParser.INTEGER;
                if (input.LA(1) == '.' && IsDigit(input.LA(2)))
                {
                    input.Consume();
                    while (IsDigit(input.LA(1)))
                        input.Consume();
                    state.type = ExpressionEvaluatorParser.FLOAT;
                }
                return;
            }

            if (IsLetter(c))
            {
                mWord();
                return;
            }

            // NextToken reports the error and skips the character.
            throw new NoViableAltException(string.Empty, 0, 0, input);
        }

        /// <summary>'text' with backslash escapes.</summary>
        private void mString()
        {
            Match('\'');
            while (input.LA(1) != '\'' && input.LA(1) != CharStreamConstants.EndOfFile)
            {
                if (input.LA(1) == '\\')
                    input.Consume();
                MatchAny();
            }
            Match('\'');
            state.type = ExpressionEvaluatorParser.STRING;
        }

        /// <summary>A keyword, an HL7 path (PID-5.1, OBX[2]-5[1].2, PID) or an identifier.</summary>
        private void mWord()
        {
            var word = new StringBuilder();
            while (IsLetter(input.LA(1)) || IsDigit(input.LA(1)))
            {
                word.Append((char)input.LA(1));
                input.Consume();
            }
            var text = word.ToString().ToUpperInvariant();

            int keyword;
            if (Keywords.TryGetValue(text, out keyword))
            {
                state.type = keyword;
                return;
            }

            if (IsSegmentName(text) && input.LA(1) != '(')
            {
                mBrackets();
                if (input.LA(1) == '-' && (IsDigit(input.LA(2)) || input.LA(2) == '*'))
                {
                    input.Consume();
                    if (input.LA(1) == '*')
                        input.Consume();
                    while (IsDigit(input.LA(1)))
                        input.Consume();
                    mBrackets();
                    for (int part = 0; part < 2 && input.LA(1) == '.' && IsDigit(input.LA(2)); part++)
                    {
                        input.Consume();
                        while (IsDigit(input.LA(1)))
                            input.Consume();
                    }
                }
                state.type = ExpressionEvaluatorParser.HL7PATH;
                return;
            }

            state.type = ExpressionEvaluatorParser.IDENT;
        }

        private void mBrackets()
        {
            if (input.LA(1) != '[')
                return;
            Match('[');
            while (input.LA(1) != ']' && input.LA(1) != CharStreamConstants.EndOfFile)
                MatchAny();
            Match(']');
        }

        private void Single(int type)
        {
            input.Consume();
            state.type = type;
        }

        private void Double(int type)
        {
            input.Consume();
            input.Consume();
            state.type = type;
        }

        private static bool IsSegmentName(string text)
        {
            return text.Length == 3 && text[0] >= 'A' && text[0] <= 'Z';
        }

        private static bool IsWhiteSpace(int c)
        {
            return c == ' ' || c == '\t' || c == '\r' || c == '\n';
        }

        private static bool IsDigit(int c)
        {
            return c >= '0' && c <= '9';
        }

        private static bool IsLetter(int c)
        {
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_';
        }
    }
}
