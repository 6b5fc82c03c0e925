/*
 * Dialog that exports a list of channel view models into one zip archive. The constructor derives
 * a default export name and a dated file name. The DestinationFile setter validates each path and
 * updates DestinationFileExists and DestinationIsValid, and DestinationIsValid gates
 * RunExportCommand. RunExport writes every channel through ImportExport.ExportChannelToFile into a
 * single ZipFile, optionally password-protected from the password box, and collects per-channel
 * warnings and errors; it then saves the archive, shows any messages and closes with DialogResult
 * true. The static last destination is shared by all instances, so a later export starts in the
 * folder last validated.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.Win32;
using Ionic.Zip;
using Alrora.Share;
using Alrora.Core;

namespace Alrora.Client
{
   public partial class ExportChannelsDialog : WindowBase
   {
      /// <summary>
      /// Produces e.g. "Lab_v14-2024-01-31.eldetor" from the export name and the date.
      /// </summary>
      private const string EXPORT_FILENAME_DATE_FORMAT = "{0}_v14-{1}.eldetor";

      /// <summary>
      /// Channels in export order; each one's position in this list is the index passed to
      /// ExportChannelToFile.
      /// </summary>
      private readonly List<ChannelVm> m_ChannelsToExport;
      private static string m_LastDestinationFile;
      private string m_DestinationFile;
      private bool m_DestinationFileExists;
      private bool m_DestinationIsValid;
      /// <summary>
      /// Defaults to Overwrite, which makes RunExport start a new archive; any other value opens
      /// the existing DestinationFile and adds to it.
      /// </summary>
      private ExportOperation m_ExportOperation = ExportOperation.Overwrite;
      private bool m_ExcludeDeviceFiles;

      /// <summary>
      /// The channel-list constructor runs this one first through this(), so the view and data
      /// context exist before Title and DestinationFile are set.
      /// </summary>
      public ExportChannelsDialog()
      {
         InitializeComponent();
         DataContext = this;
         this.CapWindowAutoSizeHeight();
      }

      /// <summary>
      /// The export name is the channel name for one channel; for several it is their common tab,
      /// else their common group, else the server host; for none it stays "Alrora".
      /// </summary>
      public ExportChannelsDialog(List<ChannelVm> channelsToExport) : this()
      {
         m_ChannelsToExport = channelsToExport;
         string exportName = "Alrora";
         // Distinct counts decide the name: three channels on tab A give A; channels on tabs A and
         // B that share group G give G; channels spread over several groups fall back to the host
         // of the first channel's server.
         if (m_ChannelsToExport.Count == 1)
         {
            exportName = m_ChannelsToExport.First().ChannelEntity.Name;
         }
         else if (m_ChannelsToExport.Count > 1)
         {
            var first = m_ChannelsToExport.First();
            if (m_ChannelsToExport.Select(c => c.Tab.TabEntity.Name).Distinct().Count() == 1)
            {
               exportName = first.Tab.TabEntity.Name;
            }
            else if (m_ChannelsToExport.Select(c => c.Tab.Group.GroupEntity.Name).Distinct().Count() == 1)
            {
               exportName = first.Tab.Group.GroupEntity.Name;
            }
            else
            {
               exportName = first.Server.ServerEntity.Host;
            }
         }
         // Cleaned once, then used in both the window title and the file name.
         exportName = exportName.CleanFileName();
         Title = string.Format("Export '{0}'", exportName);

         // Reuses the folder of the last valid destination from any earlier dialog, else the
         // desktop; the date part of the file name is today's date in yyyy-MM-dd form.
         var directory = !String.IsNullOrEmpty(m_LastDestinationFile)
            ? Path.GetDirectoryName(m_LastDestinationFile)
            : Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
         // Assigning through the property runs the setter's validation, so DestinationIsValid is
         // already set when the window is shown.
         DestinationFile = Path.Combine(directory, String.Format(EXPORT_FILENAME_DATE_FORMAT, exportName, DateTime.Now.Date.ToString("yyyy-MM-dd")));
      }

      public string ChannelsToExportText
      {
         get { return String.Join(", ", m_ChannelsToExport.Select(c => c.ChannelName)); }
      }

      public string DestinationFile
      {
         get { return m_DestinationFile; }
         // A new value is recorded as the last destination only after it has been checked and found
         // valid.
         set
         {
            if (m_DestinationFile != value)
            {
               m_DestinationFile = value;
               RaisePropertyChanged("DestinationFile");
               try
               {
                  // Evaluated first; it only feeds DestinationFileExists and has no effect on
                  // validity.
                  DestinationFileExists = File.Exists(DestinationFile);
                  string fileName = Path.GetFileName(DestinationFile);
                  string pathPart = Path.GetDirectoryName(DestinationFile);
                  // An empty or whitespace path is invalid. A bare root such as C:\ has no
                  // directory part, so GetDirectoryName returns null and the path is invalid too.
                  // Malformed paths make the Path methods throw ArgumentException, which the catch
                  // below also turns into invalid.
                  DestinationIsValid = !string.IsNullOrWhiteSpace(DestinationFile) &&
                  fileName != null && pathPart != null &&
                   fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
                   pathPart.IndexOfAny(Path.GetInvalidPathChars()) < 0;
                  if (DestinationIsValid)
                  {
                     m_LastDestinationFile = DestinationFile;
                  }
               }
               catch (FileFormatException)
               {
                  DestinationIsValid = false;
               }
               catch (ArgumentException)
               {
                  DestinationIsValid = false;
               }
            }
         }
      }

      public bool DestinationFileExists
      {
         get { return m_DestinationFileExists; }
         set { if (m_DestinationFileExists != value) { m_DestinationFileExists = value; RaisePropertyChanged("DestinationFileExists"); } }
      }

      public bool DestinationIsValid
      {
         get { return m_DestinationIsValid; }
         set { if (m_DestinationIsValid != value) { m_DestinationIsValid = value; RaisePropertyChanged("DestinationIsValid"); } }
      }


      /// <summary>
      /// Private, set from the password box on every change; null or empty means an unencrypted
      /// archive.
      /// </summary>
      SecureString Password { get; set; }


      public ExportOperation ExportOperation
      {
         get { return m_ExportOperation; }
         set { if (m_ExportOperation != value) { m_ExportOperation = value; RaisePropertyChanged("ExportOperation"); } }
      }

      public bool ExcludeDeviceFiles
      {
         get { return m_ExcludeDeviceFiles; }
         set { if (m_ExcludeDeviceFiles != value) { m_ExcludeDeviceFiles = value; RaisePropertyChanged("ExcludeDeviceFiles"); } }
      }

      private RelayCommand m_SetDestinationFileCommand;

      /// <summary>
      /// Gets th command to set the destination file.
      /// </summary>
      /// <value>The command to set the destination file.</value>
      public ICommand SetDestinationFileCommand
      {
         get
         {
            // Always executable.
            return m_SetDestinationFileCommand ?? (m_SetDestinationFileCommand = new RelayCommand(p => SetDestinationFile(), p => true));
         }
      }

      private void SetDestinationFile()
      {
         // An open dialog with CheckFileExists off, so a new file name can be entered;
         // AddExtension with DefaultExt appends .eldetor when no extension is typed, and the
         // dialog starts with only the current file name, not its folder.
         var dialog = new OpenFileDialog
         {
            CheckFileExists = false,
            AddExtension = true,
            DefaultExt = ".eldetor",
            ValidateNames = true,
            Title = "Set the channel export filename",
            Multiselect = false,
            FileName = Path.GetFileName(DestinationFile)
         };

         if (dialog.ShowDialog() == true)
         {
            DestinationFile = dialog.FileName;
         }
      }

      /// <summary>
      /// Set and cleared by RunExport; the command's can-execute check reads it to block a second
      /// run alongside the DestinationIsValid check.
      /// </summary>
      bool m_IsExportRunning;
      private RelayCommand m_RunExportCommand;

      /// <summary>
      /// Gets th command to execute when exporting.
      /// </summary>
      /// <value>The command to execute when exporting.</value>
      public ICommand RunExportCommand
      {
         get
         {
            return m_RunExportCommand ?? (m_RunExportCommand = new RelayCommand(
                  async p => await RunExport(),
                  p => DestinationIsValid && !m_IsExportRunning));
         }
      }

      /// <summary>
      /// Any exception reaches DisplayErrorDialog and leaves the dialog open with no DialogResult;
      /// this includes the empty-list check. The finally block clears the running flag and the
      /// cursor in every case.
      /// </summary>
      private async Task RunExport()
      {
         try
         {
            m_IsExportRunning = true;
            Mouse.OverrideCursor = Cursors.Wait;
            var summaryMessage = new StringBuilder();

            if (m_ChannelsToExport.Count == 0)
            {
               throw new Exception("No channels were selected for export.");
            }
            // Every channel is exported through the first channel's server name and proxy.
            var server = m_ChannelsToExport.First().Tab.Group.Server;

            // Create a zip file holder to store the individual Channel XML files.
            using (var zipFile = ExportOperation == ExportOperation.Overwrite ? new ZipFile() : new ZipFile(DestinationFile))
            {
               zipFile.ParallelDeflateThreshold = -1; // Disable parallel deflate - causes problems with reading bytes - see http://dotnetzip.codeplex.com/workitem/12836
               // Set before any channel is added, so the exported entries are written with WinZip
               // AES-256 encryption.
               if (Password != null && Password.Length > 0)
               {
                  zipFile.Password = Password.ConvertToUnsecureString();
                  zipFile.Encryption = EncryptionAlgorithm.WinZipAes256;
               }

               // Incremented once per export call, so channels get positions 0, 1, 2 in list
               // order, even after an earlier channel has failed.
               var index = 0;
               foreach (var channel in m_ChannelsToExport)
               {
                  // Set these properties so they are serialized.  We need to do this so they are imported into the correct place.
                  channel.ChannelEntity.TabName = channel.Tab.TabEntity.Name;
                  channel.ChannelEntity.GroupName = channel.Tab.Group.GroupEntity.Name;

                  // A failing channel does not stop the loop: its error goes into the summary, and
                  // the archive is still saved with whatever was written.
                  try
                  {
                     string exportDetails = await ImportExport.ExportChannelToFile(server.ServerEntity.Name, channel.ChannelEntity, zipFile,
                        server.Proxy, index++, false, ExcludeDeviceFiles);
                     if (!string.IsNullOrWhiteSpace(exportDetails))
                     {
                        summaryMessage.AppendLine(string.Format("Warnings occurred during the export of {0}:\n\n{1}\n\n", channel.ChannelName, exportDetails));
                     }
                  }
                  catch (Exception ex)
                  {
                     summaryMessage.AppendLine(string.Format("A critical error occurred during the export of {0}. The export file will most likely be corrupted:\n\n{1}\n\n",
                        channel.ChannelName, ex.GetExceptionChain()));
                  }
               }
               // Written only after every channel has been processed, so errors above still end in
               // a saved file.
               zipFile.Save(DestinationFile);
            }

            if (summaryMessage.Length > 0)
            {
               // Warnings and errors are shown together after saving, and the dialog still closes
               // with true.
               MessageDialog.ShowFormat("Export Warnings", false, MessageDialogStyle.Ok, "{0}", summaryMessage);
            }
            DialogResult = true;
            Close();
         }
         catch (Exception ex)
         {
            DisplayErrorDialog(ex);
         }
         finally
         {
            m_IsExportRunning = false;
            Mouse.OverrideCursor = null;
         }
      }

      private void PwBox_OnPasswordChanged(object sender, RoutedEventArgs e)
      {
         // Takes the box's SecurePassword on each change, so the last value typed is the one used
         // at export.
         Password = pwBox.SecurePassword;
      }
   }
}
