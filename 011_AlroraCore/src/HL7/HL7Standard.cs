using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Describes segments, fields and data-type components from the typed segment and data-type classes of this
    /// assembly: a property named FamilyName_01 is item 1, "Family Name", of its segment or data type. The typed
    /// classes are of one HL7 version, so the version asked for is not used, and they name no code tables.
    /// </summary>
    public class HL7Standard
    {
        private static readonly Regex ItemName = new Regex(@"^(?<name>[A-Za-z0-9]+?)_(?<item>\d+)$");
        private static readonly Regex WordStart = new Regex(@"(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])");
        private readonly Dictionary<string, HL7SegmentInfo> _segments = new Dictionary<string, HL7SegmentInfo>();

        public static HL7Standard Create()
        {
            return new HL7Standard();
        }

        public HL7SegmentInfo GetSegment(string segmentName)
        {
            lock (_segments)
            {
                HL7SegmentInfo info;
                if (!_segments.TryGetValue(segmentName ?? String.Empty, out info))
                {
                    var type = TypedClass(segmentName, typeof(BaseSegment));
                    if (type != null)
                        info = new HL7SegmentInfo(new HL7Path(segmentName, 1), segmentName,
                            Items(type).Select(i => new HL7FieldInfo(new HL7Path(segmentName, 1, i.Item1, 1, 0, 0), i.Item1, i.Item3, String.Empty, i.Item2, 0, i.Item4 ? -1 : 1)).ToArray());
                    _segments[segmentName ?? String.Empty] = info;
                }
                return info;
            }
        }

        public HL7FieldInfo GetField(string version, string segment, int field)
        {
            var info = GetSegment(segment);
            return info == null ? null : info.FirstOrDefault(f => f.Item == field);
        }

        public HL7DataTypeComponentInfo GetDataTypeComponent(HL7Path path)
        {
            var field = GetField(null, path.Segment, path.Field);
            if (field == null)
                return null;
            var type = TypedClass(field.DataTypeName, typeof(HL7Node));
            var component = type == null ? null : Items(type).FirstOrDefault(i => i.Item1 == Math.Max(path.Component, 1));
            if (component != null)
                return new HL7DataTypeComponentInfo(component.Item2, component.Item2, component.Item3, String.Empty);
            return path.Component <= 1 ? new HL7DataTypeComponentInfo(field.Description, field.Description, field.DataTypeName, field.TableName) : null;
        }

        public string GetPathDescription(string version, HL7Path path)
        {
            var field = GetField(version, path.Segment, path.Field);
            if (field == null)
                return GetSegment(path.Segment) == null ? String.Empty : path.Segment;
            var component = path.Component > 1 || TypedClass(field.DataTypeName, typeof(HL7Node)) != null ? GetDataTypeComponent(path) : null;
            return component == null || component.Description == field.Description ? field.Description : field.Description + " - " + component.Description;
        }

        public HL7TableInfo GetTable(string version, HL7Path path)
        {
            return null;
        }

        private static Type TypedClass(string name, Type baseType)
        {
            var type = String.IsNullOrEmpty(name) ? null : typeof(HL7Standard).Assembly.GetType(typeof(HL7Standard).Namespace + "." + name);
            return type != null && baseType.IsAssignableFrom(type) ? type : null;
        }

        // (item, description, data type, repeats) of each numbered property of a typed class
        private static IEnumerable<Tuple<int, string, string, bool>> Items(Type type)
        {
            foreach (var property in type.GetProperties().OrderBy(p => p.Name))
            {
                var match = ItemName.Match(property.Name);
                if (!match.Success)
                    continue;
                var propertyType = property.PropertyType;
                var repeats = propertyType.IsGenericType;
                var dataType = repeats ? propertyType.GetGenericArguments()[0] : propertyType;
                yield return Tuple.Create(int.Parse(match.Groups["item"].Value), WordStart.Replace(match.Groups["name"].Value, " "), dataType.Name, repeats);
            }
        }
    }
}
