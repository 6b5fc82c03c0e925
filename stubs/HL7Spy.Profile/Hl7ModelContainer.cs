// Stand-in for the HL7 profile library's editable profile model (HL7Spy.Profile.Hl7ModelContainer):
// the entity sets of one profile file, change tracking and saving back to the file.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace HL7Spy.Profile
{
    public class ProfileSet<T> : ObservableCollection<T> where T : ProfileEntity, new()
    {
        public T Create()
        {
            return new T();
        }
    }

    public class ProfileChangeTracker
    {
        internal bool Changed { get; set; }

        public bool HasChanges()
        {
            return Changed;
        }
    }

    public class ProfileValidationResult
    {
        public ProfileValidationResult(object entry, List<ValidationResult> errors)
        {
            Entry = entry;
            ValidationErrors = errors;
        }

        public object Entry { get; private set; }

        public List<ValidationResult> ValidationErrors { get; private set; }
    }

    public class Hl7ModelContainer : IDisposable
    {
        private readonly string path;

        private Hl7ModelContainer(string path)
        {
            this.path = path;
            var data = ProfileData.Load(path);
            Segments = Track(new ProfileSet<Segment>(), data.Segments);
            DataTypes = Track(new ProfileSet<DataType>(), data.DataTypes);
            CodeTables = Track(new ProfileSet<CodeTable>(), data.CodeTables);
            Fields = Track(new ProfileSet<Field>(), data.Segments.SelectMany(s => s.Fields));
            DataTypeMembers = Track(new ProfileSet<DataTypeMember>(), data.DataTypes.SelectMany(d => d.DataMembers));
            CodeValues = Track(new ProfileSet<CodeValue>(), data.CodeTables.SelectMany(c => c.CodeValues));
            ChangeTracker = new ProfileChangeTracker();
        }

        public static Hl7ModelContainer Create(string databasePath)
        {
            return new Hl7ModelContainer(databasePath);
        }

        public ProfileSet<Segment> Segments { get; private set; }
        public ProfileSet<Field> Fields { get; private set; }
        public ProfileSet<DataType> DataTypes { get; private set; }
        public ProfileSet<DataTypeMember> DataTypeMembers { get; private set; }
        public ProfileSet<CodeTable> CodeTables { get; private set; }
        public ProfileSet<CodeValue> CodeValues { get; private set; }
        public ProfileChangeTracker ChangeTracker { get; private set; }

        /// <summary>Entities without a name; the editor lists them before saving.</summary>
        public IEnumerable<ProfileValidationResult> GetValidationErrors()
        {
            foreach (var segment in Segments.Where(s => string.IsNullOrWhiteSpace(s.Name)))
                yield return new ProfileValidationResult(segment, new List<ValidationResult> { new ValidationResult("A segment has no name.") });
            foreach (var type in DataTypes.Where(d => string.IsNullOrWhiteSpace(d.Name)))
                yield return new ProfileValidationResult(type, new List<ValidationResult> { new ValidationResult("A data type has no name.") });
            foreach (var table in CodeTables.Where(c => string.IsNullOrWhiteSpace(c.Name)))
                yield return new ProfileValidationResult(table, new List<ValidationResult> { new ValidationResult("A code table has no name.") });
        }

        /// <summary>Writes the profile back to its file; returns the number of entities saved.</summary>
        public int SaveChanges()
        {
            var data = new ProfileData { Segments = Segments.ToList(), DataTypes = DataTypes.ToList(), CodeTables = CodeTables.Where(c => c.CodeTableId >= 0).ToList() };
            foreach (var type in data.DataTypes.Where(d => d.DataTypeId == 0))
                type.DataTypeId = data.DataTypes.Max(d => d.DataTypeId) + 1;
            foreach (var field in data.Segments.SelectMany(s => s.Fields).Where(f => f.DataType != null))
                field.DataTypeId = field.DataType.DataTypeId;
            data.Save(path);
            ChangeTracker.Changed = false;
            return data.Segments.Count + data.DataTypes.Count + data.CodeTables.Count;
        }

        public void Dispose()
        {
        }

        private ProfileSet<T> Track<T>(ProfileSet<T> set, IEnumerable<T> items) where T : ProfileEntity, new()
        {
            foreach (var item in items) set.Add(item);
            set.CollectionChanged += (s, e) => ChangeTracker.Changed = true;
            foreach (var item in set) item.PropertyChanged += (s, e) => ChangeTracker.Changed = true;
            return set;
        }
    }
}
