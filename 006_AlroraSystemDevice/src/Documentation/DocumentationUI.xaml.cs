/*
 * WPF code-behind for a documentation view whose DataContext is a DocumentationViewModel created
 * from a configuration and device parameters. It hands a button bar from its resources to the
 * device info bar and exposes fixed help-file members. Its event handlers copy UI state into the
 * view model's selected note: a double click loads the selected attachment, edits to the note text
 * fill in a short description, and list selection updates the note's selected attachments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.SystemDevice.Documentation
{
    /// <summary>
    /// Interaction logic for DocumentationUI.xaml
    /// </summary>
    public partial class DocumentationUI : IDeviceInfoControls, IEmbeddedHelpFile

    {
        private readonly DocumentationViewModel _vm;

        public DocumentationUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML is built before the view model is
        /// created and set as DataContext; the handlers below use that view model.
        /// </summary>
        public DocumentationUI(DocumentationConfiguration config, IDeviceUIParams deviceUIParams)
            : this()
        {
            _vm = new DocumentationViewModel(config, deviceUIParams);
            DataContext = _vm;
        }

        #region IDeviceInfoControls

        public FrameworkElement DeviceInfobarControl
        {
            get
            {
                // The bar gets this view's DataContext so its bindings reach the same view model;
                // the result is null if the resource is not a FrameworkElement.
                var control = Resources["ButtonBar"] as FrameworkElement;
                if (control != null)
                    control.DataContext = DataContext;
                return control;
            }
        }

        #endregion

        #region IEmbeddedHelpFile

        public virtual Stream GetHelpFile()
        {
            return null;
        }

        public virtual string FileName
        {
            get { return "http://help.peldalix.com/devices/documentation/"; }
        }

        public string Keyword
        {
            get { return String.Empty; }
        }

        private string _cachePath;

        public string CachePath
        {
            get { return _cachePath; }
            set { _cachePath = value; }
        }

        #endregion



         private async void OpenHyperlink(object sender, MouseButtonEventArgs e)
        {
            // Only double clicks load an attachment, so single clicks just change the selection.
            if (e.ClickCount == 2)
                await _vm.LoadAttachment(_vm.SelectedNote.SelectedAttachment, true);
        }

    

        private void EditingElement_OnDataTransfer(object sender, DataTransferEventArgs e)
        {
            var tb = sender as RichTextBoxEx;
            var note = _vm.SelectedNote;
            // The description is generated only for notes that are neither change-tracking notes
            // nor already given a user description.
            if (tb != null && note != null && !note.IsChangeTrackingNote && !note.IsUserDescription)
            {
                var startPointer = tb.Document.ContentStart;
                // If the text is shorter than 50 symbol offsets, GetPositionAtOffset returns null
                // and the range runs to the end of the document.
                var endPointer = startPointer.GetPositionAtOffset(50, LogicalDirection.Forward) ?? tb.Document.ContentEnd;
                var rangeOfText = new TextRange(startPointer, endPointer);
                // Line breaks become two spaces so the description stays on one line, e.g.
                // "Line1\r\nLine2" becomes "Line1  Line2" before being truncated to 50.
                string userDescription = rangeOfText.Text.Replace("\r\n", "  ");
                note.Description = userDescription.Truncate(50, true);
            }
            // Makes WPF requery CanExecute so command-bound controls update after the text
            // changes.
            CommandManager.InvalidateRequerySuggested();
        }

        private void Notes_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Only edits in the column shown at display index 3 count, so reordering the columns
            // changes which edit is checked.
            if (e.Column.DisplayIndex != 3 || _vm.SelectedNote == null)
                return;
            // Text that is not blank marks the description as user-written, so
            // EditingElement_OnDataTransfer stops overwriting it; blank text lets it be generated
            // again.
            _vm.SelectedNote.IsUserDescription = !String.IsNullOrWhiteSpace(((TextBox)(e.EditingElement)).Text);
        }

        private void Attachments_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_vm == null)
                return;
            if (_vm.SelectedNote == null)
                return;
            List<Attachment> selecteditems =
                ((ListBox)sender).SelectedItems.Cast<Attachment>().ToList();
            // The bound SelectedAttachment is put back in to keep the current attachment in the list.
            if (_vm.SelectedNote.SelectedAttachment != null && !selecteditems.Contains(_vm.SelectedNote.SelectedAttachment))
                selecteditems.Add(_vm.SelectedNote.SelectedAttachment);
            // The note receives a new list on each selection change.
            _vm.SelectedNote.SelectedAttachments = selecteditems;
        }
    }
}
