using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Razor;
using System.Web.Razor.Generator;
using System.Web.Razor.Parser.SyntaxTree;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.Markup.Implementation;
using ActiproSoftware.Text.Languages.Xml.Parsing;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Text.Parsing.LLParser;
using ActiproSoftware.Text.Utility;

namespace Alrora.Device.Razor { 
    /// <summary>
    /// Parses a Razor template by building a hidden backing class in the child language, parsing it
    /// with the child parser, and recording which template ranges map to which ranges of the
    /// generated code.
    /// </summary>
    class RazorParser  : ParserBase
    {
        private readonly ISyntaxLanguage _childLanguage;
        private readonly ILLParser _childParser;
        private readonly Func<IParseRequest, Tuple<ParserResults, string>> _getRazorInfo;

        public RazorParser(ISyntaxLanguage childLanguage, Func<IParseRequest, Tuple<ParserResults, string>> getRazorInfo)
            : base("RazorParser")
        {
            _childLanguage = childLanguage;
            _childParser = childLanguage.GetParser() as ILLParser;
            _getRazorInfo  = getRazorInfo;
        }

        public override IParseData Parse(IParseRequest request)
        {
            #region Parameter Checking
            if (request == null)
                throw new ArgumentNullException("request");
            #endregion

            var parseData = new RazorParseData();

            parseData.Snapshot = request.Snapshot;
            {
                // Get tbe razor result
                Tuple<ParserResults, string> result = _getRazorInfo(request);
                // With no Razor result the returned data holds only the snapshot, with no
                // generated document and no mappings.
                if (result == null || result.Item1 == null)
                    return parseData;
                var razorResult = result.Item1;
                var type = result.Item2;
               // Create document from generation
                string generatedCode = _childLanguage is ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpSyntaxLanguage? GetGeneratedCSharpFromLocations(razorResult, type, parseData) 
                    : GetGeneratedVBasicFromLocations(razorResult, type, parseData, request);
                // Create a parse request for the document
                {
                    var generatedDocument = parseData.GeneratedDocument = new CodeDocument() { FileName = "__razorBackerClass", Language = _childLanguage };
                    generatedDocument.SetText(generatedCode);

                    var reader = generatedDocument.CurrentSnapshot.GetReader(0).BufferReader;
                    // The request id is a fresh GUID on every parse, so separate parses never
                    // share the same request key.
                    var generatedParseRequest = new ParseRequest(Guid.NewGuid().ToString(), reader, _childParser, generatedDocument) { Snapshot = generatedDocument.CurrentSnapshot };
                    generatedDocument.ParseData = _childParser.Parse(generatedParseRequest);
                }

                // Set generated tokens
                parseData.GeneratedParseData = parseData.GeneratedDocument.ParseData as ILLParseData;
            }
            return parseData;
        }

        /// <summary>
        /// Directive spans are copied to the top of the generated file and each code span is
        /// wrapped in its own method of _RazorContext. Every copied span adds a mapping of template
        /// range, generated range and the generated offsets of inserted semicolons.
        /// </summary>
        private string GetGeneratedCSharpFromLocations(ParserResults location, string modelTypeString, RazorParseData parseData)
        {
            StringBuilder generatedContents = new StringBuilder(
             "using System;\r" +
             "using System.Linq;\r" +
             "using Alrora.Core;\r" +
             "using Alrora.Device;\r" +
             "using Alrora.Share;\r" +
             "using Alrora.Core.HL7;\r");

            foreach (var span in location.Document.Flatten().Where(c => c.Parent.Type == BlockType.Directive))
            {
                // A bare "@" transition is skipped; it has no C# counterpart and would break
                // parsing.
                if (span.Content == "@")
                {
                    continue;
                }

                int currentLocation = generatedContents.Length;
                generatedContents.Append(span.Content);
                
                // A copied span keeps its length, so the template range and generated range are
                // the same length. For example, a span at template offset 10 of length 5 appended
                // at generated length 120 maps 10..15 onto 120..125.
                parseData.TextRangeMappings.Add(
                    Tuple.Create(
                    new TextRange(span.Start.AbsoluteIndex, span.Start.AbsoluteIndex + span.Length),
                    new TextRange(currentLocation, currentLocation + span.Length), new List<int>()));
            }

            generatedContents.Append("class _RazorContext {\r");
            // Model is returned as null; it only exists so completion can resolve the model type.
            // The same type also backs the "@Model" spelling used in templates.
            generatedContents.AppendFormat("public {0} Model\r{{\rget {{ return null; }}\r}}\r\r", modelTypeString);
            generatedContents.AppendFormat("public {0} @Model\r{{\rget {{ return null; }}\r}}\r\r", modelTypeString);
            generatedContents.Append("/// <summary>Writes content directly to the template. Content will be encoded. Use the @Raw method to write unencoded.\n/// </summary>\npublic void Write(Object obj)\r{\r}\r\r");
            generatedContents.Append("/// <summary>Writes content directly to the template. Content will not be encoded. Use the Write method to write encoded text.\n/// </summary>\npublic void Raw(Object obj)\r{\r}\r\r");
            var nodeAsList = location.Document.Flatten().ToList();
            for (int i = 0; i < nodeAsList.Count; i++)
            {
                var node = nodeAsList[i];
                // The "model" keyword span is left out because it is directive syntax, not a C#
                // statement.
                if (node.Parent.Type != BlockType.Directive && node.Kind == SpanKind.Code && !(node.Content == "model"))
                {
                    // The method name uses the span's list index, which is unique, so no two
                    // generated methods clash.
                    generatedContents.AppendFormat("public void Method_{0}() {{\r", i);

                    int currentLocation = generatedContents.Length;
                    string trimmedContents = node.Content.Trim();
                    int nodeLength = 0;
                    List<int> semiLocations = new List<int>();
                    // A span made only of braces and whitespace produces an empty method body and
                    // a zero-length mapping.
                    if (trimmedContents.Any(c => c != '{' && c != '}' && !char.IsWhiteSpace(c)))
                    {
                        int openBracketCount = trimmedContents.Count(c => c == '{');
                        int closeBracketCount = trimmedContents.Count(c => c == '}');

                        generatedContents.Append(node.Content);
                        nodeLength += node.Content.Length;

                        // An unbalanced span such as "if (x) {" keeps taking following spans until
                        // the brace counts match, so the statement and its closing brace end up in
                        // one method.
                        if (openBracketCount != closeBracketCount)
                        {
                            // Keep reading next nodes until brackets close
                            i++;
                            if (i < nodeAsList.Count)
                            {
                                var subNode = nodeAsList[i];
                                while (openBracketCount != closeBracketCount && subNode != null)
                                {
                                    if (subNode.Kind != SpanKind.Transition && subNode.Kind != SpanKind.Comment && subNode.Kind != SpanKind.Markup)
                                    {
                                        generatedContents.Append(subNode.Content);
                                        if (subNode.Parent.Type == BlockType.Expression)
                                        {
                                            // An expression nested inside a code block gets a
                                            // semicolon so it parses as a statement. The offset of
                                            // that semicolon is recorded, because it has no
                                            // counterpart in the template.
                                            generatedContents.Append(";");
                                            semiLocations.Add(generatedContents.Length - 1);
                                        }
                                        openBracketCount += subNode.Content.Count(c => c == '{');
                                        closeBracketCount += subNode.Content.Count(c => c == '}');
                                    }
                                    else
                                    {
                                        // Markup, comments and transitions are replaced by spaces
                                        // of the same length, which keeps later generated offsets
                                        // in step with template offsets within the mapped range.
                                        generatedContents.Append("".PadLeft(subNode.Length, ' '));
                                    }

                                    nodeLength += subNode.Length;

                                    if (openBracketCount != closeBracketCount)
                                    {
                                        i++;
                                        if (i >= nodeAsList.Count)
                                            break;
                                        subNode = nodeAsList[i];
                                    }
                                }
                            }
                        }


                        if (node.Parent.Type == BlockType.Expression)
                        {
                            // Only the semicolon is counted in nodeLength, so the mapped template
                            // range ends one character past the span.
                            generatedContents.Append(";");
                            nodeLength += 1;
                        }
                    }
                    generatedContents.Append("\r}\r");
                    parseData.TextRangeMappings.Add(Tuple.Create(
                        new TextRange(node.Start.AbsoluteIndex, node.Start.AbsoluteIndex + nodeLength),
                        new TextRange(currentLocation, currentLocation + nodeLength), semiLocations));
                }
            }
            generatedContents.Append("}\r");
            return generatedContents.ToString();
        }

        /// <summary>
        /// VB counterpart of the C# generator, using keyword counts in place of brace counts to
        /// decide where a block ends. Running out of spans while a block is still open makes the
        /// method return null.
        /// </summary>
        private string GetGeneratedVBasicFromLocations(ParserResults location, string modelTypeString, RazorParseData parseData, IParseRequest request)
        {
            StringBuilder generatedContents = new StringBuilder(
            "Imports System\r" +
            "Imports System.Linq\r" +
            "Imports Alrora.Core\r" +
            "Imports Alrora.Device\r" +
            "Imports Alrora.Share\r" +
            "Imports Alrora.Core.HL7\r");

            foreach (var span in location.Document.Flatten().Where(c => c.Parent.Type == BlockType.Directive))
            {
                if (span.Content == "@")
                {
                    continue;
                }

                int currentLocation = generatedContents.Length;
                // A line break is added after each directive span because VB statements end at
                // line ends. It is not counted in the mapped length.
                generatedContents.Append(span.Content + "\r");
                
                parseData.TextRangeMappings.Add(Tuple.Create(
                    new TextRange(span.Start.AbsoluteIndex, span.Start.AbsoluteIndex + span.Length),
                    new TextRange(currentLocation, currentLocation + span.Length), new List<int>()));
            }

            generatedContents.Append("Public Class _RazorContext\r\r");
            generatedContents.AppendFormat("Public ReadOnly Property Model As {0}\rGet\r Return Nothing\r End Get\rEnd Property\r", modelTypeString);
            generatedContents.AppendFormat("Public ReadOnly Property @Model As {0}\rGet\r Return Nothing\r End Get\rEnd Property\r", modelTypeString);
            generatedContents.Append("Public Sub Write(obj As Object)\rEnd Sub\r\r");
            generatedContents.Append("Public Sub Raw(obj As Object)\rEnd Sub\r\r");
            var nodeAsList = location.Document.Flatten().ToList();
            for (int i = 0; i < nodeAsList.Count; i++)
            {

                var node = nodeAsList[i];
                // Unlike the C# path, a "model" span is not excluded here.
                if (node.Parent.Type != BlockType.Directive && node.Kind == SpanKind.Code)
                {
                    generatedContents.AppendFormat("Public Sub Method_{0}()\r", i);

                    int currentLocation = generatedContents.Length;
                    string trimmedContents = node.Content.Trim();
                    int nodeLength = 0;
                    
                    if (trimmedContents.Any(c => !char.IsWhiteSpace(c) && c != ':'))
                    {
                      
                        // "If", "While", "For" and "@Code" open a block; "End" and "Next" close
                        // one. "End If" therefore counts one opener and one closer, which leaves
                        // the balance unchanged.
                        int trimmedStart = node.Start.AbsoluteIndex + (node.Content.Length - node.Content.TrimStart().Length);
                        int startIfCount = (this.GetNumberOfLocations(trimmedContents, "If", trimmedStart, request.Snapshot.Text)
                            + this.GetNumberOfLocations(trimmedContents, "While", trimmedStart, request.Snapshot.Text)
                            + this.GetNumberOfLocations(trimmedContents, "For", trimmedStart, request.Snapshot.Text)
                            + this.GetNumberOfLocations(trimmedContents, "@Code", trimmedStart, request.Snapshot.Text));
                        int endIfCount = this.GetNumberOfLocations(trimmedContents, "End", trimmedStart, request.Snapshot.Text)
                            + this.GetNumberOfLocations(trimmedContents, "Next", trimmedStart, request.Snapshot.Text);

                        generatedContents.Append(node.Content);
                        nodeLength += node.Content.Length;

                        if (startIfCount != endIfCount)
                        {// Keep reading next nodes until If Statements close
                            i++;
                            if (i >= nodeAsList.Count)
                                return null;

                            var subNode = nodeAsList[i];
                            while (startIfCount != endIfCount && subNode != null)
                            {
                                if (subNode.Kind != SpanKind.Transition && subNode.Kind != SpanKind.Comment && subNode.Kind != SpanKind.Markup && subNode.Content != ":")
                                {
                                    generatedContents.Append(subNode.Content);
                                    int currentEndCount = (this.GetNumberOfLocations(subNode.Content, "End", subNode.Start.AbsoluteIndex, request.Snapshot.Text)
                                        + this.GetNumberOfLocations(subNode.Content, "Next", subNode.Start.AbsoluteIndex, request.Snapshot.Text));
                                    // Opening keywords in a sub-span are only counted when it
                                    // holds no closing keyword, so a line such as "End If" is
                                    // counted once, as a closer.
                                    if (currentEndCount == 0)
                                    {
                                        startIfCount += (this.GetNumberOfLocations(subNode.Content, "If", subNode.Start.AbsoluteIndex, request.Snapshot.Text)
                                    + this.GetNumberOfLocations(subNode.Content, "While", subNode.Start.AbsoluteIndex, request.Snapshot.Text)
                                    + this.GetNumberOfLocations(subNode.Content, "For", subNode.Start.AbsoluteIndex, request.Snapshot.Text)
                                    + this.GetNumberOfLocations(subNode.Content, "@Code", subNode.Start.AbsoluteIndex, request.Snapshot.Text));
                                    }
                                    else
                                        endIfCount += currentEndCount;
                                }
                                else
                                {
                                    generatedContents.Append("".PadLeft(subNode.Length > 0 ? subNode.Length - 1 : subNode.Length, ' ')+ '\r');
                                }

                                nodeLength += subNode.Length;

                                if (startIfCount != endIfCount)
                                {
                                    i++;
                                    if (i >= nodeAsList.Count)
                                        return null;

                                    subNode = nodeAsList[i];
                                }
                            }
                        }
                    }
                    generatedContents.Append("\rEnd Sub\r");
                    parseData.TextRangeMappings.Add(Tuple.Create(
                        new TextRange(node.Start.AbsoluteIndex, node.Start.AbsoluteIndex + nodeLength),
                        new TextRange(currentLocation, currentLocation + nodeLength), new List<int>()));
                }
            }
            generatedContents.Append("End Class\r");
            return generatedContents.ToString();
        }

        /// <summary>
        /// Counts case-insensitive occurrences of value in text and accepts only whole words.
        /// startIndex is the offset of text within fullText, and the characters on either side are
        /// read from fullText.
        /// </summary>
        private int GetNumberOfLocations(string text, string value, int startIndex, string fullText)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("the string to find may not be empty", "value");

            int occurrenceCount = 0;
            int index = 0;
            while ((index = text.IndexOf(value, index, StringComparison.InvariantCultureIgnoreCase)) != -1)
            {
                // A match at the very start of the document, or one that reaches the end of it, is
                // counted with no boundary check.
                if (startIndex+index + value.Length < fullText.Length && startIndex>0)
                {
                    char before = char.Parse(fullText.Substring(startIndex + index - 1, 1));
                    char after = char.Parse(fullText.Substring(startIndex + index + value.Length, 1));
                    // A match counts only when whitespace or '@' is before it and whitespace is
                    // after it. So "Endif" and "For(" are not counted.
                    if (char.IsWhiteSpace(before) || before == '@')
                    {
                        if (char.IsWhiteSpace(after))
                            occurrenceCount++;
                    }
                }
                else
                {
                    occurrenceCount++;
                }

                // The search moves on by the length of the keyword, so overlapping matches are
                // never counted twice.
                index += value.Length;
            }


            return occurrenceCount;
        }
    }
}
