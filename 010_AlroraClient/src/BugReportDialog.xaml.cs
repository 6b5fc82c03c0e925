/*
 * Builds an encrypted zip bug report for a server group and saves it to a path the user picks. The
 * server supplies the starting zip bytes, which CreateBugReport opens with DotNetZip. It then adds
 * the user's comment, the client log, an export of this group's checked channels and any extra
 * files the user listed, and saves the result to DestinationFile. The DestinationFile setter also
 * writes the path into the main window view model, so the next dialog starts from it. The create
 * command is enabled only while the destination folder exists, and files that are missing or
 * already in the zip are skipped without notice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using HL7Spy.Profile;
using Ionic.Zip;
using Microsoft.Win32;
using Exception = System.Exception;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for BugReportDialog.xaml
    /// </summary>
    public partial class BugReportDialog
    {
        public BugReportDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Group is assigned before DestinationFile because the setter uses Group. With no stored
        /// destination, the default is "Eldetor Bug Report.zip" on the desktop.
        /// </summary>
        public BugReportDialog(GroupVm groupVm)
            : this()
        {
            Group = groupVm;
            if (string.IsNullOrWhiteSpace(groupVm.Server.MainWindowVm.BugReportDirectory))
            {
                var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                groupVm.Server.MainWindowVm.BugReportDirectory = Path.Combine(desktop, "Eldetor Bug Report.zip");
            }
            DestinationFile = groupVm.Server.MainWindowVm.BugReportDirectory;
            DataContext = this;
        }

        /// <summary>
        /// Runs from CreateBugReportCommand. The dialog closes only after the zip is saved. Any
        /// failure outside the channel export shows an error and leaves the dialog open, so the
        /// user can change the path and retry. Because the method is async void, its errors surface
        /// only through the catch below.
        /// </summary>
        private async void CreateBugReport()
        {
            Ionic.Zip.ZipFile zip = null;
            MemoryStream memStream = null;
            string exportedChannelsFile = string.Empty;
            try
            {
                // This check is needed even though the save dialog prompts, because the
                // destination may be the stored value set in the constructor rather than one
                // picked in that dialog.
                if (File.Exists(DestinationFile))
                {
                    var dlgResult =
                        MessageDialog.Show(
                            "Overwrite existing file?",
                            "Overwrite?",
                            false,
                            MessageDialogStyle.YesNo,
                            true);
                    // A dismissed dialog (null) counts as No. Returning here still runs finally,
                    // which only resets the cursor because no temp file exists yet.
                    if (!dlgResult.HasValue || dlgResult == false)
                    {
                        return;
                    }
                }

                // The finally block clears the wait cursor on every path out of the method.
                Mouse.OverrideCursor = Cursors.Wait;

                // The server's bytes are read as a zip in memory, and that archive is the one the
                // entries below are added to and then saved.
                var bytes = Group.Server.Proxy.GetBugReportData();
                using (memStream = new MemoryStream(bytes))
                {
                    using (zip = ZipFile.Read(memStream))
                    {
                        // Encryption and the password are set before any entry is added below, so
                        // the added entries use WinZip AES-256.
                        zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                        Encryption.SetZipPassword(zip);

                        // A value of -1 turns off DotNetZip's parallel deflate, so entries are
                        // compressed on one thread.
                        zip.ParallelDeflateThreshold = -1;

                        //Add the comments
                        if (!string.IsNullOrWhiteSpace(Comment))
                        {
                            // The comment is stored as UTF-8 bytes under a fixed name. A blank or
                            // whitespace-only comment adds no entry.
                            zip.AddEntry("UserComment.txt", Encoding.UTF8.GetBytes(Comment));
                        }

                        // The client log goes at the zip root. AddFileToZip skips it if it is
                        // missing or already present.
                        AddFileToZip(zip, Path.Combine(AssemblyResolver.LogDirectory, "Alrora.Client.txt"), "/");

                        // Only channels that are checked and whose tab belongs to this group are
                        // exported. ToList fixes that set before the await below.
                        var channels =
                            Group.Server.MainWindowVm.Channels.Where(c => c.Tab.Group == Group && c.IsChecked).ToList();

                        if (channels.Any())
                        {

                            // An export failure is shown to the user but does not stop the report.
                            // The extra files are still added and the zip is still saved.
                            try
                            {
                                // Item1 is the temp zip path and Item2 holds the combined
                                // per-channel warnings. The path is kept in exportedChannelsFile
                                // so finally can delete it.
                                var warnings = await ExportChannels(channels);
                                exportedChannelsFile = warnings.Item1;
                                var warningMessage = warnings.Item2;
                                AddFileToZip(zip, exportedChannelsFile, "/");

                                if (!string.IsNullOrWhiteSpace(warningMessage))
                                {
                                    MessageDialog.ShowFormat(
                                        "Export Warning",
                                        false,
                                        MessageDialogStyle.Ok,
                                        "Warnings were generated during the channel export routine: {0}",
                                        warningMessage);
                                }

                            }
                            catch (Exception ex)
                            {
                                MessageDialog.ShowFormat(
                                    "Export Error",
                                    true,
                                    MessageDialogStyle.Ok,
                                    "Channel export failed with the following error: {0}",
                                    ex.GetExceptionChain());
                            }
                        }

                        // Extra files go under /files/. AddFileToZip skips any file whose combined
                        // entry name is already in the zip.
                        foreach (var extraFile in ExtraFiles)
                        {
                            AddFileToZip(zip, extraFile, "/files/");
                        }

                        // Writes the whole archive to the chosen path, including the server's
                        // entries and everything added above. A locked or unwritable target throws
                        // here and reaches the outer catch.
                        zip.Save(DestinationFile);
                    }
                    zip = null;
                }
                memStream = null;

                // Reached only after a successful save.
                Close();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
                // Deletes the temporary channel export even when the save failed. Delete errors
                // are ignored so the cleanup cannot replace the original outcome.
                if (!string.IsNullOrWhiteSpace(exportedChannelsFile))
                {
                    try //try to clean up the temp file
                    {
                        File.Delete(exportedChannelsFile);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Adds a file from disk under a folder in the zip. It returns without adding when the file
        /// does not exist, when the combined name is already an entry, or when adding throws. For
        /// example, C:\logs\a.txt with /files/ is checked as /files/a.txt.
        /// </summary>
        private void AddFileToZip(Ionic.Zip.ZipFile zip, string pathToFile, string pathInZipfile)
        {
            try
            {
                if (!File.Exists(pathToFile))
                {
                    return;
                }
                
                //check to see if the file is already in the zip
                var filename = Path.Combine(pathInZipfile,Path.GetFileName(pathToFile));
                if (zip.ContainsEntry(filename))
                {
                    return;
                }

                zip.AddFile(pathToFile, pathInZipfile);
            }
            catch { }
        }

        /// <summary>
        /// Exports each channel into a zip at a fixed path, channels.zip in the user temp folder,
        /// and returns that path with all warnings joined. A channel that throws is recorded as a
        /// critical warning and the loop goes on, so one bad channel does not stop the rest. The
        /// caller deletes the file.
        /// </summary>
        private async Task<Tuple<string, string>> ExportChannels(IEnumerable<ChannelVm> channels)
        {
            StringBuilder warningMessage = new StringBuilder();
            var tmpFile = Path.Combine(Path.GetTempPath(), "channels.zip");
            var serverVm = Group.Server;
            using (var zipFile = new ZipFile(tmpFile))
            {
                zipFile.ParallelDeflateThreshold = -1;
                int counter = 0;

                foreach (var channelVm in channels)
                {
                    // Tab and group names are written onto the channel entity before it is passed
                    // to the export.
                    channelVm.ChannelEntity.TabName = channelVm.Tab.TabEntity.Name;
                    channelVm.ChannelEntity.GroupName = channelVm.Tab.Group.GroupEntity.Name;
                    // counter++ passes 0, 1, 2 and so on, one index per channel in loop order. It
                    // advances even when that channel's export throws, because the increment
                    // happens before the call.
                    try
                    {
                        //export the channel
                        var warnings = await ImportExport.ExportChannelToFile(
                            serverVm.ServerEntity.Name,
                            channelVm.ChannelEntity, zipFile, serverVm.Proxy, counter++);
                        if (!string.IsNullOrWhiteSpace(warnings))
                        {
                            // Each channel's warnings are prefixed with its name and separated by
                            // blank lines. An empty result means no channel reported anything.
                            warningMessage.AppendLine(string.Format("Warnings occurred during the export of {0}:\n\n{1}\n\n", channelVm.ChannelName, warnings));
                        }
                    }
                    catch (Exception ex)
                    {
                        warningMessage.AppendLine(string.Format("A critical error occurred during the export of {0}. The export file will most likely be corrupted:\n\n{1}\n\n", channelVm.ChannelName, ex.GetExceptionChain()));
                    }
                }
                // The zip is saved once, after all channels are added. If the save throws, the
                // exception goes to the caller and no path is returned.
                zipFile.Save();
            }
            return new Tuple<string, string>(tmpFile, warningMessage.ToString());
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private string m_DestinationFile;
        public string DestinationFile
        {
            get { return m_DestinationFile; }
            // A new value is also written to MainWindowVm.BugReportDirectory, so Group must
            // already be set. Assigning the same value does nothing.
            set
            {
                if (m_DestinationFile != value)
                {
                    m_DestinationFile = value;
                    RaisePropertyChanged("DestinationFile");

                    // Store the bug report destination for future use
                    Group.Server.MainWindowVm.BugReportDirectory = m_DestinationFile;
                }
            }
        }

        private string m_Comment;
        public string Comment
        {
            get { return m_Comment; }
            set
            {
                if (m_Comment != value)
                {
                    m_Comment = value;
                    RaisePropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Set by the group constructor. The parameterless constructor leaves it null.
        /// </summary>
        public GroupVm Group { get; private set; }


        #region CreateBugReportCommand

        private RelayCommand m_CreateBugReportCommand;

        public System.Windows.Input.ICommand CreateBugReportCommand
        {
            get
            {
                // The command is created on first access. CanExecute checks that the destination's
                // folder exists: for C:\Reports\bug.zip it checks C:\Reports, and a null path
                // gives false.
                return m_CreateBugReportCommand ?? (m_CreateBugReportCommand = new RelayCommand(
                                                                                         p => CreateBugReport(),
                                                                                         p =>
                                                                                             {
                                                                                                 var dstDir = Path.GetDirectoryName(DestinationFile);
                                                                                                 return Directory.Exists(dstDir);
                                                                                             }));
            }
        }

        #endregion

        #region Button Click Events
        private void SetDestinationFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The suggested file name is the default report name, not the current destination.
                var dlg = new SaveFileDialog()
                              {
                                  AddExtension = true,
                                  CheckPathExists = true,
                                  DefaultExt = "zip",
                                  Filter = "Zip file (*.zip)|*.zip",
                                  Title = "Select bug report filename.",
                                  FileName = "Eldetor Bug Report.zip",
                                  OverwritePrompt = true
                              };
                var result = dlg.ShowDialog();
                // Cancelling or closing the dialog leaves DestinationFile unchanged.
                if (!(result.HasValue && result == true))
                {
                    return;
                }
                DestinationFile = dlg.FileName;
            }
            catch(Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }
        #endregion

        #region MyRegion


        private System.Collections.ObjectModel.ObservableCollection<string> m_ExtraFiles;
        public System.Collections.ObjectModel.ObservableCollection<string> ExtraFiles
        {
            // The collection is created on first read and never replaced, so bindings to it keep
            // seeing the same instance.
            get { return m_ExtraFiles ?? (m_ExtraFiles = new System.Collections.ObjectModel.ObservableCollection<string>()); }
        }

        private string m_SelectedExtraFile;
        public string SelectedExtraFile
        {
            get { return m_SelectedExtraFile; }
            set
            {
                if (m_SelectedExtraFile != value)
                {
                    m_SelectedExtraFile = value;
                    RaisePropertyChanged("SelectedExtraFile");
                }
            }
        }
        #endregion

        #region Control Handles
        private void AddFiles_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new OpenFileDialog()
                {
                    Multiselect = true
                };
                var result = dlg.ShowDialog();
                // Cancelling leaves the list of extra files unchanged.
                if (!(result.HasValue && result == true))
                {
                    return;
                }

                ExtraFiles.AddRange(dlg.FileNames);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Mouse-up removes the selected extra file and does nothing when no file is selected.
        /// Remove drops only the first matching path.
        /// </summary>
        private void UIElement_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SelectedExtraFile == null)
            {
                return;
            }
            ExtraFiles.Remove(SelectedExtraFile);
        }

        #endregion
    }
}
