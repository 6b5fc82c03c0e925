// Stand-in for the HL7 profile library (HL7Spy.Profile). A profile is an XML file holding the
// segments, fields, data types and code tables of one HL7 version or user schema. ProfileFactory
// finds profiles by name (registered ones, or files in the profile directory) and
// Hl7ModelContainer loads one for editing and saves it back.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Data;

namespace HL7Spy.Profile
{
    public enum TableType
    {
        HL7,
        USER,
    }

    public abstract class ProfileEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Added since the profile was loaded.</summary>
        public bool IsNew { get; set; }

        protected void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    [DataContract]
    public class Segment : ProfileEntity
    {
        private string name;
        private string description;

        [DataMember] public string Name { get { return name; } set { Set(ref name, value, "Name"); } }
        [DataMember] public string Description { get { return description; } set { Set(ref description, value, "Description"); } }
        [DataMember] public ObservableCollection<Field> Fields { get; set; } = new ObservableCollection<Field>();

        public ICollectionView FieldsView
        {
            get
            {
                var view = CollectionViewSource.GetDefaultView(Fields);
                if (view.SortDescriptions.Count == 0) view.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));
                return view;
            }
        }
    }

    /// <summary>A field or data type member: a numbered element with a data type.</summary>
    public interface IDataTypeMember
    {
        int Sequence { get; }
        string Description { get; }
        DataType DataType { get; }
    }

    [DataContract]
    public abstract class ElementBase : ProfileEntity, IDataTypeMember
    {
        private int sequence;
        private string description;
        private string codeTableName;
        private int dataTypeId;
        private int itemNo;
        private int minLength;
        private int maxLength;
        private string optionality;

        [DataMember] public int Sequence { get { return sequence; } set { Set(ref sequence, value, "Sequence"); } }
        [DataMember] public string Description { get { return description; } set { Set(ref description, value, "Description"); } }
        [DataMember] public string CodeTableName { get { return codeTableName; } set { Set(ref codeTableName, value, "CodeTableName"); } }
        [DataMember] public int DataTypeId { get { return dataTypeId; } set { Set(ref dataTypeId, value, "DataTypeId"); } }
        [DataMember] public int ItemNo { get { return itemNo; } set { Set(ref itemNo, value, "ItemNo"); } }
        [DataMember] public int MinLength { get { return minLength; } set { Set(ref minLength, value, "MinLength"); } }
        [DataMember] public int MaxLength { get { return maxLength; } set { Set(ref maxLength, value, "MaxLength"); } }
        [DataMember] public string Optionality { get { return optionality; } set { Set(ref optionality, value, "Optionality"); } }
        public abstract DataType DataType { get; set; }
    }

    [DataContract]
    public class Field : ElementBase
    {
        private string segmentName;
        private DataType dataType;

        [DataMember] public string SegmentName { get { return segmentName; } set { Set(ref segmentName, value, "SegmentName"); } }
        public override DataType DataType { get { return dataType; } set { Set(ref dataType, value, "DataType"); } }
        public Segment Segment { get; set; }

        public override string ToString() { return string.Format("{0}-{1} {2}", SegmentName, Sequence, Description); }
    }

    [DataContract]
    public class DataType : ProfileEntity
    {
        private string name;
        private string description;
        private int length;

        [DataMember] public int DataTypeId { get; set; }
        [DataMember] public string Name { get { return name; } set { Set(ref name, value, "Name"); } }
        [DataMember] public string Description { get { return description; } set { Set(ref description, value, "Description"); } }
        [DataMember] public int Length { get { return length; } set { Set(ref length, value, "Length"); } }
        [DataMember] public ObservableCollection<DataTypeMember> DataMembers { get; set; } = new ObservableCollection<DataTypeMember>();

        public ICollectionView DataMembersView
        {
            get
            {
                var view = CollectionViewSource.GetDefaultView(DataMembers);
                if (view.SortDescriptions.Count == 0) view.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));
                return view;
            }
        }
    }

    [DataContract]
    public class DataTypeMember : ElementBase
    {
        private DataType dataType;

        [DataMember] public int ParentDataTypeId { get; set; }
        /// <summary>The data type of the member's value.</summary>
        public override DataType DataType { get { return dataType; } set { Set(ref dataType, value, "DataType"); } }
        /// <summary>The data type this member belongs to.</summary>
        public DataType ParentDataType { get; set; }

        public override string ToString() { return string.Format("{0}-{1} {2}", ParentDataType == null ? string.Empty : ParentDataType.Name, Sequence, Description); }
    }

    [DataContract]
    public class CodeTable : ProfileEntity
    {
        private string name;
        private string description;
        private TableType tableType;

        [DataMember] public int CodeTableId { get; set; }
        [DataMember] public string Name { get { return name; } set { Set(ref name, value, "Name"); } }
        [DataMember] public string Description { get { return description; } set { Set(ref description, value, "Description"); } }
        [DataMember] public TableType TableType { get { return tableType; } set { Set(ref tableType, value, "TableType"); } }
        [DataMember] public ObservableCollection<CodeValue> CodeValues { get; set; } = new ObservableCollection<CodeValue>();

        public ICollectionView CodeValuesView
        {
            get
            {
                var view = CollectionViewSource.GetDefaultView(CodeValues);
                if (view.SortDescriptions.Count == 0) view.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));
                return view;
            }
        }
    }

    [DataContract]
    public class CodeValue : ProfileEntity
    {
        private string code;
        private string description;
        private int sequence;

        [DataMember] public string Code { get { return code; } set { Set(ref code, value, "Code"); } }
        [DataMember] public string Description { get { return description; } set { Set(ref description, value, "Description"); } }
        [DataMember] public int Sequence { get { return sequence; } set { Set(ref sequence, value, "Sequence"); } }
        public CodeTable CodeTable { get; set; }
    }

    /// <summary>A named HL7 profile and the file it is stored in.</summary>
    public class HL7Profile
    {
        public HL7Profile(string name, string databasePath)
        {
            Name = name;
            DatabasePath = databasePath;
        }

        public string Name { get; private set; }

        public string DatabasePath { get; private set; }

        private ProfileData data;

        private ProfileData Data
        {
            get { return data ?? (data = ProfileData.Load(DatabasePath)); }
        }

        public Segment GetSegment(string name)
        {
            return Data.Segments.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public DataType GetDataType(string name)
        {
            return Data.DataTypes.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class ProfileFactory
    {
        private static readonly Dictionary<string, HL7Profile> profiles = new Dictionary<string, HL7Profile>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Folder searched for profile files named after the profile (name.hl7profile).</summary>
        public static string DefaultProfileDirectory { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "HL7Profiles");

        /// <summary>The names of the profiles in the profile folder.</summary>
        public static IEnumerable<string> HL7Stardards
        {
            get
            {
                if (!Directory.Exists(DefaultProfileDirectory)) return new string[0];
                return Directory.GetFiles(DefaultProfileDirectory, "*.hl7profile").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList();
            }
        }

        public static HL7Profile GetProfile(string name)
        {
            HL7Profile profile;
            lock (profiles)
            {
                if (profiles.TryGetValue(name, out profile)) return profile;
            }
            var path = Path.Combine(DefaultProfileDirectory, name + ".hl7profile");
            return File.Exists(path) ? AddProfile(name, path) : null;
        }

        public static HL7Profile AddProfile(string name, string path)
        {
            var profile = new HL7Profile(name, path);
            lock (profiles)
            {
                profiles[name] = profile;
            }
            return profile;
        }
    }

    [DataContract(Namespace = "")]
    internal class ProfileData
    {
        [DataMember] public List<Segment> Segments { get; set; } = new List<Segment>();
        [DataMember] public List<DataType> DataTypes { get; set; } = new List<DataType>();
        [DataMember] public List<CodeTable> CodeTables { get; set; } = new List<CodeTable>();

        public static ProfileData Load(string path)
        {
            ProfileData data;
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || new FileInfo(path).Length == 0)
            {
                data = new ProfileData();
            }
            else
            {
                using (var stream = File.OpenRead(path))
                {
                    data = (ProfileData)new DataContractSerializer(typeof(ProfileData)).ReadObject(stream);
                }
            }
            data.Segments = data.Segments ?? new List<Segment>();
            data.DataTypes = data.DataTypes ?? new List<DataType>();
            data.CodeTables = data.CodeTables ?? new List<CodeTable>();
            foreach (var segment in data.Segments)
            {
                segment.Fields = segment.Fields ?? new ObservableCollection<Field>();
                foreach (var field in segment.Fields)
                {
                    field.Segment = segment;
                    field.DataType = data.DataTypes.FirstOrDefault(d => d.DataTypeId == field.DataTypeId);
                }
            }
            foreach (var type in data.DataTypes)
            {
                type.DataMembers = type.DataMembers ?? new ObservableCollection<DataTypeMember>();
                foreach (var member in type.DataMembers)
                {
                    member.ParentDataType = type;
                    member.DataType = data.DataTypes.FirstOrDefault(d => d.DataTypeId == member.DataTypeId);
                }
            }
            foreach (var table in data.CodeTables)
            {
                table.CodeValues = table.CodeValues ?? new ObservableCollection<CodeValue>();
                foreach (var value in table.CodeValues) value.CodeTable = table;
            }
            return data;
        }

        public void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var stream = File.Create(path))
            {
                new DataContractSerializer(typeof(ProfileData)).WriteObject(stream, this);
            }
        }
    }
}
