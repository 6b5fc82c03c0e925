/*
 * Backs a channel's documentation view, where users keep dated notes in the channel's
 * configuration and attach files to each note. Attachments are uploaded through the proxy host and
 * cached locally by AssemblyResolver, and each channel save first pushes the configuration's
 * attachment keys to the host. Opening an attachment fetches it from the cache, or from the host
 * on a cache miss. It then either launches the file, or only opens its folder when the file type
 * counts as executable. A launched file is watched, and an edit offers to upload the new content
 * in place of the old attachment. Saving copies cached files to a file or folder the user picks,
 * and every command is built lazily and gated by the current note and attachment selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Microsoft.Win32;
using Clipboard = System.Windows.Forms.Clipboard;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace Alrora.SystemDevice.Documentation
{
    public class DocumentationViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared by all instances; only SaveAs writes to it, logging save failures as warnings.
        /// </summary>
        private static readonly Logger _log = LogManager.GetLogger("DocumentationViewModel");
        /// <summary>
        /// Holds the Notes collection that NotesView wraps and that every note and attachment edit
        /// changes; Config exposes the same object.
        /// </summary>
        private readonly DocumentationConfiguration _config;
        private readonly IDeviceUIParams _deviceUIParams;
        private readonly IProxyHost _host;

        private Note _selectedNote;
        private ICollectionView _notesView;

        private RelayCommand _addNoteCommand;
        private RelayCommand _removeNoteCommand;
        private RelayCommand _addAttachmentFileCommand;
        private RelayCommand _deleteAttachmentCommand;
        private RelayCommand _openAttachmentCommand;
        private RelayCommand _saveAttachmentCommand;

        private SimpleProgressBar _progressBar;

        public DocumentationViewModel(DocumentationConfiguration config, IDeviceUIParams deviceUIParams)
        {
            _host = ServiceProvider.GetInstance<IProxyHost>();
            _config = config;
            _deviceUIParams = deviceUIParams;
            _deviceUIParams.OnBeforeChannelSaved += _deviceUIParams_OnBeforeChannelSaved;
            // Selects the first note, or null when there are none; it goes through the setter so
            // PropertyChanged is raised.
            SelectedNote = _config.Notes.FirstOrDefault();
        }

        /// <summary>
        /// The handler is async void, so whoever raises the event cannot await it and the save may
        /// go on before the host call ends. Exceptions are caught here because one escaping an
        /// async void method would not reach the caller.
        /// </summary>
        private async void _deviceUIParams_OnBeforeChannelSaved(object sender, EventArgs e)
        {
            try
            {
                await _host.UpdateDeviceAttachmentsAsync(_deviceUIParams, _config.GetAttachmentKeys());
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #region Properties
        #region Public
        public DocumentationConfiguration Config { get { return _config; } }

        public Note SelectedNote
        {
            get { return _selectedNote; }
            set
            {
                // Compares by reference, so assigning the same Note does nothing, while a
                // different Note object always raises the notification.
                if (!ReferenceEquals(_selectedNote, value))
                {
                    _selectedNote = value;
                    RaisePropertyChanged("SelectedNote");
                }
            }
        }

        public ICollectionView NotesView
        {
            get
            {
                // Built once and cached. Sorting DateStamp descending puts the newest note first,
                // so a note just made by AddNote (stamped UtcNow) shows at the top.
                if (_notesView == null)
                {
                    _notesView = new ListCollectionView(_config.Notes);
                    _notesView.SortDescriptions.Add(new SortDescription("DateStamp", ListSortDirection.Descending));
                }
                return _notesView;
            }
        }

        #region AddNoteCommand
        public ICommand AddNoteCommand
        {
            get
            {
                if (_addNoteCommand == null)
                {
                    _addNoteCommand = new RelayCommand(e => AddNote(),
                        e => true);
                }
                return _addNoteCommand;
            }
        }

        /// <summary>
        /// AddNote command
        /// </summary>
        public void AddNote()
        {
            // The stamp is in UTC and the author is the owner channel's current user; selecting
            // the new note right after adding it makes it the one being edited.
            var n = new Note { DateStamp = DateTime.UtcNow, User = _deviceUIParams.OwnerChannel.CurrentUser };
            _config.Notes.Add(n);
            SelectedNote = n;
        }
        #endregion

        #region RemoveNoteCommand
        public ICommand RemoveNoteCommand
        {
            get
            {
                if (_removeNoteCommand == null)
                {
                    // Change-tracking notes are kept out only by this can-execute predicate;
                    // RemoveNote itself checks just for a null selection.
                    _removeNoteCommand = new RelayCommand(e => RemoveNote(),
                        e => SelectedNote != null && !SelectedNote.IsChangeTrackingNote);
                }
                return _removeNoteCommand;
            }
        }

        /// <summary>
        /// RemoveNote command
        /// </summary>
        public void RemoveNote()
        {
            try
            {
                if (SelectedNote == null)
                {
                    return;
                }

                // The note is put into the message through its string form.
                var msgBoxResult = MessageDialog.ShowFormat("Remove Note?", false, MessageDialogStyle.YesNo,
                    "Remove '{0}'", SelectedNote);

                // A null result, meaning the dialog closed without a choice, counts as No.
                if (msgBoxResult == null || !msgBoxResult.Value)
                {
                    return;
                }

                _config.Notes.Remove(SelectedNote);
            }
            catch (Exception e)
            {
                DisplayErrorDialog(e);
            }
        }
        #endregion

        #region AddAttachmentCommand
        public ICommand AddAttachmentCommand
        {
            get
            {
                if (_addAttachmentFileCommand == null)
                {
                    // The lambda starts AddAttachmentFile and does not await the Task it returns.
                    _addAttachmentFileCommand = new RelayCommand(e => AddAttachmentFile(),
                        e => SelectedNote != null);
                }
                return _addAttachmentFileCommand;
            }
        }

        /// <summary>
        /// AddAttachmentFile command
        /// </summary>
        private async Task AddAttachmentFile()
        {
            var note = SelectedNote;
            if (note == null)
            {
                return;
            }
            // Attachments need a saved channel, so a new one is saved first; declining ends the
            // command with nothing added.
            if (_deviceUIParams.OwnerChannel.IsNew)
            {
                var msgBoxResult = MessageDialog.Show("This channel must be saved before attachments can be added. Save now?", "Save Required", false, MessageDialogStyle.YesNo, true);
                if (msgBoxResult != null && msgBoxResult.Value)
                {
                    await _deviceUIParams.OwnerChannel.SaveChannelAsync();
                }
                else
                {
                    return;
                }
            }

            var dlg = new OpenFileDialog
            {
                CheckFileExists = true,
                Multiselect = true
            };
            var result = dlg.ShowDialog();
            if (result == null || !result.Value)
            {
                return;
            }

            // Waits for a running channel save, but not forever: times goes 1, 2 … 9 through the
            // loop and stops at 10, so at most nine 1000 ms delays. After that the uploads start
            // even if IsSaving is still true.
            var times = 0.0;
            while (_deviceUIParams.OwnerChannel.IsSaving && ++times < 10)
            {
                await Task.Delay(1000);
            }
            // Setting the property shows the bar; times is reused from here on as the count of
            // files uploaded.
            ProgressBar = new SimpleProgressBar();
            times = 0.0;
            foreach (var file in dlg.FileNames)
            {
                try
                {
                    var fi = new FileInfo(file);
                    // 20971520 is 20 × 1024 × 1024 bytes, matching the message. A skipped file is
                    // never counted, so with four files and one too large the bar stops at 3/4 =
                    // 0.75.
                    if (fi.Length > 20971520)
                    {
                        Alrora.Core.MessageDialog.ShowFormat("Oversize Attachment", false,
                            MessageDialogStyle.Ok, "File '{0}' is larger than 20 MB and will be skipped.",
                            file);
                        continue;
                    }
                    // IsSaving stays true until the upload ends, and LoadAttachment returns an
                    // empty string for such an attachment, so it cannot be opened half-stored.
                    var att = new Attachment { IsSaving = true, Name = Path.GetFileName(file)};
                    att.SetFromFile(file);
                    // Caching before the upload lets the file be opened later from the local cache
                    // without a download.
                    AssemblyResolver.Instance.CacheAttachment(att);
                    await _host.SetAttachmentAsync(_deviceUIParams, att);
                    att.IsSaving = false;
                    // Progress is the share of selected files done so far, e.g. the second of four
                    // files gives 2 / 4 = 0.5.
                    ProgressBar.Progress = ++times / dlg.FileNames.Length;
                    // Cancellation is checked only after the current upload, so when cancelled the
                    // file just uploaded is not added to the note and the method returns at once.
                    if (ProgressBar.CancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }
                    note.Attachments.Add(att);
                }
                catch (Exception e)
                {
                    // A failure with one file is reported and the loop moves on to the next file.
                    DisplayErrorDialog("Failed to read or upload attachment {0}: {1}",
                        file, e.GetExceptionChain(false));
                }
            }
            ProgressBar = null;
            InvalidateRequerySuggested();
        }

        /// <summary>
        /// Returns the full path of the cached file, downloading it from the host first on a cache
        /// miss. It returns an empty string for a null or busy attachment, or after showing an
        /// error dialog. With shellExecute true it also opens the file or its folder.
        /// </summary>
        public async Task<string> LoadAttachment(Attachment attachment, bool shellExecute)
        {
            string[] extensionsOpenWithoutExecuting = { ".exe", ".bat", ".com", ".msi" };
            // IsSaving and IsLoading keep two operations off the same attachment at once; the
            // finally block below always clears IsLoading.
            if (attachment == null || attachment.IsSaving || attachment.IsLoading)
            {
                return String.Empty;
            }

            try
            {
                attachment.IsLoading = true;
                // A null or empty result means the attachment is not in the local cache.
                var result = AssemblyResolver.Instance.GetAttachmentFile(attachment.AttachmentHashKey);
                if (String.IsNullOrEmpty(result))
                {
                    var att = await _host.GetAttachmentAsync(_deviceUIParams, attachment.AttachmentHashKey);
                    if (att == null)
                    {
                        // IsMissing marks the attachment for the view; the exception is caught
                        // below, shown, and turned into an empty return.
                        attachment.IsMissing = true;
                        throw new Exception("Attachment not found on the server. The most likely cause is that it has been deleted");
                    }

                    attachment.IsMissing = false;
                    // The cached name returned here is combined with AttachmentDirectory before it
                    // is returned.
                    result = AssemblyResolver.Instance.CacheAttachment(att);
                }

                if (!shellExecute)
                {
                    return Path.Combine(AssemblyResolver.AttachmentDirectory, result);
                }

                // Don't Launch the file, otherwise a remote code execution (RCE) vulnerability would
                // exist, allowing users to potentially upload malicious code and share it with
                // anyone they chose. Instead, for executable files, just show the folder for the
                // file.
                var fileExtension = Path.GetExtension(result.TrimEnd('.', ' ')) ?? "";
                // The trailing dots and spaces trimmed above matter: GetExtension of "a.exe." is
                // empty, but the trimmed "a.exe" gives ".exe". A file counts as executable when
                // its lowercased extension is in the fixed list, or when the shell's
                // AssocIsDangerous flags it; the length check keeps an empty extension from being
                // passed in.
                if (extensionsOpenWithoutExecuting.Contains(fileExtension.ToLowerInvariant()) ||
                    (fileExtension.Length > 0 && AssocIsDangerous(fileExtension)))
                {
                    // For such files only the containing directory is started, never the file; a
                    // null directory opens nothing.
                    var fileDirectory = Path.GetDirectoryName(result);
                    if (fileDirectory != null)
                    {
                        Process.Start(fileDirectory);
                    }
                }
                else
                {
                    // Other files go to their default handler and are then watched, so edits made
                    // in that program can be uploaded again.
                    Process.Start(result);
                    FileWatcher(result, attachment);
                }

                return Path.Combine(AssemblyResolver.AttachmentDirectory, result);

            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
                return String.Empty;
            }
            finally
            {
                attachment.IsLoading = false;
            }
        }

        /// <summary>
        /// Windows shell function that reports whether a file type or extension is one the system
        /// treats as potentially dangerous to open.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool AssocIsDangerous(string pszAssoc);

        /// <summary>
        /// Watches one opened file for attribute or last-write changes. After a change it asks the
        /// user, uploads the new content, and swaps it for the old attachment in the note that was
        /// selected when watching began.
        /// </summary>
        private void FileWatcher(string path, Attachment oldAttachment)
        {
            var directory = Path.GetDirectoryName(path);
            if (directory == null)
            {
                return;
            }

            var fileWatcher = new FileSystemWatcher(directory)
            {
                EnableRaisingEvents = true,
                NotifyFilter = NotifyFilters.Attributes | NotifyFilters.LastWrite,
                Filter = Path.GetFileName(path)
            };

            // A single save can raise several Changed events, so this flag and turning events off
            // keep one prompt from stacking on another.
            var hasShownPrompt = false;
            // Captured now so that a later change of selection doesn't send the replacement to a
            // different note.
            var note = SelectedNote;
            fileWatcher.Changed += async (sender, args) =>
            {
                try
                {
                    if (hasShownPrompt)
                    {
                        return;
                    }

                    // The dirty state is read before the note changes, so the channel is saved
                    // below only if it had no pending edits of its own.
                    var wasChannelDirty = _deviceUIParams.OwnerChannel.IsDirty;

                    hasShownPrompt = true;
                    fileWatcher.EnableRaisingEvents = false;

                    // Changed is raised on a thread-pool thread, so the dialog goes through
                    // Dispatch; any answer but Yes leaves the attachment as it is.
                    if (
                        Dispatch(() => MessageDialog.ShowFormat("Attachment Updated", false,
                            MessageDialogStyle.YesNo,
                            "Attachment updated, re-attach in Alrora?") != true))
                    {
                        return;
                    }

                    var attachment = new Attachment { IsSaving = true};
                    attachment.SetFromFile(path);

                    // Keeps the attachment's display name instead of taking the name of the cached
                    // file on disk.
                    attachment.Name = oldAttachment.Name;

                    AssemblyResolver.Instance.CacheAttachment(attachment);
                    await _host.SetAttachmentAsync(_deviceUIParams, attachment);

                    attachment.IsSaving = false;
                    note.Attachments.Add(attachment);
                    note.Attachments.Remove(oldAttachment);
                    // Reassigning the captured variable means the next edit replaces this new
                    // attachment, not the one already removed.
                    oldAttachment = attachment;

                    if (!wasChannelDirty)
                    {
                        await _deviceUIParams.OwnerChannel.SaveChannelAsync(true);
                    }
                }
                catch (Exception ex)
                {
                    DisplayErrorDialog(ex);
                }
                finally
                {
                    // Reset even after a No or an error, so later edits to the file prompt again.
                    hasShownPrompt = false;
                    fileWatcher.EnableRaisingEvents = true;
                }
            };
        }

        #endregion

        #region RemoveAttachmentCommand
        public ICommand DeleteAttachmentCommand
        {
            get
            {
                if (_deleteAttachmentCommand == null)
                {
                    // Enabled by the single SelectedAttachment, while RemoveAttachment acts on the
                    // whole SelectedAttachments list.
                    _deleteAttachmentCommand = new RelayCommand(e => RemoveAttachment(),
                        e => SelectedNote != null && SelectedNote.SelectedAttachment != null);
                }
                return _deleteAttachmentCommand;
            }
        }

        /// <summary>
        /// RemoveAttachment command
        /// </summary>
        private void RemoveAttachment()
        {
            try
            {
                if (SelectedNote == null || SelectedNote.SelectedAttachments == null ||
                    !SelectedNote.SelectedAttachments.Any())
                {
                    return;
                }

                // Holds the selected names, one per line, for the confirmation text.
                var durango = SelectedNote.SelectedAttachments.Select(e => e.Name).Stringify("\n");


                var msgBoxResult = MessageDialog.ShowFormat("Remove Attachment?", false, MessageDialogStyle.YesNo,
                    "Remove the following attachment(s)?\n\n{0}", durango);

                if (msgBoxResult == null || !msgBoxResult.Value)
                {
                    return;
                }

                // ToList takes a snapshot, so the loop does not enumerate a collection that the
                // removals could change.
                foreach (var attachment in SelectedNote.SelectedAttachments.ToList())
                {
                    SelectedNote.Attachments.Remove(attachment);
                }
            }
            catch (Exception e)
            {
                DisplayErrorDialog(e);
            }
        }
        #endregion

        #region OpenAttachmentCommand
        public ICommand OpenAttachmentCommand
        {
            get
            {
                if (_openAttachmentCommand == null)
                {
                    _openAttachmentCommand = new RelayCommand(e => OpenAttachment(),
                        e => SelectedNote != null && SelectedNote.SelectedAttachment != null);
                }
                return _openAttachmentCommand;
            }
        }

        /// <summary>
        /// OpenAttachment command
        /// </summary>
        private async Task OpenAttachment()
        {
            if (SelectedNote?.SelectedAttachments == null)
            {
                return;
            }

            // Awaiting each load opens the attachments one at a time; LoadAttachment shows its own
            // errors.
            foreach(var attachment in SelectedNote.SelectedAttachments)
            {
                await LoadAttachment(attachment, true);
            }
        }
        #endregion
                
        #region SaveAttachmentCommand
        public ICommand SaveAttachmentCommand
        {
            get
            {
                if (_saveAttachmentCommand == null)
                {
                    _saveAttachmentCommand = new RelayCommand(e => SaveAttachment(),
                        e => SelectedNote != null && SelectedNote.SelectedAttachment != null);
                }
                return _saveAttachmentCommand;
            }
        }

        /// <summary>
        /// Save attachment command
        /// </summary>
        private async Task SaveAttachment()
        {
            try
            {
                if (SelectedNote?.SelectedAttachments == null)
                {
                    return;
                }

                // A single selection goes through SaveAs and its file dialog; several attachments
                // go into one chosen folder.
                if (SelectedNote.SelectedAttachments.Count == 1)
                {
                    await SaveAs(SelectedNote.SelectedAttachment);
                    return;
                }

                var fileDialog = new FolderBrowserDialog
                {
                    Description = "Select the folder where attachments will be saved"
                };
                if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // Prevent the user from overwriting existing files for this transactions
                var shouldOverwriteCurrent = false;
                var shouldOverwriteAll = false;

                // One Yes to an overwrite prompt sets both flags, and later conflicts then
                // overwrite without asking. After a No that file is skipped and the next conflict
                // asks again; e.g. with a and b both existing, No on a skips it, and Yes on b
                // copies b.
                foreach (var attachment in SelectedNote.SelectedAttachments)
                {
                    // An empty path means the load failed and was already reported, so the file is
                    // skipped; the destination uses the cached file's name, not attachment.Name.
                    var temporaryAttachmentPath = await LoadAttachment(attachment, false);
                    if (!String.IsNullOrEmpty(temporaryAttachmentPath))
                    {
                        var attemptedFilename = Path.GetFileName(temporaryAttachmentPath);
                        var destinationFilePath = Path.Combine(fileDialog.SelectedPath, attemptedFilename);
                        var destinationFileAlreadyExists = File.Exists(destinationFilePath);
                        if (!shouldOverwriteAll && destinationFileAlreadyExists)
                        {
                            var result = MessageDialog.ShowFormat("File(s) alread exist", false, MessageDialogStyle.YesNo,
                                "The file '{0}' already exists. Continue and overwrite any existing files?",
                                attemptedFilename);
                            if (result != null && result.Value)
                            {
                                shouldOverwriteCurrent = true;
                                shouldOverwriteAll = true;
                            }
                        }
                        if (!destinationFileAlreadyExists || shouldOverwriteCurrent)
                        {
                            File.Copy(temporaryAttachmentPath, destinationFilePath, true);
                        }
                    }
                }
                // Opens the chosen folder once all copies are done.
                Process.Start(fileDialog.SelectedPath);
            }
            catch (Exception e)
            {
                DisplayErrorDialog(e);
            }
        }
        #endregion

        /// <summary>
        /// Save the attachment to a file as picked by the user
        /// </summary>
        /// <param name="attachment"></param>
        /// <returns></returns>
        public async Task SaveAs(Attachment attachment)
        {
            // The guard checks the note's current selection, not the attachment passed in.
            if (SelectedNote?.SelectedAttachment == null)
            {
                return;
            }

            try
            {
                var saveFileDialog = new SaveFileDialog
                {
                    FileName = attachment.Name,
                    AddExtension = true,
                    DefaultExt = Path.GetExtension(attachment.Name),
                    Title = $"Save {attachment.Name} As..."
                };
                var result = saveFileDialog.ShowDialog();
                if (result == null || !result.Value)
                {
                    return;
                }

                // On failure LoadAttachment returns an empty string, File.Copy then throws, and
                // the catch below reports it.
                var temporaryAttachmentPath = await LoadAttachment(attachment, false);

                System.IO.File.Copy(temporaryAttachmentPath, saveFileDialog.FileName, true);
                var directory = Path.GetDirectoryName(temporaryAttachmentPath);
                if (directory != null)
                {
                    // Opens the folder the user saved into.
                    Process.Start(Path.GetDirectoryName(saveFileDialog.FileName));
                }
            }
            catch (Exception e)
            {
                // The same message is shown to the user and logged as a warning.
                var message = $"Failed to save attachment: {e.GetExceptionChain(false)}";
                DisplayErrorDialog(message);
                _log.Warn(5178, message);
            }
        }

        /// <summary>
        /// Non-null only while AddAttachmentFile uploads files; assigning raises PropertyChanged so
        /// the view can show or hide the bar.
        /// </summary>
        public SimpleProgressBar ProgressBar
        {
            get { return _progressBar; }
            set
            {
                if (!Equals(_progressBar, value))
                {
                    _progressBar = value;
                    RaisePropertyChanged("ProgressBar");
                }
            }
        }
        #endregion

        #endregion

    }
}
