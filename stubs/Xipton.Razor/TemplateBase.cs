// Stand-in for the Xipton.Razor package: the executed template (ITemplate), its base class and LiteralString.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Xipton.Razor
{
    public interface ITemplate
    {
        string VirtualPath { get; }

        dynamic Model { get; }

        dynamic ViewBag { get; }

        string Result { get; }

        string GeneratedSourceCode { get; }
    }

    /// <summary>Text written as it is, without HTML encoding.</summary>
    public class LiteralString
    {
        private readonly string value;

        public LiteralString(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    /// <summary>Base class of every generated template class.</summary>
    public abstract class TemplateBase : ITemplate
    {
        private readonly StringBuilder output = new StringBuilder();
        private bool htmlEncode;
        private bool stripEmptyAttributes;

        public string VirtualPath { get; private set; }

        public dynamic Model { get; private set; }

        public dynamic ViewBag { get; private set; }

        public string GeneratedSourceCode { get; private set; }

        public string Result
        {
            get { return output.ToString(); }
        }

        internal void Initialize(string virtualPath, object model, object viewBag, bool encode, bool stripEmpty, string generatedSourceCode)
        {
            VirtualPath = virtualPath;
            Model = model;
            ViewBag = viewBag;
            htmlEncode = encode;
            stripEmptyAttributes = stripEmpty;
            GeneratedSourceCode = generatedSourceCode;
        }

        public virtual void Execute()
        {
        }

        public LiteralString Raw(object value)
        {
            return new LiteralString(value == null ? null : value.ToString());
        }

        public void Write(object value)
        {
            WriteTo(new StringWriter(output), value);
        }

        public void WriteLiteral(object value)
        {
            WriteLiteralTo(new StringWriter(output), value);
        }

        public void WriteTo(TextWriter writer, object value)
        {
            if (value == null)
                return;
            var text = value.ToString();
            writer.Write(htmlEncode && !(value is LiteralString) ? WebUtility.HtmlEncode(text) : text);
        }

        public void WriteLiteralTo(TextWriter writer, object value)
        {
            if (value != null)
                writer.Write(value.ToString());
        }

        /// <summary>
        /// Called by generated code for an attribute holding code. Each value is
        /// Tuple(Tuple(prefix, position), Tuple(value, position), isLiteral). An attribute whose code
        /// values are all null or false is left out; with stripEmptyAttributes one that renders empty too.
        /// </summary>
        public void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params object[] values)
        {
            var content = new StringBuilder();
            var anyValue = values.Length == 0;
            foreach (var item in values)
            {
                var itemType = item.GetType();
                var valuePrefix = (Tuple<string, int>)itemType.GetProperty("Item1").GetValue(item);
                var valueTuple = itemType.GetProperty("Item2").GetValue(item);
                var value = valueTuple.GetType().GetProperty("Item1").GetValue(valueTuple);
                var literal = (bool)itemType.GetProperty("Item3").GetValue(item);
                if (value == null || false.Equals(value))
                    continue;
                anyValue = true;
                content.Append(valuePrefix.Item1);
                var writer = new StringWriter(content);
                if (literal)
                    WriteLiteralTo(writer, value);
                else
                    WriteTo(writer, true.Equals(value) ? name : value);
            }
            if (!anyValue || (stripEmptyAttributes && content.Length == 0))
                return;
            output.Append(prefix.Item1).Append(content).Append(suffix.Item1);
        }
    }
}
namespace Xipton.Razor.Core.Generator.VB
{
    /// <summary>The Visual Basic template language.</summary>
    public class XiptonVBCodeLanguage : System.Web.Razor.VBRazorCodeLanguage
    {
    }
}
