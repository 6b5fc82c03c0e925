/*
 * Evaluates boolean branching conditions against a message held in an IMessageContext. The message
 * is either XML (an XDocument, an XmlDocument or an XML string) or JSON (a string). All XPath
 * conditions go through the string-returning XPathQuery overload. That overload can rewrite the
 * path with GetNamespaceInvariantXPath, gets an XDocument through GetXDocument, and falls back to
 * XmlDocument.SelectSingleNode. Each JSON condition parses the string message again with
 * JObject.Parse and reads one token with SelectToken. The table conditions find a map table by
 * name in MapTablesByName and pass the extracted text to its HasMatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Alrora.Core;
using System.Security.Principal;
using Newtonsoft.Json.Linq;
using System.IO;

namespace Alrora.Core
{
    // ReSharper disable once InconsistentNaming
    public class BaseCustomBranching : BaseCustomFunctions
    {
        /// <summary>
        /// Category names passed to FunctionCategory, so each condition below is grouped under the
        /// XML/CDA, JSON or base heading.
        /// </summary>
        public const string XmlCdaCategory = "XML/CDA";
		public const string JsonCategory = "JSON";
		public const string BaseCategory = "Base Conditions";


		/// <summary>
		/// Constant conditions: Always gives true and Never gives false for any message.
		/// </summary>
		[FunctionCategory(BaseCategory)]
        public virtual bool Always()
        {
            return true;
        }

        [FunctionCategory(BaseCategory)]
        public virtual bool Never()
        {
            return false;
        }

        /// <summary>
        /// Returns false when the path selects nothing and throws when no map table has the given
        /// name; otherwise the selected text is tested against columnName through HasMatch.
        /// </summary>
        [FunctionCategory(XmlCdaCategory)]
        [FunctionDescription("Checks if the specified XPath value exists in the first column of the given map table.")]
        public virtual bool XPathInTable(IMessageContext context, string xPath, bool ignoreNamespaces, string mapTableName, string columnName)
        {
            // Obtain the value of the provided Xpath 
            var xPathResult = XPathQuery(context, xPath, ignoreNamespaces);

            if (xPathResult == null) return false;

            MapTable mapTable;
            if (!MapTablesByName.TryGetValue(mapTableName, out mapTable))
                throw new Exception(string.Format("Map table with name '{0}' not found.", mapTableName));

            return mapTable.HasMatch(columnName, xPathResult);
        }

        /// <summary>
        /// Because this negates XPathInTable, a path that selects nothing yields true; a missing
        /// map table still throws from XPathInTable.
        /// </summary>
        [FunctionCategory(XmlCdaCategory)]
        [FunctionDescription("Checks if the specified XPath value does not exist in the 'In Value' column of the given map table.")]
        public virtual bool XPathNotInTable(IMessageContext context, string xPath, bool ignoreNamespaces, string mapTableName, string columnName)
        {
            // Obtain the value of the provided Xpath 
            return !XPathInTable(context, xPath, ignoreNamespaces, mapTableName, columnName);
        }

        [FunctionCategory(XmlCdaCategory)]
        [FunctionDescription("Checks if the specified XPath exists and has a non-null value.")]
        public virtual bool XPathExists(IMessageContext context, string xPath, bool ignoreNamespaces)
        {
            var xPathResult = XPathQuery(context, xPath, ignoreNamespaces);

            return xPathResult != null;
        }

        /// <summary>
        /// True both when the path selects nothing (null) and when the selected node has empty
        /// text.
        /// </summary>
        [FunctionCategory(XmlCdaCategory)]
        [FunctionDescription("Checks if the specified XPath exists but has an no value.")]
        public virtual bool XPathIsEmpty(IMessageContext context, string xPath, bool ignoreNamespaces)
        {
            var xPathResult = XPathQuery(context, xPath, ignoreNamespaces);

            return String.IsNullOrEmpty(xPathResult);
        }

        [FunctionCategory(XmlCdaCategory)]
        [FunctionDescription("Checks the value at the given XPath and compares it to the provided matches.")]
        public virtual bool XPathQuery(IMessageContext context, string xPath, bool caseSensitive, bool ignoreNamespaces, params string[] matchValues)
        {
            var value = XPathQuery(context, xPath, ignoreNamespaces);

            if (value == null) return false;

            // An empty matchValues array gives false; caseSensitive chooses ordinal or ordinal
            // ignore-case comparison, so "abc" matches "ABC" only when caseSensitive is false.
            return matchValues.Any(s => String.Compare(value, s, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0);
        }

        #region XPath Helpers

        #region XPath

        /// <summary>
        /// Returns the text of the first selected node, or null when nothing is selected. For an
        /// XDocument or XML string, attributes, elements, text and comments give their Value and
        /// any other result falls back to ToString. For an XmlDocument, attributes give Value and
        /// any other node gives InnerText.
        /// </summary>
        public virtual string XPathQuery(IMessageContext context, string xPath, bool ignoreNamespaces)
        {
            if(ignoreNamespaces)
                xPath = GetNamespaceInvariantXPath(xPath);

            XmlNameTable nt;
            // A string message is parsed again on every call; a message of any other type makes
            // GetXDocument return null, which leads to the XmlDocument branch.
            var xDoc = GetXDocument(context.Message, out nt);

            if (xDoc != null)
            {
                // No prefixes are added to either namespace manager, so the path is evaluated with
                // only the default bindings; the ignoreNamespaces rewrite replaces prefixed steps
                // with local-name() tests.
                var nsMgr = new XmlNamespaceManager(nt);
                // XPathEvaluate returns an object; it is enumerated as a node sequence and only
                // its first item is kept.
                var queryResult = ((IEnumerable<object>)xDoc.XPathEvaluate(xPath, nsMgr)).FirstOrDefault();

                if (queryResult == null) return null;

                var attr = queryResult as XAttribute;
                if(attr != null) return attr.Value;

                var elm = queryResult as XElement;
                // An element returns its concatenated descendant text; text and comment nodes
                // return their own value.
                if (elm != null) return elm.Value;

                var text = queryResult as XText;
                if (text != null) return text.Value;

                var comment = queryResult as XComment;
                if (comment != null) return comment.Value;

                return queryResult.ToString();
            }

            var xmlDoc = context.Message as XmlDocument;

            // Reached when the message is not an XDocument, a string or an XmlDocument.
            if (xmlDoc == null)
                throw new NotSupportedException("Could not convert the source message to an XmlDocument. The source should be an XDocument, XmlDocument, or XML string.");

            var namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);

            var result = xmlDoc.SelectSingleNode(xPath, namespaceManager);

            if (result == null) return null;

            if (result.NodeType == XmlNodeType.Attribute) return result.Value;

            return result.InnerText;
        }

        //Optimized to store a cache of no namespace xpaths so that we don't have to iterate through the xpaths each time.
        private readonly Dictionary<string, string> m_NoNamespaceXPaths = new Dictionary<string, string>();
        public virtual string GetNamespaceInvariantXPath(string xPath)
        {
            string cachedValue;
            // A cached path returns before the '*' check, and a path is added to the cache only
            // after it has passed that check.
            if (m_NoNamespaceXPaths.TryGetValue(xPath, out cachedValue))
                return cachedValue;

            if (xPath.Contains("*")) throw new Exception("This XPath contains '*' which is incompatible with the 'ignore namespace' option. Please disable the 'ignore namespace' option.");

            // The builder starts with "/" and the split drops empty segments, so the output is
            // always an absolute path and "//" collapses to a single "/".
            var noNamespaceXPathStringBuilder = new StringBuilder("/");
            foreach (var xPathNode in xPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var xPathName = xPathNode;
                var predicate = string.Empty;
                // IndexOf returns -1 when there is no '[', which makes the start index 0 and
                // leaves the step with no predicate; a '[' in the last position also leaves it
                // without one. Only the text between the first '[' and the next ']' is kept as the
                // predicate.
                var predicateStartIndex = xPathNode.IndexOf('[') + 1;
                if (predicateStartIndex > 0 && predicateStartIndex < xPathNode.Length)
                {
                    var predicateEndIndex = xPathNode.IndexOf(']', predicateStartIndex);
                    predicate = xPathNode.Substring(predicateStartIndex, predicateEndIndex - predicateStartIndex);
                    xPathName = xPathNode.Substring(0, predicateStartIndex - 1);
                }
                // A prefixed step "p:x" becomes *[local-name()='x'], so the text before the colon
                // is dropped rather than resolved as a prefix.
                var node = xPathName.Split(':');
                if (node.Length > 1)
                    noNamespaceXPathStringBuilder.Append(@"*[local-name()='").Append(node[1]).Append(@"']").Append("/");
                else
                {
                    // An unprefixed attribute step such as "@code" is copied unchanged; any other
                    // unprefixed step becomes a local-name() test.
                    if (xPathNode.StartsWith("@"))
                        noNamespaceXPathStringBuilder.Append(node[0]).Append("/");
                    else
                        noNamespaceXPathStringBuilder.Append(@"*[local-name()='").Append(node[0]).Append(@"']")
                            .Append("/");
                }
                if (!string.IsNullOrEmpty(predicate))
                {
                    // Drops the '/' just appended so the predicate attaches to the same step, e.g.
                    // "...='item']" followed by "[1]/".
                    noNamespaceXPathStringBuilder.Length--;
                    noNamespaceXPathStringBuilder.Append("[").Append(predicate).Append("]/");
                }
            }
            // Removes the trailing '/'; an input with no steps, such as "/", comes out as an empty
            // string.
            if (noNamespaceXPathStringBuilder.Length > 0)
                noNamespaceXPathStringBuilder.Length--;

            var noNamespaceXPath = noNamespaceXPathStringBuilder.ToString();

            m_NoNamespaceXPaths.Add(xPath, noNamespaceXPath);

            return noNamespaceXPath;
        }
        #endregion

        #region Message Context
        /// <summary>
        /// Returns the XDocument itself for an XDocument message, a parsed XDocument for an XML
        /// string, and null for anything else. nt receives the name table of the reader used and
        /// stays null in the null case.
        /// </summary>
        public virtual XDocument GetXDocument(object message, out XmlNameTable nt)
        {
            nt = null;

            var xDoc = message as XDocument;

            if (xDoc != null) {
                // The reader is created only to obtain a name table for the namespace manager; the
                // document is returned unchanged.
                var reader = xDoc.CreateReader();
                nt = reader.NameTable;
                return xDoc;
            }

            var xml = message as string;

            if (xml == null)
                return null;

            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                // MoveToContent skips the declaration, whitespace and comments in front of the
                // root element before the load.
                reader.MoveToContent();
                nt = reader.NameTable;
                return XDocument.Load(reader);
            }
        }
        #endregion
        #endregion

        #region Json Conditions
        /// <summary>
        /// Returns false for a blank path, a non-string message or a path that selects no token.
        /// Otherwise the token's text must equal one of MatchValues, either ordinally or ignoring
        /// case.
        /// </summary>
        [FunctionCategory(JsonCategory)]
		[FunctionDescription("Checks if any of the supplied values match the value at the given json path.")]
		public virtual bool JSONPathQuery(IMessageContext context, string jsonPath, bool CaseSensitive, string[] MatchValues)
		{
			if (string.IsNullOrWhiteSpace(jsonPath))
				return false;

			var strMsg = context.Message as string;

			if (strMsg == null)
				return false;

			// JObject.Parse expects the top level of the message to be a JSON object.
			var jsonObj = JObject.Parse(strMsg);
			var jsonToken = jsonObj.SelectToken(jsonPath);

			if (jsonToken == null)
				return false;

			// A string token's ToString gives its bare text without quotes, and that text is what
			// gets compared.
			return MatchValues.Contains(jsonToken.ToString(), CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Uses the same guards as JSONPathQuery, each returning false; a missing map table throws
		/// only after a token has been found.
		/// </summary>
		[FunctionCategory(JsonCategory)]
		[FunctionDescription("Checks if the specified json path value exists in the 'In Value' column of the given map table.")]
		public virtual bool JsonPathInTable(IMessageContext context, string jsonPath, string mapTableName, string columnName)
		{
			if (string.IsNullOrWhiteSpace(jsonPath))
				return false;

			// Obtain the value of the provided Json Path 

			var strMsg = context.Message as string;

			if (strMsg == null)
				return false;

			var jsonObj = JObject.Parse(strMsg);
			var jsonToken = jsonObj.SelectToken(jsonPath);

			if (jsonToken == null)
				return false;

			MapTable mapTable;
			if (!MapTablesByName.TryGetValue(mapTableName, out mapTable))
				throw new Exception(string.Format("Map table with name '{0}' not found.", mapTableName));

			return mapTable.HasMatch(columnName, jsonToken.ToString());
		}

		/// <summary>
		/// The negation also inverts the guards, so a blank path, a non-string message or a path
		/// with no token all yield true.
		/// </summary>
		[FunctionCategory(JsonCategory)]
		[FunctionDescription("Checks if the specified json path value does not exist in the 'In Value' column of the given map table.")]
		public virtual bool JsonPathNotInTable(IMessageContext context, string jsonPath, string mapTableName, string columnName)
		{
			// Obtain the value of the provided Json Path 
			return !JsonPathInTable(context, jsonPath, mapTableName, columnName);
		}

		[FunctionCategory(JsonCategory)]
		[FunctionDescription("Checks if the specified json path exists and has a non-null value.")]
		public virtual bool JsonPathExists(IMessageContext context, string jsonPath)
		{
			if (string.IsNullOrWhiteSpace(jsonPath))
				return false;

			var strMsg = context.Message as string;

			if (strMsg == null)
				return false;

			var jsonObj = JObject.Parse(strMsg);
			var jsonToken = jsonObj.SelectToken(jsonPath);

			if (jsonToken == null)
				return false;

			// A JSON null or an empty string converts to an empty string here, so both count as
			// not existing.
			return !String.IsNullOrEmpty(jsonToken.ToString());
		}

		[FunctionCategory(JsonCategory)]
		[FunctionDescription("Checks if the specified json path exists but has an no value.")]
		public virtual bool JsonPathIsEmpty(IMessageContext context, string jsonPath)
		{
			if (string.IsNullOrWhiteSpace(jsonPath))
				return false;

			var strMsg = context.Message as string;

			if (strMsg == null)
				return false;

			var jsonObj = JObject.Parse(strMsg);
			var jsonToken = jsonObj.SelectToken(jsonPath);

			// A blank path or a non-string message gives false above, but a path that selects no
			// token counts as empty and gives true.
			return jsonToken == null || String.IsNullOrEmpty(jsonToken.ToString());
		}
		#endregion
	}
}
