/*
 * Parses a Razor template by turning its code into a generated C# or VB class and running the
 * child language's parser on it. Parse asks the supplied callback for the Razor parser results and
 * the model type. ParseCSharp or ParseVb writes the generated source and records which template
 * ranges map to which generated ranges. The child parser's result is stored on a new code document
 * held by the parse data. Expression spans become top-level lines. Each code span, together with
 * any later spans needed to close its blocks, becomes one method of a _RazorContext class that
 * also declares Model, Write and Raw stubs.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Text.Parsing.LLParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Razor;
using System.Web.Razor.Parser.SyntaxTree;

namespace Alrora.Device.Razor
{
  /// <summary>
  /// Represents a parser that uses Razor and a child parser.
  /// </summary>
  class RazorParser : ParserBase
  {
    private readonly ISyntaxLanguage m_ChildLanguage;
    /// <summary>
    /// Taken from the child language at construction, and used to parse the generated document on
    /// every Parse call.
    /// </summary>
    private readonly ILLParser       m_ChildParser;
    private readonly Func<IParseRequest, Tuple<ParserResults,string>> m_GetRazorTree;

    /// <summary>
    /// Initializes a new instance of the <see cref="RazorParser"/> class.
    /// </summary>
    /// <param name="childLanguage">The child language.</param>
    public RazorParser(ISyntaxLanguage childLanguage, Func<IParseRequest, Tuple<ParserResults,string>> getRazorTree)
      : base("RazorParser")
    {
      m_ChildLanguage = childLanguage;


      m_ChildParser = childLanguage.GetParser() as ILLParser;
      m_GetRazorTree = getRazorTree;
    }

    /// <summary>
    /// Parses the specified request.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>The parse data.</returns>
    public override IParseData Parse(IParseRequest request)
    {
      if (request == null)
        throw new ArgumentNullException("request");

      var parseResult = new RazorParseData()
      {
        Snapshot = request.Snapshot,
      };

      // The callback supplies both the Razor parse results (Item1) and the model type name
      // (Item2), which becomes the type of the Model property.
      var razorInfo = m_GetRazorTree(request);

      // With no Razor results, the parse data comes back with only its snapshot set, so it has no
      // generated document and no child parse data.
      if (razorInfo == null || razorInfo.Item1==null) return parseResult;
      var results = razorInfo.Item1;
      var modelType = razorInfo.Item2;

      string generatedCode = m_ChildLanguage is ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpSyntaxLanguage
          ? ParseCSharp(results, modelType, parseResult)
          : ParseVb(results, modelType, parseResult, request);

      // The generated source lives in its own document that uses the child language, so the child
      // parser works on ordinary C# or VB text.
      var doc = parseResult.GeneratedDocument = new ActiproSoftware.Text.Implementation.CodeDocument()
      {
        FileName = "__razorBackerClass",

        Language = m_ChildLanguage,
      };

      doc.SetText(generatedCode);

      var reader = doc.CurrentSnapshot.GetReader().BufferReader;
      // A new GUID is used as the request id each time. The child parser is called directly, so
      // parsing finishes before Parse returns.
      var childParseRequest = new ParseRequest(Guid.NewGuid().ToString(), reader,
          m_ChildParser, doc)
      {
        Snapshot = doc.CurrentSnapshot,
      };

      // The child result is stored both on the generated document and, cast to ILLParseData, on
      // the returned parse data.
      doc.ParseData = m_ChildParser.Parse(childParseRequest);

      parseResult.GeneratedParseData = doc.ParseData as ILLParseData;

      return parseResult;
    }

    /// <summary>
    /// Parses the specified C# markup.
    /// </summary>
    /// <param name="razorTree">The razorTree.</param>
    /// <param name="modelType">Type of the model.</param>
    /// <param name="parseData">The parse data.</param>
    private string ParseCSharp(ParserResults razorTree, string modelType, RazorParseData parseData)
    {
      // Generated lines are separated by '\r'. Every generated offset recorded in
      // TextRangeMappings is an index into this builder.
      var result = new StringBuilder("using System;\rusing System.Linq;\rusing Alrora.Core;\rusing Alrora.Device;\rusing Alrora.Share;\rusing Alrora.Core.HL7;\r");

      // Expression spans are written before the class, each mapped one to one from its template
      // range to its generated range. The lone '@' transition span is skipped.
      foreach (Span span in razorTree.Document.Flatten().Where(s => s.Parent.Type == BlockType.Expression))
      {
        if (span.Content == "@") continue;

        int lineStart = result.Length;

        result.Append(span.Content);

        parseData.TextRangeMappings.Add(Tuple.Create(
            new TextRange(span.Start.AbsoluteIndex, span.Start.AbsoluteIndex + span.Length),
            new TextRange(lineStart, lineStart + span.Length), new List<int>()));
      }
      // The class opens only after all expression lines, so those lines sit outside it at the top
      // level.
      result.Append("class _RazorContext {\r");

      // Model and @Model are stubs typed with the callback's model type name, and both return
      // null.
      result.AppendFormat("public {0} Model\r{{\rget {{ return null; }}\r}}\r\r", modelType);
      result.AppendFormat("public {0} @Model\r{{\rget {{ return null; }}\r}}\r\r", modelType);
      
      result.Append("/// <summary>Writes content directly to the template. Content will be encoded. Use the @Raw method to write unencoded.\n/// </summary>\n"
          +"public void Write(Object obj)\r{\r}\r\r");
      result.Append("/// <summary>Writes content directly to the template. Content will not be encoded. Use the Write method to write encoded text.\n/// </summary>\n"
          + "public void Raw(Object obj)\r{\r}\r\r");

      // The flattened list is indexed so the inner loop can consume later spans by advancing i;
      // the outer loop then continues past them. Method names use the index of the first span, so
      // they stay unique.
      var flatDocument = razorTree.Document.Flatten().ToList();
      for (int i = 0; i < flatDocument.Count; i++)
      {
        Span span = flatDocument[i];
        // Markup, metacode, transitions and spans under an expression block are never turned into
        // methods. A span whose content is exactly "model" is skipped as well.
        if (span.Parent.Type == BlockType.Expression || span.Kind != SpanKind.Code)
          continue;

        if (span.Content == "model")
          continue;

        result.AppendFormat("public void Method_{0}() {{\r", i);

        int lineStart = result.Length;

        string codeTrim = span.Content.Trim();
        int totalLength = 0;

        var offsetList = new List<int>();
          // A span holding only whitespace and braces produces an empty method with a zero-length
          // mapping, because totalLength stays 0.
          if (codeTrim.Any(c => !(char.IsWhiteSpace(c) || c == '}' || c == '{')))
          {
            int openCurlyBraces = codeTrim.Count(c => c == '{');
            int closeCurlyBraces = codeTrim.Count(c => c == '}');

            result.Append(span.Content);
            totalLength += span.Content.Length;

            // Unbalanced braces mean the block continues in later spans. For example, "if (x) {"
            // has 1 open brace and 0 close braces, so spans are pulled in until one carrying '}'
            // levels the counts or the list ends.
            if (openCurlyBraces != closeCurlyBraces)
            {
              i++;

              var newSpan = i < flatDocument.Count ? flatDocument[i] : null;

              while (openCurlyBraces != closeCurlyBraces && newSpan != null)
              {
                // Metacode, transitions and comments are replaced by the same number of spaces, so
                // later text keeps its distance from the method start.
                if (newSpan.Kind != SpanKind.MetaCode && newSpan.Kind != SpanKind.Transition
                    && newSpan.Kind != SpanKind.Comment)
                {
                  result.Append(newSpan.Content);

                  // Each statement span gets a ';' appended. Its generated index goes into
                  // offsetList, because these inserted characters are not counted in totalLength.
                  if (newSpan.Parent.Type == BlockType.Statement)
                  {
                    result.Append(";");
                    offsetList.Add(result.Length - 1);
                  }

                  openCurlyBraces += newSpan.Content.Count(c => c == '{');
                  closeCurlyBraces += newSpan.Content.Count(c => c == '}');
                }
                else
                  result.Append("".PadLeft(newSpan.Length, ' '));

                // totalLength grows by template length only, so the template and generated ranges
                // of the mapping have the same length.
                totalLength += newSpan.Length;
                
                if (openCurlyBraces != closeCurlyBraces)
                {
                  ++i;
                  if (i >= flatDocument.Count)
                    break;
                  newSpan = flatDocument[i];
                }

              }
            }


            // The ';' that closes the first span is counted in totalLength, unlike the ones
            // inserted inside the loop.
            if (span.Parent.Type == BlockType.Statement)
            {
              result.Append(";");
              totalLength += 1;
            }
          }

        result.Append("\r}\r");

        // Maps the template range that starts at the first span onto the method body. offsetList
        // carries the positions of the inserted semicolons.
        parseData.TextRangeMappings.Add(Tuple.Create(
            new TextRange(span.Start.AbsoluteIndex, span.Start.AbsoluteIndex + totalLength),
            new TextRange(lineStart, lineStart + totalLength), offsetList));
      }

      result.Append("}\r");

      return result.ToString();
    }

    /// <summary>
    /// Parses the specified VB.NET markup.
    /// </summary>
    /// <param name="razorTree">The razorTree.</param>
    /// <param name="modelType">Type of the model.</param>
    /// <param name="parseData">The parse data.</param>
    private string ParseVb(ParserResults razorTree, 
      string modelType, RazorParseData parseData, IParseRequest request)
    {
      // Uses the same layout as the C# version but with VB Imports. Each expression span is
      // followed by '\r' so that it forms its own line.
      var result = new StringBuilder("Imports System\rImports System.Linq\rImports Alrora.Core\rImports Alrora.Device\rImports Alrora.Share\rImports Alrora.Core.HL7\r");
      
      foreach (Span span in razorTree.Document.Flatten().Where(s => s.Parent.Type == BlockType.Expression))
      {
        if (span.Content == "@") continue;

        int lineStart = result.Length;

        result.Append(span.Content + "\r");

        parseData.TextRangeMappings.Add(Tuple.Create(
            new TextRange(span.Start.AbsoluteIndex, span.Start.AbsoluteIndex + span.Length),
            new TextRange(lineStart, lineStart + span.Length), new List<int>()));
      }
      result.Append("Public Class _RazorContext\r\r");

      result.AppendFormat("Public ReadOnly Property Model As {0}\rGet\r Return Nothing\r End Get\rEnd Property\r", modelType);
      result.AppendFormat("Public ReadOnly Property @Model As {0}\rGet\r Return Nothing\r End Get\rEnd Property\r", modelType);
      result.Append("Public Sub Write(obj As Object)\rEnd Sub\r\r");
      result.Append("Public Sub Raw(obj As Object)\rEnd Sub\r\r");

      var flatDocument = razorTree.Document.Flatten().ToList();
      for (int i = 0; i < flatDocument.Count; i++)
      {
        Span span = flatDocument[i];
        if (span.Parent.Type == BlockType.Expression || span.Kind != SpanKind.Code)
          continue;

        result.AppendFormat("Public Sub Method_{0}()\r", i);

        int lineStart = result.Length;

        string codeTrim = span.Content.Trim();
        int totalLength = 0;

        // Spans made only of whitespace and ':' are left as empty Subs.
        if (codeTrim.Any(c => !char.IsWhiteSpace(c) && c != ':'))
        {
          // Block openers are counted as whole words (If, While, For, @Code), and closers as End
          // and Next.
          int startBlock = CountOccurrences(span.Content, "If", span.Start.AbsoluteIndex, request.Snapshot.Text)+
                          CountOccurrences(span.Content, "While", span.Start.AbsoluteIndex, request.Snapshot.Text)+
                          CountOccurrences(span.Content, "For", span.Start.AbsoluteIndex, request.Snapshot.Text)+
                          CountOccurrences(span.Content, "@Code", span.Start.AbsoluteIndex, request.Snapshot.Text);
          int endBlock = CountOccurrences(span.Content, "End", span.Start.AbsoluteIndex, request.Snapshot.Text) +
                        CountOccurrences(span.Content, "Next", span.Start.AbsoluteIndex, request.Snapshot.Text);
          // "End If" and "End While" also contain a counted If or While, so those hits are taken
          // back off startBlock. For example, "If x Then\r ... End If\r" gives If=2 minus 1 = 1
          // opener and End=1 closer, so the span is balanced. "If x Then\r" alone gives 1 against
          // 0, so later spans are pulled in.
          startBlock -= CountOccurrences(span.Content, "End If", span.Start.AbsoluteIndex, request.Snapshot.Text) +
                        CountOccurrences(span.Content, "End While", span.Start.AbsoluteIndex, request.Snapshot.Text);
        
          result.Append(span.Content);
          totalLength += span.Content.Length;

          if (startBlock != endBlock)
          {
            i++;
            // An unclosed block that reaches the end of the document leaves the last method with
            // an unbalanced block.
            var newSpan = i < flatDocument.Count ? flatDocument[i] : null;

            while (startBlock != endBlock && newSpan != null)
            {
              if (newSpan.Kind != SpanKind.MetaCode && newSpan.Kind != SpanKind.Transition
                  && newSpan.Kind != SpanKind.Comment && newSpan.Content != ":")
              {
                result.Append(newSpan.Content);
                int newEndBlock = CountOccurrences(newSpan.Content, "End", newSpan.Start.AbsoluteIndex, request.Snapshot.Text) +
                                 CountOccurrences(newSpan.Content, "Next", newSpan.Start.AbsoluteIndex, request.Snapshot.Text);
                // A span containing any End or Next only adds closers, and its openers are
                // ignored. This keeps the If in a later "End If" from also counting as an opener.
                // Every other span only adds openers.
                if (newEndBlock == 0)
                  startBlock += CountOccurrences(newSpan.Content, "If", newSpan.Start.AbsoluteIndex, request.Snapshot.Text) +
                                CountOccurrences(newSpan.Content, "While", newSpan.Start.AbsoluteIndex, request.Snapshot.Text) +
                                CountOccurrences(newSpan.Content, "For", newSpan.Start.AbsoluteIndex, request.Snapshot.Text) +
                                CountOccurrences(newSpan.Content, "@Code", newSpan.Start.AbsoluteIndex, request.Snapshot.Text);
                else
                  endBlock += newEndBlock;
              }
              else
                result.Append("".PadLeft(newSpan.Length > 0 ? newSpan.Length - 1 : newSpan.Length, ' ')+'\r');

              totalLength += newSpan.Length;

              if (startBlock != endBlock)
              {
                ++i;
                if (i >= flatDocument.Count)
                  break;
                newSpan = flatDocument[i];
              }

            }
          }
        }

        result.Append("\rEnd Sub\r");

        // No semicolons are inserted for VB, so the offset list here is always empty.
        parseData.TextRangeMappings.Add(Tuple.Create(
            new TextRange(span.Start.AbsoluteIndex, span.Start.AbsoluteIndex + totalLength),
            new TextRange(lineStart, lineStart + totalLength), new List<int>()));
      }

      result.Append("End Class\r");

      return result.ToString();
    }


    /// <summary>
    /// Counts non-overlapping, case-insensitive hits of value in str, a span's content that sits at
    /// stringIndex in document. A hit counts only when the document character before it is
    /// whitespace or '@' and the one after is whitespace, so "For" inside "Format" is ignored. Hits
    /// that reach the document's last character count without this check, and so does every hit
    /// when stringIndex is 0.
    /// </summary>
    private int CountOccurrences(string str, string value, int stringIndex, string document)
    {
      // An empty value would match at i forever without advancing, so it is rejected.
      if (string.IsNullOrEmpty(value))
        throw new ArgumentException("the string to find may not be empty", "value");
      int count = 0;
      int i = 0;
      while ((i = str.IndexOf(value, i, StringComparison.InvariantCultureIgnoreCase)) != -1)
      {
        if (stringIndex + i + value.Length < document.Length && stringIndex > 0)
        {
          char before = char.Parse(document.Substring(stringIndex + i - 1, 1));
          char after = char.Parse(document.Substring(stringIndex + i + value.Length, 1));
          if ((char.IsWhiteSpace(before) || before=='@') && char.IsWhiteSpace(after))
            count++;
        }
        else
          count++;

        // Moving past the whole hit keeps matches from overlapping.
        i += value.Length;
      }
      return count;
    }

  }
}
