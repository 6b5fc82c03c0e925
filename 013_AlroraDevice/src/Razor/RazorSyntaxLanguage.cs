using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.VB.Implementation;
using ActiproSoftware.Text.Languages.Xml.Implementation;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Lexing.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace Alrora.Device.Razor
{
	/// <summary>
	/// XML language extended with a Razor directive state that hands code inside "@" blocks to the
	/// inner C# or VB language.
	/// </summary>
	public class RazorSyntaxLanguage : XmlSyntaxLanguage
	{
		private readonly ISyntaxLanguage _innerLanguage;

		public RazorSyntaxLanguage(WPFCustomCodeControlViewModel vm)
		{
			bool isCSharp = vm.SyntaxLanguage is CSharpSyntaxLanguage;
			// Store the inner language
			_innerLanguage = vm.SyntaxLanguage;

			// Only the VB inner language gets a Razor lexer registered. The C# inner language
			// keeps its own lexer.
			if (!isCSharp)
				SyntaxLanguageExtensions.RegisterLexer(_innerLanguage, new RazorVBasicLexer());

			// Handle the reference source project provider
			DotNetSyntaxLanguageExtensions.RegisterProjectAssembly(this, vm.SyntaxEditorProject);

			// Add my custom lexical state, parser, and tagger services
			var dynamicLexer = SyntaxLanguageExtensions.GetLexer(this) as IDynamicLexer;
			SyntaxLanguageExtensions.RegisterParser(this, isCSharp ? (IParser)new RazorCSharpParser(vm) : new RazorVBasicParser(vm));
			this.RegisterService(new TextViewTaggerProvider<RazorRegionTagger>("razorTagger"));

			RegisterService(isCSharp ? (CompletionProviderBase)new TranslatedCSharpCompletionProvider() : new TranslatedVBasicCompletionProvider());
			RegisterService(isCSharp ? (ParameterInfoProviderBase)new TranslatedCSharpParameterInfoProvider() : new TranslatedVBasicParameterInfoProvider());
			RegisterService(isCSharp ? (QuickInfoProviderBase)new TranslatedCSharpQuickInfoProvider() : new TranslatedVBasicQuickInfoProvider());

			// Add the Razor directive lexical state
			var mergable = (SyntaxLanguageExtensions.GetLexer(_innerLanguage) as IMergableLexer);
			// The lexer changes are made in one batch so the lexer is not rebuilt after each step.
			using (((IMergableLexer)dynamicLexer).CreateChangeBatch())
			{
				var lexicalState = new DynamicLexicalState(0, "RazorDirective");
				lexicalState.DefaultTokenKey = "RazorDirectiveText";
				dynamicLexer.LexicalStates.Add(lexicalState);
				// Inserting at index 0 gives the Razor state priority over the existing child
				// states.
				dynamicLexer.DefaultLexicalState.ChildLexicalStates.Insert(0, lexicalState);
				// Index 2 and pattern 0 depend on the XML lexer's built-in state layout. The
				// changed pattern leaves '@' unmatched so a directive can start there.
				dynamicLexer.LexicalStates[2].ChildLexicalStates.Insert(0, lexicalState);
				dynamicLexer.LexicalStates[2].LexicalPatternGroups[0].Patterns[0].Pattern = "[^@\">]+";

				// Add a new lexical scope that will end when we find the closing >
				var scope = new RazorScope(lexicalState, vm);
				lexicalState.LexicalScopes.Add(scope);

				// Add transition that allows the razor directive lexical state to use the inner language
				// when you are inside it
				lexicalState.Transition = new LexicalStateTransition(_innerLanguage, mergable.DefaultLexicalState, null);
			}
		}
	}
}
