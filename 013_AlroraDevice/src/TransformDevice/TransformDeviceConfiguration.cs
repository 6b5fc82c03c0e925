using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Alrora.Core;
using Alrora.Device.Properties;
using Alrora.Share;

namespace Alrora.Device.TransformDevice
{
    /// <summary>
    /// Configuration of the Transform device: the ordered transforms (condition and expression
    /// snippets), the code files they compile into, and the in/map tables the code can use.
    /// The boilerplate (internal code and the name classes) is transient: it is merged in on load
    /// and stripped on save.
    /// </summary>
    [DataContract]
    public class TransformDeviceConfiguration : NotifyBase
    {
        public const string UserCodeFileName = "TransformCode";
        public const string InternalCodeFileName = "TransformInternalCode";
        public const string InTableClassFileName = "InTableNames";
        public const string MapTableClassFileName = "MapTableNames";
        public const string TemplatesClassFileName = "TemplateFiles";

        private WPFCustomCodeControlConfiguration _baseClassCode;
        private Language _baseClassLanguage = Language.CSharp;
        private Tracker<Transform> _transforms;
        private Tracker<InTable> _inTables;
        private Tracker<MapTable> _mapTables;
        private string _extendedConfiguration;

        [DataMember]
        public WPFCustomCodeControlConfiguration BaseClassCode
        {
            get
            {
                if (_baseClassCode == null)
                {
                    _baseClassCode = new WPFCustomCodeControlConfiguration { Language = _baseClassLanguage };
                    _baseClassCode.PropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName, true);
                }
                return _baseClassCode;
            }
        }

        [DataMember]
        public Language BaseClassLanguage
        {
            get { return _baseClassLanguage; }
            set
            {
                if (_baseClassLanguage != value)
                {
                    _baseClassLanguage = value;
                    BaseClassCode.Language = value;
                    RaisePropertyChanged("BaseClassLanguage");
                }
            }
        }

        [DataMember]
        public Tracker<Transform> Transforms
        {
            get
            {
                if (_transforms == null)
                {
                    _transforms = new Tracker<Transform>();
                    _transforms.MemberPropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName, true);
                    _transforms.CollectionChanged += (s, e) =>
                    {
                        if (e.NewItems != null)
                        {
                            foreach (Transform transform in e.NewItems) transform.TransformDeviceConfiguration = this;
                        }
                        RaisePropertyChanged("Transforms");
                    };
                }
                return _transforms;
            }
        }

        [DataMember]
        public Tracker<InTable> InTables
        {
            get
            {
                if (_inTables == null)
                {
                    _inTables = new Tracker<InTable>();
                    _inTables.CollectionChanged += (s, e) => RaisePropertyChanged("InTables");
                }
                return _inTables;
            }
        }

        [DataMember]
        public Tracker<MapTable> MapTables
        {
            get
            {
                if (_mapTables == null)
                {
                    _mapTables = new Tracker<MapTable>();
                    _mapTables.CollectionChanged += (s, e) => RaisePropertyChanged("MapTables");
                }
                return _mapTables;
            }
        }

        /// <summary>Free configuration text the custom code stores for itself.</summary>
        [DataMember]
        public string ExtendedConfiguration
        {
            get { return _extendedConfiguration; }
            set { if (_extendedConfiguration != value) { _extendedConfiguration = value; RaisePropertyChanged("ExtendedConfiguration"); } }
        }

        /// <summary>The user's own code file of a new device.</summary>
        public virtual string BaseClassDefaultUserCode
        {
            get { return BaseClassLanguage == Language.CSharp ? Resources.Transform_UserTransformCode_CSharp : Resources.Transform_UserTransformCode_VBasic; }
        }

        /// <summary>The generated code that runs the transforms; {TransformCalls} is filled in on merge.</summary>
        public virtual string BaseClassDefaultInternalCode
        {
            get { return BaseClassLanguage == Language.CSharp ? Resources.Transform_InternalTransformCode_CSharp : Resources.Transform_InternalTransformCode_VBasic; }
        }

        /// <summary>
        /// Adds the user code file when missing, a code file for every transform that has none,
        /// and renews the transient internal code that calls the enabled transforms in order.
        /// </summary>
        public void MergeConfigWithBoilerPlate()
        {
            var files = BaseClassCode.CodeFiles;
            if (!files.Any(f => f.CodeFileName == UserCodeFileName))
            {
                files.Add(new CodeFile { CodeFileName = UserCodeFileName, Code = BaseClassDefaultUserCode, IsPrimaryCode = true });
            }

            var calls = new StringBuilder();
            foreach (var transform in Transforms.OrderBy(t => t.Index))
            {
                if (!files.Any(f => f.CodeFileName == transform.TransformId))
                {
                    files.Add(new CodeFile { CodeFileName = transform.TransformId, Code = CreateSnippetCode(transform), IsInternal = true });
                }
                if (transform.IsEnabled)
                {
                    calls.AppendFormat(BaseClassLanguage == Language.CSharp
                        ? "            if (C_{0}()) {{ var result = T_{0}(); if (result != null) context.Message = result; }}\r\n"
                        : "            If C_{0}() Then\r\n                Dim result As Object = T_{0}()\r\n                If result IsNot Nothing Then context.Message = result\r\n            End If\r\n", transform.TransformId);
                }
            }

            files.Remove(f => f.CodeFileName == InternalCodeFileName);
            files.Add(new CodeFile { CodeFileName = InternalCodeFileName, Code = BaseClassDefaultInternalCode.Replace("{TransformCalls}", calls.ToString()), IsInternal = true, IsTransient = true });

            CreateInTableClass();
            CreateMapTableClass();
            CreateTemplatesClass();
        }

        /// <summary>The code file of one transform: its condition and its expression as methods.</summary>
        public string CreateSnippetCode(Transform transform)
        {
            var template = BaseClassLanguage == Language.CSharp ? Resources.Transform_TransformSnippet_CSharp : Resources.Transform_TransformSnippet_VBasic;
            return template.Replace("{Id}", transform.TransformId)
                           .Replace("{Condition}", string.IsNullOrWhiteSpace(transform.Condition) ? (BaseClassLanguage == Language.CSharp ? "true" : "True") : transform.Condition)
                           .Replace("{Expression}", string.IsNullOrWhiteSpace(transform.Expression) ? (BaseClassLanguage == Language.CSharp ? "null" : "Nothing") : transform.Expression);
        }

        public void CreateInTableClass()
        {
            CreateNameClass(InTableClassFileName, InTables.Select(t => t.InTableName));
        }

        public void CreateMapTableClass()
        {
            CreateNameClass(MapTableClassFileName, MapTables.Select(t => t.MappingTableName));
        }

        public void CreateTemplatesClass()
        {
            CreateNameClass(TemplatesClassFileName, BaseClassCode.Templates.Select(t => t.CodeFileName));
        }

        /// <summary>A transient class of string constants, one per name, so code can name them safely.</summary>
        private void CreateNameClass(string className, System.Collections.Generic.IEnumerable<string> names)
        {
            var code = new StringBuilder();
            bool cs = BaseClassLanguage == Language.CSharp;
            code.Append(cs ? "namespace Alrora.Device\r\n{\r\n    public static class " + className + "\r\n    {\r\n"
                           : "Namespace Alrora.Device\r\n    Public Module " + className + "\r\n");
            foreach (var name in names.Where(n => !string.IsNullOrWhiteSpace(n)).Distinct())
            {
                string identifier = new string(name.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
                if (char.IsDigit(identifier[0])) identifier = "_" + identifier;
                string value = name.Replace("\"", "\"\"");
                code.Append(cs ? "        public const string " + identifier + " = @\"" + value + "\";\r\n"
                               : "        Public Const " + identifier + " As String = \"" + value + "\"\r\n");
            }
            code.Append(cs ? "    }\r\n}\r\n" : "    End Module\r\nEnd Namespace\r\n");

            var files = BaseClassCode.CodeFiles;
            var file = files.FirstOrDefault(f => f.CodeFileName == className);
            if (file == null)
            {
                files.Add(new CodeFile { CodeFileName = className, Code = code.ToString(), IsInternal = true, IsTransient = true });
            }
            else if (file.Code != code.ToString())
            {
                file.Code = code.ToString();
            }
        }
    }
}
