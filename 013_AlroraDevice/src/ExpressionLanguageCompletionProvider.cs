/*
 * Provides IntelliPrompt completion for an expression language inside an ActiproSoftware
 * SyntaxEditor. Each request builds a new completion session that lists the language's operators
 * and functions, and each entry carries an HTML description and snippet text to insert. The
 * snippets are filled in from ActivePath, an HL7Path that falls back to
 * HL7Path.MessageTypeAndTriggerPath when empty, so a committed item already refers to a message
 * path. Before any item is built, the OnDisplayCompletionList hook, if assigned, receives the
 * session and the path and may replace the path; the provider keeps the new path for this request
 * and later ones. The items are then sorted ordinally through FunctionComparer and the session is
 * opened on the requesting view, and committing while the editor holds only 'Change_Me' clears
 * that text first.
 */
using System;
using System.Collections.Generic;

using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

using Alrora.Core.HL7;

namespace Alrora.Device
{
    /// <summary>
    /// Completion provider registered under the key "ExpressionLanguage"; its state is only the
    /// current path and the hook delegate, and each session is rebuilt from them on request.
    /// </summary>
    public class ExpressionLanguageCompletionProvider : ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionProviderBase
    {
        /// <summary>
        /// Orders completion items by their Text with ordinal (code-unit) comparison, so the list
        /// order does not depend on the current culture.
        /// </summary>
        public class FunctionComparer : IComparer<ICompletionItem>
        {
            public int Compare(ICompletionItem x, ICompletionItem y)
            {
                // Ordinal order compares raw character codes, so "?" (0x3F) and "??" sort before
                // every letter, uppercase sorts before lowercase ("LTrim" before "Left", "RTrim"
                // before "Remove"), and "In(" sorts before "IndexOf(" because '(' is lower than
                // 'd'. "Trim(expression)" comes before "Trim(expression,string)" because ')' is
                // lower than ','.
                return string.CompareOrdinal(x.Text, y.Text);
            }
        }

        /// <summary>
        /// Backing store for ActivePath. It may hold an empty path; readers go through the
        /// property, which substitutes a default in that case.
        /// </summary>
        HL7Path activePath;

        /// <summary>
        /// Public delegate field, not an event, invoked once per RequestSession before the built-in
        /// items are added; when null no hook runs and ActivePath is used unchanged.
        /// </summary>
        public EventHandler<CompletionListEventArg> OnDisplayCompletionList;

        /// <summary>
        /// Passes the fixed key "ExpressionLanguage" to the base provider, so every instance is
        /// created with the same key.
        /// </summary>
        public ExpressionLanguageCompletionProvider()
            : base("ExpressionLanguage")
        {
        }

        /// <summary>
        /// Path written into the snippet text of most items through string.Format, which renders it
        /// with its string form; the setter stores any value, including an empty one.
        /// </summary>
        public HL7Path ActivePath
        {
            set
            {
                activePath = value;
            }
            get
            {
                // An empty stored path is never handed out: for example, after ActivePath is set
                // to an empty path, reading it returns HL7Path.MessageTypeAndTriggerPath, so
                // snippets always contain a path.
                if (!activePath.IsEmpty()) return activePath;
                return HL7Path.MessageTypeAndTriggerPath;
            }
        }

        /// <summary>
        /// Builds a fresh session on every call with no reuse between requests, lets the hook
        /// adjust it, adds the built-in items, sorts them and opens the popup on the view; returns
        /// true when the session was opened.
        /// </summary>
        public override bool RequestSession(IEditorView view,
                                            bool canCommitWithoutPopup)
        {
            ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionSession session = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionSession();
            // Copies the caller's flag onto the session, so the session itself decides whether a
            // sole matching item can be committed without first showing the list.
            session.CanCommitWithoutPopup = canCommitWithoutPopup;
            // Handler captures the view, so it acts on the editor that requested this session. It
            // runs before each commit from this session and never sets Cancel, so the commit
            // always proceeds.
            session.Committing += delegate(object sender, System.ComponentModel.CancelEventArgs args)
            {
                // Exact, case-sensitive comparison against the whole document including the
                // quotes; text such as " 'Change_Me'" or anything more is left alone. Clearing
                // before the insert makes the committed snippet replace this placeholder instead
                // of landing beside it.
                if (view.SyntaxEditor.Text == "'Change_Me'") view.SyntaxEditor.Text = "";
            };

            // Guard needed because invoking a null delegate throws a NullReferenceException.
            if (OnDisplayCompletionList != null)
            {
                // Handing over the live session lets the handler add its own items; those are
                // sorted together with the built-in ones and are also affected by the 'Change_Me'
                // commit handler.
                CompletionListEventArg ccc = new CompletionListEventArg(session, ActivePath);
                OnDisplayCompletionList(this, ccc);
                // Reads the path back from the argument, so a handler can switch the path every
                // later snippet uses. Going through the setter means an empty result still falls
                // back to the default when read.
                this.ActivePath = ccc.ActivePath;
            }

            // One variable is reused for every entry; each object is added to the session before
            // the variable is reassigned, so earlier entries keep their own settings.
            ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem item;

            // Conditional-operator entry. The first constructor argument is the list text, which
            // is also what FunctionComparer sorts on; the image marks it as a function, and the
            // HTML string is its description.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("?",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">condition ? trueExpression : falseExpression</span><br/>" +
                "If the condition evaluates to true, the trueExpression is returned, otherwise the falseExpression is returned<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>condition</b> - must evaluate to a boolean value<br/>" +
                "<b>trueExpression</b> - returned if the condition is true<br/>" +
                "<b>falseExpression</b> - returned if the condition is false<br/><br/>" +
                "Example: MSH-3='ADM' ? 'HIS' : 'RIS', returns 'HIS' if MSH-3='ADM', otherwise 'RIS'</span>"));
            // Pre-text and post-text surround the caret on commit. With a path rendered as MSH-3
            // this gives MSH-3='' ? | MSH-3 : MSH-3 with the caret at the bar, ready for the true
            // branch.
            item.AutoCompletePreText = string.Format("{0}='' ? ", ActivePath);
            item.AutoCompletePostText = string.Format("{0} : {0}", ActivePath);
            session.Items.Add(item);

            // Null-coalescing operator entry; it sorts right after "?" because "?" is a prefix of
            // "??".
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("??",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">expression1 ?? expression2</span><br/>" +
                "Returns expression2, if expression1 is null otherwise returns expression1<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression1</b> - must evaluate to a string<br/>" +
                "<b>expression2</b> - must evaluate to a string<br/><br/>" +
                "Example: OBR-2 ?? OBR-3 ?? 'UNKNOWN' ='UNKNOWN' if OBR-2, and OBR-3 evaluate to empty.</span>"));
            // With a path rendered as OBR-2 the committed text is OBR-2 ?? | OBR-2, with the caret
            // between the operator and the fallback path.
            item.AutoCompletePreText = string.Format("{0} ?? ", ActivePath);
            item.AutoCompletePostText = string.Format("{0}", ActivePath);
            session.Items.Add(item);

            // The entry's list text names the second parameter allowedCharacters, which matches
            // the snippet below.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("FilterString(expression,allowedCharacters)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">FilterString(expression,allowable)</span><br/>" +
                "Returns a string containing only those characters specified in allowedCharacters<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>allowedCharacters</b> - characters that will pass through the filter<br/><br/>" +
                "Example: FilterString('AA00BB1234','01234')='001234'</span>"));
            // Leaves the caret after the comma, where the allowed characters go, with the closing
            // parenthesis already placed after it.
            item.AutoCompletePreText = string.Format("FilterString({0},", ActivePath);
            item.AutoCompletePostText = ")";
            session.Items.Add(item);

            // Function form of the conditional; its list text starts with "If(", which sorts it
            // before "In(" and "IndexOf(".
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("If(condition,trueExpression, falseExpression)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">In(condition,trueExpression,falseExpression)</span><br/>" +
                "If the condition evaluates to true, the trueExpression is returned, otherwise the falseExpression is returned<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>condition</b> - must evaluate to a boolean value<br/>" +
                "<b>trueExpression</b> - returned if the condition is true<br/>" +
                "<b>falseExpression</b> - returned if the condition is false<br/><br/>" +
                "Example: In(MSH-3,'ADM','HIS','RIS'), returns 'HIS' if MSH-3='ADM', otherwise 'RIS'</span>"));
            // With a path rendered as MSH-3 this produces If(MSH-3='',|MSH-3,MSH-3), so only the
            // compared value and branches need editing.
            item.AutoCompletePreText = string.Format("If({0}='',", ActivePath);
            item.AutoCompletePostText = string.Format("{0},{0})", ActivePath);
            session.Items.Add(item);

            // Membership test entry taking any number of strings after the expression.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("In(expression,string1,string2,...,stringN)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">In(expression,string1,string2,...,stringN)</span><br/>" +
                "Returns true if the expression evaluates to one, or more, int the list: string1...stringN, otherwise the false is returned<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>string1...stringN</b> - a list of strings to match<br/><br/>" +
                "Example: In(MSH-3,'ADM','HIS','RIS'), returns true if MSH-3 is one of 'ADM','HIS', or 'RIS'</span>"));
            // Post-text supplies two placeholder strings, giving In(MSH-3,|'s1', 's2') for a path
            // rendered as MSH-3.
            item.AutoCompletePreText = string.Format("In({0},", ActivePath);
            item.AutoCompletePostText = "'s1', 's2')";
            session.Items.Add(item);

            // Left accepts either a match string or a character count as its second argument; the
            // snippet starts with the string form.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("Left(expression,string/int)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">Left(expression,match/count)</span><br/>" +
                "Returns the left portion of a string <br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>match</b> - characters to match, or <b>count</b> - number of characters<br/><br/>" +
                "Example: Left('1234.56','.')='1234'<br/>" +
                "Example: Left('1234.56',4)=='1234'</span>"));
            // Inserts Left(path,|'?') so the caret sits before a quoted placeholder to overwrite;
            // the Right and two-argument trim entries below use the same '?' post-text.
            item.AutoCompletePreText = string.Format("Left({0},", ActivePath);
            item.AutoCompletePostText = "'?')";
            session.Items.Add(item);

            // Counterpart to Left that takes characters from the end of the string.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("Right(expression,string/int)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">Right(expression,match/count)</span><br/>" +
                "Returns the right most characters from a string<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>match</b> - characters to match, or <b>count</b> - number of characters<br/><br/>" +
                "Example: Right('1234.56','.')='56'<br/>" +
                "Example: Right('1234.56',4)='34.56'</span>"));
            item.AutoCompletePreText = string.Format("Right({0},", ActivePath);
            item.AutoCompletePostText = "'?')";
            session.Items.Add(item);

            // One-argument Trim; its list text sorts before the two-argument Trim because ')' is
            // lower than ','.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("Trim(expression)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">Trim(expression)</span><br/>" +
                "Trims the white space from the specified expression<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/><br/>" +
                "Example: Trim(' 1234.56 ')='1234.56'</span>"));
            // Pre-text stops before the closing parenthesis and post-text adds it, so the caret
            // lands just inside Trim(path|).
            item.AutoCompletePreText = string.Format("Trim({0}", ActivePath);
            item.AutoCompletePostText = ")";
            session.Items.Add(item);

            // Two-argument Trim whose second argument lists the characters to strip from both
            // ends.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("Trim(expression,string)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">Trim(expression,string)</span><br/>" +
                "Trims characters from the start and end of the specified expression<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>string</b> - characters to be trimmed<br/><br/>" +
                "Example: Trim('001234.5600')='1234.56'</span>"));
            item.AutoCompletePreText = string.Format("Trim({0},", ActivePath);
            item.AutoCompletePostText = "'?')";
            session.Items.Add(item);

            // Entries that set only pre-text, such as this one, insert the whole call before the
            // caret, so the caret ends after the closing parenthesis.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("LTrim(expression)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">LTrim(expression)</span><br/>" +
                "Trims the white space from the start of the specified expression<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/><br/>" +
                "Example: LTrim(' 1234.56 ')='1234.56 '</span>"));
            // Produces LTrim(path) in one piece with nothing after the caret.
            item.AutoCompletePreText = string.Format("LTrim({0})", ActivePath);
            session.Items.Add(item);

            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("LTrim(expression,string)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">LTrim(expression,string)</span><br/>" +
                "Trims characters from the start of the specified expression<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>string</b> - characters to be trimmed<br/><br/>" +
                "Example: LTrim('001234.5600','0')='1234.5600'</span>"));
            item.AutoCompletePreText = string.Format("LTrim({0},", ActivePath);
            item.AutoCompletePostText = "'?')";
            session.Items.Add(item);

            // One-argument RTrim; like LTrim it inserts the finished call with no post-text.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("RTrim(expression)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">RTrim(expression)</span><br/>" +
                "Trims the white space from the end of the specified expression<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/><br/>" +
                "Example: RTrim(' 1234.56 ')=' 1234.56'</span>"));
            item.AutoCompletePreText = string.Format("RTrim({0})", ActivePath);
            session.Items.Add(item);

            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("RTrim(expression,string)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">RTrim(expression,string)</span><br/>" +
                "Trims characters from the end of the specified expression<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>string</b> - characters to be trimmed<br/><br/>" +
                "Example: RTrim('001234.5600', '0')='001234.56'</span>"));
            item.AutoCompletePreText = string.Format("RTrim({0},", ActivePath);
            item.AutoCompletePostText = "'?')";
            session.Items.Add(item);

            // Length entry; the snippet is the complete call Len(path) with the caret after it.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("Len(expression)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">Len(expression)</span><br/>" +
                "Returns the length of the specified expression<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/><br/>" +
                "Example: Len('123456')=6</span>"));
            item.AutoCompletePreText = string.Format("Len({0})", ActivePath);
            session.Items.Add(item);

            // Position search entry; the caret lands before a '?' placeholder for the string to
            // find.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("IndexOf(expression,string)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">IndexOf(expression,string)</span><br/>" +
                "Returns the zero based index of the specified string within the express, otherwise 0<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>string</b> - characters to be matched<br/><br/>" +
                "Example: IndexOf('001234.5600','.')=7</span>"));
            item.AutoCompletePreText = string.Format("IndexOf({0},", ActivePath);
            item.AutoCompletePostText = "'?')";
            session.Items.Add(item);

            // Substring entry whose description gives the arguments as offset and maximum length.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("SubString(expression,offset,length)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">SubString(expression,offset,length)</span><br/>" +
                "Returns a portion of the given string using zero-based positioning<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>offset</b> - offset into the string (first char is offset 1)<br/>" +
                "<b>length</b> - maximum characters to return<br/><br/>" +
                "Example: SubString('001234.5600',2,4)='1234'</span>"));
            // Post-text fills in starting arguments, giving SubString(path,|0,10) with the caret
            // before them.
            item.AutoCompletePreText = string.Format("SubString({0},", ActivePath);
            item.AutoCompletePostText = "0,10)";
            session.Items.Add(item);

            // Split entry: separator characters and an index that picks one piece of the result.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("Split(expression,charArray,index)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">Split(expression,charArray,index)</span><br/>" +
                "Returns a portion of the given string using the array of character to determine where to split the string, and a 0 based index to select a portion of the string<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>char</b> - array of characters used to split the string<br/>" +
                "<b>index</b> - 0 based index into the string array<br/><br/>" +
                "Example: Split('ABD1/AP/PORT','/',1)='AP'</span>"));
            item.AutoCompletePreText = string.Format("Split({0},", ActivePath);
            // Default arguments split on a comma and take piece 0, giving Split(path,|',',0).
            item.AutoCompletePostText = "',',0)";
            session.Items.Add(item);

            // Replace entry; its description marks the old value as case sensitive.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("Replace(expression,string,string)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">Replace(expression,oldValue,newValue)</span><br/>" +
                "Returns a string with each occurance of oldValue replaced by newValue.<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>oldValue</b> - the string (case sensitive) to be replaced<br/>" +
                "<b>newValue</b> - the replacement string<br/><br/>" +
                "Example: Replace('408-354-7787','-','^')='408^354^7787'</span>"));
            item.AutoCompletePreText = string.Format("Replace({0},", ActivePath);
            item.AutoCompletePostText = "'old','new')";
            session.Items.Add(item);

            // Remove entry taking one or more strings to delete; the snippet supplies a single '?'
            // placeholder.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("Remove(expression,string1,string2,...,stringN)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">Remove(expression,string1,string2,...,stringN)</span><br/>" +
                "Returns a string with all occurances of string1...stringN removed.<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression</b> - must evaluate to a string<br/>" +
                "<b>string1...stringN</b> - strings (case sensitive) to be removed<br/><br/>" +
                "Example: Replace('408-354.7787','-','.')='4083547787'</span>"));
            item.AutoCompletePreText = string.Format("Remove({0},", ActivePath);
            item.AutoCompletePostText = "'?')";
            session.Items.Add(item);

            // Coalesce entry, the list form of the ?? operator.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("Coalesce(expression1,expression2,...,expressionN)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">Coalesce(expression1,expression2,...,expressionN)</span><br/>" +
                "Returns the first NON empty value from the list of expressions<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>expression1...expressionN</b> - expressions to evaluate<br/><br/>" +
                "Example: Coalesce(OBR-2,OBR-3,'UNKNOWN')='UNKNOWN', if OBR-2 and OBR-3 are empty</span>"));
            item.AutoCompletePreText = string.Format("Coalesce({0},", ActivePath);
            // With a path rendered as OBR-2 the result is Coalesce(OBR-2,|,OBR-2,'default'),
            // leaving the caret between two commas for another expression.
            item.AutoCompletePostText = string.Format(",{0},'default')", ActivePath);
            session.Items.Add(item);

            // Current date/time entry; its description states a default format of 'yyyyMMddhhmmss'
            // when none is given.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("GetDate(format='yyyyMMddhhmmss')",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">GetDate(format='yyyyMMddhhmmss.ffff')</span><br/>" +
                "Returns the current date/time with the specified format.<br/><br/>" +
                "<span style=\"color: #00008B;\"><b>format</b> - format the date should " +
                "be returned in. The default is 'yyyyMMddhhmmss'. y-year, M-month, d-day h-hour, m-minute, s-second, f-fraction of second, z-timezone offset<br/><br/>" +
                "Example: GetDate('yyyy-MM-dd hh:mm:ss.ffff zzzz')='2011-06-06 08:53:19.863'</span>"));
            // Has no path placeholder, so the inserted text is the same whatever ActivePath is.
            item.AutoCompletePreText = string.Format("GetDate()");
            session.Items.Add(item);

            // Segment-appending entry; its snippet inserts a single 'ZZZ' segment name to be
            // edited.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("AppendSegment(segmentName1, segmentName2,...)",
                   new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                   new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                   "<span style=\"color: #008000;\">AppendSegment(segmentName1, segmentName2,...)</span><br/>" +
                   "Appends one or more segments to the end of a message.<br/><br/>" +
                   "<span style=\"color: #00008B;\">Example:AppendSegment('PID', 'IN1', 'ORC', 'OBR')</span>"));
            item.AutoCompletePreText = string.Format("AppendSegment('ZZZ')");
            session.Items.Add(item);

            // Segment-fetching entry; the snippet supplies 'ZZZ' as the segment name.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("GetSegment(segmentName)",
                  new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                  new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                  "<span style=\"color: #008000;\">GetSegment(segmentName)</span><br/>" +
                  "Gets the entire segment as a string.<br/><br/>" +
                  "<span style=\"color: #00008B;\">Example:GetSegment(\"ZZZ\")</span>"));
            item.AutoCompletePreText = string.Format("GetSegment('ZZZ'");
            session.Items.Add(item);

            // Path-match entry whose description shows [*] wildcards for segment and field
            // repeats.
            item = new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem("MatchPath(path, value)",
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImageSourceProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CommonImage.CompletionItemFunction),
                new ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider(
                "<span style=\"color: #008000;\">MatchPath(path, value1, value2, value3)</span><br/>" +
                "Determines if any of the values exist in the message at the specified path. Wildcards are supported for the Segment Repeat, and Field Repeat<br/><br/>" +
                "<span style=\"color: #00008B;\">Example: MatchPath(OBR[*]-5.2, 'TEST1', 'TEST2') //match any OBR segement with field 5.2 set to TEST1, or TEST2.</span><br/>" +
                "<span style=\"color: #00008B;\">Example: MatchPath(PID-3[*].4, 'ORG1') //match PID-3 repeating field that has component 4 equal to ORG1.</span>"));
            // Inserts only the function name and opening parenthesis; the path and values are
            // typed by the user.
            item.AutoCompletePreText = string.Format("MatchPath(");
            session.Items.Add(item);

            // Opens the popup only when the list holds entries, which covers the built-in items
            // plus any the hook added.
            if (session.Items.Count > 0)
            {
                // Sorting happens after the hook, so handler-added items are merged into the
                // ordinal order rather than kept at the position where they were added.
                session.SortItems(new FunctionComparer());
                // Opening on the requesting view ties the popup to that editor, which is also the
                // editor the commit handler may clear.
                session.Open(view);
                return true;
            }

            // Reports to the caller that no session was opened.
            return false;
        }
    }
}
