/*
 * Registers a code snippet provider with the editor language and builds a snippet menu from its
 * folder tree, and attaches a Visual Studio debugger to a process. AttachDebugger checks for
 * elevated rights, shows an attach dialog, stores its port and target choice, and then awaits one
 * of the Visual Studio setup paths while a progress bar is shown. InitializeVisualStudioForClient
 * finds or opens a Visual Studio instance for a per-device debug project under the Temp folder and
 * stores it in Dte. RemoveBreakpoints later uses Dte. The breakpoint helpers compare tag ranges
 * against the current document snapshot.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Alrora.Core;
using Alrora.Share;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using IServiceLocator = ActiproSoftware.Text.Utility.IServiceLocator;

namespace Alrora.Device
{
    #region CustomCodeControlViewModel

    public partial class CustomCodeControlViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Any registered provider is unregistered before the new one is registered, so repeated
        /// calls swap the provider instead of stacking services.
        /// </summary>
        private void InitializeSnippetsMenu(CodeSnippetProvider snippetProvider)
        {
            ((IServiceLocator)EditorLanguage).UnregisterService<CodeSnippetProvider>();
            ((IServiceLocator)EditorLanguage).RegisterService(snippetProvider);

            // With no root folder, the provider stays registered but no menu entries are added.
            if (snippetProvider.RootFolder == null) return;

            // The menu follows the folder tree only three levels deep: top folders, their
            // subfolders and the subfolders of those. At each level, folder entries are added
            // before that folder's own snippets.
            foreach (var item in snippetProvider.RootFolder.Folders)
            {
                // AddWithReturn gives back the added entry so its children can be appended to it.
                SnippetMenuItem folder = CodeSnippets.AddWithReturn(new SnippetMenuItem(item));
                foreach (var subfolder in item.Folders)
                {
                    var snippetsSubMenu = new SnippetMenuItem(subfolder);
                    folder.Items.Add(snippetsSubMenu);
                    foreach (var sub in subfolder.Folders)
                    {
                        var snippetsSubSubMenu = new SnippetMenuItem(sub);
                        snippetsSubMenu.Items.Add(snippetsSubSubMenu);
                        snippetsSubSubMenu.Items.AddRange(sub.Items);
                    }

                    snippetsSubMenu.Items.AddRange(subfolder.Items);
                }
                folder.Items.AddRange(item.Items);
            }
        }

        private async void AttachDebugger()
        {
            AttachDebuggerInfo attachWindow;

            // Without elevated rights the attach is not attempted. Accepting the prompt sets the
            // restart parameters and closes the main window. Either way, the method returns here.
            if (!DeviceUiParams.IsRunningWithElevatedPriviliges)
            {
                bool? restart = MessageDialog.Show("The client must be running with elevated priviliges to attach to Visual Studio. Restart now with elevated permissions?",
                                                           "Admin Priviliges Required",
                                                           false,
                                                           MessageDialogStyle.OkCancel,
                                                           true);
                if (restart == true)
                {
                    DeviceUiParams.SetRestartParameters(true, true, DeviceUiParams.DeviceKey);
                    Application.Current.MainWindow.Close();

                }
                return;
            }

            attachWindow = new AttachDebuggerInfo(this);
            attachWindow.Owner = OwnerWindow;
            // If the dialog is cancelled, the port and target keep their previous values.
            if (attachWindow.ShowDialog() != true) return;
            RemoteDebuggingPort = attachWindow.RemoteDebuggerPort;
            IsTargetingClient = attachWindow.AttachToClient;

            // This flag and the progress bar last only for the attach. The finally block resets
            // both even when setup throws.
            IsSolutionReloadRequired = true;
            var progressBar = DeviceUiParams.ProgressBars.AddWithReturn((FrameworkElement)WPFHelpers.CreateIndeterminateProgressBar());
            try
            {
                // Target choice: the current process when targeting the client, the stored process
                // id when running on the server, and otherwise the general Visual Studio setup.
                if (IsTargetingClient)
                    await InitializeVisualStudioForClient(Process.GetCurrentProcess().Id);
                else if (DeviceUiParams.IsRunningOnServer)
                    await InitializeVisualStudioForClient(DeviceUiParams.ProcessId);
                else
                    await InitializeVisualStudio();

                if (!IsTargetingClient)
                {
                    // IsTargetingClient is false here, so the path resolves to Temp\Alrora\<key>.
                    // The "N" format writes the key as 32 hex digits without hyphens.
                    string watchedDirectory = Path.Combine(AssemblyResolver.RootDirectory, Path.Combine("Temp", (IsTargetingClient ? "Alrora.Client" : "Alrora")), DeviceUiParams.DeviceKey.ToString("N"));
                    // The filter matches DLLs whose names start with the device key. New files are
                    // handled by DcWatcherOnCreated.
                    var monitoringWatcher = new FileSystemWatcher(watchedDirectory, DeviceUiParams.DeviceKey.ToString("N") + "*.dll") { EnableRaisingEvents = true };
                    monitoringWatcher.Created += DcWatcherOnCreated;
                }
            }
            finally
            {
                DeviceUiParams.ProgressBars.Remove(progressBar);
                IsSolutionReloadRequired = false;
            }
        }

        /// <summary>
        /// The work runs on a background task, so the dialog is sent through DispatchBackground.
        /// Exceptions are shown by DisplayErrorDialog and not rethrown, so the awaiting caller
        /// always completes normally.
        /// </summary>
        private async Task InitializeVisualStudioForClient(int processId)
        {
            await Task.Factory.StartNew(() =>
                                        {
                                            try
                                            {
                                                IsDebuggerAttaching = true;
                                                // The folder is Temp\Alrora.Client\<key> when
                                                // targeting the client and Temp\Alrora\<key>
                                                // otherwise.
                                                string outputDir = Path.Combine(AssemblyResolver.RootDirectory, Path.Combine("Temp", (IsTargetingClient ? "Alrora.Client" : "Alrora")), DeviceUiParams.DeviceKey.ToString("N"));
                                                // The project is a .csproj for C# and a .vbproj for
                                                // any other language.
                                                string projectFile = Path.Combine(outputDir, Config.Language == Language.CSharp ? "EldetorDebug.csproj" : "EldetorDebug.vbproj");
                                                if (!Directory.Exists(outputDir)) Directory.CreateDirectory(outputDir);

                                                // Lookup order: first an instance already attached
                                                // to the process. If its solution doesn't match,
                                                // report it and stop with Dte cleared. If none is
                                                // attached, look for an instance with the project
                                                // open. As a last step, generate the project and
                                                // open it.
                                                Dte = VsAutomation.GetVsObjectByAttachedProcessId(processId);
                                                if (Dte != null && !VsAutomation.DoesDteMatchSolution(Dte, projectFile))
                                                {
                                                    DispatchBackground(() => MessageDialog.ShowFormat("Debugger already attached", true, MessageDialogStyle.Ok, "A Visual Studio debugger is already attached to this process. Only one debugger can be attached at a time."));
                                                    Dte = null;
                                                    return;
                                                }
                                                else if (Dte == null)
                                                {
                                                    Dte = VsAutomation.GetVsObjectByProjectPath(projectFile);
                                                }
                                                if (Dte == null)
                                                {
                                                    CreateDebugProject();
                                                    // PDB information is gathered only when not
                                                    // targeting the client.
                                                    if (!IsTargetingClient) assemblyResolver.GetPdbInformation();
                                                    Dte = VsAutomation.OpenProject(projectFile);
                                                }
                                                // This exception is caught below and shown as an
                                                // error dialog.
                                                if (Dte == null) throw new Exception("Couldn't initialize Visual Studio automation.");
                                                AttachVisualStudioDebugger();
                                            }
                                            catch (Exception exc)
                                            {
                                                DisplayErrorDialog(exc);
                                            }
                                            finally
                                            {
                                                IsDebuggerAttaching = false;
                                            }
                                        });
        }


        private void RemoveBreakpoints(IEnumerable<TagVersionRange<BreakpointIndicatorTag>> breakpoints)
        {
            // GetCodeBreakpoints maps the editor's breakpoint tags to the breakpoints that are
            // removed in the Visual Studio instance held by Dte.
            VsAutomation.RemoveBreakpoints(Dte, GetCodeBreakpoints(EditorDocument, breakpoints));
        }


        private bool IsBreakpointInDebugSnippetRegion(TextRange range, TagVersionRange<BreakpointIndicatorTag> breakpoint)
        {
            // Tag ranges belong to the text version in which they were created. Translating them
            // to the current snapshot keeps their offsets valid after edits, so they compare
            // correctly with range.
            var tagRange = (TextRange)breakpoint.VersionRange.Translate(((TextDocumentBase)EditorDocument.Document).CurrentSnapshot);
            return range.IntersectsWith(tagRange);
        }


        private static Func<IAstNode, bool> StartsAfterOffset(int offset)
        {
            // The comparison is strict. With offset 10, a node starting at 10 gives false and one
            // starting at 11 gives true.
            return node => node.StartOffset > offset;
        }
    }
    #endregion

}
