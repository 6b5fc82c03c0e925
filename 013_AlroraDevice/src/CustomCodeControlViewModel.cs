/*
 * Generates project-file text and editor references for user-written code files, manages
 * breakpoints on those files, and controls a time-limited debug mode. Project text and the
 * editor's assembly references are both built from Config's references, code files and language.
 * Breakpoints live as indicator tags on the statement around a clicked offset and are read back as
 * file, line and column records, and toggles are passed on through Dte when it is set.
 * DebugNumDays and RevertToRelease both feed Config.DebugExpiresOn, and the IDataErrorInfo indexer
 * checks the same 1–365 range that the expiry logic accepts.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using Alrora.Core;
using Alrora.Device.Properties;
using Alrora.Share;
using Alrora.Share.Entity;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Ast;
using ActiproSoftware.Text.Languages.DotNet.Ast.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Text;

namespace Alrora.Device
{
    public partial class CustomCodeControlViewModel : ViewModelBase, IDataErrorInfo
    {
        #region Implementation

        /// <summary>
        /// Fills the project template for the given language: placeholder {0} gets the reference
        /// items and {1} gets one Compile item per code file. References are written in this order:
        /// non-Alrora Config references by name, Alrora Config references with a HintPath, four
        /// framework assemblies by name, then three fixed assemblies with a HintPath. Device
        /// references are left out by both Config loops.
        /// </summary>
        private string GetTargets(string projectPath, Language language)
        {
            var references = new StringBuilder();

            foreach (var x in Config.References.Where(x => !AssemblyResolver.IsAlroraAssembly(x) && !x.IsDevice))
            {
                references.AppendFormat("<Reference Include=\"{0}\" />\r\n", x.AssemblyName.Name);
            }

            // HintPaths are made relative to the project file's URI; for example, project
            // C:\p\x.csproj and assembly C:\bin\A.dll give "../bin/A.dll", which becomes
            // "..\bin\A.dll" after the slash replacement.
            var projectUri = new Uri(projectPath);

            // Alrora assemblies get a HintPath relative to the project file so the project
            // resolves them from where the resolver finds them rather than from the GAC; device
            // assemblies are never listed.
            foreach (var x in Config.References.Where(x => AssemblyResolver.IsAlroraAssembly(x) && !(x.IsDevice)))
            {
                var assemblyUri = new Uri(AssemblyResolver.Instance.GetAssemblyPath(x.AssemblyName, true));
                references.AppendFormat(
                    "<Reference Include=\"{0}\">\r\n<HintPath>{1}</HintPath>\r\n</Reference>\r\n",
                    x.AssemblyName.Name, projectUri.MakeRelativeUri(assemblyUri).ToString().Replace("/", @"\"));
            }

            var assemblies = new List<Assembly>
            {
                typeof (Uri).Assembly,
                typeof (DependencyObject).Assembly,
                typeof (IQueryable).Assembly,
                typeof (XmlDocument).Assembly
            };

            foreach (var x in assemblies)
            {
                references.AppendFormat("<Reference Include=\"{0}\" />\r\n", x.GetName().Name);
            }

            // These assemblies are always referenced with a relative HintPath, in the same way as
            // the Alrora references in Config.
            var hintPathAssemblies = new List<Assembly>
            {
                typeof (Alrora.Core.HL7.HL7Message).Assembly,
                typeof (Alrora.Share.Logger.Logger).Assembly,
                typeof (System.Data.Entity.Core.Objects.DataClasses.IEntityWithKey).Assembly
            };

            foreach (var x in hintPathAssemblies)
            {
                var assemblyUri = new Uri(AssemblyResolver.Instance.GetAssemblyPath(x.GetName(), true));
                references.AppendFormat(
                    "<Reference Include=\"{0}\">\r\n<HintPath>{1}</HintPath>\r\n</Reference>\r\n",
                    x.GetName().Name, projectUri.MakeRelativeUri(assemblyUri).ToString().Replace("/", @"\"));
            }

            var codeFilesTargets = new StringBuilder();

            // The file extension comes from Config.Language rather than the language parameter.
            foreach (var cf in Config.CodeFiles)
            {
                codeFilesTargets.AppendFormat(
                    "<Compile Include=\"{0}{1}\" />\r\n", cf.CodeFileName, Config.Language == Language.CSharp ? ".cs" : ".vb");
            }

            // string.Format calls ToString on both StringBuilders when it inserts them.
            return
                string.Format(
                    language == Language.CSharp ? Resources.CSProject : Resources.VBProject,
                    references,
                    codeFilesTargets);
        }

        #region HideDebugBarCommand

        public ICommand HideDebugBarCommand
        {
            get
            {
                // The command is created on the first get and cached, so every binding gets the
                // same instance, and it can always execute.
                return _hideDebugBarCommand
                    ??
                    (_hideDebugBarCommand = new RelayCommand((o) => { IsDebugBarVisible = false; }, x => true));
            }
        }

        #endregion

        public bool IsDebugBarVisible
        {
            get { return _isDebugBarVisible; }
            set
            {
                // Returning on an unchanged value avoids a redundant PropertyChanged notification.
                if (_isDebugBarVisible == value)
                    return;

                _isDebugBarVisible = value;
                RaisePropertyChanged("IsDebugBarVisible");
            }
        }

        private bool revertToRelease;

        public bool RevertToRelease
        {
            get { return revertToRelease; }
            set
            {
                if (revertToRelease == value)
                    return;

                revertToRelease = value;
                RaisePropertyChanged("RevertToRelease");

                // Turning RevertToRelease on recomputes the expiry from the DebugNumDays already
                // set.
                SetDebugModeOnUpdated();
            }
        }

        private int debugNumDays;

        public int DebugNumDays
        {
            get { return debugNumDays; }
            set
            {
                if (debugNumDays == value)
                    return;

                debugNumDays = value;
                RaisePropertyChanged("DebugNumDays");

                SetDebugModeOnUpdated();
            }
        }

        private void SetDebugModeOnUpdated()
        {
            // With days outside 1–365 or RevertToRelease off, DebugExpiresOn is left as it was,
            // not cleared. For example, DebugNumDays 7 with RevertToRelease on sets expiry to
            // seven days after the current UTC time, and each later valid change counts again from
            // now.
            if (DebugNumDays < 1 || DebugNumDays > 365 || !RevertToRelease)
                return;

            Config.DebugExpiresOn = DateTime.UtcNow.AddDays(DebugNumDays);
        }

        /// <summary>
        /// Each tag's range is translated to the current snapshot, so the reported positions take
        /// in edits made after the breakpoint was placed.
        /// </summary>
        private IEnumerable<Breakpoint> GetBreakpointsForAllOpenFiles()
        {
            var breakpoints = new List<Breakpoint>();

            var extension = Config.Language == Language.CSharp
                ? ".cs"
                : ".vb";

            foreach (var cf in CodeFileDocuments)
            {
                var snapshot = cf.Document.CurrentSnapshot;

                foreach (var tagInstance in cf.Document.IndicatorManager.Breakpoints.GetInstances())
                {
                    var versionRange = tagInstance.VersionRange.Translate(snapshot);

                    breakpoints.Add(
                        new Breakpoint
                        {
                            Line = versionRange.StartPosition.DisplayLine,
                            Col = versionRange.StartPosition.DisplayCharacter,
                            Filename = cf.CodeFile.CodeFileName + extension
                        });
                }
            }

            return breakpoints;
        }

        /// <summary>
        /// Works like GetBreakpointsForAllOpenFiles, but only for the given tags of a single
        /// document.
        /// </summary>
        private IEnumerable<Breakpoint> GetBreakpointsForDocument(CodeFileDocument document, IEnumerable<TagVersionRange<BreakpointIndicatorTag>> tags)
        {
            var breakpoints = new List<Breakpoint>();

            var extension = Config.Language == Language.CSharp
                ? ".cs"
                : ".vb";

            var snapshot = document.Document.CurrentSnapshot;

            foreach (var tagInstance in tags)
            {
                var versionRange = tagInstance.VersionRange.Translate(snapshot);

                breakpoints.Add(
                    new Breakpoint
                    {
                        Line = versionRange.StartPosition.DisplayLine,
                        Col = versionRange.StartPosition.DisplayCharacter,
                        Filename = document.CodeFile.CodeFileName + extension
                    });
            }

            return breakpoints;
        }

        /// <summary>
        /// Any breakpoint touching the zero-length range at offset is removed. A new one is placed
        /// on the enclosing statement only when none was found, so a click either clears or adds
        /// and never does both.
        /// </summary>
        public void ToggleBreakpoint(int offset)
        {
            var editorSnapshot = EditorDocument.Document.CurrentSnapshot;
            var lineSpan = new TextRange(offset);
            var snapshotRange = new TextSnapshotRange(editorSnapshot, lineSpan);

            // ToList fixes the matches before they are removed, so later checks on existing still
            // mean "a breakpoint was removed".
            var existing =
                EditorDocument.Document.IndicatorManager.Breakpoints.GetInstances().Where(
                    x => x.VersionRange != null
                         && x.VersionRange.IntersectsWith(snapshotRange.VersionRange))
                    .ToList();

            existing.ForEach(
                x => EditorDocument.Document.IndicatorManager.Breakpoints.Remove(x));

            var noneExisting = !existing.Any();

            if (noneExisting)
            {
                var snapshotOffset = new TextSnapshotOffset(editorSnapshot, offset);

                ToggleBreakpoint(snapshotOffset);
            }

            // When Dte is set, the removal or addition is passed to devenv on a thread-pool task
            // and the method returns without waiting. Without Dte, the parameterless overload runs
            // only when nothing was removed.
            if (Dte != null && existing.Any())
            {
                Task.Run(RemoveBreakpointInDevenv);
                return;
            }

            if (Dte != null)
            {
                Task.Run(AddBreakpointInDevenv);
                return;
            }

            if (!existing.Any())
                ToggleBreakpoint();
        }

        /// <summary>
        /// Toggles a tag that spans the whole statement enclosing the offset. It returns silently
        /// if the document is not an IEditorDocument, has no .NET parse data, or has no statement
        /// with known offsets around the position.
        /// </summary>
        private static void ToggleBreakpoint(TextSnapshotOffset x)
        {
            var vdoc = x.Snapshot.Document as IEditorDocument;
            if (vdoc == null)
                return;
            var parseData = vdoc.ParseData as IDotNetParseData;
            if (parseData == null)
                return;
            var node = GetNodeAtOffset(parseData, x);

            if (node == null || node.StartOffset == null || node.EndOffset == null)
                return;

            // The node's offsets belong to the parse snapshot, so the range is built on that
            // snapshot so it can be tracked to later text. The offset's own snapshot is used when
            // the parse data has none.
            var tagScopeSpan = new TextSnapshotRange(parseData.Snapshot ?? x.Snapshot, node.StartOffset.Value, node.EndOffset.Value);

            // Create the new tag
            BreakpointIndicatorTag tag = new BreakpointIndicatorTag();
            tag.IsEnabled = true;

            vdoc.IndicatorManager.Breakpoints.Toggle(tagScopeSpan, tag);
        }

        private static IAstNode GetNodeAtOffset(IDotNetParseData parseData, TextSnapshotOffset x)
        {
            // The AST may lag the current text, so the offset is first mapped into the parse
            // snapshot with negative tracking.
            int o = x.Offset;
            if (parseData.Snapshot != null)
            {
                o = (int)x.TranslateTo(parseData.Snapshot, TextOffsetTrackingMode.Negative);
            }

            IAstNode node = parseData.Ast.FindDescendantNode(o);

            // Among the direct children that contain o, the one with the shortest span wins; for
            // example, at o=17, children spanning 10–40 and 15–20 yield 15–20. If no child
            // contains o, the node itself is kept.
            if (node.HasChildren)
            {
                node =
                    node.Children.OrderBy(y => y.EndOffset - y.StartOffset)
                        .FirstOrDefault(y => y.StartOffset <= o && o <= y.EndOffset) ?? node;
            }

            // Walks up to the nearest Statement. The result is null when no ancestor is a
            // Statement, and then no breakpoint is placed.
            while (node != null)
            {
                var statement = node as Statement;
                if (statement != null)
                    return statement;

                node = node.Parent;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the editor project's references from scratch: mscorlib, then Config references,
        /// then Compiler.CommonReferences. A reference that fails is logged with its own code and
        /// skipped, so the rest still load.
        /// </summary>
        private void UpdateEditorProjectReferences()
        {
            EditorProject.AssemblyReferences.Clear();
            EditorProject.AssemblyReferences.AddMsCorLib();

            foreach (var reference in Config.References.ToList())
            {
                // GAC references are added by their assembly name string, and the resolver is
                // skipped for them.
                if (reference.IsGac)
                {
                    try
                    {
                        EditorProject.AssemblyReferences.Add(reference.AssemblyNameString);
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat(5618, "Error loading assembly {0}. {1}", reference.AssemblyNameString, ex.GetExceptionChain(false));
                    }

                    continue;
                }

                try
                {
                    var path = AssemblyResolver.Instance.GetAssemblyPath(reference.AssemblyName, false);
                    // An unresolved path is thrown here so that the same catch and log as a failed
                    // load handle it.
                    if (string.IsNullOrWhiteSpace(path))
                        throw new Exception(string.Format("Couldn't resolve '{0}'", reference.AssemblyName));

                    var assembly = Assembly.LoadFrom(path);
                    if (assembly != null)
                        EditorProject.AssemblyReferences.Add(assembly);
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5619, "Error loading assembly {0}. {1}", reference.AssemblyNameString, ex.GetExceptionChain(false));
                }
            }

            // The Value of each entry is loaded as a file path, while the log message prints the
            // whole entry.
            foreach (var reference in Compiler.CommonReferences)
            {
                try
                {
                    var assembly = Assembly.LoadFrom(reference.Value);
                    if (assembly != null)
                        EditorProject.AssemblyReferences.Add(assembly);
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5620, "Error loading assembly file '{0}'. {1}", reference, ex.GetExceptionChain(false));
                }
            }
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Returns the same text whatever the object's state.
        /// </summary>
        public string Error
        {
            get { return "Validation Error"; }
        }

        /// <summary>
        /// Only DebugNumDays is validated, using the range that SetDebugModeOnUpdated accepts; for
        /// example, 0 or 366 returns the message and 30 returns null. Any other property name
        /// returns null, which means valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "DebugNumDays" && (DebugNumDays < 1 || DebugNumDays > 365))
                    return "Value should be >= 1 and <= 365";

                return null;
            }
        }

        #endregion
    }
}
