/*
 * Switches the project between C# and VB and rebuilds the editor's language services and Razor
 * template language to match. UpdateLanguage asks for confirmation, lets LanguageChanged handlers
 * take over document replacement, swaps the default primary code file, updates the config and
 * project manager, and then rebuilds the editor. InitEditorAsync creates the syntax language and
 * project, and rebuilds the template language when templates exist. ImportDefaultTemplatesAsync
 * makes sure a template language exists before it adds and selects a language-specific default
 * template.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Languages.VB.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.Core;
using Alrora.Share;
using Alrora.Device.Razor;
using Codes = Alrora.Device.Properties.Resources;
using IServiceLocator = ActiproSoftware.Text.Utility.IServiceLocator;

namespace Alrora.Device
{
    public partial class CustomCodeControlViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Used to update a project language - removes any existing code and changes out document intellisense language. 
        /// </summary>
        public async void UpdateLanguage(Language language)
        {
            var dialog = new YesDialog()
            {
                MessageText =
                    "Changing the language will make any existing code files, web references, database connections, templates etc. stop compiling. Continue?"
            };
            if (dialog.ShowDialog() == true)
            {
                var e = new LanguageChangedEventArgs { NewLanguage = language };

                // A handler can set DocumentChangeHandled, and then both of the default-file steps
                // below are skipped.
                if (LanguageChanged != null)
                    LanguageChanged(this, e);

                //default code documents and config gets removed and replaced with the new language 
                if (!e.DocumentChangeHandled
                    && Config.CodeFiles.Count == 1
                    && Config.CodeFiles.First().Code == PrimaryClassCode)
                {
                    // The code files are cleared only when the single file still holds the
                    // unedited PrimaryClassCode, so user-written code is kept.
                    Config.CodeFiles.Clear();
                }

                Config.Language = language;
                projectManager.ChangeLanguage(language);

                // This refills the list after the clear above. If user files remain, nothing is
                // added.
                if (!e.DocumentChangeHandled && !Config.CodeFiles.Any())
                {
                    Config.CodeFiles.Add(new CodeFile
                    {
                        Code = PrimaryClassCode,
                        IsPrimaryCode = true
                    });
                }

                // ContinueWith runs OnEditorInitialized whatever the task's outcome.
                // InitEditorAsync catches its own exceptions, so the continuation also runs after
                // a failed initialization.
                await InitEditorAsync(language).ContinueWith(OnEditorInitialized);
            }
        }

        private async Task InitEditorAsync(Language language)
        {
            try
            {
                new DisplayItemClassificationTypeProvider().RegisterAll();

                var syntaxLanguage = language == Language.CSharp
                    ? (ISyntaxLanguage)new CSharpSyntaxLanguage()
                    : new VBSyntaxLanguage();
                // EditorProject comes from the new syntax language's own services, and it is
                // replaced before references are added.
                EditorProject = ((IServiceLocator)syntaxLanguage).GetService<IProjectAssembly>();
                AddReferencesToProject();
                // Once EditorLanguage is set, its ParseErrorTagger provider is removed. Its
                // CompileErrorTagger provider is unregistered and then registered again as a fresh
                // instance.
                EditorLanguage = syntaxLanguage;

                ((IServiceLocator)EditorLanguage).UnregisterService<CodeDocumentTaggerProvider<ParseErrorTagger>>();
                ((IServiceLocator)EditorLanguage).UnregisterService<CodeDocumentTaggerProvider<CompileErrorTagger>>();
                ((IServiceLocator)EditorLanguage).RegisterService<CodeDocumentTaggerProvider<CompileErrorTagger>>(
                    new CodeDocumentTaggerProvider<CompileErrorTagger>(typeof(CompileErrorTagger)));

                // A template language is built only when templates exist. It is always rebuilt,
                // so it is bound to the new EditorLanguage and EditorProject.
                if (Config.Templates.Any())
                    await InitTemplateLanguageAsync(true);
            }
            catch (Exception e)
            {
                // Errors are shown rather than rethrown, so awaiting callers finish normally.
                DisplayErrorDialog(e);
            }
        }

        /// <summary>
        /// Get or create a template language.
        /// </summary>
        public async Task InitTemplateLanguageAsync(bool force)
        {
            await Task.Run(() =>
            {
                // The check runs inside Task.Run. Passing force=true always replaces an existing
                // TemplateLanguage.
                if (TemplateLanguage != null && !force)
                    return;

                try
                {
                    TemplateLanguage = new RazorLanguage(EditorLanguage, EditorProject, GetSelectedTemplateParserResults);
                }
                catch (Exception e)
                {
                    // If construction fails, the dialog is shown and TemplateLanguage keeps its
                    // previous value.
                    DisplayErrorDialog(e);
                }
            });
        }

        /// <summary>
        /// Get default template content and add it to the template collection.
        /// </summary>
        private async void ImportDefaultTemplatesAsync()
        {
            // This passes force=false, so a template language that already exists is reused
            // instead of rebuilt.
            if (TemplateLanguage == null)
                await InitTemplateLanguageAsync(false);

            var defaultTemplate = new CodeFile
            {
                Code = Config.Language == Language.CSharp ? Codes.SchemaTemplate : Codes.VBSchemaTemplate,
                CodeFileName = GetDefaultTemplateName(),
                IsSelected = true,
                IsTemplate = true
            };
            Config.Templates.Add(defaultTemplate);

            // The document is matched by CodeFile reference. When no document matches, the
            // selection step is skipped.
            var defaultTemplateDoc = TemplateDocuments.FirstOrDefault(e => e.CodeFile == defaultTemplate);
            if (defaultTemplateDoc != null) defaultTemplateDoc.IsSelected = true;

            // The compile is queued only after the template is in Config.Templates.
            QueueCompile(1000);
        }
    }
}
