/*
 * Lets the user edit a segment's name and description in a dialog whose bindings point at the
 * dialog itself. Typing a name re-runs a case-insensitive uniqueness check against the schema's
 * segments, but only when the dialog and the segment are both new. The save command stays disabled
 * while the name is blank or clashes. Saving copies both fields onto the passed-in Segment and
 * sets DialogResult.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using HL7Spy.Profile;

namespace Alrora.Device
{
    public partial class EditSegmentDialog : WindowBase
    {
        private readonly HL7SchemaViewModel _schemaVm;
        private readonly Segment _segment;
        private readonly bool _isNew;
        private string _segmentName;
        private string _segmentDescription;
        private bool _isUnique;
        private RelayCommand _saveCommand;

        public EditSegmentDialog()
        {
            InitializeComponent();
        }

        public EditSegmentDialog(Segment segment, HL7SchemaViewModel schemaVm, bool isNew = false) : this()
        {
            _segment = segment;
            _schemaVm = schemaVm;
            _isNew = isNew;
            Title = isNew ? "Add Segment" : "Edit " + segment.Name;
            IsUnique = true;
            SegmentName = segment.Name;
            SegmentDescription = segment.Description;
            // Binding to itself is what makes SegmentName, SegmentDescription, IsUnique and
            // SaveCommand the targets of the XAML bindings.
            DataContext = this;

            // New segments get the cursor in the name box; existing ones in the description box,
            // since their name is usually kept.
            DispatchBackground(() =>
            {
                if (IsNew)
                {
                    NameTextBox.Focus();
                    NameTextBox.SelectAll();
                }
                else
                {
                    DescriptionTextBox.Focus();
                    DescriptionTextBox.SelectAll();
                }
            });
        }


        public Segment Segment => _segment;

        public bool IsNew => _isNew;


        public string SegmentName
        {
            get { return _segmentName; }
            set
            {
                if (_segmentName != value)
                {
                    _segmentName = value;
                    RaisePropertyChanged("SegmentName");
                    // IsUnique resets to true on every change and is recomputed only for a new
                    // segment added in this dialog, so renaming an existing segment is never
                    // blocked by a clash.
                    IsUnique = true;

                    if (SegmentName != null && Segment.IsNew && IsNew)
                    {
                        var name = SegmentName.Trim();

                        // The trimmed, case-insensitive comparison means " pid " counts as a clash
                        // with an existing "PID".
                        IsUnique = _schemaVm.Segments.All(s => string.Compare(s.Name, name, StringComparison.InvariantCultureIgnoreCase) != 0);
                    }
                }
            }
        }

        public string SegmentDescription
        {
            get { return _segmentDescription; }
            set
            {
                if (_segmentDescription != value)
                {
                    _segmentDescription = value;
                    RaisePropertyChanged("SegmentDescription");
                }
            }
        }

        public bool IsUnique
        {
            get { return _isUnique; }
            set
            {
                if (_isUnique != value)
                {
                    _isUnique = value;
                    RaisePropertyChanged("IsUnique");
                }
            }
        }

        /// <summary>
        /// Created once, on first access; the enabled state comes from CanSave.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(_ => Save(), _ => CanSave));

        #region Private helper methods

        /// <summary>
        /// The Segment object is changed in place with the untrimmed name, and DialogResult true
        /// tells the caller to keep the edit.
        /// </summary>
        private void Save()
        {
            Segment.Name = SegmentName;
            Segment.Description = SegmentDescription;
            DialogResult = true;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Closing here leaves the Segment untouched, because only Save writes to it.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A name of only spaces, or one that clashes, keeps Save disabled.
        /// </summary>
        private bool CanSave => !string.IsNullOrWhiteSpace(SegmentName) && IsUnique;

        #endregion
    }
}
