/*
 * Builds an XML-based syntax language for Razor templates whose code parts are handled by a
 * supplied child language, and picks C# or VB services by the child's type. The constructor does
 * all the wiring in one pass. A VB child first gets a Razor VB lexer. When this language's lexer
 * is dynamic, a Razor parser, region taggers and translated IntelliPrompt providers are
 * registered. When the child's lexer is mergable, the HTML lexer also gains a directive state that
 * hands off to the child language. The getRazorInfo callback is shared by the parser and the
 * lexical scope.
 */
using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Languages.Xml.Implementation;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Lexing.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using System.Web.Razor;

namespace Alrora.Device.Razor
{
    /// <summary>
    /// Implements a language that combines multiple connected languages.
    /// </summary>
    public class RazorLanguage : XmlSyntaxLanguage
    {
        /// <summary>
        /// The same language instance is passed to the parser and to the lexer transition, and
        /// ChildLanguage exposes it.
        /// </summary>
        readonly ISyntaxLanguage _childLanguage;

        public RazorLanguage(ISyntaxLanguage childLanguage,  
            IProjectAssembly projectAssembly, Func<IParseRequest, Tuple<ParserResults, string>> getRazorInfo)
        {
            _childLanguage = childLanguage;
            // Any child that is not the C# language is treated as VB in every choice below.
            bool isCsharp = childLanguage is CSharpSyntaxLanguage;
            // Register lexers
            if (!isCsharp)
            {
                childLanguage.RegisterLexer(new RazorVbLexer());
            }

            this.RegisterProjectAssembly(projectAssembly);

            // The parser, taggers, providers and lexer changes all need a dynamic lexer. Without
            // one, only the project assembly is registered, plus the VB lexer on a non-C# child.
            if ((this.GetLexer() as ActiproSoftware.Text.Lexing.Implementation.IDynamicLexer) != null)
            {
                this.RegisterParser(new RazorParser(childLanguage, getRazorInfo));
                this.RegisterService(new TextViewTaggerProvider<RazorRegionTagger>("razorTagger"));
                this.RegisterService(new TextViewTaggerProvider<RazorChildRegionTagger>("razorChildLangTagger"));
                this.RegisterService(!isCsharp ? new TranslatedVBasicCompletionProvider() : (CompletionProviderBase)new TranslatedCSharpCompletionProvider());
                this.RegisterService(!isCsharp ? new TranslatedVBasicParameterInfoProvider() : (ParameterInfoProviderBase)new TranslatedCSharpParameterInfoProvider());
                this.RegisterService(!isCsharp ? new TranslatedVBasicQuickInfoProvider() : (QuickInfoProviderBase)new TranslatedCSharpQuickInfoProvider());
                this.RegisterService(new CSharpIndentProvider());

                #region Modify Base Languages
                if (childLanguage.GetLexer() is IMergableLexer)
                {
                    // The state edits below are made inside a change batch, which ends when the
                    // using block disposes it.
                    using (var changeBatch = ((IMergableLexer)this.GetLexer()).CreateChangeBatch())
                    {
                        // Create Razor Directive Lexical State
                        DynamicLexicalState htmlTagBlockState = new DynamicLexicalState(0, "RazorDirective");
                        htmlTagBlockState.DefaultTokenKey = "RazorDirectiveText";
                        ((IDynamicLexer)this.GetLexer()).LexicalStates.Add(htmlTagBlockState);
                        // Integrate into HTML Lexical State
                        ((IDynamicLexer)this.GetLexer()).DefaultLexicalState.ChildLexicalStates.Insert(0, htmlTagBlockState);
                        ((IDynamicLexer)this.GetLexer()).LexicalStates[2].ChildLexicalStates.Insert(0, htmlTagBlockState);
                        ((IDynamicLexer)this.GetLexer()).LexicalStates[2].LexicalPatternGroups[0].Patterns[0].Pattern = "[^@\">]+";

                        // Create Razor Scope
                        RazorScope razorScope = new RazorScope(htmlTagBlockState, getRazorInfo);
                        htmlTagBlockState.LexicalScopes.Add(razorScope);

                        // Create Transition Back to HTML
                        htmlTagBlockState.Transition = new LexicalStateTransition(childLanguage, ((IMergableLexer)childLanguage.GetLexer()).DefaultLexicalState, null);
                    }
                }
                #endregion
            }
        }


        public ISyntaxLanguage ChildLanguage
        {
            get
            {
                return _childLanguage;
            }
        }
    }
}
