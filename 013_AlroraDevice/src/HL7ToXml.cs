using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alrora.Core.HL7;
using HL7Spy.Profile;

namespace Alrora.Device
{
    /// <summary>
    /// The parts of an HL7 message as the XML converters need them: segments split into fields,
    /// repeats, components and subcomponents with the message's own encoding characters (MSH-1
    /// and MSH-2 are kept whole).
    /// </summary>
    internal static class HL7XmlParts
    {
        public static IEnumerable<string[]> Segments(HL7Message message, out char[] separators)
        {
            var text = message.ToString();
            var segments = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(s => s.Trim().Length > 0).ToList();
            var msh = segments.FirstOrDefault(s => s.StartsWith("MSH", StringComparison.Ordinal));
            char field = msh != null && msh.Length > 3 ? msh[3] : '|';
            string encoding = msh != null && msh.Length > 4 ? msh.Substring(4).Split(field)[0] : "^~\\&";
            separators = new[]
            {
                field,
                encoding.Length > 0 ? encoding[0] : '^',
                encoding.Length > 1 ? encoding[1] : '~',
                encoding.Length > 2 ? encoding[2] : '\\',
                encoding.Length > 3 ? encoding[3] : '&'
            };
            var f = field;
            return segments.Select(s =>
            {
                if (s.StartsWith("MSH", StringComparison.Ordinal) || s.StartsWith("FHS", StringComparison.Ordinal) || s.StartsWith("BHS", StringComparison.Ordinal))
                {
                    // MSH-1 is the field separator itself and MSH-2 the encoding characters.
                    var rest = s.Length > 4 ? s.Substring(4).Split(f) : new string[0];
                    return new[] { s.Substring(0, 3), f.ToString() }.Concat(rest).ToArray();
                }
                return s.Split(f);
            }).ToList();
        }

        public static bool IsEncodingField(string segment, int field)
        {
            return (segment == "MSH" || segment == "FHS" || segment == "BHS") && (field == 1 || field == 2);
        }

        public static string Unescape(string value, char[] separators)
        {
            if (value.IndexOf(separators[3]) < 0) return value;
            char esc = separators[3];
            return value.Replace(esc + "F" + esc, separators[0].ToString())
                        .Replace(esc + "S" + esc, separators[1].ToString())
                        .Replace(esc + "R" + esc, separators[2].ToString())
                        .Replace(esc + "T" + esc, separators[4].ToString())
                        .Replace(esc + "E" + esc, esc.ToString());
        }
    }

    /// <summary>
    /// "Mirth" style XML: every field, component and subcomponent is an element named by
    /// position (PID.5, PID.5.1, PID.5.1.1); fields always hold their components.
    /// </summary>
    public static class HL7ToMirthXml
    {
        public static XmlDocument Create(HL7Message message)
        {
            return HL7ToLazyXml.Build(message, true, false);
        }
    }

    /// <summary>
    /// "Lazy" XML: like the Mirth style, but a field or component with a single value holds the
    /// value directly instead of a nested element.
    /// </summary>
    public static class HL7ToLazyXml
    {
        public static XmlDocument Create(HL7Message message, bool unescape)
        {
            return Build(message, false, unescape);
        }

        internal static XmlDocument Build(HL7Message message, bool alwaysNest, bool unescape)
        {
            char[] sep;
            var segments = HL7XmlParts.Segments(message, out sep);
            var xml = new XmlDocument();
            var root = xml.AppendChild(xml.CreateElement("HL7Message"));
            foreach (var fields in segments)
            {
                var name = fields[0];
                var segment = root.AppendChild(xml.CreateElement(XmlConvert.EncodeLocalName(name)));
                for (int f = 1; f < fields.Length; f++)
                {
                    var fieldName = name + "." + f;
                    if (HL7XmlParts.IsEncodingField(name, f))
                    {
                        segment.AppendChild(xml.CreateElement(fieldName)).InnerText = fields[f];
                        continue;
                    }
                    foreach (var repeat in fields[f].Split(sep[2]))
                    {
                        var field = segment.AppendChild(xml.CreateElement(fieldName));
                        var components = repeat.Split(sep[1]);
                        if (!alwaysNest && components.Length == 1 && components[0].IndexOf(sep[4]) < 0)
                        {
                            field.InnerText = unescape ? HL7XmlParts.Unescape(repeat, sep) : repeat;
                            continue;
                        }
                        for (int c = 0; c < components.Length; c++)
                        {
                            var component = field.AppendChild(xml.CreateElement(fieldName + "." + (c + 1)));
                            var subcomponents = components[c].Split(sep[4]);
                            if (!alwaysNest && subcomponents.Length == 1)
                            {
                                component.InnerText = unescape ? HL7XmlParts.Unescape(components[c], sep) : components[c];
                                continue;
                            }
                            if (alwaysNest && subcomponents.Length == 1)
                            {
                                component.InnerText = components[c];
                                continue;
                            }
                            for (int s = 0; s < subcomponents.Length; s++)
                            {
                                component.AppendChild(xml.CreateElement(fieldName + "." + (c + 1) + "." + (s + 1))).InnerText = unescape ? HL7XmlParts.Unescape(subcomponents[s], sep) : subcomponents[s];
                            }
                        }
                    }
                }
            }
            return xml;
        }
    }

    /// <summary>
    /// Simplified XML: one element per non-empty field (PID.5), holding the field text as it
    /// stands in the message, repeats as repeated elements.
    /// </summary>
    public static class HL7ToSimplifiedXml
    {
        public static XmlDocument Create(HL7Message message)
        {
            char[] sep;
            var segments = HL7XmlParts.Segments(message, out sep);
            var xml = new XmlDocument();
            var root = xml.AppendChild(xml.CreateElement("HL7Message"));
            foreach (var fields in segments)
            {
                var name = fields[0];
                var segment = root.AppendChild(xml.CreateElement(XmlConvert.EncodeLocalName(name)));
                for (int f = 1; f < fields.Length; f++)
                {
                    if (fields[f].Length == 0) continue;
                    var repeats = HL7XmlParts.IsEncodingField(name, f) ? new[] { fields[f] } : fields[f].Split(sep[2]);
                    foreach (var repeat in repeats)
                    {
                        segment.AppendChild(xml.CreateElement(name + "." + f)).InnerText = repeat;
                    }
                }
            }
            return xml;
        }
    }

    /// <summary>
    /// XML named after an HL7 profile: fields are named by the profile's field description
    /// (PID.5_PatientName) and components by the data type's member descriptions; positions the
    /// profile does not know keep their numbered names.
    /// </summary>
    public static class HL7Xml
    {
        public static XmlDocument Create(HL7Message message, HL7Profile profile)
        {
            char[] sep;
            var segments = HL7XmlParts.Segments(message, out sep);
            var xml = new XmlDocument();
            var root = xml.AppendChild(xml.CreateElement("HL7Message"));
            foreach (var fields in segments)
            {
                var name = fields[0];
                var segmentInfo = profile.GetSegment(name);
                var segment = root.AppendChild(xml.CreateElement(XmlConvert.EncodeLocalName(name)));
                for (int f = 1; f < fields.Length; f++)
                {
                    if (fields[f].Length == 0) continue;
                    var fieldInfo = segmentInfo == null ? null : segmentInfo.Fields.FirstOrDefault(x => x.Sequence == f);
                    var fieldName = Name(name + "." + f, fieldInfo == null ? null : fieldInfo.Description);
                    var repeats = HL7XmlParts.IsEncodingField(name, f) ? new[] { fields[f] } : fields[f].Split(sep[2]);
                    foreach (var repeat in repeats)
                    {
                        var field = segment.AppendChild(xml.CreateElement(fieldName));
                        var components = repeat.Split(sep[1]);
                        if (components.Length == 1 || HL7XmlParts.IsEncodingField(name, f))
                        {
                            field.InnerText = HL7XmlParts.IsEncodingField(name, f) ? repeat : HL7XmlParts.Unescape(repeat, sep);
                            continue;
                        }
                        var dataType = fieldInfo == null ? null : fieldInfo.DataType;
                        for (int c = 0; c < components.Length; c++)
                        {
                            if (components[c].Length == 0) continue;
                            var memberInfo = dataType == null ? null : dataType.DataMembers.FirstOrDefault(m => m.Sequence == c + 1);
                            field.AppendChild(xml.CreateElement(Name(name + "." + f + "." + (c + 1), memberInfo == null ? null : memberInfo.Description))).InnerText = HL7XmlParts.Unescape(components[c], sep);
                        }
                    }
                }
            }
            return xml;
        }

        private static string Name(string position, string description)
        {
            if (string.IsNullOrWhiteSpace(description)) return position;
            var words = new string(description.Where(ch => char.IsLetterOrDigit(ch) || ch == ' ').ToArray());
            var compact = string.Concat(words.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
            return position + "_" + compact;
        }
    }
}
