namespace Alrora.Device
{
    using System;
    using System.IO;
    using System.Security;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;
    using Alrora.Core;
    using Alrora.Share;

    /// <summary>
    /// Provides a replacement for the SyntaxEditor to be integrated into the docking system.
    /// </summary>
    public class SyntaxEditorEx : ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor
    {
        #region Fields

        private CustomCodeControlViewModel customCodeControlViewModel; 

        /// <summary>
        /// Stores the export snippet command instance.
        /// </summary>
        private RelayCommand exportSnippetToNugetCommand;
#endregion

        /// <summary>
        /// When overridden in a derived class, builds an object that represents the default context menu for a user control. 
        /// </summary>
        /// <returns>
        /// A object that represents the default context menu for a user control.
        /// </returns>
        protected override ContextMenu CreateDefaultContextMenu()
        {
            var menu = base.CreateDefaultContextMenu();
            // The view model is captured when the context menu is built, so the command stays
            // disabled until a menu has been created with a CustomCodeControlViewModel as data
            // context.
            this.customCodeControlViewModel = this.DataContext as CustomCodeControlViewModel;

            menu.Items.Add(new Separator());
            var item = new MenuItem() { Header = "Export Highlighted As Nuget Code Snippet", Icon = new Image() { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Alrora.Device;component/Images/Snippet.png", UriKind.RelativeOrAbsolute)) } };
            // Binding against the editor itself lets the item pick up the lazily created command
            // below regardless of the menu's inherited data context.
            item.DataContext = this;
            item.SetBinding(MenuItem.CommandProperty, "ExportSnippetToNugetCommand");
            menu.Items.Add(item);

            return menu;
        }

        /// <summary>
        /// Gets the package export snippet command.
        /// </summary>
        public ICommand ExportSnippetToNugetCommand
        {
            // Created on first access and cached so the same command instance is reused for every
            // menu.
            get { return this.exportSnippetToNugetCommand ?? (this.exportSnippetToNugetCommand = new RelayCommand(this.ExportSnippetToNugetCommand_Execute, this.ExportSnippetToNugetCommand_CanExecute)); }
        }

        /// <summary>
        /// Executes the creation of a snippet on the shown code chunk.
        /// </summary>
        private void ExportSnippetToNugetCommand_Execute()
        {
            try
            {
                var snippetContent = this.ActiveView.SelectedText;

                // An empty or whitespace-only selection exits without writing a file or opening a
                // dialog.
                if (string.IsNullOrWhiteSpace(snippetContent))
                {
                    return;
                }

                var editItem = new BindableNugetPackage
                                   {
                                       Authors = Environment.UserName
                                   };

                // The user fills in the title, description and keyword; a cancelled dialog writes
                // no file.
                if (new SnippetDialog(editItem).ShowDialog() != true)
                    return;

                var language = ((this.Document.Language is ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpSyntaxLanguage) ? "csharp" : "vb");
                // The file name comes from the package title, so two exports with the same title
                // overwrite the same temporary file.
                var tempFile = Path.Combine(Path.GetTempPath(), FileUtility.CleanFileName(editItem.Title + ".snippet"));
                const string TemplateFile = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<CodeSnippets  xmlns=""http://schemas.microsoft.com/VisualStudio/2005/CodeSnippet"">
  <CodeSnippet Format=""1.0.0"">
    <Header>
      <Title>{0}</Title>
      <Shortcut></Shortcut>
      <Description>{1}</Description>
      <Author>{2}</Author>
      <SnippetTypes>
        <SnippetType>Expansion</SnippetType>
      </SnippetTypes>
      <Keywords>
        <Keyword>{3}</Keyword>
      </Keywords>
    </Header>
    <Snippet>
      <Code Language=""{5}"">
        <![CDATA[
{4}
]]>
      </Code>
    </Snippet>
  </CodeSnippet>
</CodeSnippets>";
                // Header fields are XML-escaped, while the selected code goes unescaped inside the
                // CDATA section; code containing the CDATA closing sequence would end that section
                // early.
                File.WriteAllText(tempFile, string.Format(TemplateFile, SecurityElement.Escape(editItem.Title), SecurityElement.Escape(editItem.Description), SecurityElement.Escape(editItem.Authors), SecurityElement.Escape(editItem.Keyword), snippetContent, language));

                // Stored package settings pre-fill the destination folder and user in the dialog.
                var settings = this.customCodeControlViewModel.DeviceUiParams.OwnerChannel.GetNugetSettings();
                var snippetsource = $"This code was exported from {Environment.MachineName} by {Environment.UserName} on {DateTime.Now}";

                // Spaces in the title become dots to form the package id, and the version is
                // today's UTC date in year.month.day form.
                var package = PackageCreator.ShowCreatePackageDialog(editItem.Authors, "", editItem.Description, new System.Collections.Generic.List<string>
                {                    
                    tempFile
                }, editItem.Title == null ? string.Empty : editItem.Title.Trim().Replace(" ", "."), "", "", "", snippetsource, $"[codesnippet], [{language}]", editItem.Title, DateTime.UtcNow.ToString("yyyy.MM.dd"), settings.NugetDestinationFolder, settings.NugetFtpUser);

                // Destination and user are read back from the package the dialog returns and saved
                // as the channel's new defaults; a cancelled dialog keeps the stored values.
                if (package != null)
                    this.customCodeControlViewModel.DeviceUiParams.OwnerChannel.SetNugetSettings(new NugetSettings { NugetDestinationFolder = package.PackageDestination, NugetFtpUser = package.Username });
            }
            catch (Exception ex)
            {
                // Any failure while writing, reading settings or packaging is shown to the user
                // with the full exception chain instead of propagating.
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Package Operation Failed: {0}", ex.GetExceptionChain());
            }
        }

        /// <summary>
        /// Executes the creation of a snippet on the shown code chunk.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void ExportSnippetToNugetCommand_Execute(object parameter)
        {
            this.ExportSnippetToNugetCommand_Execute();
        }

        /// <summary>
        /// Determines whether this instance [export snippet to nuget command can execute] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns><c>true</c> if this instance [export snippet to nuget command can execute] the specified parameter; otherwise, <c>false</c>.</returns>
        private bool ExportSnippetToNugetCommand_CanExecute(object parameter)
        {
            // Requires both a captured view model and a non-blank selection, matching the early
            // exit in the execute method.
            return this.customCodeControlViewModel != null && !string.IsNullOrWhiteSpace(this.ActiveView.SelectedText);
        }
    }
}
