using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

#pragma warning disable 168, 219
#pragma warning disable 162

namespace  Alrora.Share.Expression 
{
[CLSCompliant(false)]
[GeneratedCode("ANTLR", "3.4")]
public class ExpressionEvaluatorParser : Parser
{
    public const int EOF=-1;
    public const int T__69=69;
    public const int T__70=70;
    public const int AND=4;
    public const int ANY=5;
    public const int AS=6;
    public const int BOOLEAN=7;
    public const int CLOSE=8;
    public const int COMMA=9;
    public const int COMMENT=10;
    public const int CONDITION=11;
    public const int CONTAINS=12;
    public const int DATEADD=13;
    public const int DATETIME=14;
    public const int DIV=15;
    public const int EQUALS=16;
    public const int ESCqs=17;
    public const int EXPLIST=18;
    public const int End_Comment=19;
    public const int EscapeSequence=20;
    public const int FALSE=21;
    public const int FLOAT=22;
    public const int GT=23;
    public const int GTEQ=24;
    public const int HEX_DIGIT=25;
    public const int HL7PATH=26;
    public const int IDENT=27;
    public const int IN=28;
    public const int INTEGER=29;
    public const int INTO=30;
    public const int IS=31;
    public const int IS_NULL=32;
    public const int LIKE=33;
    public const int LINE_COMMENT=34;
    public const int LT=35;
    public const int LTEQ=36;
    public const int Line_Comment=37;
    public const int MATCH=38;
    public const int MINUS=39;
    public const int MOD=40;
    public const int MULT=41;
    public const int NEGATE=42;
    public const int NINT=43;
    public const int NOT=44;
    public const int NOTEQUALS=45;
    public const int NOT_CONTAINS=46;
    public const int NOT_IN=47;
    public const int NOT_LIKE=48;
    public const int NOT_NULL=49;
    public const int NOT_REGEX=50;
    public const int NULL=51;
    public const int NULLCOALESCE=52;
    public const int OPEN=53;
    public const int OR=54;
    public const int PARAM=55;
    public const int PLUS=56;
    public const int POW=57;
    public const int REGEX=58;
    public const int SELECT=59;
    public const int STRING=60;
    public const int Start_Comment=61;
    public const int TABLE=62;
    public const int TOP=63;
    public const int TRUE=64;
    public const int VERBATIM_STRING_LITERAL_CHARACTER=65;
    public const int WHERE=66;
    public const int WS=67;
    public const int XINT=68;

    internal static readonly string[] tokenNames = new string[] {
		"<invalid>", "<EOR>", "<DOWN>", "<UP>", "AND", "ANY", "AS", "BOOLEAN", "CLOSE", "COMMA", "COMMENT", "CONDITION", "CONTAINS", "DATEADD", "DATETIME", "DIV", "EQUALS", "ESCqs", "EXPLIST", "End_Comment", "EscapeSequence", "FALSE", "FLOAT", "GT", "GTEQ", "HEX_DIGIT", "HL7PATH", "IDENT", "IN", "INTEGER", "INTO", "IS", "IS_NULL", "LIKE", "LINE_COMMENT", "LT", "LTEQ", "Line_Comment", "MATCH", "MINUS", "MOD", "MULT", "NEGATE", "NINT", "NOT", "NOTEQUALS", "NOT_CONTAINS", "NOT_IN", "NOT_LIKE", "NOT_NULL", "NOT_REGEX", "NULL", "NULLCOALESCE", "OPEN", "OR", "PARAM", "PLUS", "POW", "REGEX", "SELECT", "STRING", "Start_Comment", "TABLE", "TOP", "TRUE", "VERBATIM_STRING_LITERAL_CHARACTER", "WHERE", "WS", "XINT", "T__69", "T__70"
	};

    private ITreeAdaptor adaptor;

    public ExpressionEvaluatorParser(ITokenStream input)
    	: this(input, new RecognizerSharedState()) {
    }

    public ExpressionEvaluatorParser(ITokenStream input, RecognizerSharedState state)
    	: base(input, state) {
        this.TreeAdaptor = new CommonTreeAdaptor();
    }


    public ITreeAdaptor TreeAdaptor
    {
        get { return this.adaptor; }
        set {
            this.adaptor = value;
        }
    }

    public override string[] TokenNames {
		get { return ExpressionEvaluatorParser.tokenNames; }
    }

    public override string GrammarFileName {
		get { return global::hv.cxw(6103); }
    }


      public event RecognitionErrorDelegate OnError;

   		public override void ReportError(RecognitionException e)
   		{
   			if (OnError != null)
   			{
   				OnError(e);
   			}
   		}

    public AstParserRuleReturnScope<CommonTree, IToken> SelectStatement()
    {
        return selectStatement();
    }

    public AstParserRuleReturnScope<CommonTree, IToken> Expression()
    {
        return expression();
    }

    [GrammarRule("statement")]
    private AstParserRuleReturnScope<CommonTree, IToken> statement()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        AstParserRuleReturnScope<CommonTree, IToken> selectStatement1 = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._selectStatement_in_statement398);
            selectStatement1 = selectStatement();
            PopFollow();

            adaptor.AddChild(root_0, selectStatement1.Tree);

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("selectStatement")]
    private AstParserRuleReturnScope<CommonTree, IToken> selectStatement()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken EOF6 = null;
        AstParserRuleReturnScope<CommonTree, IToken> topClause2 = null;
        AstParserRuleReturnScope<CommonTree, IToken> selectedPropertiesList3 = null;
        AstParserRuleReturnScope<CommonTree, IToken> intoExpression4 = null;
        AstParserRuleReturnScope<CommonTree, IToken> whereClause5 = null;

        CommonTree EOF6_tree = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            Match(input, SELECT, Follow._SELECT_in_selectStatement408);

            int alt1 = 2;
            int LA1_0 = input.LA(1);

            if ( (LA1_0 == TOP) )
            {
                alt1 = 1;
            }
            switch (alt1)
            {
                case 1 :
                    {
                        PushFollow(Follow._topClause_in_selectStatement410);
                        topClause2 = topClause();
                        PopFollow();

                        adaptor.AddChild(root_0, topClause2.Tree);
                    }
                    break;
            }

            PushFollow(Follow._selectedPropertiesList_in_selectStatement413);
            selectedPropertiesList3 = selectedPropertiesList();
            PopFollow();

            adaptor.AddChild(root_0, selectedPropertiesList3.Tree);

            int alt2 = 2;
            int LA2_0 = input.LA(1);

            if ( (LA2_0 == INTO) )
            {
                alt2 = 1;
            }
            switch (alt2)
            {
                case 1 :
                    {
                        PushFollow(Follow._intoExpression_in_selectStatement418);
                        intoExpression4 = intoExpression();
                        PopFollow();

                        adaptor.AddChild(root_0, intoExpression4.Tree);
                    }
                    break;
            }

            int alt3 = 2;
            int LA3_0 = input.LA(1);

            if ( (LA3_0 == WHERE) )
            {
                alt3 = 1;
            }
            switch (alt3)
            {
                case 1 :
                    {
                        PushFollow(Follow._whereClause_in_selectStatement423);
                        whereClause5 = whereClause();
                        PopFollow();

                        adaptor.AddChild(root_0, whereClause5.Tree);
                    }
                    break;
            }

            EOF6 = (IToken)Match(input, EOF, Follow._EOF_in_selectStatement429);
            EOF6_tree = (CommonTree)adaptor.Create(EOF6);
            adaptor.AddChild(root_0, EOF6_tree);

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("topClause")]
    private AstParserRuleReturnScope<CommonTree, IToken> topClause()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken TOP7 = null;
        IToken INTEGER8 = null;

        RewriteRuleTokenStream stream_INTEGER = new RewriteRuleTokenStream(adaptor,"token INTEGER");
        RewriteRuleTokenStream stream_TOP = new RewriteRuleTokenStream(adaptor,"token TOP");

        try
        {
            TOP7 = (IToken)Match(input, TOP, Follow._TOP_in_topClause441);
            stream_TOP.Add(TOP7);

            INTEGER8 = (IToken)Match(input, INTEGER, Follow._INTEGER_in_topClause443);
            stream_INTEGER.Add(INTEGER8);

            retval.Tree = root_0;
            RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

            root_0 = (CommonTree)adaptor.Nil();
            {
                CommonTree root_1 = (CommonTree)adaptor.Nil();
                root_1 = (CommonTree)adaptor.BecomeRoot(stream_TOP.NextNode(), root_1);

                adaptor.AddChild(root_1, stream_INTEGER.NextNode());

                adaptor.AddChild(root_0, root_1);
            }

            retval.Tree = root_0;

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("whereClause")]
    private AstParserRuleReturnScope<CommonTree, IToken> whereClause()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken WHERE9 = null;
        AstParserRuleReturnScope<CommonTree, IToken> condition = null;

        CommonTree WHERE9_tree = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            WHERE9 = (IToken)Match(input, WHERE, Follow._WHERE_in_whereClause472);
            WHERE9_tree = (CommonTree)adaptor.Create(WHERE9);
            root_0 = (CommonTree)adaptor.BecomeRoot(WHERE9_tree, root_0);

            PushFollow(Follow._expression_in_whereClause477);
            condition = expression();
            PopFollow();

            adaptor.AddChild(root_0, condition.Tree);

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("selectedPropertiesList")]
    private AstParserRuleReturnScope<CommonTree, IToken> selectedPropertiesList()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken COMMA10 = null;
        List<CommonTree> list_properties = null;
        AstParserRuleReturnScope<CommonTree, IToken> properties = null;

        RewriteRuleTokenStream stream_COMMA = new RewriteRuleTokenStream(adaptor,"token COMMA");
        RewriteRuleSubtreeStream stream_listExpression = new RewriteRuleSubtreeStream(adaptor,"rule selectedProperty");
        try
        {
            PushFollow(Follow._listExpression_in_selectedPropertiesList489);
            properties = listExpression();
            PopFollow();

            stream_listExpression.Add(properties.Tree);
            if (list_properties == null) list_properties = new List<CommonTree>();
            list_properties.Add(properties.Tree);

            while (true)
            {
                int alt4 = 2;
                int LA4_0 = input.LA(1);

                if ( (LA4_0 == COMMA) )
                {
                    alt4 = 1;
                }

                if (alt4 != 1)
                    break;

                COMMA10 = (IToken)Match(input, COMMA, Follow._COMMA_in_selectedPropertiesList492);
                stream_COMMA.Add(COMMA10);

                PushFollow(Follow._listExpression_in_selectedPropertiesList494);
                properties = listExpression();
                PopFollow();

                stream_listExpression.Add(properties.Tree);
                if (list_properties == null) list_properties = new List<CommonTree>();
                list_properties.Add(properties.Tree);
            }

            retval.Tree = root_0;
            RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);
            RewriteRuleSubtreeStream stream_properties = new RewriteRuleSubtreeStream(adaptor, "token properties", list_properties);

            root_0 = (CommonTree)adaptor.Nil();
            {
                CommonTree root_1 = (CommonTree)adaptor.Nil();
                root_1 = (CommonTree)adaptor.BecomeRoot((CommonTree)adaptor.Create(EXPLIST, "EXPLIST"), root_1);

                if ( !(stream_properties.HasNext) ) {
                    throw new RewriteEarlyExitException();
                }
                while ( stream_properties.HasNext )
                {
                    adaptor.AddChild(root_1, stream_properties.NextTree());
                }
                stream_properties.Reset();

                adaptor.AddChild(root_0, root_1);
            }

            retval.Tree = root_0;

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("intoExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> intoExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken INTO11 = null;
        IToken set12 = null;

        CommonTree INTO11_tree = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            INTO11 = (IToken)Match(input, INTO, Follow._INTO_in_intoExpression512);
            INTO11_tree = (CommonTree)adaptor.Create(INTO11);
            root_0 = (CommonTree)adaptor.BecomeRoot(INTO11_tree, root_0);

            set12 = input.LT(1);
            if ( input.LA(1) == IDENT || input.LA(1) == STRING )
            {
                input.Consume();
                adaptor.AddChild(root_0, (CommonTree)adaptor.Create(set12));
                state.errorRecovery = false;
            }
            else
            {
                MismatchedSetException mse = new MismatchedSetException(null,input);
                throw mse;
            }

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("listExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> listExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken AS14 = null;
        IToken set15 = null;
        IToken MULT16 = null;
        AstParserRuleReturnScope<CommonTree, IToken> expression13 = null;

        CommonTree AS14_tree = null;
        CommonTree MULT16_tree = null;

        try
        {
            int alt6 = 2;
            int LA6_0 = input.LA(1);

            if ( (LA6_0 == EOF || (LA6_0 >= AS && LA6_0 <= COMMA) || LA6_0 == CONTAINS || LA6_0 == DATETIME || LA6_0 == FLOAT || (LA6_0 >= HL7PATH && LA6_0 <= INTO) || LA6_0 == LIKE || LA6_0 == MINUS || LA6_0 == NOT || LA6_0 == NULL || LA6_0 == OPEN || LA6_0 == REGEX || LA6_0 == STRING || LA6_0 == TABLE || LA6_0 == WHERE || LA6_0 == T__70) )
            {
                alt6 = 1;
            }
            else if ( (LA6_0 == MULT) )
            {
                alt6 = 2;
            }
            else
            {
                NoViableAltException nvae = new NoViableAltException("", 6, 0, input);

                throw nvae;
            }
            switch (alt6)
            {
                case 1 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        PushFollow(Follow._expression_in_listExpression550);
                        expression13 = expression();
                        PopFollow();

                        adaptor.AddChild(root_0, expression13.Tree);

                        int alt5 = 2;
                        int LA5_0 = input.LA(1);

                        if ( (LA5_0 == AS) )
                        {
                            alt5 = 1;
                        }
                        switch (alt5)
                        {
                            case 1 :
                                {
                                    AS14 = (IToken)Match(input, AS, Follow._AS_in_listExpression554);
                                    AS14_tree = (CommonTree)adaptor.Create(AS14);
                                    root_0 = (CommonTree)adaptor.BecomeRoot(AS14_tree, root_0);

                                    set15 = input.LT(1);
                                    if ( input.LA(1) == IDENT || input.LA(1) == STRING )
                                    {
                                        input.Consume();
                                        adaptor.AddChild(root_0, (CommonTree)adaptor.Create(set15));
                                        state.errorRecovery = false;
                                    }
                                    else
                                    {
                                        MismatchedSetException mse = new MismatchedSetException(null,input);
                                        throw mse;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                case 2 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        MULT16 = (IToken)Match(input, MULT, Follow._MULT_in_listExpression587);
                        MULT16_tree = (CommonTree)adaptor.Create(MULT16);
                        adaptor.AddChild(root_0, MULT16_tree);
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("expression")]
    private AstParserRuleReturnScope<CommonTree, IToken> expression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        AstParserRuleReturnScope<CommonTree, IToken> conditional_expression17 = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._conditional_expression_in_expression598);
            conditional_expression17 = conditional_expression();
            PopFollow();

            adaptor.AddChild(root_0, conditional_expression17.Tree);

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("conditional_expression")]
    private AstParserRuleReturnScope<CommonTree, IToken> conditional_expression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken CONDITION18 = null;
        IToken colon19 = null;
        AstParserRuleReturnScope<CommonTree, IToken> op1 = null;
        AstParserRuleReturnScope<CommonTree, IToken> op2 = null;
        AstParserRuleReturnScope<CommonTree, IToken> op3 = null;

        CommonTree CONDITION18_tree = null;
        CommonTree colon19_tree = null;

        try
        {
            int alt8 = 2;
            int LA8_0 = input.LA(1);

            if ( (LA8_0 == EOF || LA8_0 == AS || LA8_0 == CLOSE || LA8_0 == COMMA || LA8_0 == INTO || LA8_0 == WHERE || LA8_0 == T__70) )
            {
                alt8 = 1;
            }
            else if ( (LA8_0 == BOOLEAN || LA8_0 == CONTAINS || LA8_0 == DATETIME || LA8_0 == FLOAT || (LA8_0 >= HL7PATH && LA8_0 <= INTEGER) || LA8_0 == LIKE || LA8_0 == MINUS || LA8_0 == NOT || LA8_0 == NULL || LA8_0 == OPEN || LA8_0 == REGEX || LA8_0 == STRING || LA8_0 == TABLE) )
            {
                alt8 = 2;
            }
            else
            {
                NoViableAltException nvae = new NoViableAltException("", 8, 0, input);

                throw nvae;
            }
            switch (alt8)
            {
                case 1 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();
                    }
                    break;
                case 2 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        PushFollow(Follow._null_coalescing_expression_in_conditional_expression617);
                        op1 = null_coalescing_expression();
                        PopFollow();

                        adaptor.AddChild(root_0, op1.Tree);

                        int alt7 = 2;
                        int LA7_0 = input.LA(1);

                        if ( (LA7_0 == CONDITION) )
                        {
                            alt7 = 1;
                        }
                        switch (alt7)
                        {
                            case 1 :
                                {
                                    CONDITION18 = (IToken)Match(input, CONDITION, Follow._CONDITION_in_conditional_expression624);
                                    CONDITION18_tree = (CommonTree)adaptor.Create(CONDITION18);
                                    root_0 = (CommonTree)adaptor.BecomeRoot(CONDITION18_tree, root_0);

                                    PushFollow(Follow._expression_in_conditional_expression629);
                                    op2 = expression();
                                    PopFollow();

                                    adaptor.AddChild(root_0, op2.Tree);

                                    colon19 = (IToken)Match(input, T__70, Follow._70_in_conditional_expression631);
                                    colon19_tree = (CommonTree)adaptor.Create(colon19);
                                    adaptor.AddChild(root_0, colon19_tree);

                                    PushFollow(Follow._expression_in_conditional_expression635);
                                    op3 = expression();
                                    PopFollow();

                                    adaptor.AddChild(root_0, op3.Tree);
                                }
                                break;
                        }
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("null_coalescing_expression")]
    private AstParserRuleReturnScope<CommonTree, IToken> null_coalescing_expression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken NULLCOALESCE21 = null;
        AstParserRuleReturnScope<CommonTree, IToken> logicalExpression20 = null;
        AstParserRuleReturnScope<CommonTree, IToken> logicalExpression22 = null;

        CommonTree NULLCOALESCE21_tree = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._logicalExpression_in_null_coalescing_expression649);
            logicalExpression20 = logicalExpression();
            PopFollow();

            adaptor.AddChild(root_0, logicalExpression20.Tree);

            while (true)
            {
                int alt9 = 2;
                int LA9_0 = input.LA(1);

                if ( (LA9_0 == NULLCOALESCE) )
                {
                    alt9 = 1;
                }

                if (alt9 != 1)
                    break;

                NULLCOALESCE21 = (IToken)Match(input, NULLCOALESCE, Follow._NULLCOALESCE_in_null_coalescing_expression654);
                NULLCOALESCE21_tree = (CommonTree)adaptor.Create(NULLCOALESCE21);
                root_0 = (CommonTree)adaptor.BecomeRoot(NULLCOALESCE21_tree, root_0);

                PushFollow(Follow._logicalExpression_in_null_coalescing_expression657);
                logicalExpression22 = logicalExpression();
                PopFollow();

                adaptor.AddChild(root_0, logicalExpression22.Tree);
            }

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("logicalExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> logicalExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken OR24 = null;
        AstParserRuleReturnScope<CommonTree, IToken> booleanAndExpression23 = null;
        AstParserRuleReturnScope<CommonTree, IToken> booleanAndExpression25 = null;

        CommonTree OR24_tree = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._booleanAndExpression_in_logicalExpression673);
            booleanAndExpression23 = booleanAndExpression();
            PopFollow();

            adaptor.AddChild(root_0, booleanAndExpression23.Tree);

            while (true)
            {
                int alt10 = 2;
                int LA10_0 = input.LA(1);

                if ( (LA10_0 == OR) )
                {
                    alt10 = 1;
                }

                if (alt10 != 1)
                    break;

                OR24 = (IToken)Match(input, OR, Follow._OR_in_logicalExpression678);
                OR24_tree = (CommonTree)adaptor.Create(OR24);
                root_0 = (CommonTree)adaptor.BecomeRoot(OR24_tree, root_0);

                PushFollow(Follow._booleanAndExpression_in_logicalExpression681);
                booleanAndExpression25 = booleanAndExpression();
                PopFollow();

                adaptor.AddChild(root_0, booleanAndExpression25.Tree);
            }

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("booleanAndExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> booleanAndExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken AND27 = null;
        AstParserRuleReturnScope<CommonTree, IToken> equalityExpression26 = null;
        AstParserRuleReturnScope<CommonTree, IToken> equalityExpression28 = null;

        CommonTree AND27_tree = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._equalityExpression_in_booleanAndExpression697);
            equalityExpression26 = equalityExpression();
            PopFollow();

            adaptor.AddChild(root_0, equalityExpression26.Tree);

            while (true)
            {
                int alt11 = 2;
                int LA11_0 = input.LA(1);

                if ( (LA11_0 == AND) )
                {
                    alt11 = 1;
                }

                if (alt11 != 1)
                    break;

                AND27 = (IToken)Match(input, AND, Follow._AND_in_booleanAndExpression702);
                AND27_tree = (CommonTree)adaptor.Create(AND27);
                root_0 = (CommonTree)adaptor.BecomeRoot(AND27_tree, root_0);

                PushFollow(Follow._equalityExpression_in_booleanAndExpression705);
                equalityExpression28 = equalityExpression();
                PopFollow();

                adaptor.AddChild(root_0, equalityExpression28.Tree);
            }

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("equalityExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> equalityExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken set30 = null;
        IToken STRING35 = null;
        IToken STRING37 = null;
        IToken STRING39 = null;
        AstParserRuleReturnScope<CommonTree, IToken> relationalExpression29 = null;
        AstParserRuleReturnScope<CommonTree, IToken> relationalExpression31 = null;
        AstParserRuleReturnScope<CommonTree, IToken> inOperator32 = null;
        AstParserRuleReturnScope<CommonTree, IToken> compoundExpr33 = null;
        AstParserRuleReturnScope<CommonTree, IToken> likeOperator34 = null;
        AstParserRuleReturnScope<CommonTree, IToken> regExOperator36 = null;
        AstParserRuleReturnScope<CommonTree, IToken> containsOperator38 = null;
        AstParserRuleReturnScope<CommonTree, IToken> nullOperator40 = null;

        CommonTree STRING35_tree = null;
        CommonTree STRING37_tree = null;
        CommonTree STRING39_tree = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._relationalExpression_in_equalityExpression722);
            relationalExpression29 = relationalExpression();
            PopFollow();

            adaptor.AddChild(root_0, relationalExpression29.Tree);

            int alt13 = 6;
            switch ( input.LA(1) )
            {
                case EOF:
                case AND:
                case AS:
                case CLOSE:
                case COMMA:
                case CONDITION:
                case EQUALS:
                case INTO:
                case NOTEQUALS:
                case NULLCOALESCE:
                case OR:
                case WHERE:
                case T__70:
                    alt13 = 1;
                    break;
                case IN:
                    alt13 = 2;
                    break;
                case NOT:
                    switch ( input.LA(2) )
                    {
                        case IN:
                            alt13 = 2;
                            break;
                        case LIKE:
                            alt13 = 3;
                            break;
                        case REGEX:
                            alt13 = 4;
                            break;
                        case CONTAINS:
                            alt13 = 5;
                            break;
                        case NULL:
                            alt13 = 6;
                            break;
                        default:
                            throw new NoViableAltException("", 13, 3, input);
                    }
                    break;
                case LIKE:
                    alt13 = 3;
                    break;
                case REGEX:
                    alt13 = 4;
                    break;
                case CONTAINS:
                    alt13 = 5;
                    break;
                case IS:
                    alt13 = 6;
                    break;
                default:
                    throw new NoViableAltException("", 13, 0, input);
            }

            switch (alt13)
            {
                case 1 :
                    {
                        while (true)
                        {
                            int alt12 = 2;
                            int LA12_0 = input.LA(1);

                            if ( (LA12_0 == EQUALS || LA12_0 == NOTEQUALS) )
                            {
                                alt12 = 1;
                            }

                            if (alt12 != 1)
                                break;

                            set30 = input.LT(1);
                            if ( input.LA(1) == EQUALS || input.LA(1) == NOTEQUALS )
                            {
                                input.Consume();
                                root_0 = (CommonTree)adaptor.BecomeRoot((CommonTree)adaptor.Create(set30), root_0);
                                state.errorRecovery = false;
                            }
                            else
                            {
                                MismatchedSetException mse = new MismatchedSetException(null,input);
                                throw mse;
                            }

                            PushFollow(Follow._relationalExpression_in_equalityExpression736);
                            relationalExpression31 = relationalExpression();
                            PopFollow();

                            adaptor.AddChild(root_0, relationalExpression31.Tree);
                        }
                    }
                    break;
                case 2 :
                    {
                        PushFollow(Follow._inOperator_in_equalityExpression744);
                        inOperator32 = inOperator();
                        PopFollow();

                        root_0 = (CommonTree)adaptor.BecomeRoot(inOperator32.Tree, root_0);

                        PushFollow(Follow._compoundExpr_in_equalityExpression747);
                        compoundExpr33 = compoundExpr();
                        PopFollow();

                        adaptor.AddChild(root_0, compoundExpr33.Tree);
                    }
                    break;
                case 3 :
                    {
                        PushFollow(Follow._likeOperator_in_equalityExpression757);
                        likeOperator34 = likeOperator();
                        PopFollow();

                        root_0 = (CommonTree)adaptor.BecomeRoot(likeOperator34.Tree, root_0);

                        STRING35 = (IToken)Match(input, STRING, Follow._STRING_in_equalityExpression760);
                        STRING35_tree = (CommonTree)adaptor.Create(STRING35);
                        adaptor.AddChild(root_0, STRING35_tree);
                    }
                    break;
                case 4 :
                    {
                        PushFollow(Follow._regExOperator_in_equalityExpression767);
                        regExOperator36 = regExOperator();
                        PopFollow();

                        root_0 = (CommonTree)adaptor.BecomeRoot(regExOperator36.Tree, root_0);

                        STRING37 = (IToken)Match(input, STRING, Follow._STRING_in_equalityExpression770);
                        STRING37_tree = (CommonTree)adaptor.Create(STRING37);
                        adaptor.AddChild(root_0, STRING37_tree);
                    }
                    break;
                case 5 :
                    {
                        PushFollow(Follow._containsOperator_in_equalityExpression777);
                        containsOperator38 = containsOperator();
                        PopFollow();

                        root_0 = (CommonTree)adaptor.BecomeRoot(containsOperator38.Tree, root_0);

                        STRING39 = (IToken)Match(input, STRING, Follow._STRING_in_equalityExpression780);
                        STRING39_tree = (CommonTree)adaptor.Create(STRING39);
                        adaptor.AddChild(root_0, STRING39_tree);
                    }
                    break;
                case 6 :
                    {
                        PushFollow(Follow._nullOperator_in_equalityExpression785);
                        nullOperator40 = nullOperator();
                        PopFollow();

                        root_0 = (CommonTree)adaptor.BecomeRoot(nullOperator40.Tree, root_0);
                    }
                    break;
            }

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("nullOperator")]
    private AstParserRuleReturnScope<CommonTree, IToken> nullOperator()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken IS41 = null;
        IToken NULL42 = null;
        IToken IS43 = null;
        IToken NOT44 = null;
        IToken NULL45 = null;
        IToken NOT46 = null;
        IToken NULL47 = null;

        RewriteRuleTokenStream stream_NOT = new RewriteRuleTokenStream(adaptor,"token NOT");
        RewriteRuleTokenStream stream_IS = new RewriteRuleTokenStream(adaptor,"token IS");
        RewriteRuleTokenStream stream_NULL = new RewriteRuleTokenStream(adaptor,"token NULL");

        try
        {
            int alt14 = 3;
            int LA14_0 = input.LA(1);

            if ( (LA14_0 == IS) )
            {
                int LA14_1 = input.LA(2);

                if ( (LA14_1 == NULL) )
                {
                    alt14 = 1;
                }
                else if ( (LA14_1 == NOT) )
                {
                    alt14 = 2;
                }
                else
                {
                    NoViableAltException nvae = new NoViableAltException("", 14, 1, input);

                    throw nvae;
                }
            }
            else if ( (LA14_0 == NOT) )
            {
                alt14 = 3;
            }
            else
            {
                NoViableAltException nvae = new NoViableAltException("", 14, 0, input);

                throw nvae;
            }
            switch (alt14)
            {
                case 1 :
                    {
                        IS41 = (IToken)Match(input, IS, Follow._IS_in_nullOperator797);
                        stream_IS.Add(IS41);

                        NULL42 = (IToken)Match(input, NULL, Follow._NULL_in_nullOperator799);
                        stream_NULL.Add(NULL42);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        adaptor.AddChild(root_0, (CommonTree)adaptor.Create(IS_NULL, "IS_NULL"));

                        retval.Tree = root_0;
                    }
                    break;
                case 2 :
                    {
                        IS43 = (IToken)Match(input, IS, Follow._IS_in_nullOperator805);
                        stream_IS.Add(IS43);

                        NOT44 = (IToken)Match(input, NOT, Follow._NOT_in_nullOperator807);
                        stream_NOT.Add(NOT44);

                        NULL45 = (IToken)Match(input, NULL, Follow._NULL_in_nullOperator809);
                        stream_NULL.Add(NULL45);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        adaptor.AddChild(root_0, (CommonTree)adaptor.Create(NOT_NULL, "NOT_NULL"));

                        retval.Tree = root_0;
                    }
                    break;
                case 3 :
                    {
                        NOT46 = (IToken)Match(input, NOT, Follow._NOT_in_nullOperator832);
                        stream_NOT.Add(NOT46);

                        NULL47 = (IToken)Match(input, NULL, Follow._NULL_in_nullOperator834);
                        stream_NULL.Add(NULL47);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        adaptor.AddChild(root_0, (CommonTree)adaptor.Create(NOT_NULL, "NOT_NULL"));

                        retval.Tree = root_0;
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("inOperator")]
    private AstParserRuleReturnScope<CommonTree, IToken> inOperator()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken IN48 = null;
        IToken NOT49 = null;
        IToken IN50 = null;

        CommonTree IN48_tree = null;
        RewriteRuleTokenStream stream_IN = new RewriteRuleTokenStream(adaptor,"token IN");
        RewriteRuleTokenStream stream_NOT = new RewriteRuleTokenStream(adaptor,"token NOT");

        try
        {
            int alt15 = 2;
            int LA15_0 = input.LA(1);

            if ( (LA15_0 == IN) )
            {
                alt15 = 1;
            }
            else if ( (LA15_0 == NOT) )
            {
                alt15 = 2;
            }
            else
            {
                NoViableAltException nvae = new NoViableAltException("", 15, 0, input);

                throw nvae;
            }
            switch (alt15)
            {
                case 1 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        IN48 = (IToken)Match(input, IN, Follow._IN_in_inOperator858);
                        IN48_tree = (CommonTree)adaptor.Create(IN48);
                        adaptor.AddChild(root_0, IN48_tree);
                    }
                    break;
                case 2 :
                    {
                        NOT49 = (IToken)Match(input, NOT, Follow._NOT_in_inOperator863);
                        stream_NOT.Add(NOT49);

                        IN50 = (IToken)Match(input, IN, Follow._IN_in_inOperator865);
                        stream_IN.Add(IN50);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        adaptor.AddChild(root_0, (CommonTree)adaptor.Create(NOT_IN, "NOT_IN"));

                        retval.Tree = root_0;
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("likeOperator")]
    private AstParserRuleReturnScope<CommonTree, IToken> likeOperator()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken LIKE51 = null;
        IToken NOT52 = null;
        IToken LIKE53 = null;

        CommonTree LIKE51_tree = null;
        RewriteRuleTokenStream stream_NOT = new RewriteRuleTokenStream(adaptor,"token NOT");
        RewriteRuleTokenStream stream_LIKE = new RewriteRuleTokenStream(adaptor,"token LIKE");

        try
        {
            int alt16 = 2;
            int LA16_0 = input.LA(1);

            if ( (LA16_0 == LIKE) )
            {
                alt16 = 1;
            }
            else if ( (LA16_0 == NOT) )
            {
                alt16 = 2;
            }
            else
            {
                NoViableAltException nvae = new NoViableAltException("", 16, 0, input);

                throw nvae;
            }
            switch (alt16)
            {
                case 1 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        LIKE51 = (IToken)Match(input, LIKE, Follow._LIKE_in_likeOperator889);
                        LIKE51_tree = (CommonTree)adaptor.Create(LIKE51);
                        adaptor.AddChild(root_0, LIKE51_tree);
                    }
                    break;
                case 2 :
                    {
                        NOT52 = (IToken)Match(input, NOT, Follow._NOT_in_likeOperator894);
                        stream_NOT.Add(NOT52);

                        LIKE53 = (IToken)Match(input, LIKE, Follow._LIKE_in_likeOperator896);
                        stream_LIKE.Add(LIKE53);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        adaptor.AddChild(root_0, (CommonTree)adaptor.Create(NOT_LIKE, "NOT_LIKE"));

                        retval.Tree = root_0;
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("regExOperator")]
    private AstParserRuleReturnScope<CommonTree, IToken> regExOperator()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken REGEX54 = null;
        IToken NOT55 = null;
        IToken REGEX56 = null;

        CommonTree REGEX54_tree = null;
        RewriteRuleTokenStream stream_REGEX = new RewriteRuleTokenStream(adaptor,"token REGEX");
        RewriteRuleTokenStream stream_NOT = new RewriteRuleTokenStream(adaptor,"token NOT");

        try
        {
            int alt17 = 2;
            int LA17_0 = input.LA(1);

            if ( (LA17_0 == REGEX) )
            {
                alt17 = 1;
            }
            else if ( (LA17_0 == NOT) )
            {
                alt17 = 2;
            }
            else
            {
                NoViableAltException nvae = new NoViableAltException("", 17, 0, input);

                throw nvae;
            }
            switch (alt17)
            {
                case 1 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        REGEX54 = (IToken)Match(input, REGEX, Follow._REGEX_in_regExOperator923);
                        REGEX54_tree = (CommonTree)adaptor.Create(REGEX54);
                        adaptor.AddChild(root_0, REGEX54_tree);
                    }
                    break;
                case 2 :
                    {
                        NOT55 = (IToken)Match(input, NOT, Follow._NOT_in_regExOperator928);
                        stream_NOT.Add(NOT55);

                        REGEX56 = (IToken)Match(input, REGEX, Follow._REGEX_in_regExOperator930);
                        stream_REGEX.Add(REGEX56);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        adaptor.AddChild(root_0, (CommonTree)adaptor.Create(NOT_REGEX, "NOT_REGEX"));

                        retval.Tree = root_0;
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("containsOperator")]
    private AstParserRuleReturnScope<CommonTree, IToken> containsOperator()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken CONTAINS57 = null;
        IToken NOT58 = null;
        IToken CONTAINS59 = null;

        CommonTree CONTAINS57_tree = null;
        RewriteRuleTokenStream stream_NOT = new RewriteRuleTokenStream(adaptor,"token NOT");
        RewriteRuleTokenStream stream_CONTAINS = new RewriteRuleTokenStream(adaptor,"token CONTAINS");

        try
        {
            int alt18 = 2;
            int LA18_0 = input.LA(1);

            if ( (LA18_0 == CONTAINS) )
            {
                alt18 = 1;
            }
            else if ( (LA18_0 == NOT) )
            {
                alt18 = 2;
            }
            else
            {
                NoViableAltException nvae = new NoViableAltException("", 18, 0, input);

                throw nvae;
            }
            switch (alt18)
            {
                case 1 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        CONTAINS57 = (IToken)Match(input, CONTAINS, Follow._CONTAINS_in_containsOperator957);
                        CONTAINS57_tree = (CommonTree)adaptor.Create(CONTAINS57);
                        adaptor.AddChild(root_0, CONTAINS57_tree);
                    }
                    break;
                case 2 :
                    {
                        NOT58 = (IToken)Match(input, NOT, Follow._NOT_in_containsOperator962);
                        stream_NOT.Add(NOT58);

                        CONTAINS59 = (IToken)Match(input, CONTAINS, Follow._CONTAINS_in_containsOperator964);
                        stream_CONTAINS.Add(CONTAINS59);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        adaptor.AddChild(root_0, (CommonTree)adaptor.Create(NOT_CONTAINS, "NOT_CONTAINS"));

                        retval.Tree = root_0;
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("compoundExpr")]
    private AstParserRuleReturnScope<CommonTree, IToken> compoundExpr()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        AstParserRuleReturnScope<CommonTree, IToken> value60 = null;
        AstParserRuleReturnScope<CommonTree, IToken> value61 = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            Match(input, OPEN, Follow._OPEN_in_compoundExpr981);

            PushFollow(Follow._value_in_compoundExpr984);
            value60 = value();
            PopFollow();

            adaptor.AddChild(root_0, value60.Tree);

            while (true)
            {
                int alt19 = 2;
                int LA19_0 = input.LA(1);

                if ( (LA19_0 == COMMA) )
                {
                    alt19 = 1;
                }

                if (alt19 != 1)
                    break;

                Match(input, COMMA, Follow._COMMA_in_compoundExpr987);

                PushFollow(Follow._value_in_compoundExpr990);
                value61 = value();
                PopFollow();

                adaptor.AddChild(root_0, value61.Tree);
            }

            Match(input, CLOSE, Follow._CLOSE_in_compoundExpr994);

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("relationalExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> relationalExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken set63 = null;
        AstParserRuleReturnScope<CommonTree, IToken> additiveExpression62 = null;
        AstParserRuleReturnScope<CommonTree, IToken> additiveExpression64 = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._additiveExpression_in_relationalExpression1010);
            additiveExpression62 = additiveExpression();
            PopFollow();

            adaptor.AddChild(root_0, additiveExpression62.Tree);

            while (true)
            {
                int alt20 = 2;
                int LA20_0 = input.LA(1);

                if ( ((LA20_0 >= GT && LA20_0 <= GTEQ) || (LA20_0 >= LT && LA20_0 <= LTEQ)) )
                {
                    alt20 = 1;
                }

                if (alt20 != 1)
                    break;

                set63 = input.LT(1);
                if ( (input.LA(1) >= GT && input.LA(1) <= GTEQ) || (input.LA(1) >= LT && input.LA(1) <= LTEQ) )
                {
                    input.Consume();
                    root_0 = (CommonTree)adaptor.BecomeRoot((CommonTree)adaptor.Create(set63), root_0);
                    state.errorRecovery = false;
                }
                else
                {
                    MismatchedSetException mse = new MismatchedSetException(null,input);
                    throw mse;
                }

                PushFollow(Follow._additiveExpression_in_relationalExpression1027);
                additiveExpression64 = additiveExpression();
                PopFollow();

                adaptor.AddChild(root_0, additiveExpression64.Tree);
            }

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("additiveExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> additiveExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken set66 = null;
        AstParserRuleReturnScope<CommonTree, IToken> multiplicativeExpression65 = null;
        AstParserRuleReturnScope<CommonTree, IToken> multiplicativeExpression67 = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._multiplicativeExpression_in_additiveExpression1050);
            multiplicativeExpression65 = multiplicativeExpression();
            PopFollow();

            adaptor.AddChild(root_0, multiplicativeExpression65.Tree);

            while (true)
            {
                int alt21 = 2;
                int LA21_0 = input.LA(1);

                if ( (LA21_0 == MINUS || LA21_0 == PLUS) )
                {
                    alt21 = 1;
                }

                if (alt21 != 1)
                    break;

                set66 = input.LT(1);
                if ( input.LA(1) == MINUS || input.LA(1) == PLUS )
                {
                    input.Consume();
                    root_0 = (CommonTree)adaptor.BecomeRoot((CommonTree)adaptor.Create(set66), root_0);
                    state.errorRecovery = false;
                }
                else
                {
                    MismatchedSetException mse = new MismatchedSetException(null,input);
                    throw mse;
                }

                PushFollow(Follow._multiplicativeExpression_in_additiveExpression1067);
                multiplicativeExpression67 = multiplicativeExpression();
                PopFollow();

                adaptor.AddChild(root_0, multiplicativeExpression67.Tree);
            }

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("multiplicativeExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> multiplicativeExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken set69 = null;
        AstParserRuleReturnScope<CommonTree, IToken> powerExpression68 = null;
        AstParserRuleReturnScope<CommonTree, IToken> powerExpression70 = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._powerExpression_in_multiplicativeExpression1090);
            powerExpression68 = powerExpression();
            PopFollow();

            adaptor.AddChild(root_0, powerExpression68.Tree);

            while (true)
            {
                int alt22 = 2;
                int LA22_0 = input.LA(1);

                if ( (LA22_0 == DIV || (LA22_0 >= MOD && LA22_0 <= MULT)) )
                {
                    alt22 = 1;
                }

                if (alt22 != 1)
                    break;

                set69 = input.LT(1);
                if ( input.LA(1) == DIV || (input.LA(1) >= MOD && input.LA(1) <= MULT) )
                {
                    input.Consume();
                    root_0 = (CommonTree)adaptor.BecomeRoot((CommonTree)adaptor.Create(set69), root_0);
                    state.errorRecovery = false;
                }
                else
                {
                    MismatchedSetException mse = new MismatchedSetException(null,input);
                    throw mse;
                }

                PushFollow(Follow._powerExpression_in_multiplicativeExpression1108);
                powerExpression70 = powerExpression();
                PopFollow();

                adaptor.AddChild(root_0, powerExpression70.Tree);
            }

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("powerExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> powerExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken POW72 = null;
        AstParserRuleReturnScope<CommonTree, IToken> unaryExpression71 = null;
        AstParserRuleReturnScope<CommonTree, IToken> unaryExpression73 = null;

        CommonTree POW72_tree = null;

        try
        {
            root_0 = (CommonTree)adaptor.Nil();

            PushFollow(Follow._unaryExpression_in_powerExpression1131);
            unaryExpression71 = unaryExpression();
            PopFollow();

            adaptor.AddChild(root_0, unaryExpression71.Tree);

            while (true)
            {
                int alt23 = 2;
                int LA23_0 = input.LA(1);

                if ( (LA23_0 == POW) )
                {
                    alt23 = 1;
                }

                if (alt23 != 1)
                    break;

                POW72 = (IToken)Match(input, POW, Follow._POW_in_powerExpression1136);
                POW72_tree = (CommonTree)adaptor.Create(POW72);
                root_0 = (CommonTree)adaptor.BecomeRoot(POW72_tree, root_0);

                PushFollow(Follow._unaryExpression_in_powerExpression1139);
                unaryExpression73 = unaryExpression();
                PopFollow();

                adaptor.AddChild(root_0, unaryExpression73.Tree);
            }

            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("unaryExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> unaryExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken NOT75 = null;
        IToken MINUS77 = null;
        AstParserRuleReturnScope<CommonTree, IToken> primaryExpression74 = null;
        AstParserRuleReturnScope<CommonTree, IToken> primaryExpression76 = null;
        AstParserRuleReturnScope<CommonTree, IToken> primaryExpression78 = null;

        CommonTree NOT75_tree = null;
        RewriteRuleTokenStream stream_MINUS = new RewriteRuleTokenStream(adaptor,"token MINUS");
        RewriteRuleSubtreeStream stream_primaryExpression = new RewriteRuleSubtreeStream(adaptor,"rule primaryExpression");
        try
        {
            int alt24 = 3;
            switch ( input.LA(1) )
            {
                case BOOLEAN:
                case CONTAINS:
                case DATETIME:
                case FLOAT:
                case HL7PATH:
                case IDENT:
                case IN:
                case INTEGER:
                case LIKE:
                case NULL:
                case OPEN:
                case REGEX:
                case STRING:
                case TABLE:
                    alt24 = 1;
                    break;
                case NOT:
                    alt24 = 2;
                    break;
                case MINUS:
                    alt24 = 3;
                    break;
                default:
                    throw new NoViableAltException("", 24, 0, input);
            }

            switch (alt24)
            {
                case 1 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        PushFollow(Follow._primaryExpression_in_unaryExpression1160);
                        primaryExpression74 = primaryExpression();
                        PopFollow();

                        adaptor.AddChild(root_0, primaryExpression74.Tree);
                    }
                    break;
                case 2 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        NOT75 = (IToken)Match(input, NOT, Follow._NOT_in_unaryExpression1165);
                        NOT75_tree = (CommonTree)adaptor.Create(NOT75);
                        root_0 = (CommonTree)adaptor.BecomeRoot(NOT75_tree, root_0);

                        PushFollow(Follow._primaryExpression_in_unaryExpression1168);
                        primaryExpression76 = primaryExpression();
                        PopFollow();

                        adaptor.AddChild(root_0, primaryExpression76.Tree);
                    }
                    break;
                case 3 :
                    {
                        MINUS77 = (IToken)Match(input, MINUS, Follow._MINUS_in_unaryExpression1173);
                        stream_MINUS.Add(MINUS77);

                        PushFollow(Follow._primaryExpression_in_unaryExpression1175);
                        primaryExpression78 = primaryExpression();
                        PopFollow();

                        stream_primaryExpression.Add(primaryExpression78.Tree);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        {
                            CommonTree root_1 = (CommonTree)adaptor.Nil();
                            root_1 = (CommonTree)adaptor.BecomeRoot((CommonTree)adaptor.Create(NEGATE, "NEGATE"), root_1);

                            adaptor.AddChild(root_1, stream_primaryExpression.NextTree());

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("primaryExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> primaryExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        AstParserRuleReturnScope<CommonTree, IToken> logicalExpression79 = null;
        AstParserRuleReturnScope<CommonTree, IToken> value80 = null;

        try
        {
            int alt25 = 2;
            int LA25_0 = input.LA(1);

            if ( (LA25_0 == OPEN) )
            {
                alt25 = 1;
            }
            else if ( (LA25_0 == BOOLEAN || LA25_0 == CONTAINS || LA25_0 == DATETIME || LA25_0 == FLOAT || (LA25_0 >= HL7PATH && LA25_0 <= INTEGER) || LA25_0 == LIKE || LA25_0 == NULL || LA25_0 == REGEX || LA25_0 == STRING || LA25_0 == TABLE) )
            {
                alt25 = 2;
            }
            else
            {
                NoViableAltException nvae = new NoViableAltException("", 25, 0, input);

                throw nvae;
            }
            switch (alt25)
            {
                case 1 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        Match(input, OPEN, Follow._OPEN_in_primaryExpression1203);

                        PushFollow(Follow._logicalExpression_in_primaryExpression1206);
                        logicalExpression79 = logicalExpression();
                        PopFollow();

                        adaptor.AddChild(root_0, logicalExpression79.Tree);

                        Match(input, CLOSE, Follow._CLOSE_in_primaryExpression1208);
                    }
                    break;
                case 2 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        PushFollow(Follow._value_in_primaryExpression1196);
                        value80 = value();
                        PopFollow();

                        adaptor.AddChild(root_0, value80.Tree);
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("value")]
    private AstParserRuleReturnScope<CommonTree, IToken> value()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken HL7PATH81 = null;
        IToken INTEGER82 = null;
        IToken FLOAT83 = null;
        IToken DATETIME84 = null;
        IToken BOOLEAN85 = null;
        IToken STRING86 = null;
        IToken NULL87 = null;
        AstParserRuleReturnScope<CommonTree, IToken> function88 = null;

        CommonTree HL7PATH81_tree = null;
        CommonTree INTEGER82_tree = null;
        CommonTree FLOAT83_tree = null;
        CommonTree DATETIME84_tree = null;
        CommonTree BOOLEAN85_tree = null;
        CommonTree STRING86_tree = null;
        CommonTree NULL87_tree = null;

        try
        {
            int alt26 = 8;
            switch ( input.LA(1) )
            {
                case HL7PATH:
                    alt26 = 1;
                    break;
                case INTEGER:
                    alt26 = 2;
                    break;
                case FLOAT:
                    alt26 = 3;
                    break;
                case DATETIME:
                    alt26 = 4;
                    break;
                case BOOLEAN:
                    alt26 = 5;
                    break;
                case STRING:
                    alt26 = 6;
                    break;
                case NULL:
                    alt26 = 7;
                    break;
                case CONTAINS:
                case IDENT:
                case IN:
                case LIKE:
                case REGEX:
                case TABLE:
                    alt26 = 8;
                    break;
                default:
                    throw new NoViableAltException("", 26, 0, input);
            }

            switch (alt26)
            {
                case 1 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        HL7PATH81 = (IToken)Match(input, HL7PATH, Follow._HL7PATH_in_value1423);
                        HL7PATH81_tree = (CommonTree)adaptor.Create(HL7PATH81);
                        adaptor.AddChild(root_0, HL7PATH81_tree);
                    }
                    break;
                case 2 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        INTEGER82 = (IToken)Match(input, INTEGER, Follow._INTEGER_in_value1429);
                        INTEGER82_tree = (CommonTree)adaptor.Create(INTEGER82);
                        adaptor.AddChild(root_0, INTEGER82_tree);
                    }
                    break;
                case 3 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        FLOAT83 = (IToken)Match(input, FLOAT, Follow._FLOAT_in_value1434);
                        FLOAT83_tree = (CommonTree)adaptor.Create(FLOAT83);
                        adaptor.AddChild(root_0, FLOAT83_tree);
                    }
                    break;
                case 4 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        DATETIME84 = (IToken)Match(input, DATETIME, Follow._DATETIME_in_value1439);
                        DATETIME84_tree = (CommonTree)adaptor.Create(DATETIME84);
                        adaptor.AddChild(root_0, DATETIME84_tree);
                    }
                    break;
                case 5 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        BOOLEAN85 = (IToken)Match(input, BOOLEAN, Follow._BOOLEAN_in_value1441);
                        BOOLEAN85_tree = (CommonTree)adaptor.Create(BOOLEAN85);
                        adaptor.AddChild(root_0, BOOLEAN85_tree);
                    }
                    break;
                case 6 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        STRING86 = (IToken)Match(input, STRING, Follow._STRING_in_value1453);
                        STRING86_tree = (CommonTree)adaptor.Create(STRING86);
                        adaptor.AddChild(root_0, STRING86_tree);
                    }
                    break;
                case 7 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        NULL87 = (IToken)Match(input, NULL, Follow._NULL_in_value1446);
                        NULL87_tree = (CommonTree)adaptor.Create(NULL87);
                        adaptor.AddChild(root_0, NULL87_tree);
                    }
                    break;
                case 8 :
                    {
                        root_0 = (CommonTree)adaptor.Nil();

                        PushFollow(Follow._function_in_value1460);
                        function88 = function();
                        PopFollow();

                        adaptor.AddChild(root_0, function88.Tree);
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("function")]
    private AstParserRuleReturnScope<CommonTree, IToken> function()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken TABLE89 = null;
        IToken OPEN90 = null;
        IToken COMMA92 = null;
        IToken COMMA94 = null;
        IToken CLOSE96 = null;
        IToken REGEX97 = null;
        IToken OPEN98 = null;
        IToken COMMA100 = null;
        IToken STRING101 = null;
        IToken CLOSE102 = null;
        IToken LIKE103 = null;
        IToken OPEN104 = null;
        IToken COMMA106 = null;
        IToken STRING107 = null;
        IToken CLOSE108 = null;
        IToken CONTAINS109 = null;
        IToken OPEN110 = null;
        IToken COMMA112 = null;
        IToken STRING113 = null;
        IToken CLOSE114 = null;
        IToken IN115 = null;
        IToken OPEN116 = null;
        IToken COMMA118 = null;
        IToken STRING119 = null;
        IToken CLOSE120 = null;
        IToken IDENT121 = null;
        IToken OPEN122 = null;
        IToken COMMA124 = null;
        IToken CLOSE126 = null;
        AstParserRuleReturnScope<CommonTree, IToken> expression91 = null;
        AstParserRuleReturnScope<CommonTree, IToken> tableExpression93 = null;
        AstParserRuleReturnScope<CommonTree, IToken> tableExpression95 = null;
        AstParserRuleReturnScope<CommonTree, IToken> expression99 = null;
        AstParserRuleReturnScope<CommonTree, IToken> expression105 = null;
        AstParserRuleReturnScope<CommonTree, IToken> expression111 = null;
        AstParserRuleReturnScope<CommonTree, IToken> expression117 = null;
        AstParserRuleReturnScope<CommonTree, IToken> logicalExpression123 = null;
        AstParserRuleReturnScope<CommonTree, IToken> logicalExpression125 = null;

        RewriteRuleTokenStream stream_OPEN = new RewriteRuleTokenStream(adaptor,"token OPEN");
        RewriteRuleTokenStream stream_TABLE = new RewriteRuleTokenStream(adaptor,"token TABLE");
        RewriteRuleTokenStream stream_IDENT = new RewriteRuleTokenStream(adaptor,"token IDENT");
        RewriteRuleTokenStream stream_REGEX = new RewriteRuleTokenStream(adaptor,"token REGEX");
        RewriteRuleTokenStream stream_IN = new RewriteRuleTokenStream(adaptor,"token IN");
        RewriteRuleTokenStream stream_CLOSE = new RewriteRuleTokenStream(adaptor,"token CLOSE");
        RewriteRuleTokenStream stream_COMMA = new RewriteRuleTokenStream(adaptor,"token COMMA");
        RewriteRuleTokenStream stream_CONTAINS = new RewriteRuleTokenStream(adaptor,"token CONTAINS");
        RewriteRuleTokenStream stream_LIKE = new RewriteRuleTokenStream(adaptor,"token LIKE");
        RewriteRuleTokenStream stream_STRING = new RewriteRuleTokenStream(adaptor,"token STRING");
        RewriteRuleSubtreeStream stream_expression = new RewriteRuleSubtreeStream(adaptor,"rule expression");
        RewriteRuleSubtreeStream stream_tableExpression = new RewriteRuleSubtreeStream(adaptor,"rule tableExpression");
        RewriteRuleSubtreeStream stream_logicalExpression = new RewriteRuleSubtreeStream(adaptor,"rule logicalExpression");
        try
        {
            int alt31 = 6;
            switch ( input.LA(1) )
            {
                case TABLE:
                    alt31 = 1;
                    break;
                case REGEX:
                    alt31 = 2;
                    break;
                case LIKE:
                    alt31 = 3;
                    break;
                case CONTAINS:
                    alt31 = 4;
                    break;
                case IN:
                    alt31 = 5;
                    break;
                case IDENT:
                    alt31 = 6;
                    break;
                default:
                    throw new NoViableAltException("", 31, 0, input);
            }

            switch (alt31)
            {
                case 1 :
                    {
                        TABLE89 = (IToken)Match(input, TABLE, Follow._TABLE_in_function1475);
                        stream_TABLE.Add(TABLE89);

                        OPEN90 = (IToken)Match(input, OPEN, Follow._OPEN_in_function1477);
                        stream_OPEN.Add(OPEN90);

                        PushFollow(Follow._expression_in_function1479);
                        expression91 = expression();
                        PopFollow();

                        stream_expression.Add(expression91.Tree);

                        COMMA92 = (IToken)Match(input, COMMA, Follow._COMMA_in_function1481);
                        stream_COMMA.Add(COMMA92);

                        PushFollow(Follow._tableExpression_in_function1483);
                        tableExpression93 = tableExpression();
                        PopFollow();

                        stream_tableExpression.Add(tableExpression93.Tree);

                        while (true)
                        {
                            int alt27 = 2;
                            int LA27_0 = input.LA(1);

                            if ( (LA27_0 == COMMA) )
                            {
                                alt27 = 1;
                            }

                            if (alt27 != 1)
                                break;

                            COMMA94 = (IToken)Match(input, COMMA, Follow._COMMA_in_function1486);
                            stream_COMMA.Add(COMMA94);

                            PushFollow(Follow._tableExpression_in_function1488);
                            tableExpression95 = tableExpression();
                            PopFollow();

                            stream_tableExpression.Add(tableExpression95.Tree);
                        }

                        CLOSE96 = (IToken)Match(input, CLOSE, Follow._CLOSE_in_function1492);
                        stream_CLOSE.Add(CLOSE96);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        {
                            CommonTree root_1 = (CommonTree)adaptor.Nil();
                            root_1 = (CommonTree)adaptor.BecomeRoot(stream_TABLE.NextNode(), root_1);

                            adaptor.AddChild(root_1, stream_expression.NextTree());
                            while ( stream_tableExpression.HasNext )
                            {
                                adaptor.AddChild(root_1, stream_tableExpression.NextTree());
                            }
                            stream_tableExpression.Reset();

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                    break;
                case 2 :
                    {
                        REGEX97 = (IToken)Match(input, REGEX, Follow._REGEX_in_function1500);
                        stream_REGEX.Add(REGEX97);

                        OPEN98 = (IToken)Match(input, OPEN, Follow._OPEN_in_function1502);
                        stream_OPEN.Add(OPEN98);

                        PushFollow(Follow._expression_in_function1504);
                        expression99 = expression();
                        PopFollow();

                        stream_expression.Add(expression99.Tree);

                        COMMA100 = (IToken)Match(input, COMMA, Follow._COMMA_in_function1506);
                        stream_COMMA.Add(COMMA100);

                        STRING101 = (IToken)Match(input, STRING, Follow._STRING_in_function1508);
                        stream_STRING.Add(STRING101);

                        CLOSE102 = (IToken)Match(input, CLOSE, Follow._CLOSE_in_function1510);
                        stream_CLOSE.Add(CLOSE102);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        {
                            CommonTree root_1 = (CommonTree)adaptor.Nil();
                            root_1 = (CommonTree)adaptor.BecomeRoot(stream_REGEX.NextNode(), root_1);

                            adaptor.AddChild(root_1, stream_expression.NextTree());
                            adaptor.AddChild(root_1, stream_STRING.NextNode());

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                    break;
                case 3 :
                    {
                        LIKE103 = (IToken)Match(input, LIKE, Follow._LIKE_in_function1527);
                        stream_LIKE.Add(LIKE103);

                        OPEN104 = (IToken)Match(input, OPEN, Follow._OPEN_in_function1529);
                        stream_OPEN.Add(OPEN104);

                        PushFollow(Follow._expression_in_function1531);
                        expression105 = expression();
                        PopFollow();

                        stream_expression.Add(expression105.Tree);

                        COMMA106 = (IToken)Match(input, COMMA, Follow._COMMA_in_function1533);
                        stream_COMMA.Add(COMMA106);

                        STRING107 = (IToken)Match(input, STRING, Follow._STRING_in_function1535);
                        stream_STRING.Add(STRING107);

                        CLOSE108 = (IToken)Match(input, CLOSE, Follow._CLOSE_in_function1537);
                        stream_CLOSE.Add(CLOSE108);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        {
                            CommonTree root_1 = (CommonTree)adaptor.Nil();
                            root_1 = (CommonTree)adaptor.BecomeRoot(stream_LIKE.NextNode(), root_1);

                            adaptor.AddChild(root_1, stream_expression.NextTree());
                            adaptor.AddChild(root_1, stream_STRING.NextNode());

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                    break;
                case 4 :
                    {
                        CONTAINS109 = (IToken)Match(input, CONTAINS, Follow._CONTAINS_in_function1554);
                        stream_CONTAINS.Add(CONTAINS109);

                        OPEN110 = (IToken)Match(input, OPEN, Follow._OPEN_in_function1556);
                        stream_OPEN.Add(OPEN110);

                        PushFollow(Follow._expression_in_function1558);
                        expression111 = expression();
                        PopFollow();

                        stream_expression.Add(expression111.Tree);

                        COMMA112 = (IToken)Match(input, COMMA, Follow._COMMA_in_function1560);
                        stream_COMMA.Add(COMMA112);

                        STRING113 = (IToken)Match(input, STRING, Follow._STRING_in_function1562);
                        stream_STRING.Add(STRING113);

                        CLOSE114 = (IToken)Match(input, CLOSE, Follow._CLOSE_in_function1564);
                        stream_CLOSE.Add(CLOSE114);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        {
                            CommonTree root_1 = (CommonTree)adaptor.Nil();
                            root_1 = (CommonTree)adaptor.BecomeRoot(stream_CONTAINS.NextNode(), root_1);

                            adaptor.AddChild(root_1, stream_expression.NextTree());
                            adaptor.AddChild(root_1, stream_STRING.NextNode());

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                    break;
                case 5 :
                    {
                        IN115 = (IToken)Match(input, IN, Follow._IN_in_function1581);
                        stream_IN.Add(IN115);

                        OPEN116 = (IToken)Match(input, OPEN, Follow._OPEN_in_function1583);
                        stream_OPEN.Add(OPEN116);

                        PushFollow(Follow._expression_in_function1585);
                        expression117 = expression();
                        PopFollow();

                        stream_expression.Add(expression117.Tree);

                        while (true)
                        {
                            int alt28 = 2;
                            int LA28_0 = input.LA(1);

                            if ( (LA28_0 == COMMA) )
                            {
                                alt28 = 1;
                            }

                            if (alt28 != 1)
                                break;

                            COMMA118 = (IToken)Match(input, COMMA, Follow._COMMA_in_function1588);
                            stream_COMMA.Add(COMMA118);

                            STRING119 = (IToken)Match(input, STRING, Follow._STRING_in_function1590);
                            stream_STRING.Add(STRING119);
                        }

                        CLOSE120 = (IToken)Match(input, CLOSE, Follow._CLOSE_in_function1593);
                        stream_CLOSE.Add(CLOSE120);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        {
                            CommonTree root_1 = (CommonTree)adaptor.Nil();
                            root_1 = (CommonTree)adaptor.BecomeRoot(stream_IN.NextNode(), root_1);

                            adaptor.AddChild(root_1, stream_expression.NextTree());
                            while ( stream_STRING.HasNext )
                            {
                                adaptor.AddChild(root_1, stream_STRING.NextNode());
                            }
                            stream_STRING.Reset();

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                    break;
                case 6 :
                    {
                        IDENT121 = (IToken)Match(input, IDENT, Follow._IDENT_in_function1618);
                        stream_IDENT.Add(IDENT121);

                        OPEN122 = (IToken)Match(input, OPEN, Follow._OPEN_in_function1620);
                        stream_OPEN.Add(OPEN122);

                        int alt30 = 2;
                        int LA30_0 = input.LA(1);

                        if ( (LA30_0 == BOOLEAN || LA30_0 == CONTAINS || LA30_0 == DATETIME || LA30_0 == FLOAT || (LA30_0 >= HL7PATH && LA30_0 <= INTEGER) || LA30_0 == LIKE || LA30_0 == MINUS || LA30_0 == NOT || LA30_0 == NULL || LA30_0 == OPEN || LA30_0 == REGEX || LA30_0 == STRING || LA30_0 == TABLE) )
                        {
                            alt30 = 1;
                        }
                        switch (alt30)
                        {
                            case 1 :
                                {
                                    PushFollow(Follow._logicalExpression_in_function1622);
                                    logicalExpression123 = logicalExpression();
                                    PopFollow();

                                    stream_logicalExpression.Add(logicalExpression123.Tree);

                                    while (true)
                                    {
                                        int alt29 = 2;
                                        int LA29_0 = input.LA(1);

                                        if ( (LA29_0 == COMMA) )
                                        {
                                            alt29 = 1;
                                        }

                                        if (alt29 != 1)
                                            break;

                                        COMMA124 = (IToken)Match(input, COMMA, Follow._COMMA_in_function1625);
                                        stream_COMMA.Add(COMMA124);

                                        PushFollow(Follow._logicalExpression_in_function1627);
                                        logicalExpression125 = logicalExpression();
                                        PopFollow();

                                        stream_logicalExpression.Add(logicalExpression125.Tree);
                                    }
                                }
                                break;
                        }

                        CLOSE126 = (IToken)Match(input, CLOSE, Follow._CLOSE_in_function1632);
                        stream_CLOSE.Add(CLOSE126);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        {
                            CommonTree root_1 = (CommonTree)adaptor.Nil();
                            root_1 = (CommonTree)adaptor.BecomeRoot(stream_IDENT.NextNode(), root_1);

                            while ( stream_logicalExpression.HasNext )
                            {
                                adaptor.AddChild(root_1, stream_logicalExpression.NextTree());
                            }
                            stream_logicalExpression.Reset();

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    [GrammarRule("tableExpression")]
    private AstParserRuleReturnScope<CommonTree, IToken> tableExpression()
    {
        AstParserRuleReturnScope<CommonTree, IToken> retval = new AstParserRuleReturnScope<CommonTree, IToken>();
        retval.Start = input.LT(1);

        CommonTree root_0 = null;

        IToken left = null;
        IToken right = null;
        IToken separator127 = null;
        IToken CONDITION128 = null;
        IToken separator129 = null;
        IToken STRING130 = null;

        RewriteRuleTokenStream stream_69 = new RewriteRuleTokenStream(adaptor,"token T__69");
        RewriteRuleTokenStream stream_CONDITION = new RewriteRuleTokenStream(adaptor,"token CONDITION");
        RewriteRuleTokenStream stream_STRING = new RewriteRuleTokenStream(adaptor,"token STRING");

        try
        {
            int alt32 = 2;
            int LA32_0 = input.LA(1);

            if ( (LA32_0 == STRING) )
            {
                alt32 = 1;
            }
            else if ( (LA32_0 == CONDITION) )
            {
                alt32 = 2;
            }
            else
            {
                NoViableAltException nvae = new NoViableAltException("", 32, 0, input);

                throw nvae;
            }
            switch (alt32)
            {
                case 1 :
                    {
                        left = (IToken)Match(input, STRING, Follow._STRING_in_tableExpression1670);
                        stream_STRING.Add(left);

                        separator127 = (IToken)Match(input, T__69, Follow._69_in_tableExpression1672);
                        stream_69.Add(separator127);

                        right = (IToken)Match(input, STRING, Follow._STRING_in_tableExpression1674);
                        stream_STRING.Add(right);

                        retval.Tree = root_0;
                        RewriteRuleTokenStream stream_right = new RewriteRuleTokenStream(adaptor, "token right", right);
                        RewriteRuleTokenStream stream_left = new RewriteRuleTokenStream(adaptor, "token left", left);
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        {
                            CommonTree root_1 = (CommonTree)adaptor.Nil();
                            root_1 = (CommonTree)adaptor.BecomeRoot(stream_69.NextNode(), root_1);

                            adaptor.AddChild(root_1, stream_left.NextNode());
                            adaptor.AddChild(root_1, stream_right.NextNode());

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                    break;
                case 2 :
                    {
                        CONDITION128 = (IToken)Match(input, CONDITION, Follow._CONDITION_in_tableExpression1690);
                        stream_CONDITION.Add(CONDITION128);

                        separator129 = (IToken)Match(input, T__69, Follow._69_in_tableExpression1692);
                        stream_69.Add(separator129);

                        STRING130 = (IToken)Match(input, STRING, Follow._STRING_in_tableExpression1694);
                        stream_STRING.Add(STRING130);

                        retval.Tree = root_0;
                        RewriteRuleSubtreeStream stream_retval = new RewriteRuleSubtreeStream(adaptor, "rule retval", retval!=null ? retval.Tree : null);

                        root_0 = (CommonTree)adaptor.Nil();
                        {
                            CommonTree root_1 = (CommonTree)adaptor.Nil();
                            root_1 = (CommonTree)adaptor.BecomeRoot(stream_69.NextNode(), root_1);

                            adaptor.AddChild(root_1, stream_CONDITION.NextNode());
                            adaptor.AddChild(root_1, stream_STRING.NextNode());

                            adaptor.AddChild(root_0, root_1);
                        }

                        retval.Tree = root_0;
                    }
                    break;
            }
            retval.Stop = input.LT(-1);

            retval.Tree = (CommonTree)adaptor.RulePostProcessing(root_0);
            adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);
        }
        catch (RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
            retval.Tree = (CommonTree)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), re);
        }
        return retval;
    }

    #region Follow sets
    private static class Follow
    {
        public static readonly BitSet _selectStatement_in_statement398 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _SELECT_in_selectStatement408 = new BitSet(new ulong[]{15287489285675044992UL});
        public static readonly BitSet _topClause_in_selectStatement410 = new BitSet(new ulong[]{6064117248820269184UL});
        public static readonly BitSet _selectedPropertiesList_in_selectStatement413 = new BitSet(new ulong[]{1073741824UL,4UL});
        public static readonly BitSet _intoExpression_in_selectStatement418 = new BitSet(new ulong[]{0UL,4UL});
        public static readonly BitSet _whereClause_in_selectStatement423 = new BitSet(new ulong[]{0UL});
        public static readonly BitSet _EOF_in_selectStatement429 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _TOP_in_topClause441 = new BitSet(new ulong[]{536870912UL});
        public static readonly BitSet _INTEGER_in_topClause443 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _WHERE_in_whereClause472 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _expression_in_whereClause477 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _listExpression_in_selectedPropertiesList489 = new BitSet(new ulong[]{514UL});
        public static readonly BitSet _COMMA_in_selectedPropertiesList492 = new BitSet(new ulong[]{6064117248820269184UL});
        public static readonly BitSet _listExpression_in_selectedPropertiesList494 = new BitSet(new ulong[]{514UL});
        public static readonly BitSet _INTO_in_intoExpression512 = new BitSet(new ulong[]{1152921504741064704UL});
        public static readonly BitSet _set_in_intoExpression516 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _expression_in_listExpression550 = new BitSet(new ulong[]{66UL});
        public static readonly BitSet _AS_in_listExpression554 = new BitSet(new ulong[]{1152921504741064704UL});
        public static readonly BitSet _set_in_listExpression556 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _MULT_in_listExpression587 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _conditional_expression_in_expression598 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _null_coalescing_expression_in_conditional_expression617 = new BitSet(new ulong[]{2050UL});
        public static readonly BitSet _CONDITION_in_conditional_expression624 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _expression_in_conditional_expression629 = new BitSet(new ulong[]{0UL,64UL});
        public static readonly BitSet _70_in_conditional_expression631 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _expression_in_conditional_expression635 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _logicalExpression_in_null_coalescing_expression649 = new BitSet(new ulong[]{4503599627370498UL});
        public static readonly BitSet _NULLCOALESCE_in_null_coalescing_expression654 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _logicalExpression_in_null_coalescing_expression657 = new BitSet(new ulong[]{4503599627370498UL});
        public static readonly BitSet _booleanAndExpression_in_logicalExpression673 = new BitSet(new ulong[]{18014398509481986UL});
        public static readonly BitSet _OR_in_logicalExpression678 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _booleanAndExpression_in_logicalExpression681 = new BitSet(new ulong[]{18014398509481986UL});
        public static readonly BitSet _equalityExpression_in_booleanAndExpression697 = new BitSet(new ulong[]{18UL});
        public static readonly BitSet _AND_in_booleanAndExpression702 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _equalityExpression_in_booleanAndExpression705 = new BitSet(new ulong[]{18UL});
        public static readonly BitSet _relationalExpression_in_equalityExpression722 = new BitSet(new ulong[]{288283163715768322UL});
        public static readonly BitSet _set_in_equalityExpression725 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _relationalExpression_in_equalityExpression736 = new BitSet(new ulong[]{35184372154370UL});
        public static readonly BitSet _inOperator_in_equalityExpression744 = new BitSet(new ulong[]{9007199254740992UL});
        public static readonly BitSet _compoundExpr_in_equalityExpression747 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _likeOperator_in_equalityExpression757 = new BitSet(new ulong[]{1152921504606846976UL});
        public static readonly BitSet _STRING_in_equalityExpression760 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _regExOperator_in_equalityExpression767 = new BitSet(new ulong[]{1152921504606846976UL});
        public static readonly BitSet _STRING_in_equalityExpression770 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _containsOperator_in_equalityExpression777 = new BitSet(new ulong[]{1152921504606846976UL});
        public static readonly BitSet _STRING_in_equalityExpression780 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _nullOperator_in_equalityExpression785 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _IS_in_nullOperator797 = new BitSet(new ulong[]{2251799813685248UL});
        public static readonly BitSet _NULL_in_nullOperator799 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _IS_in_nullOperator805 = new BitSet(new ulong[]{17592186044416UL});
        public static readonly BitSet _NOT_in_nullOperator807 = new BitSet(new ulong[]{2251799813685248UL});
        public static readonly BitSet _NULL_in_nullOperator809 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _NOT_in_nullOperator832 = new BitSet(new ulong[]{2251799813685248UL});
        public static readonly BitSet _NULL_in_nullOperator834 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _IN_in_inOperator858 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _NOT_in_inOperator863 = new BitSet(new ulong[]{268435456UL});
        public static readonly BitSet _IN_in_inOperator865 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _LIKE_in_likeOperator889 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _NOT_in_likeOperator894 = new BitSet(new ulong[]{8589934592UL});
        public static readonly BitSet _LIKE_in_likeOperator896 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _REGEX_in_regExOperator923 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _NOT_in_regExOperator928 = new BitSet(new ulong[]{288230376151711744UL});
        public static readonly BitSet _REGEX_in_regExOperator930 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _CONTAINS_in_containsOperator957 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _NOT_in_containsOperator962 = new BitSet(new ulong[]{4096UL});
        public static readonly BitSet _CONTAINS_in_containsOperator964 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _OPEN_in_compoundExpr981 = new BitSet(new ulong[]{6055089708600414336UL});
        public static readonly BitSet _value_in_compoundExpr984 = new BitSet(new ulong[]{768UL});
        public static readonly BitSet _COMMA_in_compoundExpr987 = new BitSet(new ulong[]{6055089708600414336UL});
        public static readonly BitSet _value_in_compoundExpr990 = new BitSet(new ulong[]{768UL});
        public static readonly BitSet _CLOSE_in_compoundExpr994 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _additiveExpression_in_relationalExpression1010 = new BitSet(new ulong[]{103104380930UL});
        public static readonly BitSet _set_in_relationalExpression1013 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _additiveExpression_in_relationalExpression1027 = new BitSet(new ulong[]{103104380930UL});
        public static readonly BitSet _multiplicativeExpression_in_additiveExpression1050 = new BitSet(new ulong[]{72058143793741826UL});
        public static readonly BitSet _set_in_additiveExpression1053 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _multiplicativeExpression_in_additiveExpression1067 = new BitSet(new ulong[]{72058143793741826UL});
        public static readonly BitSet _powerExpression_in_multiplicativeExpression1090 = new BitSet(new ulong[]{3298534916098UL});
        public static readonly BitSet _set_in_multiplicativeExpression1093 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _powerExpression_in_multiplicativeExpression1108 = new BitSet(new ulong[]{3298534916098UL});
        public static readonly BitSet _unaryExpression_in_powerExpression1131 = new BitSet(new ulong[]{144115188075855874UL});
        public static readonly BitSet _POW_in_powerExpression1136 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _unaryExpression_in_powerExpression1139 = new BitSet(new ulong[]{144115188075855874UL});
        public static readonly BitSet _primaryExpression_in_unaryExpression1160 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _NOT_in_unaryExpression1165 = new BitSet(new ulong[]{6064096907855155328UL});
        public static readonly BitSet _primaryExpression_in_unaryExpression1168 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _MINUS_in_unaryExpression1173 = new BitSet(new ulong[]{6064096907855155328UL});
        public static readonly BitSet _primaryExpression_in_unaryExpression1175 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _OPEN_in_primaryExpression1203 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _logicalExpression_in_primaryExpression1206 = new BitSet(new ulong[]{256UL});
        public static readonly BitSet _CLOSE_in_primaryExpression1208 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _value_in_primaryExpression1196 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _HL7PATH_in_value1423 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _INTEGER_in_value1429 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _FLOAT_in_value1434 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _DATETIME_in_value1439 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _BOOLEAN_in_value1441 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _STRING_in_value1453 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _NULL_in_value1446 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _function_in_value1460 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _TABLE_in_function1475 = new BitSet(new ulong[]{9007199254740992UL});
        public static readonly BitSet _OPEN_in_function1477 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _expression_in_function1479 = new BitSet(new ulong[]{512UL});
        public static readonly BitSet _COMMA_in_function1481 = new BitSet(new ulong[]{1152921504606849024UL});
        public static readonly BitSet _tableExpression_in_function1483 = new BitSet(new ulong[]{768UL});
        public static readonly BitSet _COMMA_in_function1486 = new BitSet(new ulong[]{1152921504606849024UL});
        public static readonly BitSet _tableExpression_in_function1488 = new BitSet(new ulong[]{768UL});
        public static readonly BitSet _CLOSE_in_function1492 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _REGEX_in_function1500 = new BitSet(new ulong[]{9007199254740992UL});
        public static readonly BitSet _OPEN_in_function1502 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _expression_in_function1504 = new BitSet(new ulong[]{512UL});
        public static readonly BitSet _COMMA_in_function1506 = new BitSet(new ulong[]{1152921504606846976UL});
        public static readonly BitSet _STRING_in_function1508 = new BitSet(new ulong[]{256UL});
        public static readonly BitSet _CLOSE_in_function1510 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _LIKE_in_function1527 = new BitSet(new ulong[]{9007199254740992UL});
        public static readonly BitSet _OPEN_in_function1529 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _expression_in_function1531 = new BitSet(new ulong[]{512UL});
        public static readonly BitSet _COMMA_in_function1533 = new BitSet(new ulong[]{1152921504606846976UL});
        public static readonly BitSet _STRING_in_function1535 = new BitSet(new ulong[]{256UL});
        public static readonly BitSet _CLOSE_in_function1537 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _CONTAINS_in_function1554 = new BitSet(new ulong[]{9007199254740992UL});
        public static readonly BitSet _OPEN_in_function1556 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _expression_in_function1558 = new BitSet(new ulong[]{512UL});
        public static readonly BitSet _COMMA_in_function1560 = new BitSet(new ulong[]{1152921504606846976UL});
        public static readonly BitSet _STRING_in_function1562 = new BitSet(new ulong[]{256UL});
        public static readonly BitSet _CLOSE_in_function1564 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _IN_in_function1581 = new BitSet(new ulong[]{9007199254740992UL});
        public static readonly BitSet _OPEN_in_function1583 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _expression_in_function1585 = new BitSet(new ulong[]{768UL});
        public static readonly BitSet _COMMA_in_function1588 = new BitSet(new ulong[]{1152921504606846976UL});
        public static readonly BitSet _STRING_in_function1590 = new BitSet(new ulong[]{768UL});
        public static readonly BitSet _CLOSE_in_function1593 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _IDENT_in_function1618 = new BitSet(new ulong[]{9007199254740992UL});
        public static readonly BitSet _OPEN_in_function1620 = new BitSet(new ulong[]{6064115049797013888UL});
        public static readonly BitSet _logicalExpression_in_function1622 = new BitSet(new ulong[]{768UL});
        public static readonly BitSet _COMMA_in_function1625 = new BitSet(new ulong[]{6064115049797013632UL});
        public static readonly BitSet _logicalExpression_in_function1627 = new BitSet(new ulong[]{768UL});
        public static readonly BitSet _CLOSE_in_function1632 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _STRING_in_tableExpression1670 = new BitSet(new ulong[]{0UL,32UL});
        public static readonly BitSet _69_in_tableExpression1672 = new BitSet(new ulong[]{1152921504606846976UL});
        public static readonly BitSet _STRING_in_tableExpression1674 = new BitSet(new ulong[]{2UL});
        public static readonly BitSet _CONDITION_in_tableExpression1690 = new BitSet(new ulong[]{0UL,32UL});
        public static readonly BitSet _69_in_tableExpression1692 = new BitSet(new ulong[]{1152921504606846976UL});
        public static readonly BitSet _STRING_in_tableExpression1694 = new BitSet(new ulong[]{2UL});
    }
    #endregion


}
}
#pragma warning restore 162
#pragma warning restore 219
